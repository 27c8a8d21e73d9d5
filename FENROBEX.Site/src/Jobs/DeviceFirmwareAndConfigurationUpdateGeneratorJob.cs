/*
 * Runs a device update job that, for each listed component, reads the component's newest
 * configuration file over FTP and takes its version. It then optionally uploads a firmware image
 * and a configuration, polling the device after each upload to confirm the change. One of the two
 * Configure overloads, scheduler or event-triggered, must run first, because they fill the DAL,
 * site, logger, component list, time frame, firmware and configuration fields that OnExecute
 * reads. OnExecute retries each upload a bounded number of times with fixed sleeps, records each
 * component's outcome in _Result and exports the results as a PDF report. GetNodeInformation
 * overwrites the shared _UploadPath and _ConfigurationPath fields for each component before the
 * FTP helpers use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.Common.Network.FTP;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Xml;
using FENROBEX.Server.Common.IO;
using System.IO;
using System.Xml;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Site.Common.Reports.UpgradeAndUpdate;
using FENROBEX.Site.Common.CommonObjects;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Serves both the scheduler and the event-triggered job interfaces; both route Execute and
    /// Interrupt to the SiteJob base.
    /// </summary>
    public class DeviceFirmwareAndConfigurationUpdateGeneratorJob : SiteJob, IEventTriggeredJob, IScheduledJob
    {
        #region Constants

        /// <summary>
        /// Prefixed to each component's IP to form the FTP address used for every transfer with
        /// that component.
        /// </summary>
        private const string FTP_PREFIX = "ftp://";

        #endregion

        #region Members

        /// <summary>
        /// One FTP client is reused for every list, download and upload in the job.
        /// </summary>
        private FTPClient _FTPClient;
        private List<string> _ComponentsList;
        private List<EventTemplate> _Templates;
        private DateTime? _ScheduledFireTimeUtc;
        private TimeFrameDefinition _TimeFrame;
        /// <summary>
        /// Start is after end, an empty range, until CalculateEffectiveTimeSpan fills both fields
        /// during Configure.
        /// </summary>
        private DateTime _StartTime = DateTime.MaxValue;
        private DateTime _EndTime = DateTime.MinValue;
        private byte[] _FirmwareData;
        private string _ConfigurationData;
        private string _FirmwareName;
        private string _ConfigurationName;
        private bool _IsFirmwareUpgradeNeeded;
        private bool _IsConfigurationUpdateNeeded;
        private string _UploadPath;
        private string _ConfigurationPath;
        private bool _IsDowngradeEnabled;
        /// <summary>
        /// Per-component results keyed by component name; rebuilt on every OnExecute and passed to
        /// the report.
        /// </summary>
        private Dictionary<string, UpgradeAndUpdateReportObject> _Result;
        /// <summary>
        /// Retry limits and sleep times in milliseconds: 30 s after a firmware upload, 60 s after a
        /// configuration upload, and 60 s after an attempt that throws.
        /// </summary>
        private int MAX_ATTEMPT_TO_UPGRADE_FIRMWARE = 5;
        private int MAX_ATTEMPT_TO_UDATE_CONFIGURATION = 5;
        private int TIME_TO_WAIT_FOR_UPGRADE_TO_FINISH = 30000;
        private int TIME_TO_WAIT_FOR_CONFIGURATION_UPDATE_TO_FINISH = 60000;
        private int TIME_TO_WAIT_FOR_NEXT_ATTEMPT = 60000;

        #endregion

        #region Constructors
        public DeviceFirmwareAndConfigurationUpdateGeneratorJob()
        {
            _FTPClient = new FTPClient();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Event templates
        /// </summary>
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

        public byte[] FirmwareData
        {
            get { return _FirmwareData; }
            set { _FirmwareData = value; }
        }

        public string ConfigurationData
        {
            get { return _ConfigurationData; }
            set { _ConfigurationData = value; }
        }

        public string FirmwareName
        {
            get { return _FirmwareName; }
            set { _FirmwareName = value; }
        }

        public string ConfigurationName
        {
            get { return _ConfigurationName; }
            set { _ConfigurationName = value; }
        }
        #endregion

        #region Interface IEventTriggeredJob
        /// <summary>
        /// Scheduler path. JobDataMap values are loaded first, so the job parameters replace them
        /// whenever the matching Needed flag is set.
        /// </summary>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {
            // set base values
            SchedulerContext = context;
            this.Progress = 0.10;
            this.DAL = (FENROBEX.DAL.IDAL)context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEX.Site.FENROBEXSite)context.GlobalObjects["Site"].Target;
            this.Logger = (FENROBEX.Logger.SolsaVelLog)context.GlobalObjects["Logger"].Target;
            this.JobName = context.JobDetail.Name;
            this.JobDescription = context.JobDetail.Description;
            this.JobInstanceID = context.JobInstanceID;
            InitiateFirmwareAndConfiguration(context.JobDetail.JobDataMap);

            ScheduledFireTimeUtc = context.ScheduledFireTimeUtc;
            // Without a fire time no time frame can be computed, so the job logs an error event
            // and throws before reading any parameters.
            if (ScheduledFireTimeUtc == null)
            {
                string message = "Could not run DeviceFirmwareAndConfigurationUpdate job because the 'ScheduledFireTimeUtc' is unknown";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, message, DAL);
                Logger.Report(FENROBEX.Logger.LogType.Warning, message, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error, FENROBEX.Logger.LogTag.Job), "system");
                throw new GeneralJobExecutionException(ExecutionContext, message);
            }

            // find out the data file we need to create. we take these from the job parameters
            Server.Common.Jobs.JobDeviceAndConfigurationParameters Parameters = context.JobDetail.JobParameters as Server.Common.Jobs.JobDeviceAndConfigurationParameters;
            // The parameters must be JobDeviceAndConfigurationParameters; the as-cast yields null
            // for any other type, and dereferencing it here throws NullReferenceException.
            ComponentsList = Parameters.Components;
            DataRootDirectory = GetDataRootDirectory(this.Site, context.JobDetail.JobParameters);
            FilePrefix = Parameters.Prefix;
            Info = GetNotificationInfo(context.JobDetail.JobParameters);

            #region Calculate The Effective Time Frame
            // The UTC fire time is passed unchanged into the time-frame calculation.
            DateTime ScheduledFireTimeLocal = ScheduledFireTimeUtc.Value;
            _TimeFrame = Parameters.TimeFrameDetails;

            // calculate the start and end time from the scheduled fire time UTC
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, ScheduledFireTimeLocal, out _StartTime, out _EndTime);

            #endregion Calculate The Effective Time Frame

            // Firmware name and data are taken only when an upgrade is requested, so with the flag
            // off they keep whatever the JobDataMap supplied.
            _IsFirmwareUpgradeNeeded = Parameters.IsFirmwareUpgradeNeeded;
            if (_IsFirmwareUpgradeNeeded)
            {
                _FirmwareName = Parameters.FirmwareName;
                _FirmwareData = Parameters.FirmwareData;
            }

            _IsConfigurationUpdateNeeded = Parameters.IsConfigurationUpdateNeeded;
            if (_IsConfigurationUpdateNeeded)
            {
                _ConfigurationName = Parameters.ConfigurationName;
                _ConfigurationData = Parameters.ConfigurationData;
            }
            _IsDowngradeEnabled = Parameters.IsDowngradeEnabled;

            this.Progress = 0.15;
        }

        /// <summary>
        /// Event-triggered run: as the scheduled Configure, with the time frame taken relative to
        /// the trigger's fire time; firmware and configuration come from the job parameters.
        /// </summary>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext context)
        {
            EventContext = context;
            this.Progress = 0.10;
            this.DAL = (FENROBEX.DAL.IDAL)context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEX.Site.FENROBEXSite)context.GlobalObjects["Site"].Target;
            this.Logger = (FENROBEX.Logger.SolsaVelLog)context.GlobalObjects["Logger"].Target;
            this.JobName = context.JobDetails.JobName;
            this.JobDescription = context.JobDetails.Description;
            this.JobInstanceID = context.JobInstanceID;

            Server.Common.Jobs.JobDeviceAndConfigurationParameters Parameters = context.JobDetails.JobParameters as Server.Common.Jobs.JobDeviceAndConfigurationParameters;
            ComponentsList = Parameters.Components;
            DataRootDirectory = GetDataRootDirectory(this.Site, Parameters);
            FilePrefix = Parameters.Prefix;
            Info = GetNotificationInfo(Parameters);

            _TimeFrame = Parameters.TimeFrameDetails;
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, context.FireTimeUtc ?? DateTime.UtcNow, out _StartTime, out _EndTime);

            _IsFirmwareUpgradeNeeded = Parameters.IsFirmwareUpgradeNeeded;
            if (_IsFirmwareUpgradeNeeded)
            {
                _FirmwareName = Parameters.FirmwareName;
                _FirmwareData = Parameters.FirmwareData;
            }

            _IsConfigurationUpdateNeeded = Parameters.IsConfigurationUpdateNeeded;
            if (_IsConfigurationUpdateNeeded)
            {
                _ConfigurationName = Parameters.ConfigurationName;
                _ConfigurationData = Parameters.ConfigurationData;
            }
            _IsDowngradeEnabled = Parameters.IsDowngradeEnabled;

            this.Progress = 0.15;
        }

        public override void CheckConfiguration()
        {
            // Both checks throw before any work is done; on success progress moves to 0.20, the
            // base from which OnExecute spreads per-component steps.
            if (DAL == null)
            {
                throw new InvalidOperationException("The DAL is null reference");
            }

            if (Site == null)
            {
                throw new InvalidOperationException("The Site is null reference");
            }
            this.Progress = 0.20;
        }

        protected override void OnExecute()
        {
            if (IsCanceled)
                return;

            // update job status & add job log events
            Status = Server.Common.Jobs.Job.JobStatus.Working_Processing;

            // With neither flag set there is nothing to do, so the job ends with HasError and no
            // report is produced.
            if (!_IsFirmwareUpgradeNeeded && !_IsConfigurationUpdateNeeded)
            {
                HasError = true;
                return;
            }

            _Result = new Dictionary<string, UpgradeAndUpdateReportObject>(_ComponentsList == null ? 0 : _ComponentsList.Count);

            CheckConfiguration();
            if (IsCanceled)
                return;

            Version NewFirmwareVers = new Version();

            // An empty or missing list also ends with HasError; _Result is still empty here and no
            // report is written.
            if (_ComponentsList == null || _ComponentsList.Count == 0)
            {
                // we don't have any components to run this job, setting an error & leave on job failed
                HasError = true;
                return;
            }

            if (_IsFirmwareUpgradeNeeded)
            {
                string imageToString = BitConverter.ToString(FirmwareData);
                // Each byte is copied to one char so the image can be searched as text.
                char[] charArray = new char[FirmwareData.Length];

                Array.Copy(FirmwareData, charArray, charArray.Length);
                string image = new string(charArray); 
                // The version text is the ten characters starting eight positions after the marker
                // string.
                int indexOfVersion = image.IndexOf("PQ4xx");
                string strNewFirmwareVers = image.Substring(indexOfVersion + 8, 10);

                if (strNewFirmwareVers[9] == 0)
                    strNewFirmwareVers = strNewFirmwareVers.Substring(0, 9);

                NewFirmwareVers = new Version(strNewFirmwareVers);
            }

            // These flags become true when some component's firmware or configuration step did not
            // succeed; either one leads to CompleteWithErrors at the end.
            bool IsAllFirmwareSupgradeOk = false;
            bool IsAllConfigurationUpdateOk = false;

            double Step;
            // Progress from its current value up to 0.8, or up to 1 without a configuration step,
            // is split evenly per component: from 0.20 with four components and a configuration
            // step, each adds (0.8 - 0.2) / 4 = 0.15.
            if (_IsConfigurationUpdateNeeded)
            {
                Step = (0.8 - Progress) / _ComponentsList.Count;
            }
            else
            {
                Step = (1 - Progress) / _ComponentsList.Count;
            }
            
            foreach (string curComponent in _ComponentsList)
            {
                if (IsCanceled)
                    return;
                string UserName;
                string Password;
                string VirtualName;
                string IP;
                // Fills credentials, IP, virtual name and the two FTP paths; the paths land in
                // shared fields that GetLastConfiguration reads later.
                GetNodeInformation(curComponent, out UserName, out Password, out IP, out VirtualName, out _UploadPath, out _ConfigurationPath);
                string Url = FTP_PREFIX + IP;
                // Every component starts as NotActivated for both steps.
                _Result.Add(curComponent, new UpgradeAndUpdateReportObject());
                _Result[curComponent].VirtualName = VirtualName;
                _Result[curComponent].IP = IP;
                _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.NotActivated;
                _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.NotActivated;
                try
                {
                    // The device's newest configuration is read before any upload; null means no
                    // numbered .cnfg file exists in the configuration path.
                    byte[] rawConfigurationData = GetLastConfiguration(UserName, Password, Url);

                    if (rawConfigurationData == null)
                    {
                        if (_IsFirmwareUpgradeNeeded)
                        {
                            _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Fail;
                        }
                        if (_IsConfigurationUpdateNeeded)
                        {
                            _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.Fail;
                        }
                        string MassegeErro = "Fail to Update Node " + curComponent + " with IP - " + IP + " No configuration file has found.";
                        JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                        Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                        HasError = true;
                        continue;
                    }

                    // Malformed XML throws here and is handled by this component's outer catch.
                    XmlDocument CurrentConfiguration = new XmlDocument();
                    string XmlConfigurationDataAsString = System.Text.Encoding.UTF8.GetString(rawConfigurationData);
                    CurrentConfiguration.LoadXml(XmlConfigurationDataAsString);

                    if (IsCanceled)
                        return;
                    Version ConfigurationVers = new Version();
                    // A missing or unparsable version marks each requested step Fail and moves on
                    // to the next component.
                    try
                    {
                        ConfigurationVers = GetConfigurationVersion(CurrentConfiguration);
                        _Result[curComponent].PreviousVersion = ConfigurationVers;
                        _Result[curComponent].CurrentVersion = ConfigurationVers;
                    }
                    catch(Exception ex)
                    {
                        if (_IsFirmwareUpgradeNeeded)
                        {
                            _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Fail;
                        }
                        if (_IsConfigurationUpdateNeeded)
                        {
                            _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.Fail;
                        }
                        string MassegeErro = "Fail to Pars Configuration Version Fromn  IP - " + IP;
                        JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                        Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                        HasError = true;
                        continue;
                    }
                    if (IsCanceled)
                        return;

                    //STEP #1 - Firmware
                    Boolean IsFirmwareUpgradeNeededIpSupgradeOk = false;
                    if (_IsFirmwareUpgradeNeeded)
                    {
                        // Reads as equal, or (device newer and downgrade disabled): with the
                        // device at 2.1 and the image at 2.0, the upload is skipped unless
                        // downgrade is enabled, and an equal version is always skipped.
                        if (ConfigurationVers == NewFirmwareVers || ConfigurationVers > NewFirmwareVers && !_IsDowngradeEnabled)
                        {
                            string MassegeErro = "";
                            if (ConfigurationVers == NewFirmwareVers)
                                MassegeErro = "Fail to Upgrade Node " + curComponent + " with IP - " + IP + " the device version is the same as the upgarde version.";
                            else
                                MassegeErro = "Fail to Upgrade Node " + curComponent + " with IP - " + IP + " the device version is upper than the upgrade version.";

                            JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                            Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                            // A skip counts as done: status Build and the success flag set, so the
                            // configuration step may still run.
                            _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Build;

                            IsFirmwareUpgradeNeededIpSupgradeOk = true;
                        }
                        else
                        {
                            int Attemp = 0;
                            // The status starts as Fail so that only a verified version match
                            // turns it into Success.
                            _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Fail;
                            // Each attempt uploads the image, waits 30 s, rereads the newest
                            // configuration and compares its version, for at most five attempts.
                            while (!IsFirmwareUpgradeNeededIpSupgradeOk && Attemp < MAX_ATTEMPT_TO_UPGRADE_FIRMWARE)
                            {
                                if (IsCanceled)
                                    return;
                                try
                                {
                                    FileInfo Fie = new FileInfo(FirmwareName);
                                    // The image is uploaded under the file-name part of
                                    // FirmwareName into the component's upload path.
                                    _FTPClient.Upload(UserName, Password, Url, _UploadPath, Fie.Name, FirmwareData, false);

                                    System.Threading.Thread.Sleep(TIME_TO_WAIT_FOR_UPGRADE_TO_FINISH);

                                    byte[] ConfigurationStatus = GetLastConfiguration(UserName, Password, Url);

                                    XmlDocument ConfigurationStatusXml = new XmlDocument();
                                    string xmlString = System.Text.Encoding.UTF8.GetString(ConfigurationStatus);
                                    ConfigurationStatusXml.LoadXml(xmlString);

                                    try
                                    {
                                        ConfigurationVers = GetConfigurationVersion(ConfigurationStatusXml);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (_IsFirmwareUpgradeNeeded)
                                        {
                                            _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Fail;
                                        }
                                        if (_IsConfigurationUpdateNeeded)
                                        {
                                            _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.Fail;
                                        }
                                        string MassegeErro = "Fail to Pars Configuration Version Fromn  IP - " + IP;
                                        JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                                        Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                                        HasError = true;
                                        // A version parse failure counts as an attempt and retries
                                        // at once, without the 60 s pause.
                                        Attemp++;
                                        continue;

                                    }
                                    _Result[curComponent].CurrentVersion = ConfigurationVers;
                                    if (NewFirmwareVers == ConfigurationVers)
                                    {
                                        IsFirmwareUpgradeNeededIpSupgradeOk = true;
                                        _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.Success;
                                        // The flag is now true, so continue leaves the loop.
                                        continue;
                                    }
                                    else
                                    {
                                        Attemp++;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any other failure in an attempt, such as an FTP error or a
                                    // null download, costs an attempt and a 60 s pause.
                                    if (IsCanceled)
                                        return;
                                    Attemp++;
                                    System.Threading.Thread.Sleep(TIME_TO_WAIT_FOR_NEXT_ATTEMPT);
                                }
                            }
                        }
                        // A component that never reached the new version sets the job-wide
                        // firmware failure flag.
                        if (!IsFirmwareUpgradeNeededIpSupgradeOk)
                        {
                            IsAllFirmwareSupgradeOk = true;
                        }
                    }

                    //STEP #2 - Configuration
                    if (_IsConfigurationUpdateNeeded)
                    {
                        // Preset to Fail; only an XML comparison that reports equality changes it.
                        _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.Fail;
                        // Configuration runs only when no firmware was requested or the firmware
                        // step ended as Success or Build; with firmware status Fail this block is
                        // skipped and the configuration status stays Fail.
                        if (!_IsFirmwareUpgradeNeeded || _Result[curComponent].UpgradeStatus != UpgradeAndUpdateStatus.Fail)
                        {
                            // With firmware requested, the component's firmware flag must also be
                            // set; otherwise the configuration failure flag is raised below.
                            if (!_IsFirmwareUpgradeNeeded || (_IsFirmwareUpgradeNeeded && IsFirmwareUpgradeNeededIpSupgradeOk != false))
                            {
                                Boolean IsConfigurationUpdateNeededOk = false;
                                int Attemp = 0;
                                while (!IsConfigurationUpdateNeededOk && Attemp < MAX_ATTEMPT_TO_UDATE_CONFIGURATION)
                                {
                                    if (IsCanceled)
                                        return;
                                    try
                                    {
                                        FileInfo Fie = new FileInfo(ConfigurationName);
                                        UTF8Encoding Encoding = new UTF8Encoding();
                                        byte[] ConfigurationData = Encoding.GetBytes(_ConfigurationData);

                                        // The configuration goes to the same upload path as the
                                        // firmware, then the device gets 60 s before its
                                        // configuration folder is listed.
                                        _FTPClient.Upload(UserName, Password, Url, _UploadPath, Fie.Name, ConfigurationData, false);

                                        System.Threading.Thread.Sleep(TIME_TO_WAIT_FOR_CONFIGURATION_UPDATE_TO_FINISH);

                                        List<FileMetadata> NewConfiguration = _FTPClient.List(UserName, Password, Url, _ConfigurationPath, false);
                                        string maxConfigurator = "";
                                        int counter = -1;

                                        // Picks the .cnfg file with the highest trailing number:
                                        // for node_cfg_12.cnfg the last underscore token is
                                        // 12.cnfg, and the text before its first dot, 12, is
                                        // parsed; names whose token does not parse are ignored.
                                        foreach (FileMetadata curFile in NewConfiguration)
                                        {
                                            if (curFile.FileType == FileType.File && curFile.FileName.ToLower().EndsWith(".cnfg"))
                                            {
                                                string[] curFileTokens = curFile.FileName.Split('_');
                                                string strID = curFileTokens[curFileTokens.Length - 1];

                                                int indexOfTypePoint = strID.IndexOf(".");
                                                string Id = strID.Substring(0, indexOfTypePoint);
                                                int IntId;
                                                if (int.TryParse(Id, out IntId))
                                                {
                                                    if (IntId > counter)
                                                    {
                                                        counter = IntId;
                                                        maxConfigurator = curFile.FileName;
                                                    }
                                                }
                                            }
                                        }
                                        byte[] NewConfiguratio = null;
                                        if (!maxConfigurator.Equals(""))
                                        {
                                            NewConfiguratio = _FTPClient.Download(UserName, Password, Url, _ConfigurationPath, maxConfigurator, false);
                                        }
                                        XmlDocument CurrentConfigurationStatus = new XmlDocument();
                                        // If no matching file was found, NewConfiguratio is null
                                        // and decoding it throws, which the catch counts as a
                                        // failed attempt.
                                        string xmlString = System.Text.Encoding.UTF8.GetString(NewConfiguratio);

                                        CurrentConfigurationStatus.LoadXml(xmlString);

                                        XmlDocument NewXmlConfiguration = new XmlDocument();
                                        NewXmlConfiguration.LoadXml(_ConfigurationData);

                                        // The wanted configuration is compared with what the
                                        // device now holds; the difference document is kept in the
                                        // report either way, and only equality ends the loop with
                                        // Success.
                                        XmlComparer comparr = new XmlComparer(NewXmlConfiguration, CurrentConfigurationStatus);
                                        XmlDocument Diff = comparr.CompareG4KConfigurationFile();
                                        _Result[curComponent].ChangesXml = Diff;
                                        if (comparr.IsEqual)
                                        {
                                            _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.Success;
                                            IsConfigurationUpdateNeededOk = true;
                                        }
                                        else
                                        {
                                            Attemp++;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        System.Threading.Thread.Sleep(TIME_TO_WAIT_FOR_NEXT_ATTEMPT);
                                        Attemp++;
                                    }
                                }
                                // A component whose configuration never matched within five
                                // attempts sets the job-wide configuration failure flag.
                                if (!IsConfigurationUpdateNeededOk)
                                {
                                    IsAllConfigurationUpdateOk = true;
                                }
                            }
                            else
                            {
                                IsAllConfigurationUpdateOk = true;
                            }
                        }
                    }
                    // Progress advances only for components that reach the end of the try; those
                    // left by continue or by the catch add nothing.
                    base.Progress += Step;
                }
                catch (Exception ex)
                {
                    // Failures not handled above, such as FTP errors while reading the initial
                    // configuration, mark the requested steps NotSuccessfull, and the logged
                    // message points to the user name or password.
                    if (_IsFirmwareUpgradeNeeded)
                    {
                        _Result[curComponent].UpgradeStatus = UpgradeAndUpdateStatus.NotSuccessfull;
                    }
                    if (_IsConfigurationUpdateNeeded)
                    {
                        _Result[curComponent].ConfigurationUpdateStatus = UpgradeAndUpdateStatus.NotSuccessfull;
                    }
                    string MassegeErro = "Fail to Update Node " + curComponent + " with IP - " + IP + " Check user name or password";
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                    Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                    HasError = true;
                }
            }

            if (IsCanceled)
                return;
            //create the report
            if (_Result.Count > 0)
            {
                UpgradeAndUpdateReport Report = new UpgradeAndUpdateReport(_Result.Values, Site.VirtualName);
                MemoryStream MS = new MemoryStream();
                Report.ExportToPdf(MS);
                try
                {
                    WritePDFFile(MS);
                }
                catch
                {
                    Logger.Report(FENROBEX.Logger.LogType.Warning, "Fail to Create the Report file", "system");
                }
            }
            else
            {
                string MassegeErro = "Fail to Update Nodes";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                HasError = true;
            }

            if (IsCanceled)
                return;

            // Either failure flag turns the run into completed-with-errors after one summary error
            // event.
            if (IsAllFirmwareSupgradeOk || IsAllConfigurationUpdateOk)
            {
                string MassegeErro = "Some of the nodes are failed to upgrade or update configuration";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, MassegeErro, DAL);
                Logger.Report(FENROBEX.Logger.LogType.Warning, MassegeErro, FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Error), "system");
                CompleteWithErrors = true;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Reads raw firmware bytes and configuration text from the JobDataMap when present; the
        /// casts throw InvalidCastException if the stored values have other types. Only the
        /// scheduler Configure calls this.
        /// </summary>
        private void InitiateFirmwareAndConfiguration(FENROBEX.Scheduler.JobDataMap DataMap)
        {
            object obj = DataMap.Get("Firmware");
            if (obj != null)
            {
                _FirmwareData = (byte[])obj;
            }

            obj = DataMap.Get("Configuration");
            if (obj != null)
            {
                _ConfigurationData = (string)obj;
            }
        }

        /// <summary>
        /// Lists the current _ConfigurationPath, so GetNodeInformation must have run for this
        /// component first. It chooses the .cnfg file with the largest number after the last
        /// underscore, comparing numbers and not text: cfg_10.cnfg wins over cfg_3.cnfg. It returns
        /// that file's bytes, or null when no file qualifies.
        /// </summary>
        private byte[] GetLastConfiguration(string UserName, string Password, string URL)
        {
            List<FileMetadata> Configurations = _FTPClient.List(UserName, Password, URL, _ConfigurationPath, false);
            string ConfiguratorToReturn = "";
            int maximuComfiguratorNumber = -1;
            foreach (FileMetadata item in Configurations)
            {
                if (item.FileType == FileType.File && item.FileName.ToLower().EndsWith(".cnfg"))
                {
                    string[] splitFileName = item.FileName.Split('_');
                    string strID = splitFileName[splitFileName.Length - 1];

                    int indexOfTypePoint = strID.IndexOf(".");
                    string Id = strID.Substring(0, indexOfTypePoint);
                    int intId;
                    if (int.TryParse(Id, out intId))
                    {
                        if (intId > maximuComfiguratorNumber)
                        {
                            ConfiguratorToReturn = item.FileName;
                            maximuComfiguratorNumber = intId;
                        }
                    }
                }
            }

            byte[] configuration = null;
            if (!ConfiguratorToReturn.Equals(""))
            {
                configuration = _FTPClient.Download(UserName, Password, URL, _ConfigurationPath, ConfiguratorToReturn, false);
            }
            return configuration;
        }

        /// <summary>
        /// Scans the XML for the first node whose NID attribute equals "17" and returns the value
        /// of the node read right after it, normally its text. If no such node exists, the empty
        /// string makes the Version constructor throw, which callers treat as a parse failure.
        /// </summary>
        private Version GetConfigurationVersion(XmlDocument Configuration)
        {
            XmlReader Reader = XmlReader.Create(new StringReader(Configuration.InnerXml));
            string VersionAsString = string.Empty;

            bool IsVersionFilterFound = false;
            while (Reader.Read() && IsVersionFilterFound == false)
            {
                string nidValue = Reader.GetAttribute("NID");
                if (!string.IsNullOrEmpty(nidValue) && nidValue.Equals("17"))
                {
                    Reader.Read();
                    VersionAsString = Reader.Value;
                    IsVersionFilterFound = true;
                }
            }
            return new System.Version(VersionAsString);
        }
        #endregion

        #region Interface - FENROBEX.Scheduler.IScheduledJob & FENROBEX.Server.Common.Jobs.EventTriggeredJobs.IEventTriggeredJob

        /// <summary>
        /// Both interfaces' Execute and Interrupt forward to the SiteJob base, so either trigger
        /// path runs the same execution.
        /// </summary>
        void FENROBEX.Server.Common.Jobs.EventTriggeredJobs.IEventTriggeredJob.Execute()
        {
            base.Execute();
        }

        void FENROBEX.Server.Common.Jobs.EventTriggeredJobs.IEventTriggeredJob.Interrupt()
        {
            base.Interrupt();
        }

        void FENROBEX.Scheduler.IScheduledJob.Execute()
        {
            base.Execute();
        }

        void FENROBEX.Scheduler.IScheduledJob.Interrupt()
        {
            base.Interrupt();
        }

        #endregion

    }
}
