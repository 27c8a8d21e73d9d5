/*
 * Builds PQDIF files of node measurement data, one file per component per event template. It runs
 * either on a schedule over a configured time frame or when a triggering event arrives. One of the
 * two Configure overloads must run first to fill the shared fields: data access, site, templates,
 * components, time window, file name stem and path. CheckConfiguration then validates them at the
 * start of OnExecute. For each template and component, OnExecute can wait for node data, reserves
 * a temporary .pqd_ file, writes whole-period graph data and then per-event waveform windows into
 * it through PQDifExport, and finally renames it to .pqd and attaches it to the notification. Most
 * errors are logged, recorded as job error events and flagged in HasError rather than ending the
 * run.
 */
namespace FENROBEX.Site.Jobs
{
  #region Usings

  using FENROBEX.Logger;
  using FENROBEX.Node;
  using FENROBEX.PQDif;
  using FENROBEX.Scheduler;
  using FENROBEX.Server.Common;
  using FENROBEX.Server.Common.Data.Event;
  using FENROBEX.Server.Common.Data.EventTemplates;
  using FENROBEX.Server.Common.Exceptions;
  using FENROBEX.Server.Common.Jobs;
  using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
  using FENROBEX.Server.Common.NotificationService;
  using FENROBEX.Server.Common.SolsaVel;
  using FENROBEX.Server.Common.RequestManager;
  using FENROBEX.Server.Common.RequestResponse.Common;
  using FENROBEX.Server.Common.RequestResponse.Node.Graph;
  using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
  using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Xml;
  #endregion

  /// <summary>
  /// Implements both IEventTriggeredJob and IScheduledJob. Which Configure overload was called
  /// decides the data context, wait limit, time window and file naming used later by OnExecute.
  /// </summary>
  public class PQDIFGeneratorJob : SiteJob, IEventTriggeredJob, IScheduledJob
  {
    #region Constants

    /// <summary>
    /// Lower bound for a template's pre and post margins in CalculateTimePeriod. A 20 ms margin is
    /// raised to 50 ms, so an event window is never shorter than 100 ms.
    /// </summary>
    private static readonly TimeSpan MINIMUM_MARGIN = TimeSpan.FromMilliseconds(50);
    /// <summary>
    /// Wait limit handed to the data checker when the job was started by an event. A scheduled run
    /// with a defined time frame uses the two-hour value below instead.
    /// </summary>
    private static readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED = TimeSpan.FromMinutes(30);
    private static readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED = TimeSpan.FromHours(2);
    /// <summary>
    /// Fraction of the time window a node must hold as binary data before WaitForDataInComponents
    /// stops waiting; 0.9 means 90 percent coverage.
    /// </summary>
    private const double MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE = 0.9;
    /// <summary>
    /// Cap set on each per-node event request in LoadEventsFromNodes. It applies per node, so with
    /// three components up to 15000 events can be gathered.
    /// </summary>
    private const int MAX_NUMBER_OF_EVENTS = 5000;

    #endregion

    #region Fields

    /// <summary>
    /// Prefix from the job parameters. It starts every file name and also names the subfolder under
    /// the data root that GetFilePath creates.
    /// </summary>
    private string _FilePrefix;
    private string _FilePath;
    /// <summary>
    /// File name stem without node suffix or extension, built once in Configure by GetFileName.
    /// CreateFileName appends the node part and the extension.
    /// </summary>
    private string _FileName;
    /// <summary>
    /// Physical names of the nodes to export; each gets its own file per template.
    /// CheckConfiguration rejects a null or empty list.
    /// </summary>
    private List<string> _ComponentsList;

    /// <summary>
    /// Templates processed by OnExecute. Each supplies the parameter list, margins, resolutions and
    /// event codes used for one pass over the components.
    /// </summary>
    private List<EventTemplate> _Templates;
    /// <summary>
    /// Triggering event, assigned only by the event-triggered Configure. In the EventsOnly context
    /// it anchors each template's time window and is the single event exported.
    /// </summary>
    private EventBase _Event;
    /// <summary>
    /// When true, OnExecute blocks in WaitForDataInComponents before reading each template's data,
    /// for at most _TimeToWaitForDataOnNodes.
    /// </summary>
    private bool _WaitUntillNodesHaveData;
    private TimeSpan _TimeToWaitForDataOnNodes;
    /// <summary>
    /// When true, OnExecute spreads progress only up to 0.8 instead of 1.0.
    /// </summary>
    private bool _EventsFromDB;
    /// <summary>
    /// Chooses what is read from the nodes: whole-period graphs, events only, or both.
    /// GetWholeTimePeriodDataFromNode and LoadEventsFromNodes branch on it.
    /// </summary>
    private DataContextEnum _DataContext;
    private bool _PQViewCompatibility;
    /// <summary>
    /// Window being exported. It is set in Configure and, in the EventsOnly context, overwritten
    /// for each template by CalculateTimePeriod in OnExecute.
    /// </summary>
    private DateTime _StartTime;
    private DateTime _EndTime;

    #endregion

    #region Constructors

    public PQDIFGeneratorJob(string ComponentName, SolsaVelLog Logger)
      : base(ComponentName, Logger) { }

    public PQDIFGeneratorJob()
      : base() { }

    #endregion

    /// <summary>
    /// Method checks that the Configruation is correct, must be called after code was re-initialized
    /// </summary>
    public override void CheckConfiguration()
    {
      // A missing DAL, instance ID, job name, component list or prefix throws. A missing Logger or
      // Site is only logged, recorded and flagged through the catch below, so execution goes on
      // with HasError set. Progress moves from the 0.1 left by Configure to 0.25.
      Progress = 0.2;

      if (this.DAL == null)
      {
        throw new InvalidOperationException("The DAL is null reference");
      }

      // JobInstanceID == 0 means that Configure method was not called
      if (this.JobInstanceID == 0)
      {
        throw new ArgumentNullException("JobInstanceID was not initialized");
      }

      if (this.JobName == null)
      {
        throw new ArgumentNullException("JobName was not initialized");
      }

      // Exceptions raised inside this block are caught below and turned into a recorded
      // configuration error with HasError set, instead of stopping the job.
      try
      {
        if (this.Logger == null)
        {
          throw new InvalidOperationException("The GlobalParameters is null reference");
        }

        if (this.Site == null)
        {
          throw new InvalidOperationException("The Site is null reference");
        }
      }
      catch (Exception ex)
      {
        this.Logger.Report(LogType.Error, ex.Message, SolsaVelLog.TagList(LogTag.PROG, LogTag.CNFG), ex, "system");
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "Prefix", ex.Message, this.DAL);
        this.HasError = true;
      }

