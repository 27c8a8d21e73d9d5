/*
 * Serves as the base for site-side jobs, whether the scheduler starts them or an event triggers
 * them. It holds the data access layer, the site proxy, the triggering event and the notification
 * messages the job sends when it finishes. A launcher sets SchedulerContext or EventContext, and
 * that choice drives ExecutionContext, IsCanceled, progress forwarding and the result copied back
 * in OnPostExecution. Derived jobs build Info from their parameters with GetNotificationInfo or
 * GetFullNotificationInfo and add files to every message through WritePDFFile or
 * AddAttachmentToNotification. HandleNotifications then validates the setup with
 * CheckConfiguration and sends one copy of each message, with job details added, through the site.
 * The node helpers use only the last backslash segment of a path and look it up among the site's
 * component proxies; when lookup fails they record a job error event and set HasError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.DAL;
using System.IO;
using System.Xml.Serialization;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data;
using System.Threading;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.NotificationService;
using System.ServiceModel;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Site.Common;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.NotificationMessages;
using System.Data.SqlClient;
using DevExpress.XtraReports.UI;
using System.Reflection;
using FENROBEX.Data;
using FENROBEX.Server.Common.RequestManager;
using System.Globalization;
using System.IO.Compression;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Abstract: derived jobs supply the actual work, while this class supplies context handling,
    /// notification sending and file output around it.
    /// </summary>
    public abstract class SiteJob : Job
    {
        /// <summary>
        /// Must be set before HandleNotifications or CheckConfiguration runs, because
        /// CheckConfiguration throws while it is null and every job error event is written through
        /// it.
        /// </summary>
        private IDAL _DAL;
        /// <summary>
        /// Site proxy used to look up node components by physical name and to raise the finished
        /// notifications; CheckConfiguration also rejects a null value.
        /// </summary>
        private FENROBEXSite _Site;
        /// <summary>
        /// Event that triggered the job, if any; when it carries a SourceComponentID, that single
        /// component replaces the message's own component list in the sent notifications.
        /// </summary>
        private EventBase _BaseEvent;
        private string _FilePrefix;
        /// <summary>
        /// Notification messages for this job; it starts as an empty list so attachments can be
        /// added safely, and each entry yields one sent notification.
        /// </summary>
        private List<NotifyMessage> _Info;
        /// <summary>
        /// Set to true by GetNotificationInfo when mail, popup or SMS is enabled in the parameters;
        /// GetFullNotificationInfo leaves it unchanged.
        /// </summary>
        protected bool NotificationNeeded;

        #region Members

        private JobExecutionContext _schedulerContext;
        private FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext _eventContext;
       
        #endregion

        /// <summary>
        /// Gets or Sets the Data Access Layer to be used by the job.
        /// </summary>
        protected IDAL DAL
        {
            get { return _DAL; }
            set { _DAL = value; }
        }

        /// <summary>
        /// Gets or Sets the Site Proxy to be used by the job.
        /// </summary>
        protected FENROBEXSite Site
        {
            get { return _Site; }
            set { _Site = value; }
        }

        /// <summary>
        /// Gets the current execution context type. ScheduledExecutionContext or EventTriggeredExecutionContext.
        /// </summary>
        protected ExecutionType ExecutionContext
        {
            get
            {
                // The scheduler context is checked first, so a job that has both contexts assigned
                // counts as scheduled.
                if (this.SchedulerContext != null)
                    return ExecutionType.Scheduled;
                else if (this.EventContext != null)
                    return ExecutionType.EventTriggered;
                
                // With neither context set, every member that switches on ExecutionContext throws
                // here, including IsCanceled and the progress handler. A context must therefore be
                // assigned before the job reports progress or checks for cancellation.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets or sets the event triggered the job.
        /// </summary>
        protected EventBase BaseEvent
        {
            get { return _BaseEvent; }
            set { _BaseEvent = value; }
        }

        /// <summary>
        /// Obtiene o establece el EventTriggeredJobs.JobExecutionContext de la instancia del job.
        /// </summary>
        public FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext EventContext
        {
            protected get { return _eventContext; }
            set { _eventContext = value; }
        }
    
        /// <summary>
        /// Obtiene o establece el FENROBEXScheduler.JobExecutionContext de la instancia del job.
        /// </summary>
        public JobExecutionContext SchedulerContext
        {
            // The getter is protected and the setter public: whoever launches the job injects the
            // context, and only the job and derived classes read it.
            protected get { return _schedulerContext; }
            set { _schedulerContext = value; }
        }

        /// <summary>
        /// Gets or Sets the notification info to be used by the job.
        /// </summary>
        public virtual List<NotifyMessage> Info
        {
            // The public setter lets the launcher replace the whole list; assigning null makes
            // CheckConfiguration fail the job as a fatal configuration error.
            protected get { return _Info; }
            set { _Info = value; }
        }

        /// <summary>
        /// Gets a value indicating wheteher the job has been canceled.
        /// </summary>
        protected override bool IsCanceled
        {
            get 
            {
                // Cancellation is the JobInterrupted flag of whichever context is active, so the
                // launcher cancels a job by setting that flag.
                switch (ExecutionContext)
                {
                    case ExecutionType.EventTriggered:
                        return this.EventContext.JobInterrupted;
                    case ExecutionType.Scheduled:
                        return this.SchedulerContext.JobInterrupted;
                }
                throw new System.NotSupportedException();
            }
        }   

        /// <summary>
        /// Gets or Sets the this the prefix to be used by the job when generating files
        /// </summary>
        public string FilePrefix
        {
            get { return _FilePrefix; }
            set { _FilePrefix = value; }
        }

        #region Constructors

        /// <summary>
        /// Constructor for SiteJob.
        /// </summary>
        /// <param name="ComponentName">Name of the component.</param>
        /// <param name="Logger">Logger instance for the job's logging operations.</param>
        public SiteJob(string ComponentName, SolsaVelLog Logger)
            :base( ComponentName, Logger)
        {
            // Every progress change is forwarded into the active context so the launcher can
            // follow it; see SiteJob_eProgressChanged.
            this.eProgressChanged += new ProgressChangedHandler(SiteJob_eProgressChanged);
            this._Info = new List<NotifyMessage>();
            this.NotificationNeeded = false;
        }

        /// <summary>
        /// Parameterless path that wires the same progress forwarding, empty notification list and
        /// NotificationNeeded default as the constructor above.
        /// </summary>
        public SiteJob()
        {
            this.eProgressChanged += new ProgressChangedHandler(SiteJob_eProgressChanged);
            this._Info = new List<NotifyMessage>();
            this.NotificationNeeded = false;
        }

        /// <summary>
        /// Handles the progress handler to update de execution context
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SiteJob_eProgressChanged(object sender, ProgressChangedArgs e)
        {
            // Copies the job's current Progress property into the context rather than anything
            // from e, so the job's own Progress value is the single source.
            switch (ExecutionContext)
            {
                case ExecutionType.Scheduled:
                    this.SchedulerContext.Progress = Progress;
                    break;
                case ExecutionType.EventTriggered:
                    this.EventContext.Progress = Progress;
                    break;
            }
        }
        #endregion 
        
        /// <summary>
        /// Handles an OutOfMemory exception. Logs and job execution error for failed job. 
        /// </summary>
        /// <param name="OOM"></param>
        protected override void HandleOutOfMemoryException(OutOfMemoryException OOM)
        {
            string sMsg = "Job ran out of memory";
            // Logged as Fatal before the error event is written, so the log entry exists even if
            // recording the event through the DAL fails.
            Logger.Report(LogType.Fatal, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), OOM, "system");

            JobUtils.AddJobErrorEvent_OutOfMemoryError(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this._DAL); 
            // Rethrown after recording so the out-of-memory failure still ends the job instead of
            // being swallowed here.
            throw OOM;
        }

        /// <summary>
        /// This function must handle all notifications to be sent and send them accordingly.
        /// </summary>
        protected override void HandleNotifications()
        {
            // A canceled job sends nothing, and because of this early return Progress is not
            // pushed to 1 either.
            if (IsCanceled)
                return;

            // Validation runs before anything is sent, so one bad recipient in any message stops
            // all messages; it also sets Progress to 0.25 when Info has entries.
            CheckConfiguration();

            // The remaining progress is split evenly across the messages. Example: Progress 0.25
            // after CheckConfiguration and three messages gives (1 - 0.25) / 3 = 0.25, so Progress
            // climbs to 0.5, 0.75 and 1.0 as each send succeeds.
            double progressIncrement = (1 - Progress);

            if (this.Info.Count > 0)
                progressIncrement /= this.Info.Count;

            if (Info != null)
            {
                if (this.Info.Count > 0)
                {
                    // One subject is shared by every message built below, for example "Daily
                    // export - " followed by the result; it replaces any Subject on the source
                    // message, so the subject set by GetFullNotificationInfo is not what gets
                    // sent.
                    string NotifyMessageSubject = this.JobDescription + " - " + Result.ToString();

                    List<NotifyMessage> AskForNotificationList = new List<NotifyMessage>();
                    foreach (NotifyMessage notifyMessage in Info)
                    {
                        try
                        {
                            // A fresh message is built per entry, so the job-level fields written
                            // below are not set on the entries held in Info.
                            NotifyMessage AskForNotificationInfo = new NotifyMessage();
                            {
                                AskForNotificationInfo.Subject = NotifyMessageSubject;
                                AskForNotificationInfo.Body = notifyMessage.Body;

                                AskForNotificationInfo.Recipients.AddRange(notifyMessage.Recipients);
                                AskForNotificationInfo.Importance = notifyMessage.Importance;
                                AskForNotificationInfo.MsgType = notifyMessage.MsgType;
                                AskForNotificationInfo.Components = notifyMessage.Components;
                                //Set the Component list that will be added to the UI popups.
                                List<string> physicalNames;
                                // When the triggering event names its source component, the popup
                                // list shows only that component; otherwise the message's own
                                // Components list is used, and a null list there gives null
                                // virtual names.
                                if (this.BaseEvent != null && !string.IsNullOrEmpty(BaseEvent.SourceComponentID))
                                {
                                    physicalNames = new List<string>();
                                    physicalNames.Add(BaseEvent.SourceComponentID);
                                }
                                else
                                {
                                    physicalNames = AskForNotificationInfo.Components;
                                }

                                // Physical names become display names one by one; anything that is
                                // not a reachable node keeps its physical name.
                                AskForNotificationInfo.ComponentsVirtualName = PhysicalNamesToVirtualNames(physicalNames);
                                AskForNotificationInfo.Attachments.AddRange(notifyMessage.Attachments);
                                AskForNotificationInfo.PhysicalName = this.Site.PhysicalName;
                                AskForNotificationInfo.JobName = this.JobName;
                                
                                AskForNotificationInfo.JobDescription = this.JobDescription; 
                                AskForNotificationInfo.JobInstanceID = this.JobInstanceID; 

                                AskForNotificationInfo.Event = this.BaseEvent;
                                AskForNotificationInfo.Result = this.Result;
                            }
                            AskForNotificationList.Add(AskForNotificationInfo);
                            // The message returned by the builder replaces the one built here, and
                            // that returned message is what the site raises.
                            AskForNotificationInfo = NotificationBuilder.BuildNotifications(AskForNotificationInfo);
                            this.Site.RaiseNewNotificationMsg(AskForNotificationInfo, true, false);

                            // Only successful sends advance progress; a failed send leaves its
                            // share unused, which the final assignment of 1 covers.
                            Progress += progressIncrement;
                        }
                        catch (Exception Ex)
                        {
                            // A failure is logged, recorded as a job error and flags HasError, and
                            // the loop then moves on, so the remaining messages are still sent.
                            string sMsg = "Fail To Send Notification of type " + notifyMessage.MsgType.ToString() + " -- " + Ex.Message;
                            Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.PQSSITE), "system");
                            JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this.DAL); 
                            HasError = true; 
                        }
                    }                
                }
            }
            // Progress is forced to 1 at the end whether or not every message went out, and also
            // when there were no messages at all.
            Progress = 1;
        }

        /// <summary>
        /// This method extracts the information of the notification needs from a
        /// JobParameters instance and stores it in a TriggerNotificationInfo instance
        /// that then is returned.
        /// </summary>
        /// <param name="JobParameters">A reference to a JobParameters instance that contains the job parameters.</param>
        /// <returns>A TriggerNotificationInfo instance with the relevant notification information.</returns>
        protected List<NotifyMessage> GetNotificationInfo(JobParametersBase JobParameters)
        {
            // Builds at most one message per channel, in the order email, popup, SMS; a disabled
            // channel adds nothing, so all three flags off yields an empty list.
            List<NotifyMessage> _info = new List<NotifyMessage>();

            //Recipients.
            if (JobParameters.isMail)
            {
                NotifyMessage MailNotification = new NotifyMessage();
                // Each configured address becomes one Recipient; a null entry in MailAddresses
                // gives a recipient with a null EmailAddress, which CheckConfiguration later
                // rejects.
                MailNotification.MsgType = NotifyMessage.MessageType.Email;
                MailNotification.Components = JobParameters.Components;
                foreach (string mailAddress in JobParameters.MailAddresses)
                {
                    Recipient mailRecipient = new Recipient();
                    mailRecipient.EmailAddress = mailAddress;
                    MailNotification.Recipients.Add(mailRecipient);
                }
                _info.Add(MailNotification);
            }

            if (JobParameters.isPopup)
            {
                // Popups carry no recipients, so CheckConfiguration has nothing to check for them;
                // they are addressed only through the component list.
                NotifyMessage popupNotification = new NotifyMessage();
                popupNotification.MsgType = NotifyMessage.MessageType.Popup;
                popupNotification.Components = JobParameters.Components;
                _info.Add(popupNotification);
            }

            if (JobParameters.isSMS)
            {
                // Works like mail, but each string fills SMSPhoneNumber; an empty SMSPhones list
                // gives an SMS message with no recipients, which passes CheckConfiguration because
                // its recipient loop never runs.
                NotifyMessage SMSNotification = new NotifyMessage();
                SMSNotification.MsgType = NotifyMessage.MessageType.SMS;
                SMSNotification.Components = JobParameters.Components;
                foreach (string sms in JobParameters.SMSPhones)
                {
                    Recipient smsRecipient = new Recipient();
                    smsRecipient.SMSPhoneNumber = sms;
                    SMSNotification.Recipients.Add(smsRecipient);
                }
                _info.Add(SMSNotification);
            }

            // Derived from the same three flags that are tested above, so it is true exactly when
            // _info is non-empty.
            this.NotificationNeeded = IsNotificationNeeded(JobParameters); 

            return _info;
        }

        /// <summary>
        /// This method extracts the information of the notification needs from a
        /// JobParameters instance and stores it in a TriggerNotificationInfo instance
        /// that then is returned.
        /// </summary>
        /// <param name="JobParameters">A reference to a JobParameters instance that contains the job parameters.</param>
        /// <returns>A TriggerNotificationInfo instance with the relevant notification information.</returns>
        protected List<NotifyMessage> GetFullNotificationInfo(JobNotificationParameters JobParameters)
        {
            // Built the same way as GetNotificationInfo, except each message also takes Body and
            // Subject from the parameters and NotificationNeeded is not updated.
            List<NotifyMessage> _info = new List<NotifyMessage>();

            //Recipients.

            if (JobParameters.isMail)
            {
                NotifyMessage MailNotification = new NotifyMessage();
                MailNotification.MsgType = NotifyMessage.MessageType.Email;
                // The body carries through into the sent notification, but HandleNotifications
                // replaces the subject with the job description and result.
                MailNotification.Body = JobParameters.Body;
                MailNotification.Subject = JobParameters.Subject;
                MailNotification.Components = JobParameters.Components;
                foreach (string mailAddress in JobParameters.MailAddresses)
                {
                    Recipient mailRecipient = new Recipient();
                    mailRecipient.EmailAddress = mailAddress;
                    MailNotification.Recipients.Add(mailRecipient);
                }
                _info.Add(MailNotification);
            }

            if (JobParameters.isPopup)
            {
                NotifyMessage popupNotification = new NotifyMessage();
                popupNotification.MsgType = NotifyMessage.MessageType.Popup;
                popupNotification.Body = JobParameters.Body;
                popupNotification.Subject = JobParameters.Subject;
                popupNotification.Components = JobParameters.Components;
                _info.Add(popupNotification);
            }

            if (JobParameters.isSMS)
            {
                NotifyMessage SMSNotification = new NotifyMessage();
                SMSNotification.MsgType = NotifyMessage.MessageType.SMS;
                SMSNotification.Body = JobParameters.Body;
                SMSNotification.Subject = JobParameters.Subject;
                SMSNotification.Components = JobParameters.Components;
                foreach (string sms in JobParameters.SMSPhones)
                {
                    Recipient smsRecipient = new Recipient();
                    smsRecipient.SMSPhoneNumber = sms;
                    SMSNotification.Recipients.Add(smsRecipient);
                }
                _info.Add(SMSNotification);
            }
            return _info;
        }

        /// <summary>
        /// Add the attachment to the notification info
        /// </summary>
        /// <param name="AttachmentPath">Path of the attached file</param>
        /// <param name="type">Type of the attachment</param>
        protected void AddAttachmentToNotification(string AttachmentPath, AttachmentType type)
        {
            // A missing file is skipped silently, with no attachment, log entry or error event.
            if (!File.Exists(AttachmentPath))
                return;

            foreach (NotifyMessage NotificationInfo in this.Info)
            {   
                // The file is read again for each message, so every message gets its own byte
                // array; with two messages the file is read twice.
                byte[] Data = File.ReadAllBytes(AttachmentPath);
                Attachment TransferableFile = new Attachment(AttachmentPath, type, Data);
                NotificationInfo.Attachments.Add(TransferableFile);
            }
        }

        /// <summary>
        /// Add the attachment to the notification info
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="FileName"></param>
        /// <param name="type"></param>
        protected void AddAttachmentToNotification(byte[] Data, string FileName, AttachmentType type)
        {
            // A null array adds nothing, while an empty array is still attached.
            if (Data == null)
                return;

            foreach (NotifyMessage NotificationInfo in this.Info)
            {   
                // Every message gets its own Attachment object, but all of them share the same
                // Data array.
                Attachment TransferableFile = new Attachment(FileName, type, Data);
                NotificationInfo.Attachments.Add(TransferableFile);
            }
        }

        /// <summary>
        /// Handles the final result for the job instance.
        /// </summary>
        protected override void OnPostExecution()
        {
            // The result is copied to whichever contexts are set, to both if both are, so the
            // launcher can read the outcome after the run.
            if (this.EventContext != null)
                this.EventContext.Result = this.Result;
            if (this.SchedulerContext != null)
                this.SchedulerContext.Result = this.Result;
        }

        /// <summary>
        /// Gets the specific job data root directory.
        /// </summary>
        /// <param name="Site"></param>
        /// <param name="JobParameters"></param>
        /// <returns></returns>
        protected string GetDataRootDirectory(FENROBEXSite Site, JobParametersBase JobParameters)
        {
            string DataRoot = JobParameters.DataRootDirectory;
            // The job type is the part of JobName after its first underscore. Example:
            // "Site_DailyReport" gives index 4 and Substring(5, 16 - 4 - 1 = 11) = "DailyReport".
            // "A_B_C" gives "B_C", and a name with no underscore gives index -1 and so the whole
            // name.
            int underscoreIndex = this.JobName.IndexOf("_");
            string jobTypeName = this.JobName.Substring(underscoreIndex + 1, this.JobName.Length - underscoreIndex - 1);
            // The configured directory wins. Only a null or empty value falls back to
            // BaseDataRootDirectory\FENROBEXComponents\<site physical name>\Data\Outgoing\<job type>.
            if (DataRoot == null || DataRoot.Length <= 0)
            {
                // In the fallback, the first folder under the base directory is the literal
                // "SolsaVels", and "Data\Outgoing" adds two levels in a single combine.
                DataRoot = Path.Combine(this.BaseDataRootDirectory, "SolsaVels");
                DataRoot = Path.Combine(DataRoot, Site.PhysicalName);
                DataRoot = Path.Combine(DataRoot, "Data\\Outgoing");
                DataRoot = Path.Combine(DataRoot, jobTypeName);
            }   
            return DataRoot;
        }

        /// <summary>
        /// Retrieves the node from which the triggering event originated.
        /// </summary>
        /// <param name="NodePhysicalNamePath"></param>
        /// <returns></returns>
        protected IPQSNode RetrieveTriggeringNode(string NodePhysicalNamePath)
        {
            string sourceComponentPhysicalName = string.Empty;
            // Only the last backslash-separated segment is looked up. Example: "Site1\Bay2\Node7"
            // gives "Node7", and a name without a backslash is used as is, matching
            // GetPhysicalNameFromPath.
            int index = NodePhysicalNamePath.LastIndexOf('\\');
            if (index != -1)
            {
                sourceComponentPhysicalName = NodePhysicalNamePath.Substring(index + 1);
            }
            else
            {
                sourceComponentPhysicalName = NodePhysicalNamePath;
            }

            // verify that the existing component is a FENROBEX node.
            ISolsaVelBase Component;
            // A missing component is logged, recorded as a ComponentNotAvailable job error and
            // flags HasError; the method then returns null instead of throwing, so callers must
            // check for null.
            if (!this.Site._Components.TryGetComponentProxy(sourceComponentPhysicalName, out Component))
            {
                string sMSG = string.Format("Could not find component '{0}'.", sourceComponentPhysicalName);
                Logger.Report(LogType.Error, sMSG, SolsaVelLog.TagList(LogTag.SOLSAVEL), "system");

                // the component does not exist 
                JobUtils.AddJobErrorEvent_ComponentNotAvailable(this.JobName, 
                                                                this.JobDescription, 
                                                                this.JobInstanceID, 
                                                                sourceComponentPhysicalName,
                                                                sMSG,
                                                                this._DAL);
                HasError = true;
                return null;
            }

            // A component that exists but is not an IPQSNode is handled like a missing one, only
            // with a different message.
            IPQSNode Node = Component as IPQSNode;
            if (Node == null)
            {
                // could be a SolsaVel of the site instead
                string sMSG = string.Format("The component '{0}' is not a FENROBEXNode.", sourceComponentPhysicalName);
                Logger.Report(LogType.Error, sMSG, SolsaVelLog.TagList(LogTag.SOLSAVEL), "system");

                JobUtils.AddJobErrorEvent_ComponentNotAvailable(this.JobName, 
                                                                    this.JobDescription, 
                                                                    this.JobInstanceID, 
                                                                    sourceComponentPhysicalName,
                                                                    sMSG,
                                                                    this._DAL);
                HasError = true;
                return null;
            }
            return Node;
        }

        /// <summary>
        /// Retrieves the event from a particular component, no matter  if the source is a component of the site. 
        /// </summary>
        /// <exception cref="GeneralJobExecutionException">When the component hosting the source event of the job is not available or the event is not found.</exception>
        /// <returns>Returns the event or raises an exception if the component is not available or the event was not found.</returns>
        protected EventBase RetrieveTriggeringEvent(int eventId, string sourceComponentName)
        {
            // RetrieveTriggeringNode returns null when the node is missing or is not a node; the
            // GetEvent call then throws inside the try, so that case also ends in the catch below.
            IPQSNode _Node = this.RetrieveTriggeringNode(sourceComponentName);
            EventBase Event;
            try
            {
                Event = _Node.GetEvent(eventId);
                // The path string as passed in, not the resolved physical name, is stamped on the
                // event; HandleNotifications later reduces it to its last segment when looking up
                // the virtual name.
                Event.SourceComponentID = sourceComponentName;
            }
            catch (Exception ex)
            {
                string sMsg = "Could not export Task. " + eventId + " that originated at '" + sourceComponentName + "'. Event could not be retrieved.";
                Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), ex, "system");

                // Unlike RetrieveTriggeringNode, this path throws after recording, wrapping the
                // cause. A missing node therefore leaves two error events, one from each method.
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, sourceComponentName, sMsg, this._DAL);
                HasError = true;
                throw new GeneralJobExecutionException(this.ExecutionContext, sMsg, ex);
            }
            return Event;
        }

        /// <summary>
        /// Function that validates all the needed configuration before starting job.
        /// </summary>
        public override void CheckConfiguration()
        {
            // The DAL and Site are checked first because the error events and notifications below
            // depend on them; these two checks throw without writing an error event.
            if (this._DAL == null)
                throw new InvalidOperationException("The DAL is null reference");

            if (this.Site == null)
                throw new InvalidOperationException("The Site is null reference");
            
            if (this._Info == null)
            {
                string sMsg = "No Notification Info has been passed to Job";
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this._DAL);
                Logger.Report(LogType.Fatal, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL, LogTag.Configuration), "system");
                throw new GeneralJobExecutionException(this.ExecutionContext, sMsg);
            }

            // Only messages that have recipients reach the type check, so a message with an empty
            // recipient list passes whatever its MsgType is.
            foreach (NotifyMessage NotificationInfo in this._Info)
            {
                foreach (Recipient rec in NotificationInfo.Recipients)
                {
                    // Email and SMS recipients need a non-null address or number, and an empty
                    // string still passes; popups pass; any other type fails the job as fatal.
                    switch (NotificationInfo.MsgType)
                    {
                        case NotifyMessage.MessageType.SMS:
                            if (rec.SMSPhoneNumber == null)
                            {
                                string sMsg = "Please add recipients.";
                                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this._DAL);
                                Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL, LogTag.Configuration), "system");
                                throw new GeneralJobExecutionException(this.ExecutionContext, sMsg);
                            }
                        break;
                        case NotifyMessage.MessageType.Email:
                            if (rec.EmailAddress == null)
                            {
                                string sMsg = "Please add recipients.";
                                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this._DAL);
                                Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL, LogTag.Configuration), "system");
                                throw new GeneralJobExecutionException(this.ExecutionContext, sMsg);
                            }
                        break;
                        default:
                        {
                            string sMsg = "No message type has been chosen, or unhandled correctly";
                            JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg, this._DAL);
                            Logger.Report(LogType.Fatal, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL, LogTag.Configuration), "system");
                            throw new GeneralJobExecutionException(this.ExecutionContext, sMsg);
                        }
                        case NotifyMessage.MessageType.Popup:
                            break;
                    }
                }
                // Progress is set after each message rather than accumulated, so it ends at 0.25
                // for any non-empty Info and is left untouched when Info is empty.
                Progress = 0.25;
            }
        }

        /// <summary>
        /// This function does the necessary steps to create and save a PDF file in the desired folder
        /// </summary>
        /// <param name="MemStream">A MemoryStream with the PDF file data to write.</param>
        protected void WritePDFFile(MemoryStream MemStream)
        {
            StringBuilder logBuilder = new StringBuilder();

            string fileName;
            string filePath;

            // The name is FilePrefix followed by a yyyyMMdd_HHmmssFFFF timestamp in invariant
            // culture; FFFF drops trailing zeros of the fraction, so names can differ in length,
            // and a null prefix appends nothing.
            logBuilder.Append(FilePrefix);
           
            logBuilder.Append(DateTime.Now.ToString("yyyyMMdd_HHmmssFFFF", CultureInfo.InvariantCulture));
            fileName = logBuilder.ToString();
            // DataRootDirectory is created on demand; if it cannot be created, the failure is
            // logged, recorded and thrown before any file is written.
            filePath = DataRootDirectory;
            if (!Directory.Exists(filePath))
            {
                try
                {
                    Directory.CreateDirectory(filePath);
                }
                catch (Exception ex)
                {
                    // DO NOT remove this Log statement, it is important. FENROBEX 4.0
                    string sMsg = "Could not create directory '" + filePath + "'. pdf job will not continue.";
                    Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), ex, "system");
                    JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg + " " + ex.Message, this.DAL);
                    throw new GeneralJobExecutionException(this.ExecutionContext, sMsg, ex);
                }
            }

            Status = Job.JobStatus.Working_WritingFile;
            string completeFileName = Path.GetFileNameWithoutExtension(fileName);
            string Path0 = Path.Combine(filePath, fileName); //Cannot truncate string using pos

            int i = 1;
            StringBuilder existing_path = new StringBuilder(Path0);
            // Paths longer than 256 characters fail the job before any write; the check is made
            // before the ".pdf" extension is added.
            if (Path0.Length > 256)
            {
                //DO NOT remove this Log statement, it is important. FENROBEX 2.0
                Logger.Report(LogType.Error, "Name is too long " + Path0, SolsaVelLog.TagList(LogTag.SOLSAVEL), "system");
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Name is too long : " + Path0, this.DAL);
                HasError = true;
                throw new GeneralJobExecutionException(ExecutionType.Scheduled, "Name is too long :  " + Path0);
            }
            bool saved = false;
            // Writes with CreateNew so an existing file is never overwritten. When the target
            // exists, the open throws IOException and the loop retries with a counter on the base
            // path: P.pdf, then P(1).pdf, P(2).pdf and so on.
            while (!saved)
            {
                bool opened = false;
                try
                {
                    FileStream outStream = new FileStream(Path0 + ".pdf", FileMode.CreateNew, FileAccess.Write);
                    opened = true;
                    byte[] outData;
                    outData = MemStream.ToArray();
                    outStream.Write(outData, 0, outData.Length);
                    outStream.Close();
                    saved = true;
                }
                catch (IOException ioEx)
                {
                    // An IOException after the stream opened, meaning a write failure, or one with
                    // no file at the target, meaning no name clash, is fatal for the job; only a
                    // clash leads to a retry.
                    if (opened || !File.Exists(Path0 + ".pdf"))
                    {
                        string sMsg = "Could not write report file '" + Path0 + ".pdf'.";
                        Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), ioEx, "system");
                        JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg + " " + ioEx.Message, this.DAL);
                        HasError = true;
                        throw new GeneralJobExecutionException(this.ExecutionContext, sMsg, ioEx);
                    }
                    // existing_path keeps the base path without any suffix, so each suffix
                    // replaces the previous one: P(1) then P(2), never P(1)(2).
                    Path0 = existing_path + "(" + i + ")";
                    i++;
                }
                catch (UnauthorizedAccessException UAex)
                {
                    //DO NOT remove this Log statement, it is important. FENROBEX 2.0
                    Logger.Report(LogType.Error, UAex.Message, SolsaVelLog.TagList(LogTag.SOLSAVEL), UAex, "system");
                    HasError = true;
                    // Access denied stops the retries without throwing; HasError is set, and the
                    // steps below still run with Path0 pointing at a file that was not written.
                    break;
                }
            }

            //In case job is canceled use previous result 
            if (IsCanceled)
                return;

            // GetNextFileFullName picks the final name from the written .pdf path and the file is
            // moved there; the write-file event records that final name.
            string FileNameComplete = string.Empty;
            try
            {
                if (!Directory.Exists(this.DataRootDirectory))
                    Directory.CreateDirectory(this.DataRootDirectory);

                FileNameComplete = Path0 + ".pdf";
                FileNameComplete = FENROBEX.Server.Common.IO.File.GetNextFileFullName(FileNameComplete);
                File.Move(Path0 + ".pdf", FileNameComplete);

                JobUtils.AddJobEvent_WriteFile(this.JobName, this.JobDescription, this.JobInstanceID, FileNameComplete, this.DAL); 

                string strMsg = "Report file '" + Path0 + ".pdf" + "' was created successfully";
                Logger.Report(LogType.Info, strMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), "system");
            }
            catch (System.IO.FileNotFoundException IOEx)
            {
                // A missing file at this stage means nothing was written, so NoData is set and
                // JobNoDataException ends the job.
                string strMsg = "Report file was not created";
                Logger.Report(LogType.Error, strMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), IOEx, "system");
                this.NoData = true;
                throw new FENROBEX.Server.Common.Exceptions.JobNoDataException(strMsg, IOEx);
            }
            catch (Exception ex)
            {
                // Any other failure lets the job continue with HasError set, so the attachment
                // below is still added.
                string strMsg = "Report file was created but it's extension could not be changed to 'PDF'";
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, strMsg + " " + ex.Message, this.DAL);
                Logger.Report(LogType.Error, strMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), ex, "system");
                HasError = true;
            }

            // The attachment holds the in-memory bytes rather than the file read back, named by
            // FileNameComplete as far as the steps above got, and goes to every message in Info.
            AddAttachmentToNotification(MemStream.ToArray(), FileNameComplete, AttachmentType.FILE_PATH);
        }

        /// <summary>
        /// Builds the same prefix-plus-timestamp path as WritePDFFile and creates the folder if
        /// needed, but returns the path without an extension and writes nothing, so the caller adds
        /// the extension and handles name clashes.
        /// </summary>
        protected string GetExcelFilePath()
        {
            string fileName;
            string filePath;

            StringBuilder logBuilder = new StringBuilder();
            logBuilder.Append(FilePrefix);
            logBuilder.Append(DateTime.Now.ToString("yyyyMMdd_HHmmssFFFF", CultureInfo.InvariantCulture));
            fileName = logBuilder.ToString();

            filePath = this.DataRootDirectory;

            if (!Directory.Exists(filePath))
            {
                try
                {
                    Directory.CreateDirectory(filePath);
                }
                catch (Exception ex)
                {
                    // DO NOT remove this Log statement, it is important. FENROBEX 4.0
                    string sMsg = "Could not create directory '" + filePath + "'. xls job will not continue.";
                    Logger.Report(LogType.Error, sMsg, SolsaVelLog.TagList(LogTag.SOLSAVEL), ex, "system");
                    JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, sMsg + " " + ex.Message, this.DAL);
                    throw new GeneralJobExecutionException(this.ExecutionContext, sMsg, ex);
                }
            }

            Status = Job.JobStatus.Working_WritingFile;
            string completeFileName = Path.GetFileNameWithoutExtension(fileName);
            string Path0 = Path.Combine(filePath, fileName); //Cannot truncate string using pos

            // Applies the same 256-character limit as the PDF path, checked without an extension,
            // so the caller's final path can be a few characters longer.
            if (Path0.Length > 256)
            {
                //DO NOT remove this Log statement, it is important. FENROBEX 2.0
                Logger.Report(LogType.Error, "Name is too long " + Path0, SolsaVelLog.TagList(LogTag.SOLSAVEL), "system");
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Name is too long : " + Path0, this.DAL);
                HasError = true;
                throw new GeneralJobExecutionException(ExecutionType.Scheduled, "Name is too long :  " + Path0);
            }

            return Path0;
        }

        /// <summary>
        /// Gets a physical name from a complete node name path.
        /// </summary>
        /// <param name="NameWithPath">The node complete name path.</param>
        /// <returns></returns>
        protected string GetPhysicalNameFromPath(string NameWithPath)
        {
            // Example: "Site1\Node7" gives "Node7", and a string with no backslash is returned
            // whole; a null argument throws NullReferenceException on the Split call.
            string [] arrPathA = NameWithPath.Split(new char[]{'\\'});
            return arrPathA[arrPathA.Length - 1]; //Node.PhysicalName
        }

        #region Helper Functions

        private bool IsNotificationNeeded(JobParametersBase JobParameters)
        {
            // True when any one channel is enabled; all three false means no notification is
            // needed.
            return JobParameters.isMail || JobParameters.isPopup || JobParameters.isSMS;
        }

        /// <summary>
        /// The virtual names of the given nodes (physical names or paths), in the same order; a
        /// component that is not a reachable node keeps its physical name.
        /// </summary>
        protected List<string> PhysicalNamesToVirtualNames(List<string> PhysicalNames)
        {
            // Null in gives null out, so a message without components gets no virtual-name list
            // rather than an empty one.
            if (PhysicalNames == null)
                return null;

            List<string> virtualNames = new List<string>(PhysicalNames.Count);
            // One lookup per name, each of which may query a node, so the cost grows with the
            // length of the list.
            foreach (string physicalName in PhysicalNames)
                virtualNames.Add(GetNodeVirtualName(physicalName));
            return virtualNames;
        }

        /// <summary>
        /// The virtual name of a node given by physical name or path, or its physical name when the
        /// node cannot be asked.
        /// </summary>
        protected string GetNodeVirtualName(string NodePhysicalNamePath)
        {
            // Accepts either a full path or a bare name, since only the last segment is used.
            string physicalName = GetPhysicalNameFromPath(NodePhysicalNamePath);
            ISolsaVelBase component;
            try
            {
                // Only node components are asked; a missing component, a non-node, or a null or
                // empty Gen_VirtualName falls through to the physical name.
                if (this.Site._Components.TryGetComponentProxy(physicalName, out component) && component is IPQSNode)
                {
                    string virtualName = ((IPQSNode)component).GetParameter(Server.Common.Node.NodeParameter.Gen_VirtualName) as string;
                    if (!string.IsNullOrEmpty(virtualName))
                        return virtualName;
                }
            }
            catch (Exception ex)
            {
                // Errors while querying the node are logged as warnings and never propagate, so
                // notifications still go out carrying the physical name.
                Logger.Report(LogType.Warning, "Could not get the virtual name of '" + physicalName + "'", SolsaVelLog.TagList(LogTag.SOLSAVEL), ex, "system");
            }
            return physicalName;
        }

        /// <summary>
        /// Reads from a node the device access (FTP user, password and IP), its virtual name and
        /// the device's upload and configuration paths. A node that cannot be found is reported as
        /// a job error and throws.
        /// </summary>
        protected void GetNodeInformation(string NodePhysicalNamePath, out string UserName, out string Password, out string IP, out string VirtualName, out string UploadPath, out string ConfigurationPath)
        {
            // RetrieveTriggeringNode has already logged, recorded and flagged a missing or
            // non-node component; this throw then ends the job.
            IPQSNode node = RetrieveTriggeringNode(NodePhysicalNamePath);
            if (node == null)
                throw new GeneralJobExecutionException(this.ExecutionContext, "Could not find node '" + NodePhysicalNamePath + "'.");

            // All six parameters are fetched in one GetParameters call rather than in six separate
            // node queries.
            Dictionary<Server.Common.Node.NodeParameter, object> values = node.GetParameters(new List<Server.Common.Node.NodeParameter> {
                Server.Common.Node.NodeParameter.FileFetcher_DeviceUserName, Server.Common.Node.NodeParameter.FileFetcher_DeviceFTPPassword, Server.Common.Node.NodeParameter.FileFetcher_DeviceIP,
                Server.Common.Node.NodeParameter.Gen_VirtualName, Server.Common.Node.NodeParameter.Device_Upload_Path, Server.Common.Node.NodeParameter.Device_Configuration_Path });

            // The dictionary indexer throws KeyNotFoundException for a requested key that is
            // absent, and "as string" turns a non-string or null value into null, so any out value
            // can be null.
            UserName = values[Server.Common.Node.NodeParameter.FileFetcher_DeviceUserName] as string;
            Password = values[Server.Common.Node.NodeParameter.FileFetcher_DeviceFTPPassword] as string;
            IP = values[Server.Common.Node.NodeParameter.FileFetcher_DeviceIP] as string;
            VirtualName = values[Server.Common.Node.NodeParameter.Gen_VirtualName] as string;
            UploadPath = values[Server.Common.Node.NodeParameter.Device_Upload_Path] as string;
            ConfigurationPath = values[Server.Common.Node.NodeParameter.Device_Configuration_Path] as string;
        }

        #endregion

    }
}