      // Unlike the block above, these two checks record a configuration error and also throw, so
      // OnExecute never reaches its template loop.
      if (this._ComponentsList == null || this._ComponentsList.Count == 0)
      {
        string message = "No ComponentsList was defined for the PQDIF export job.";
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "Components", message, this.DAL);
        this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG, LogTag.CNFG), "system");
        throw new InvalidOperationException(message);
      }

      if (string.IsNullOrEmpty(this._FilePrefix))
      {
        string ErrorMessage = "FilePrefix not defined for the PQDIF export job.";
        this.Logger.Report(LogType.Error, ErrorMessage, SolsaVelLog.TagList(LogTag.PROG, LogTag.CNFG), "system");
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "Prefix", ErrorMessage, this.DAL);
        throw new GeneralJobExecutionException(ExecutionContext, ErrorMessage);
      }

      Progress = 0.25;
    }

    /// <summary>
    /// Method configures context properties of the job before run from the JobExecutioncontext
    /// Reseting the job status if it was configured from configuration database
    /// </summary>
    /// <param name="Context">
    /// Used to return information specific to a Job on the scheduler
    /// </param>
    public void Configure(FENROBEX.Scheduler.JobExecutionContext Context)
    {
      // Scheduler entry point. It reads services from the context's global objects and all
      // settings from the job parameters. The time window is computed before GetFileName uses it,
      // and the data context and templates are validated (throwing on failure) before GetFilePath
      // creates the folder. JobDetail.JobParameters must be a JobPQDifParameters; otherwise the
      // cast yields null and the next access fails.
      Status = JobStatus.Initializing;

      this.SchedulerContext = Context;

      // The context's global objects must contain DAL, Site and Logger entries, each read through
      // Target and cast to the expected type.
      this.DAL = (FENROBEX.DAL.IDAL)Context.GlobalObjects["DAL"].Target;
      this.Site = (FENROBEXSite)Context.GlobalObjects["Site"].Target;
      Logger = (SolsaVelLog)Context.GlobalObjects["Logger"].Target;

      this.JobName = Context.JobDetail.Name;
      this.JobDescription = Context.JobDetail.Description;
      this.JobInstanceID = Context.JobInstanceID;

      this.DataRootDirectory = this.GetDataRootDirectory(this.Site, Context.JobDetail.JobParameters);

      // Get the job parameters
      JobPQDifParameters jobPQDifParameters = Context.JobDetail.JobParameters as JobPQDifParameters;

      //Set the ComponentList
      this._ComponentsList = jobPQDifParameters.Components;

      // Get the notification info
      this.Info = this.GetNotificationInfo(jobPQDifParameters);

      // Allow disabling of PQView compatibility
      this._PQViewCompatibility = jobPQDifParameters.PQViewCompatibility;

      // Get the job occurrence time frame and calculate the effective time span
      var jobOccurrenceTime = Context.ScheduledFireTimeUtc.Value;
      // The scheduled fire time and the time frame give the export window through
      // CalculateEffectiveTimeSpan. Without a time frame, the job is recorded as misconfigured and
      // aborted.
      var timeFrame = Context.JobDetail.JobParameters.TimeFrameDetails;
      if (timeFrame == null)
      {
        string errorMessage = "TimeFrameDetails not defined.";
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "TimeFrameDetails", errorMessage, this.DAL);
        this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
        throw new InvalidOperationException(errorMessage);
      }

      JobUtils.CalculateEffectiveTimeSpan(timeFrame, jobOccurrenceTime, out this._StartTime, out this._EndTime);

      this._TimeToWaitForDataOnNodes = TimeSpan.Zero;

      // Any defined time frame type turns waiting on with the two-hour limit. An Undefined type
      // leaves the wait at zero and skips the wait step in OnExecute.
      this._WaitUntillNodesHaveData = timeFrame.TimeFrameType != TimeFrameDefinition.TimeFrameTypeEnum.Undefined;

      if (this._WaitUntillNodesHaveData)
      {
        this._TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED;
      }

      // Get DataContext
      this._DataContext = this.RetrieveDataContext(Context);

      // Get Templates collection
      this._Templates = this.RetrieveAssociatedTemplates(Context);

      // Get FilePrefix
      this._FilePrefix = jobPQDifParameters.Prefix;

      // Calculate Filename
      this._FileName = this.GetFileName(this._FilePrefix, this._StartTime, this._EndTime, -1);

      // Calculate FilePath
      this._FilePath = this.GetFilePath(this.DataRootDirectory, this._FilePrefix);

      // A value of 0.1 marks configuration as done; CheckConfiguration raises it further.
      Progress = 0.1;
    }

    /// <summary>
    /// Event-triggered entry point. The window is the triggering event's own start and end, and
    /// waiting is always on with the 30-minute limit. The data context is forced to EventsOnly, and
    /// templates come with the trigger instead of from the database. The file name stem carries the
    /// event code rather than an end time.
    /// </summary>
    public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext Context)
    {
      Status = JobStatus.Initializing;

      this.EventContext = Context;

      this.DAL = (FENROBEX.DAL.IDAL)Context.GlobalObjects["DAL"].Target;
      this.Site = (FENROBEXSite)Context.GlobalObjects["Site"].Target;

      this.JobName = Context.JobDetails.JobName;
      this.JobDescription = Context.JobDetails.Description;
      this.JobInstanceID = Context.JobInstanceID;

      JobPQDifParameters jobParams = Context.JobDetails.JobParameters as JobPQDifParameters;
      this.DataRootDirectory = this.GetDataRootDirectory(this.Site, jobParams);

      // Get the triggering event
      this._Event = this.RetrieveTriggeringEvent(Context.TriggeredEventInfo.EventID, Context.TriggeredEventInfo.SourceComponentName);
      // BaseEvent exposes the same event to the base job, while _Event is the copy OnExecute and
      // LoadEventsFromNodes read.
      this.BaseEvent = this._Event;

      //Set the StartTime and EndTime of the Job
      this._StartTime = this._Event.StartTime;
      this._EndTime = this._Event.EndTime;

      this._TimeToWaitForDataOnNodes = TimeSpan.Zero;

      // Always true on this path, so the branch below always sets the event-triggered wait.
      this._WaitUntillNodesHaveData = true;

      if (this._WaitUntillNodesHaveData)
      {
        this._TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED;
      }
      // With this fixed context, GetWholeTimePeriodDataFromNode returns null, and
      // LoadEventsFromNodes yields only the triggering event for each template.
      this._DataContext = DataContextEnum.EventsOnly;

      // Get Templates collection
      this._Templates = Context.TriggeredEventInfo.Templates;

      // Set the PQView Compatibility
      this._PQViewCompatibility = jobParams.PQViewCompatibility;

      // Get the notification info
      this.Info = this.GetNotificationInfo(jobParams);

      this._ComponentsList = jobParams.Components;

      // Get FilePrefix
      this._FilePrefix = jobParams.Prefix;

      // Calculate Filename
      this._FileName = this.GetFileName(this._FilePrefix, this._Event.StartTime, this._Event.EndTime, (int)this._Event.Code);

      // Calculate FilePath
      this._FilePath = this.GetFilePath(this.DataRootDirectory, this._FilePrefix);

      Progress = 0.1;
    }

    /// <summary>
    /// Runs the export: one pass per template and, inside it, one file per component. A cancel
    /// request is checked at many points and returns at once, which can leave a .pqd_ file behind.
    /// An exception anywhere in a template pass is caught at the bottom, recorded and flagged, and
    /// the loop moves on to the next template. The remaining components of the failed template are
    /// skipped.
    /// </summary>
    protected override void OnExecute()
    {
      if (this.IsCanceled)
      {
        return;
      }

      this.CheckConfiguration();

      //Total progress value remaining to complete the task
      double progressUnitTick;
      // Progress left to hand out. For example, with Progress at 0.25 and _EventsFromDB false,
      // 0.75 remains.
      if (this._EventsFromDB)
      {
        progressUnitTick = 0.8 - Progress;
      }
      else
      {
        progressUnitTick = 1.0 - Progress;
      }

      // Splits the remainder per template: 0.75 over three templates gives 0.25 each. An empty
      // template list leaves the value as it is, and the loop body never runs.
      if (this._Templates.Count > 0)
        progressUnitTick = progressUnitTick / this._Templates.Count;

      foreach (var EventTemplate in this._Templates)
      {
        try
        {
          if (this.IsCanceled)
          {
            return;
          }

          Status = JobStatus.Working_Processing;

          // In the EventsOnly context, each template's margins reshape the window around the
          // triggering event before the wait and the reads.
          if (this._DataContext == DataContextEnum.EventsOnly)
          {
            this.CalculateTimePeriod(EventTemplate, this._Event, out this._StartTime, out this._EndTime);
          }

          // Check if component has data
          if (this._WaitUntillNodesHaveData)
          {
            this.WaitForDataInComponents(this._TimeToWaitForDataOnNodes, new TimePeriod(this._StartTime, this._EndTime), this._ComponentsList);
          }

          // One exporter instance serves every component file of this template pass.
          PQDifExport PQDif = new PQDifExport(this.Logger);

          // The tick is divided again on every template pass. Starting from 0.25 with two
          // components, the first pass adds 0.125 per file and the second pass 0.0625.
          if (this._ComponentsList.Count > 0)
            progressUnitTick = progressUnitTick / this._ComponentsList.Count;

          //This is default value. Will change the number to overwrite specific parameter to retrieve number of points from the nodes
          int NumberOfPoints = this.GetNumberOfPoints(this._StartTime, this._EndTime, EventTemplate);

          foreach (string PhysicalName in this._ComponentsList)
          {
            if (this.IsCanceled)
            {
              return;
            }

            Status = JobStatus.Working_RetrievingData;

            // Create the file in the target directory with ".pqd_" suffix
            string FileFullName = this.CreateFileName(PhysicalName, false);

            // An empty file is created first under the temporary .pqd_ extension to take the name.
            // While that name exists, GetNextFileFullName is applied until a free one is found.
            // Any failure throws, ending this template's pass through the outer catch.
            try
            {
              while (File.Exists(FileFullName) == true)
              {
                FileFullName = Server.Common.IO.File.GetNextFileFullName(FileFullName);
              }

              FileStream FS = new FileStream(FileFullName, FileMode.Create);
              FS.Close();
            }
            catch
            {
              this.Logger.Report(LogType.Error, "Fail to create the file", SolsaVelLog.TagList(LogTag.PROG), "system");
              JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Fail to create the file", this.DAL);
              this.HasError = true;
              throw new Exception("Fail to create the file");
            }

            Status = JobStatus.Working_Processing;

            //Load window events from node, or load whole data from node
            GraphResponse PQDif_GraphResponse = this.GetWholeTimePeriodDataFromNode(this._DataContext, this._StartTime, this._EndTime, PhysicalName, NumberOfPoints, EventTemplate.Parameters);

            if (this.IsCanceled)
            {
              return;
            }

            // Null comes back both when the node read failed and whenever the context is
            // EventsOnly. On the event-triggered path, the error below is therefore logged for
            // every component.
            if (PQDif_GraphResponse != null)
            {
              Status = JobStatus.Working_WritingFile;

              // Export to the correct file
              PQDif.ExportToPQDif(new PQDifExportSettings(FileFullName, false, PQDif_GraphResponse, this._PQViewCompatibility));

              PQDif_GraphResponse = null;
            }
            else
            {
              this.Logger.Report(LogType.Error, "PQDIFGeneratorJob.Failed to get data for whole time period", SolsaVelLog.TagList(LogTag.PROG), "system");
            }

            if (this.IsCanceled)
            {
              return;
            }

            Status = JobStatus.Working_Processing;

            //Notification events load
            List<EventBase> events = this.LoadEventsFromNodes(this._DataContext, this._StartTime, this._EndTime, EventTemplate, this._ComponentsList);

            // Waveform channels used for every event window of this template, whichever node
            // reported the event.
            List<string> waveFormNameList = this.RetrieveWaveFormParameters(EventTemplate);

            // Events come from every listed component, not only PhysicalName, yet each event's
            // window is read from PhysicalName. A failed read is logged and skipped without
            // setting HasError.
            foreach (EventBase PQD_Event in events)
            {
              if (this.IsCanceled)
              {
                return;
              }

              Status = JobStatus.Working_RetrievingData;

              // The window runs from the event start minus the pre-margin to the start plus the
              // post-margin. The point count is chosen from the template's resolution for that
              // span.
              this.CalculateTimePeriod(EventTemplate, PQD_Event, out DateTime EventStartTime, out DateTime EventEndTime);

              PQDif_GraphResponse = this.GetDataFromNode(EventStartTime, EventEndTime, this.GetNumberOfPoints(EventStartTime, EventEndTime, EventTemplate), waveFormNameList, PhysicalName);

              if (PQDif_GraphResponse == null)
              {
                string errorMessage = "Could not get data for event from node " + PhysicalName + ". Continuing to other events.";
                this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
              }
              else
              {
                if (this.IsCanceled)
                {
                  return;
                }

                Status = JobStatus.Working_WritingFile;

                // The file reserved above normally exists, so event data is exported with the
                // existing-file flag set to true.
                bool FileExists = false;
                if (File.Exists(FileFullName))
                {
                  FileExists = true;
                }

                PQDif.ExportToPQDif(new PQDifExportSettings(FileFullName, FileExists, PQDif_GraphResponse, true, PQD_Event, this._PQViewCompatibility));
              }
            }

            // Create a complete Filename and rename the file extention back to "pqd"
            string FileFullNamePQD = "";
            // Rename the file from pqd_ to .pqd
            try
            {
              // Only the data root is ensured here; the prefix subfolder was already created by
              // GetFilePath during Configure.
              if (!Directory.Exists(this.DataRootDirectory))
              {
                Directory.CreateDirectory(this.DataRootDirectory);
              }

              FileFullNamePQD = this.CreateFileName(PhysicalName, true);
              // The final .pqd name always passes through GetNextFileFullName once, without the
              // existence loop used for the temporary name.
              FileFullNamePQD = Server.Common.IO.File.GetNextFileFullName(FileFullNamePQD);

              // The maximum filename size is limited to 260.
              // the target folder (for example: "c:/AldeNor/SiteData/PQDIF/") should be used 
              // to determine the name limitation, therefore the filename may be limited to 210.
              if ((FileFullNamePQD.Length) > 260)
              {
                // An over-long name skips the rename. The component's .pqd_ file stays, no
                // attachment is added and progress is not advanced, and continue moves on to the
                // next component.
                this.Logger.Report(LogType.Error, "Name is too long :  " + FileFullNamePQD, SolsaVelLog.TagList(LogTag.PROG), "system");
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Name is too long :  " + FileFullNamePQD, this.DAL);
                this.HasError = true;
                continue;
              }

              // Move swaps the temporary name for the final one. The write-file job event is
              // recorded only after it succeeds.
              File.Move(FileFullName, FileFullNamePQD);
              JobUtils.AddJobEvent_WriteFile(this.JobName, this.JobDescription, this.JobInstanceID, FileFullNamePQD, this.DAL);

              string logMessage = "PQDIF file '" + FileFullNamePQD + "' was created successfully";
              this.Logger.Report(LogType.Info, logMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
            }
            catch (FileNotFoundException fnfEx)
            {
              // A missing temporary file becomes a JobNoDataException. Like the general case
              // below, it is caught by the template-level catch, which ends this template's pass.
              string notCreatedMessage = "PQDIF file was not created";
              this.Logger.Report(LogType.Error, notCreatedMessage, SolsaVelLog.TagList(LogTag.PROG), fnfEx, "system");
              this.HasError = true;
              throw new JobNoDataException(notCreatedMessage, fnfEx);
            }
            catch (Exception ex)
            {
              string errorMessage = "PQDIF file was created but it's extention could not be changed to 'pqd'";
              JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, errorMessage + " " + ex.Message, this.DAL);
              this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), ex, "system");
              this.HasError = true;
              throw new GeneralJobExecutionException(ExecutionContext, errorMessage, ex);
            }

            // Only files that were renamed are attached and counted toward progress.
            this.AddAttachmentToNotification(FileFullNamePQD, AttachmentType.PQDIF);

            Progress += progressUnitTick;
          }
        }
        catch (Exception ex)
        {
          // Template-level catch. Every exception raised in the pass lands here and is recorded,
          // then the next template starts.
          JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, ex.Message, this.DAL);
          this.Logger.Report(LogType.Error, ex.Message, SolsaVelLog.TagList(LogTag.PROG), ex, "system");
          this.HasError = true;
        }
      }
    }

    /// <summary>
    /// Builds the full path for one node's file. It joins the stem, "_N", and four characters taken
    /// from index 8 of the part after the last backslash, then adds .pqd when complete or .pqd_
    /// while the file is being written. For example, "abcdefgh1234xyz" gives stem plus "_N1234". A
    /// segment shorter than 12 characters makes Substring throw ArgumentOutOfRangeException, which
    /// OnExecute's template-level catch records.
    /// </summary>
    private string CreateFileName(string PhysicalName, bool IsFileIsComplete)
    {
      string TempFileName = PhysicalName;

      if (TempFileName.Contains('\\')) // extract only the IP address...
      {
        int TempIndex = TempFileName.LastIndexOf("\\");
        TempFileName = TempFileName.Substring(TempIndex + 1, TempFileName.Length - TempIndex - 1);
      }

      string FileName = this._FileName + "_N" + TempFileName.Substring(8, 4);
      string TempPath = "";

      if (IsFileIsComplete)
      {
        TempPath = Path.Combine(this._FilePath, FileName + ".pqd");
      }
      else
      {
        TempPath = Path.Combine(this._FilePath, FileName + ".pqd_");
      }
      return TempPath;
    }

    /// <summary>
    /// It uses the defined start and end time for the event, using the margins for all templates
    /// doesn't look like the results of use case - view for example as it uses the time from the triggering event
    /// </summary>
    /// <param name="EventTemplate">
    /// The template being exported to pqdif
    /// </param>
    /// <param name="Event">
    /// The associated event
    /// </param>
    /// <param name="StartTime">
    /// The start time of the event
    /// </param>
    /// <param name="EndTime">
    /// The end time of the event
    /// </param>
    private void CalculateTimePeriod(EventTemplate EventTemplate, EventBase Event, out DateTime StartTime, out DateTime EndTime)
    {
      // Margins below 50 ms are raised to 50 ms. Both ends are measured from Event.StartTime, so
      // the event's end time is not used. With PreMargin 200 ms and PostMargin 1 s, an event
      // starting at T gives T minus 200 ms to T plus 1 s.
      TimeSpan preMargin = EventTemplate.PreMargin < MINIMUM_MARGIN ? MINIMUM_MARGIN : EventTemplate.PreMargin;
      TimeSpan postMargin = EventTemplate.PostMargin < MINIMUM_MARGIN ? MINIMUM_MARGIN : EventTemplate.PostMargin;
      StartTime = Event.StartTime.Add(-preMargin);
      EndTime = Event.StartTime.Add(postMargin);
    }

    /// <summary>
    /// Retrieves the WaveForm parameters from the template being processed
    /// if none are specified takes all results except for digital inputs
    /// </summary>
    /// <param name="EventTemplate"></param>
    /// <returns></returns>
    private List<string> RetrieveWaveFormParameters(EventTemplate EventTemplate)
    {
      // Keeps the template parameters whose names start with WAVE, so digital inputs and other
      // channels are dropped. If none match, the fourteen voltage and current waveform names below
      // are used instead.
      List<string> waveFormNameList = (from param in EventTemplate.Parameters
                                       where param.StartsWith(@"WAVE")
                                       select param).ToList();

      if (waveFormNameList.Count == 0)
      {
        waveFormNameList.Add("WAVE_V1");
        waveFormNameList.Add("WAVE_V2");
        waveFormNameList.Add("WAVE_V3");
        waveFormNameList.Add("WAVE_VN");
        waveFormNameList.Add("WAVE_V12");
        waveFormNameList.Add("WAVE_V23");
        waveFormNameList.Add("WAVE_V31");
        waveFormNameList.Add("WAVE_I1");
        waveFormNameList.Add("WAVE_I2");
        waveFormNameList.Add("WAVE_I3");
        waveFormNameList.Add("WAVE_IN");
        waveFormNameList.Add("WAVE_I12");
        waveFormNameList.Add("WAVE_I23");
        waveFormNameList.Add("WAVE_I31");
      }
      return waveFormNameList;
    }

    /// <summary>
    /// Loads events from components
    /// </summary>
    /// <param name="DataContext">
    /// A choice of 
    /// The whole time frame
    /// Just the events data source
    /// Events with the whole time frame
    /// </param>
    /// <param name="StartTime">
    /// Beginning of the event
    /// </param>
    /// <param name="EndTime">
    /// The end of the event
    /// </param>
    /// <param name="EventTemplate">
    /// The selected template
    /// </param>
    /// <param name="Components">
    /// A list of components
    /// </param>
    /// <returns>
    /// A list of events
    /// </returns>
    private List<EventBase> LoadEventsFromNodes(DataContextEnum DataContext, DateTime StartTime, DateTime EndTime, EventTemplate EventTemplate, List<string> Components)
    {
      // WholeTimePeriod returns an empty list, so no event sections are written. EventsOnly
      // returns just the triggering event without querying nodes. Any other context queries every
      // component with the same request.
      List<EventBase> events = new List<EventBase>();
      if (DataContext == DataContextEnum.WholeTimePeriod)
      {
        return events;
      }

      if (DataContext == DataContextEnum.EventsOnly)
      {
        events.Add(this._Event);
        return events;
      }

      // One request is shared by all nodes: the template's event codes, the window, the
      // source-channel filter, the 5000 cap and ascending start-time order. Nodes whose query
      // fails or returns nothing add no events, so the result can be empty.
      EventRequest eventsRequest = new EventRequest(Guid.Empty) { };
      eventsRequest.Codes.AddRange(EventTemplate.Events);
      eventsRequest.StartTime = StartTime;
      eventsRequest.EndTime = EndTime;
      eventsRequest.Filter = EventRequest.EventsFilterEnum.SourceChannelOnly;
      eventsRequest.MaxNumberOfEvents = MAX_NUMBER_OF_EVENTS;
      eventsRequest.PrimarySortField = EventRequest.EventSortField.StartTime;
      eventsRequest.PrimarySortDirection = EventRequest.SortDirection.Ascending;

      foreach (string physicalName in Components)
      {
        IPQSNode Node = this.RetrieveTriggeringNode(physicalName);
        List<EventBase> nodeEvents = RetrieveNodeEventsList(Node, eventsRequest, physicalName);
        if (nodeEvents != null)
        {
          events.AddRange(nodeEvents);
        }
      }

      return events;
    }

    private List<EventBase> RetrieveNodeEventsList(IPQSNode node, EventRequest EventRequest, string NodePhysicalName)
    {
      List<EventBase> events;

      // Returns the node's events tagged with the physical name in SourceComponentID, or null. A
      // null answer is logged at debug level and recorded as missing data without setting
      // HasError. An exception is logged as an error and does set HasError.
      try
      {
        events = node.GetEvents(EventRequest);
        string msg;
        if (events != null)
        {
          events.ForEach(ev => { ev.SourceComponentID = NodePhysicalName; });
          return events.Cast<EventBase>().ToList();
        }
        else
        {
          msg = string.Format("No events exists for node {0} in relevant time span", NodePhysicalName);
          this.Logger.Report(LogType.Debug, msg, SolsaVelLog.TagList(LogTag.PROG), "system");
          JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(this.JobName, this.JobDescription, this.JobInstanceID, NodePhysicalName, 0, msg, this.DAL);
        }
      }
      catch
      {
        string msg = string.Format("Could not retrive events from '{0}'.", NodePhysicalName);
        this.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.PROG), "system");
        JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, NodePhysicalName, msg, this.DAL);
        this.HasError = true;
        return null;
      }
      return null;
    }

    /// <summary>
    /// Returns the whole time frame from a node
    /// </summary>
    /// <param name="DataContext">
    /// A choice of 
    /// a) whole time frame
    /// b) just the events data source
    /// c) events with the whole time frame 
    /// </param>
    /// <param name="StartTime">
    /// Beginning of the time frame
    /// </param>
    /// <param name="EndTime">
    /// The end of the time frame
    /// </param>
    /// <param name="EventTemplate">
    /// The selected template
    /// </param>
    /// <param name="PhysicalName">
    /// The components physical name
    /// </param>
    /// <returns>
    /// The graph
    /// </returns>
    private XmlDocument LoadWholeTimePeriodFromNode(DataContextEnum DataContext, DateTime StartTime, DateTime EndTime,
      EventTemplate EventTemplate, string PhysicalName)
    {
      // XML form of GetWholeTimePeriodDataFromNode. For the two whole-period contexts, it derives
      // the point count from the template and reads the graphs as an XmlDocument; for any other
      // context, it returns null.
      switch (DataContext)
      {
        case DataContextEnum.WholeTimePeriod:
        case DataContextEnum.WholeTimePeriodAndEvents:
          int numberOfPoints = this.GetNumberOfPoints(StartTime, EndTime, EventTemplate);
          XmlDocument graph_PQDif_WholeTimePeriod = this.GetGraphsFromNode(StartTime, EndTime, numberOfPoints,
            EventTemplate.Parameters, PhysicalName);

          if (graph_PQDif_WholeTimePeriod == null)
          {
            // error was already added
            string errorMessage = "Could not get data from node " + PhysicalName + ". Continuing creating PQDIF for other nodes.";
            this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
          }

          return graph_PQDif_WholeTimePeriod;
      }
      return null;
    }

    private GraphResponse GetWholeTimePeriodDataFromNode(DataContextEnum DataContext, DateTime StartTime, DateTime EndTime, string PhysicalName, int NumberOfPoints, List<string> parameters)
    {
      // For WholeTimePeriod and WholeTimePeriodAndEvents, it returns GetDataFromNode's result for
      // the whole window and logs again when that is null. For any other context, including
      // EventsOnly, it returns null without reading.
      switch (DataContext)
      {
        case DataContextEnum.WholeTimePeriod:
        case DataContextEnum.WholeTimePeriodAndEvents:
          GraphResponse graph_PQDif_WholeTimePeriod = this.GetDataFromNode(StartTime, EndTime, NumberOfPoints,
            parameters, PhysicalName);

          if (graph_PQDif_WholeTimePeriod == null)
          {
            // error was already added
            string errorMessage = "Could not get data from node " + PhysicalName + ". Continuing creating PQDIF for other nodes.";
            this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
          }

          return graph_PQDif_WholeTimePeriod;
      }
      return null;
    }

    /// <summary>
    /// Retrieves graph xml from node, but errors are handled on higher level (will return even if error occured)
    /// </summary>
    /// <param name="StartTime"></param>
    /// <param name="EndTime"></param>
    /// <param name="NumberOfPoints"></param>
    /// <param name="Parameters"></param>
    /// <param name="PhysicalName"></param>
    /// <returns></returns>
    private XmlDocument GetGraphsFromNode(DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<string> Parameters, string PhysicalName)
    {
      // Reads the graph, writes it as PQDIF XML into a StringBuilder, and parses that string back
      // into an XmlDocument.
      GraphResponse graph = this.GetDataFromNode(StartTime, EndTime, NumberOfPoints, Parameters, PhysicalName);

      #region Read Graph Input to XmlDocument

      StringBuilder Sb = new StringBuilder();
      XmlWriterSettings XmlSettings = new XmlWriterSettings();
      XmlSettings.Encoding = System.Text.Encoding.UTF8;
      // Fragment conformance lets the writer emit content without an XML declaration or a
      // single-root check. LoadXml below still demands one root; a parse error is recorded as a
      // data error and returns null.
      XmlSettings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;

      using (XmlWriter writer = XmlWriter.Create(Sb, XmlSettings))
      {
        graph.ToPQDIFXML(writer);
      } //using (XmlWriter writer = XmlWriter.Create(Sb, XmlSettings))

      XmlDocument doc = new XmlDocument();
      // With no resolver, LoadXml does not fetch external entities or DTDs.
      doc.XmlResolver = null;
      string xmlStr;
      try
      {
        xmlStr = Sb.ToString();

        doc.LoadXml(xmlStr);

        return doc;
      }
      catch (System.Xml.XmlException ex)
      {
        string errorMessage = string.Format("Could not evaluate data from node {0}.", PhysicalName);
        JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, PhysicalName, errorMessage + " " + ex.Message, this.DAL);
        this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), ex, "system");
        this.HasError = true;
        return null;
      }
      #endregion Read Graph Input to XmlDocument
    }

    /// <summary>
    /// Get the number of points
    /// </summary>
    /// <param name="StartTime"></param>
    /// <param name="EndTime"></param>
    /// <param name="EventTemplate"></param>
    /// <returns></returns>
    private int GetNumberOfPoints(DateTime StartTime, DateTime EndTime, EventTemplate EventTemplate)
    {
      // The template counts as high resolution once any parameter matches a waveform or
      // digital-input name in the list, and the loop stops at the first match. A template with
      // only unlisted parameters uses LowResolution; adding WAVE_I1 switches it to HighResolution.
      // JobUtils.GetNumberOfPoints then derives the count from the window and the chosen
      // resolution.
      bool highResolution = false;
      foreach (var param in EventTemplate.Parameters)
      {
        switch (param)
        {
          case "WAVE_V1":
          case "WAVE_V2":
          case "WAVE_V3":
          case "WAVE_VN":
          case "WAVE_V12":
          case "WAVE_V23":
          case "WAVE_V31":
          case "WAVE_I1":
          case "WAVE_I2":
          case "WAVE_I3":
          case "WAVE_IN":
          case "WAVE_I5":
          case "WAVE_I12":
          case "WAVE_I23":
          case "WAVE_I31":
          case "IO_DIGITALINPUT_0":
          case "IO_DIGITALINPUT_1":
          case "IO_DIGITALINPUT_2":
          case "IO_DIGITALINPUT_3":
          case "IO_DIGITALINPUT_4":
          case "IO_DIGITALINPUT_5":
          case "IO_DIGITALINPUT_6":
          case "IO_DIGITALINPUT_7":
          case "IO_DIGITALINPUT_8":
          case "IO_DIGITALINPUT_9":
          case "IO_DIGITALINPUT_10":
          case "IO_DIGITALINPUT_11":
          case "IO_DIGITALINPUT_12":
          case "IO_DIGITALINPUT_13":
          case "IO_DIGITALINPUT_14":
          case "IO_DIGITALINPUT_15":
            highResolution = true;
            break;
          default:
            break;
        }
        if (highResolution)
          break;
      }
      if (highResolution)
        return JobUtils.GetNumberOfPoints(StartTime, EndTime, EventTemplate.HighResolution);
      return JobUtils.GetNumberOfPoints(StartTime, EndTime, EventTemplate.LowResolution);
    }

    /// <summary>
    /// Waits for time until percent of seconds reaches required ammount either until time is up
    /// </summary>
    /// <param name="TimeToWaitForDataOnNodes"></param>
    /// <param name="timePeriod"></param>
    /// <param name="ComponentsList"></param>
    private void WaitForDataInComponents(TimeSpan TimeToWaitForDataOnNodes, TimePeriod timePeriod, List<string> ComponentsList)
    {
      // The checker blocks until the listed nodes hold at least 90 percent of the window as binary
      // data or the time limit passes. It then exposes which nodes were unreachable, had no data,
      // or had some. The using block disposes it after the reporting below.
      using (NodesDataChecker NodeDataChecker = new NodesDataChecker(timePeriod.StartTime, timePeriod.EndTime, ComponentsList, Site._Components))
      {
        NodeDataChecker.WaitUntillNodesHaveBinaryData(MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE, TimeToWaitForDataOnNodes);

        // Unreachable and empty nodes are only recorded and logged as warnings. The caller still
        // tries every component afterwards.
        foreach (var unreachableComponent in NodeDataChecker.UnreachableComponents)
        {
          string errorMessage = string.Format("Component '{0}' is not reachable", unreachableComponent);
          JobUtils.AddJobErrorEvent_ComponentNotAvailable(this.JobName, this.JobDescription, this.JobInstanceID, unreachableComponent, errorMessage, this.DAL);
          this.Logger.Report(LogType.Warning, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
        }
        foreach (var componentWithNoData in NodeDataChecker.ComponentsWithNoBinaryData)
        {
          string errorMessage = "Data missing in component '" + componentWithNoData + "'";
          JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(this.JobName, this.JobDescription, this.JobInstanceID, componentWithNoData, 0, errorMessage, this.DAL);
          this.Logger.Report(LogType.Warning, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
        }

        // No node having data does not stop anything here: the method returns either way and the
        // caller proceeds with the export.
        if (NodeDataChecker.ComponentsWithBinaryData.Count == 0)
        {
          string logMessage = "Non of the components contain enough data. COMTRADE file will not be created.";
          this.Logger.Report(LogType.Warning, logMessage, SolsaVelLog.TagList(LogTag.PROG), "system");

          if (this.IsCanceled)
          {
            return;
          }
        }

        // Report missing data from nodes, and continue
        foreach (var componentData in NodeDataChecker.ComponentsWithBinaryData)
        {
          // Coverage below 1.0 is recorded with its fraction, for example 0.95 for a node holding
          // 95 percent of the window.
          if (componentData.Value < 1.0)
            JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(this.JobName, this.JobDescription, this.JobInstanceID, componentData.Key, componentData.Value, "Only part of the data exists. Creating COMTRADE for existing data", this.DAL);
        }
      }
    }

    /// <summary>
    /// Retrieves the data from the node while reporting any errors
    /// </summary>
    /// <param name="StartTime"></param>
    /// <param name="EndTime"></param>
    /// <param name="NumberOfPoints"></param>
    /// <param name="Parameters"></param>
    /// <param name="PhysicalName"></param>
    /// <returns></returns>
    private GraphResponse GetDataFromNode(DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<string> Parameters, string PhysicalName)
    {
      // Builds a graph request for this single node, addressed from this job's component. It sends
      // the request at high priority through the site's request manager.
      FENROBEXRequest Fenrobex_Get_Graphs_Request = JobUtils.GetGraphsRequestFromNode(StartTime,
        EndTime,
        NumberOfPoints,
        Parameters,
        new List<string>(1) { PhysicalName },
        this.ComponentPhysicalName);
      Fenrobex_Get_Graphs_Request.Priority = FENROBEXRequest.RequestPriority.High;

      FENROBEXResponse fenrobexResponse;
      // An exception from the request manager is recorded and flagged with HasError, and null is
      // returned.
      try
      {
        fenrobexResponse = Site._RequestManager.HandleRequest(Fenrobex_Get_Graphs_Request);
      }
      catch (Exception e)
      {
        string errorMessage = "Could not retrive data from node " + PhysicalName;
        JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, PhysicalName, errorMessage + " " + e.Message, this.DAL);
        this.Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.PROG), e, "system");
        this.HasError = true;
        return null;
      }
      Fenrobex_Get_Graphs_Request = null;
      // An empty response is logged as a warning and recorded as missing data, but it does not set
      // HasError.
      if (fenrobexResponse.ResponseItems.Count == 0)
      {
        string errorMessage = "Node data is missing in node " + PhysicalName;
        JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(this.JobName, this.JobDescription, this.JobInstanceID, PhysicalName, 0, errorMessage, this.DAL);
        this.Logger.Report(LogType.Warning, errorMessage, SolsaVelLog.TagList(LogTag.PROG), "system");
        return null;
      }

      // Only the first response item is used. The as cast gives null if its data is not a
      // GraphResponse.
      ResponseItem responseItem = fenrobexResponse.ResponseItems[0];
      GraphResponse graphResponse = responseItem.ResponseData as GraphResponse;

      return graphResponse;
    }

    /// <summary>
    /// Returns the data file path
    /// <remarks>
    /// There can be an array of paths
    /// </remarks>
    /// </summary>
    /// <param name="DataRootDirectory"></param>
    /// <param name="FilePrefix"></param>
    /// <returns></returns>
    private string GetFilePath(string DataRootDirectory, string FilePrefix)
    {
      // The export folder is the data root plus the prefix. It is created here, during Configure,
      // so a failure aborts configuration with a GeneralJobExecutionException.
      var filePath = Path.Combine(DataRootDirectory, FilePrefix);

      if (!Directory.Exists(filePath))
      {
        try
        {
          Directory.CreateDirectory(filePath);
        }
        catch (Exception ex)
        {
          string msg = "Could not create directory '" + filePath + "'. PQDIF job will not continue.";
          this.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.PROG), ex, "system");
          JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, msg + " " + ex.Message, this.DAL);
          this.HasError = true;
          throw new GeneralJobExecutionException(ExecutionContext, msg, ex);
        }
      }
      return filePath;
    }

    private string GetFileName(string FilePrefix, DateTime StartTime, DateTime EndTime, int eventCode)
    {
      // The name is the prefix, the start time and an underscore, followed by either "_Ev" and the
      // event code or the end time. FFFFFFF drops trailing zero fraction digits, so a whole-second
      // start stops at the seconds. An event code of 7 gives prefix, start, "__Ev7". The scheduled
      // path passes -1, and any code of zero or less falls back to the end time.
      StringBuilder sb = new StringBuilder();
      sb.Append(FilePrefix);
      sb.Append(StartTime.ToString("yyyyMMdd_HHmmssFFFFFFF", CultureInfo.InvariantCulture));
      sb.Append("_");
      if (eventCode > 0)
        sb.AppendFormat("_Ev{0}", eventCode);
      else
        sb.Append(EndTime.ToString("yyyyMMdd_HHmmssFFFFFFF", CultureInfo.InvariantCulture));

      return sb.ToString();
    }

    /// <summary>
    /// Retrieves list of templates from database, verifies that at least one exists
    /// Must only be performed after code has reset
    /// </summary>
    /// <param name="Context"></param>
    /// <returns></returns>
    private List<EventTemplate> RetrieveAssociatedTemplates(FENROBEX.Scheduler.JobExecutionContext Context)
    {
      // Template IDs come from the job parameters, and each is looked up in the database. Missing
      // IDs are recorded and flag HasError but do not stop loading. With IDs 3, 4 and 9 where 4 is
      // absent, the job runs with two templates. It throws only when the ID list is empty or none
      // of the IDs are found.
      JobParametersBase jobParams = Context.JobDetail.JobParameters;

      List<int> templateIDs = jobParams.Templates;
      if (templateIDs.Count == 0)
      {
        // shouldn't get here but just to make sure
        string message = "No templates were specified in the Templates collection";
        this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG), "system");
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "Templates", message, this.DAL);
        throw new InvalidOperationException(message);
      }

      List<EventTemplate> templates = new List<EventTemplate>(templateIDs.Count);

      foreach (var templatID in templateIDs)
      {
        // Verify the Template Exist
        EventTemplate template = this.DAL.EventsTemplates.GetTemplate(templatID);

        if (template != null)
        {
          templates.Add(template);
        }
        else
        {
          string message = string.Format("Template {0} not found", templatID);
          this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG), "system");
          JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "Templates", message, this.DAL);
          this.HasError = true;
        }
      }

      if (templates.Count == 0)
      {
        string message = "None of the templates specified were found in the database";
        this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG), "system");
        throw new InvalidOperationException(message);
      }

      return templates;
    }

    /// <summary>
    /// Retrieves the DataContext
    /// Verifies that it exists in the database, and is supported
    /// Returns an enum
    /// </summary>
    /// <param name="Context"></param>
    /// <returns>
    /// An enum of types
    /// </returns>
    private DataContextEnum RetrieveDataContext(FENROBEX.Scheduler.JobExecutionContext Context)
    {
      // The parameter is a name string. Enum.IsDefined with a string matches member names exactly,
      // so a different letter case or a numeric string such as "1" is rejected before Enum.Parse
      // runs.
      var dataContext = Context.JobDetail.JobParameters.DataContext;
      if (string.IsNullOrEmpty(dataContext))
      {
        string message = "DataContext not defined. DataContext can have to following values: WholeTimePeriod / EventsOnly";
        this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG), "system");
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "DataContext", message, this.DAL);
        throw new GeneralJobExecutionException(ExecutionContext, message);
      }

      if (!Enum.IsDefined(typeof(DataContextEnum), dataContext))
      {
        string message = "DataContext '" + dataContext + "' not supported";
        JobUtils.AddJobErrorEvent_JobConfigurationError(this.JobName, this.JobInstanceID, this.JobDescription, "DataContext", message, this.DAL);
        this.Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.PROG), "system");
        throw new InvalidOperationException(message);
      }

      return (DataContextEnum)Enum.Parse(typeof(DataContextEnum), dataContext);
    }

    #region IEventTriggeredJob Members

    /// <summary>
    /// Both interfaces map Execute and Interrupt to the same base members, so the run is identical
    /// however the job was started. Only the Configure overload called beforehand differs.
    /// </summary>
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
