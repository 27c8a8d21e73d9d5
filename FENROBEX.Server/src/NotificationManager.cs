/*
 * Queues, sends and records email, SMS and popup notifications for the server, and uses the DAL
 * both to store them and to hold the modem and SMTP settings. Callers can send an email or SMS at
 * once through SendNotification, which makes up to three attempts and stores the result as Read.
 * They can instead store a Pending record through AddAsyncNotification and leave delivery to a
 * background operation. That operation runs every ten seconds and on request: it reloads settings,
 * reads every record the DAL returns into per-channel queues, retries earlier failures kept in an
 * in-memory reattempt list, then sends newly queued email and SMS and writes per-recipient results
 * back. Settings are re-read on each immediate send and each cycle, so both paths share the same
 * configuration fields, while query methods turn DAL records back into NotifyMessage objects.
 */
namespace FENROBEX.Server
{
    using System;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.IO;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Configuration;
    using FENROBEX.Server.Common.Threading;
    using FENROBEX.Server.Common.NotificationService;
    using FENROBEX.Server.Common.NotificationMessages;
    using FENROBEX.Logger;
    using System.Net;

    using FENROBEX.Server.DAL.DalComponents.Shared;
    using FENROBEX.Server.DAL;
    using System.Text;
    using FENROBEX.SolsaVel;
    using FENROBEX.SMS;

    using Attachment = FENROBEX.Server.Common.NotificationService.Attachment;

    /// <summary>
    /// Runs as a background service handler: the constructor registers one periodic operation, and
    /// the base class calls back into GetHandlers, OnThreadStarting and OnException. The set of
    /// operations comes from the NotificationOperation enum.
    /// </summary>
    public class NotificationManager : BackgroundServiceHandler
    {
        #region Constants

        /// <summary>
        /// Time resolution passed to the base handler together with the service name; the
        /// ten-second period below is registered on top of it.
        /// </summary>
        private static readonly TimeSpan SERVICE_TIME_RESOULTION = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Interval for the ProcessNotifications operation registered in the constructor.
        /// AddAsyncNotification also requests a run after each insert, so it does not rely on this
        /// period alone.
        /// </summary>
        private readonly TimeSpan PERIODIC_TIME_TO_CHECK_NOTIFICATIONS = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Used two ways. SendNotification uses it as a loop cap, making up to three immediate
        /// attempts. DoProcessNotifications uses it as the limit on a reattempt entry's failure
        /// count, and drops the entry once that count reaches three.
        /// </summary>
        private const int MAXIMUM_REATTEMPTS_PER_MESSAGE = 3;
        /// <summary>
        /// SMTP port used when the gateway setting has no colon, or when the text after the colon
        /// is not an integer.
        /// </summary>
        private const int DEFAULT_EMAIL_PORT = 25;
        /// <summary>
        /// Ten mebibytes, 10,485,760 bytes. Only the popup branch of GetActiveNotifications checks
        /// it. An attachment of exactly this size is kept, but one byte more and it is handed out
        /// with its name only and null data.
        /// </summary>
        private const int MAX_SIZE_OF_ATTACHMENT = 1024 * 1024 * 10;

        #endregion

        #region Fields

        /// <summary>
        /// Used for storing and reading notifications, for updating their overall and per-recipient
        /// status, and for reading the modem and SMTP settings on every configuration load.
        /// </summary>
        private readonly IServerDAL _DAL;

        /// <summary>
        /// Thread Safe component log
        /// </summary>
        private readonly SolsaVelLog _Logger;

        /// <summary>
        /// Read only by GetVirtualName, which walks the Target's component list to map a physical
        /// name to a virtual one.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<SolsaVelCollection> _Components;

        /// <summary>
        /// The current running machine physical name
        /// </summary>
        private readonly string _ServerPhysicalName;


        // SMS configuration
        private bool _EnableSMS;
        /// <summary>
        /// Serial settings for the SMS modem. LoadNotificationConfiguration overwrites them, and
        /// SendSMS copies them into a new messaging module on every call, so a changed setting
        /// takes effect on the next send.
        /// </summary>
        private string _SMSPort;
        private BaudRate _SMSBaudRate;
        private DataBits _SMSDataBits;
        private Parity _SMSParity;
        private StopBits _SMSStopBits;
        private FlowControl _SMSFlowControl;
        private int _SMSReattempts;

        // Email configuration
        private bool _EnableEmail;
        private string _EmailDefaultServerEmail;
        /// <summary>
        /// Either a host name or host:port; SendMail splits it on the first colon when it builds
        /// the SMTP client.
        /// </summary>
        private string _EmailSTMPGateway;
        private bool _EmailAllowAttachments;
        /// <summary>
        /// Username and password become the NetworkCredential that SendMail sets on each SMTP
        /// client.
        /// </summary>
        private string _Username;
        private string _Password;

        /// <summary>
        /// the current Notifications Reattempts 
        /// </summary>
        private List<ReattemptWrapper> _NotificationReattemptStore;

        /// <summary>
        /// Per-channel work queues. GetAllNotification appends each record the DAL returns to the
        /// matching queue, and DoProcessNotifications empties them in the same cycle: popups first,
        /// then email, then SMS.
        /// </summary>
        private Queue<NotifyMessage> _EmailQueue;
        private Queue<NotifyMessage> _SMSQueue;
        private Queue<NotifyMessage> _PopupQueue;

        #endregion

        #region Construction

        /// <summary>
        /// Requires a non-null argument object, whose own constructor has already checked DAL and
        /// the server name. The manager starts with an empty reattempt list and empty queues, then
        /// registers the periodic operation.
        /// </summary>
        public NotificationManager(NotificationManagerArguments args)
            : base("Notification Service", SERVICE_TIME_RESOULTION)
        {
            if (args == null)
            {
                throw new ArgumentNullException("NotificationServiceArguments");
            }

            _DAL = args.DAL;
            _Logger = args.Logger;
            // The explicit cast converts the collection handed in by the caller into the weak
            // wrapper that GetVirtualName dereferences.
            _Components = (FENROBEX.Server.Common.WeakReference<SolsaVelCollection>)args.Components;
            _ServerPhysicalName = args.ServerPhysicalName;

            // The reattempt list is touched only by the processing cycle, through
            // DoProcessNotifications, Send and GetMessageReattempts. SendNotification retries in
            // its own loop and never adds to it.
            _NotificationReattemptStore = new List<ReattemptWrapper>();
            _EmailQueue = new Queue<NotifyMessage>();
            _SMSQueue = new Queue<NotifyMessage>();
            _PopupQueue = new Queue<NotifyMessage>();

            // The operation key is the enum value cast to int. GetHandlers generates handlers from
            // the same enum, and AddAsyncNotification passes the same key to Run.
            SetPeriodicOperation((int)NotificationOperation.ProcessNotifications, PERIODIC_TIME_TO_CHECK_NOTIFICATIONS, false);
        }

        /// <summary>
        /// Bundle of constructor inputs. All properties have private setters except
        /// ServicePriority, which can still be set after construction.
        /// </summary>
        public sealed class NotificationManagerArguments
        {
            /// <summary>
            /// Gets the Data Access Layer driver
            /// </summary>
            public IServerDAL DAL { get; private set; }

            /// <summary>
            /// The machine physical name
            /// </summary>
            public string ServerPhysicalName { get; private set; }

            public SolsaVelCollection Components { get; private set; }

            public System.Threading.ThreadPriority? ServicePriority { get; set; }

            /// <summary>
            /// Gets the Notification component logger
            /// </summary>
            public SolsaVelLog Logger { get; private set; }

            public NotificationManagerArguments(IServerDAL DAL,
                                                string ServerPhysicalname,
                                                SolsaVelCollection Components,
                                                SolsaVelLog Logger)
            {
                // Only DAL and the server name are checked here; Components and Logger are stored
                // as given.
                if (DAL == null)
                {
                    throw new ArgumentNullException("DAL");
                }

                // A null or empty name is rejected. The stored name is later compared with the
                // caller's component name in GetNotifications and stamped on the messages returned
                // to callers.
                if (string.IsNullOrEmpty(ServerPhysicalname))
                {
                    throw new ArgumentNullException("ServerPhysicalname");
                }

                this.DAL = DAL;
                this.Components = Components;
                this.ServerPhysicalName = ServerPhysicalname;
                this.Logger = Logger;
            }
        }

        #endregion

        #region Public Methods

        #region External access methods

        /// <summary>
        /// Sends an email or SMS on the caller's thread and throws if it cannot, rather than
        /// leaving the message to the background cycle; popups are handed to AddAsyncNotification.
        /// The caller's message is changed, because its From is overwritten before anything else
        /// happens.
        /// </summary>
        public void SendNotification(NotifyMessage Message, bool InserAttachmentDataToDB)
        {
            bool sentSuccessfully = false;

            // From is set from the component's virtual name plus a fixed mail domain before the
            // record is built, so the stored Sender and the SMTP sender both carry it. A physical
            // name with no matching component is used unchanged.
            Message.From = GetVirtualName(Message.PhysicalName) + "@FENROBEX.example";

            List<int> notifiedRecipientsIDs;

            // Built before any send, with Read status, so the stored copy reflects the message as
            // the caller passed it plus the new From. It is inserted only after a successful send.
            NotificationMessage notifyMsg = BuildNotificationMessage(Message, NotificationMessage.NotificationStatus.Read);

            switch (Message.MsgType)
            {
                case NotifyMessage.MessageType.Email:
                    // Settings are reloaded on every call, which also refreshes the fields the
                    // background cycle reads. An exception while reading the e-mail settings
                    // propagates to the caller before any send.
                    LoadNotificationConfiguration();
                    if (_EnableEmail)
                    {
                        // Stops at the first success and makes at most three attempts. For
                        // example, if the first SendMail returns false and the second returns
                        // true, that is two attempts and one stored record. A message whose
                        // addresses are all invalid makes SendMail return false each time, so it
                        // uses all three attempts.
                        for (int i = 0; (!sentSuccessfully && i < MAXIMUM_REATTEMPTS_PER_MESSAGE); i++)
                        {
                            sentSuccessfully = SendMail(Message, out notifiedRecipientsIDs);
                        }

                        if (sentSuccessfully)
                        {
                            // Stored only after a successful send, with Read status and the
                            // current time.
                            _DAL.Notifications.InsertNotification(notifyMsg, InserAttachmentDataToDB,
                                                             NotificationMessage.NotificationStatus.Read,
                                                             DateTime.Now, null);
                            _Logger.Report(LogType.Information, "Notification was added with a subject: " + notifyMsg.Subject, SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                        }
                        else
                        {
                            // After three failed attempts nothing is stored; the failure reaches
                            // the caller only as this exception.
                            throw new Exception("Fail to send Email");
                        }
                    }
                    else
                    {
                        // A disabled channel is reported as an argument error and nothing is
                        // stored.
                        throw new ArgumentException("Sending Email is disabled");
                    }
                    break;
                case NotifyMessage.MessageType.Popup:
                    // Popups are never delivered here; they are stored as Pending, like any
                    // asynchronous notification.
                    AddAsyncNotification(Message, InserAttachmentDataToDB);
                    break;
                case NotifyMessage.MessageType.SMS:
                    LoadNotificationConfiguration();
                    if (_EnableSMS)
                    {
                        for (int i = 0; (!sentSuccessfully && i < MAXIMUM_REATTEMPTS_PER_MESSAGE); i++)
                        {
                            // Each attempt builds, connects and disconnects a fresh modem session
                            // inside SendSMS.
                            sentSuccessfully = SendSMS(Message);
                        }

                        if (sentSuccessfully)
                        {
                            _DAL.Notifications.InsertNotification(notifyMsg, InserAttachmentDataToDB,
                                                             NotificationMessage.NotificationStatus.Read,
                                                             DateTime.Now, null);
                            _Logger.Report(LogType.Information, "Notification was added with a subject: " + notifyMsg.Subject, SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                        }
                        else
                        {
                            // Same rule as for e-mail: three failed attempts store nothing and
                            // raise this exception.
                            throw new Exception("Fail to send SMS");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Sending SMS is disabled");
                    }
                    break;
                default:
                    // Any type other than the three channels is rejected before anything is
                    // stored.
                    throw new NotSupportedException("Not supported type : " + Message.MsgType.ToString());
            }
        }


        /// <summary>
        /// Stores the message as Pending with no sent time, then asks the base handler to run the
        /// processing cycle. Unlike SendNotification, it leaves From as the caller set it, so the
        /// stored Sender is whatever the message already carried.
        /// </summary>
        public void AddAsyncNotification(NotifyMessage Message, bool InserAttachmentDataToDB)
        {
            NotificationMessage notifyMsg = BuildNotificationMessage(Message, NotificationMessage.NotificationStatus.Pending);
            _DAL.Notifications.InsertNotification(notifyMsg, InserAttachmentDataToDB,
                                                 NotificationMessage.NotificationStatus.Pending,
                                                 null, null);
            _Logger.Report(LogType.Information, "Notification was added with a subject: " + notifyMsg.Subject, SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
            // Requests the ProcessNotifications operation by its int key.
            Run((int)NotificationOperation.ProcessNotifications);
        }

        /// <summary>
        /// Returns the source list of notification
        /// </summary>
        public List<FENROBEX.Server.Common.NotificationMessages.NotifyMessage> GetNotifications(FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType type)
        {
            // Each known type maps to a per-type DAL read; any other value returns an empty list
            // instead of throwing.
            switch (type)
            {
                case NotifyMessage.MessageType.Email:
                    return GetActiveNotifications(NotifyMessage.MessageType.Email);
                case NotifyMessage.MessageType.Popup:
                    return GetActiveNotifications(NotifyMessage.MessageType.Popup);
                case NotifyMessage.MessageType.SMS:
                    return GetActiveNotifications(NotifyMessage.MessageType.SMS);
                default:
                    return new List<FENROBEX.Server.Common.NotificationMessages.NotifyMessage>();
            }
        }

        /// <summary>
        /// Reads a date-ranged, optionally filtered set of records and converts them back to
        /// NotifyMessage objects, rebuilding the recipients according to each record's channel.
        /// </summary>
        public List<NotifyMessage> GetNotifications(DateTime StartDate, DateTime EndDate, string ComponentPhysicalName, NotifyMessage.MessageType? Type, bool IncludeAttachment, bool IncludeFilePath, int MaxRecords)
        {
            List<NotifyMessage> result = new List<NotifyMessage>();

            NotificationMessage.NotificationType? type = null;

            // A null Type, or a value outside the three channels, leaves the filter null when it
            // is passed to the DAL.
            if (Type.HasValue)
            {
                switch (Type.Value)
                {
                    case NotifyMessage.MessageType.Email: type = NotificationMessage.NotificationType.EMail; break;
                    case NotifyMessage.MessageType.Popup: type = NotificationMessage.NotificationType.Popup; break;
                    case NotifyMessage.MessageType.SMS: type = NotificationMessage.NotificationType.SMS; break;
                }
            }

            ICollection<NotificationMessage> notifications;

            // When the caller names this server itself, an empty string is passed as the component
            // filter instead of the name.
            if (_ServerPhysicalName == ComponentPhysicalName)
            {
                notifications = _DAL.Notifications.GetNotifications(StartDate, EndDate, string.Empty, type, IncludeAttachment, IncludeFilePath, MaxRecords);
            }
            else
            {
                notifications = _DAL.Notifications.GetNotifications(StartDate, EndDate, ComponentPhysicalName, type, IncludeAttachment, IncludeFilePath, MaxRecords);
            }

            foreach (NotificationMessage notification in notifications)
            {
                // From is rebuilt from the current virtual name and the fixed domain rather than
                // copied from the stored Sender. Status and Importance are cast between the DAL
                // and message enums by numeric value, so the two enum pairs must keep matching
                // values.
                NotifyMessage message = new NotifyMessage()
                {
                    PhysicalName = notification.PhysicalName,
                    ServerPhysicalName = _ServerPhysicalName,
                    Subject = notification.Subject,
                    Body = notification.Body,
                    From = GetVirtualName(notification.PhysicalName) + "@FENROBEX.example",
                    Status = (FENROBEX.Server.Common.NotificationMessages.NotifyMessage.NotificationStatus)notification.Status,
                    Importance = (NotifyMessage.ImportanceLevel)notification.Importance,
                    NotifyMessageID = notification.NotifyMessageID,
                    InsertDateTime = notification.InsertDateTime
                };

                // A record of any other type keeps the default MsgType and gets no recipients.
                switch (notification.Type)
                {
                    case NotificationMessage.NotificationType.EMail:
                        message.MsgType = NotifyMessage.MessageType.Email;

                        // Email and SMS recipient maps are keyed by recipient ID. The key becomes
                        // RecipientID, and the value becomes the address or phone number.
                        foreach (KeyValuePair<int, string> recipientPair in notification.EmailRecipients)
                        {
                            Recipient r = new Recipient();
                            r.EmailAddress = recipientPair.Value;
                            r.RecipientID = recipientPair.Key;

                            message.Recipients.Add(r);
                        }
                        break;
                    case NotificationMessage.NotificationType.SMS:
                        message.MsgType = NotifyMessage.MessageType.SMS;
                        foreach (KeyValuePair<int, string> recipientPair in notification.PhoneRecipients)
                        {
                            Recipient r = new Recipient();
                            r.SMSPhoneNumber = recipientPair.Value;
                            r.RecipientID = recipientPair.Key;

                            message.Recipients.Add(r);
                        }
                        break;
                    case NotificationMessage.NotificationType.Popup:
                        message.MsgType = NotifyMessage.MessageType.Popup;
                        // Popup records carry recipient IDs only, with no address or number.
                        foreach (int id in notification.PopupRecipients)
                        {
                            Recipient r = new Recipient();
                            r.RecipientID = id;

                            message.Recipients.Add(r);
                        }
                        break;
                }

                result.Add(message);
            }

            return result;
        }

        public NotifyMessage GetNotification(int notifyID)
        {
            return null;
        }

        #endregion

        #region Internal access methods

        /// <summary>
        /// Gets the current data state id
        /// </summary>
        public Guid CurrentDataState { get { return _DAL.Notifications.DataStateID; } }

        #endregion

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// converts between External NotificationMessage types to internal NotificationMessage types
        /// </summary>
        private NotificationMessage BuildNotificationMessage(NotifyMessage Message, NotificationMessage.NotificationStatus MessageStatus)
        {
            // An unknown MsgType leaves Type at its default. The caller's RecipientID values are
            // not carried over; the recipient maps are keyed by position instead, as numbered
            // below.
            NotificationMessage notifyMessage = new NotificationMessage();

            notifyMessage.PhysicalName = Message.PhysicalName;

            switch (Message.MsgType)
            {
                case NotifyMessage.MessageType.Email:
                    notifyMessage.Type = NotificationMessage.NotificationType.EMail;
                    break;
                case NotifyMessage.MessageType.Popup:
                    notifyMessage.Type = NotificationMessage.NotificationType.Popup;
                    break;
                case NotifyMessage.MessageType.SMS:
                    notifyMessage.Type = NotificationMessage.NotificationType.SMS;
                    break;
                default:
                    break;
            }

            notifyMessage.Subject = Message.Subject;
            notifyMessage.Body = Message.Body;
            notifyMessage.Sender = Message.From;

            // Each attachment's data and its data type are stored under the attachment name, in
            // two parallel maps.
            foreach (Attachment attach in Message.Attachments)
            {
                notifyMessage.Attachments.Add(attach.Name, attach.Data);
                notifyMessage.AttachmentType.Add(attach.Name, attach.DataType);
            }

            // The two counters run separately, and each starts at 1. Example: for recipients A
            // with only an email, B with only a phone and C with both, the email map becomes 1 to
            // A and 2 to C, and the phone map becomes 1 to B and 2 to C. A recipient with neither
            // is dropped.
            int recepientIndex = 1;
            int phoneIndex = 1;
            foreach (Recipient recipient in Message.Recipients)
            {
                if (!string.IsNullOrEmpty(recipient.EmailAddress))
                    notifyMessage.EmailRecipients.Add(recepientIndex++, recipient.EmailAddress);

                if (!string.IsNullOrEmpty(recipient.SMSPhoneNumber))
                    notifyMessage.PhoneRecipients.Add(phoneIndex++, recipient.SMSPhoneNumber);
            }

            // The status is the caller's choice: Read for SendNotification and Pending for
            // AddAsyncNotification.
            notifyMessage.Status = MessageStatus;

            return notifyMessage;
        }

        /// <summary>
        /// Clear HTML Tags from a text and return the result.
        /// </summary>
        /// <param name="text">Text to clear HTML tags from</param>
        private string ClearHTMLTags(string text)
        {

            // Removal is exact and case-sensitive, so upper-case or self-closing variants of these
            // tags remain. A removed line break inserts no space, so two lines run together. text
            // must not be null, since Contains is called on it directly.
            if (text.Contains("<br>"))
            {
                text = text.Replace("<br>", "");
            }

            if (text.Contains("<h3>"))
            {
                text = text.Replace("<h3>", "");
            }

            if (text.Contains("</h3>"))
            {
                text = text.Replace("</h3>", "");
            }

            return text;
        }

        /// <summary>
        /// Process all unhandled notification messages and send them in the right order
        /// </summary>
        private void DoProcessNotifications()
        {
            // One processing cycle, and its order matters. Settings are reloaded first so the
            // enable flags are current, and the queues are refilled from the DAL. Earlier failures
            // are retried before new messages are sent, and a new message that still has a
            // reattempt entry is skipped, so nothing is sent twice in one cycle.
            bool sentSuccessfully = false;
            NotifyMessage currentMessage = null;

            int messageReattempts = 0;
            DateTime messageReattemptsTime;

            List<int> notifiedRecipientsIDs;

            try
            {
                // A failure here is logged, and the cycle continues with whatever values the
                // fields held before.
                LoadNotificationConfiguration();
            }
            catch (Exception ex)
            {
                _Logger.Report(LogType.Error,
                               "Notification Service could not load notification configuration",
                               SolsaVelLog.TagList(LogTag.ServerDisplay), ex, "system");
            }
            
            // Both flags are set to true at the start of their blocks in
            // LoadNotificationConfiguration, and the SMS flag is set back to false when the modem
            // settings cannot be read. The e-mail flag is false here only if this method runs
            // before any successful load, because later failures leave the earlier values in place.
            if (!_EnableEmail && !_EnableSMS)
            {
                return;
            }

            // Refills all three queues from every record the DAL returns; only that side effect
            // matters here.
            GetAllNotification();

            //-Hand over the queued popup messages.
            while (_PopupQueue.Count > 0)
            {
                // Each queued popup is dequeued and passed on; popups never go through Send or the
                // reattempt list.
                ActivatePopup(_PopupQueue.Dequeue());
            }

            // A snapshot of the reattempt list is needed because the loop below removes entries,
            // and removing from a List while enumerating it throws InvalidOperationException.
            List<ReattemptWrapper> dummyList = new List<ReattemptWrapper>();

            foreach (ReattemptWrapper reattemptsTop in _NotificationReattemptStore)
            {
                dummyList.Add(reattemptsTop);
            }

            //-Reattempts to send the failed before messages.
            foreach (ReattemptWrapper reattemptsTop in dummyList)
            {
                currentMessage = reattemptsTop.Message;
                messageReattemptsTime = DateTime.Now;

                // Retries only the channel that failed. On failure Send itself increments
                // NumberOfAttempts, so the count read next already includes this attempt.
                sentSuccessfully = Send(currentMessage, reattemptsTop.PartToReattempt, out notifiedRecipientsIDs);

                if (!sentSuccessfully) //If failed get the number of reattempts.
                {
                    messageReattempts = reattemptsTop.NumberOfAttempts;

                    // Trace: the first failure in Send stores a count of 1. A failed retry in the
                    // next cycle raises it to 2, and the entry stays. A second failed retry raises
                    // it to 3, which reaches the limit, so the entry is dropped and the record is
                    // marked Failed after three failed sends in total.
                    if (messageReattempts >= MAXIMUM_REATTEMPTS_PER_MESSAGE) //remove the message if reattempts exceeded.
                    {
                        _NotificationReattemptStore.Remove(reattemptsTop);
                        _DAL.Notifications.UpdateNotificationStatus(currentMessage.NotifyMessageID, NotificationMessage.NotificationStatus.Failed);
                        _Logger.Report(LogType.Error, "Notification could not be sent, subject: " + currentMessage.Subject, SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                    }
                }
                else
                {
                    // On success the entry is dropped and the record's overall status is set to
                    // Read, after Send has written the per-recipient results. A retry on a channel
                    // that has since been disabled also ends here, because Send returns true
                    // without sending in that case.
                    _NotificationReattemptStore.Remove(reattemptsTop);

                    _DAL.Notifications.UpdateNotificationStatus(currentMessage.NotifyMessageID, NotificationMessage.NotificationStatus.Read);
                    _Logger.Report(LogType.Debug, "Notification sent successfully, subject: " + currentMessage.Subject, SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                }
            }

            //-Get and handle the new Email messages.
            int emailCount = _EmailQueue.Count;
            // The count is taken once, so the loop handles exactly the messages queued at this
            // point.
            for (int i = 0; i < emailCount; i++)
            {
                currentMessage = _EmailQueue.Dequeue();
                try
                {
                    ReattemptWrapper nWraper;

                    // Messages still in the reattempt list were already retried earlier in this
                    // cycle, so they are skipped here.
                    if (GetMessageReattempts(currentMessage.NotifyMessageID, out nWraper) == -1)
                    {
                        // The result is not checked, because on failure Send has already added the
                        // message to the reattempt list.
                        Send(currentMessage, NotifyMessage.MessageType.Email, out notifiedRecipientsIDs);
                        _Logger.Report(LogType.Information, "Email " + currentMessage.NotifyMessageID + " message was sent", SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                    }                    
                }
                catch (Exception ex)
                {
                    // Anything thrown out of Send lands here, such as a From address that
                    // MailAddress rejects or a failing DAL update. Every recipient of the message
                    // is then marked Failed, and the message is not added to the reattempt list.
                    _Logger.Report(LogType.Error, "SMS " + currentMessage.NotifyMessageID + " message was not sent check the modem configuration", SolsaVelLog.TagList(LogTag.ServerDisplay), ex, "system");

                    notifiedRecipientsIDs = new List<int>();
                    foreach (Recipient r in currentMessage.Recipients)
                    {
                        notifiedRecipientsIDs.Add(r.RecipientID);
                    }

                    // A message with no recipients gets no update at all.
                    if (notifiedRecipientsIDs.Count > 0)
                    {
                        _DAL.Notifications.UpdateNotification(currentMessage.NotifyMessageID, notifiedRecipientsIDs, DateTime.Now, null, NotificationMessage.NotificationStatus.Read,
                                                              NotificationMessage.NotificationStatus.Failed, null);
                    }
                }

            }

            //-Get and handle new SMS messages
            int smsCount = _SMSQueue.Count;
            // Same flow as for e-mail. A modem that cannot connect makes SendSMS return false,
            // which sends the message to the reattempt list rather than to the catch below.
            for (int i = 0; i < smsCount; i++)
            {
                currentMessage = _SMSQueue.Dequeue();
                try
                {
                    ReattemptWrapper nWraper;

                    if (GetMessageReattempts(currentMessage.NotifyMessageID, out nWraper) == -1)
                    {
                        Send(currentMessage, NotifyMessage.MessageType.SMS, out notifiedRecipientsIDs);
                        _Logger.Report(LogType.Information, "SMS " + currentMessage.NotifyMessageID + " message was sent", SolsaVelLog.TagList(LogTag.ServerDisplay), "system");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the messaging module or from the DAL update mark every
                    // recipient Failed, as in the e-mail loop.
                    _Logger.Report(LogType.Error, "SMS " + currentMessage.NotifyMessageID + " message was not sent check the modem configuration", SolsaVelLog.TagList(LogTag.ServerDisplay), ex, "system");

                    notifiedRecipientsIDs = new List<int>();
                    foreach (Recipient r in currentMessage.Recipients)
                    {
                        notifiedRecipientsIDs.Add(r.RecipientID);
                    }

                    if (notifiedRecipientsIDs.Count > 0)
                    {
                        _DAL.Notifications.UpdateNotification(currentMessage.NotifyMessageID, notifiedRecipientsIDs, DateTime.Now, null, NotificationMessage.NotificationStatus.Read,
                                                              NotificationMessage.NotificationStatus.Failed, null);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one message on one channel and records the outcome. A failure goes to the
        /// reattempt list, and a success goes to per-recipient DAL updates.
        /// </summary>
        private bool Send(NotifyMessage nMessage, NotifyMessage.MessageType type, out List<int> notifiedRecipientsIDs)
        {
            notifiedRecipientsIDs = new List<int>();

            // Starts as true, so every early return below reports success. Popups, and any channel
            // that is disabled, return true with nothing sent or recorded.
            bool sentSuccessfully = true;
            ReattemptWrapper reattemptsTop;
            switch (type)
            {
                case NotifyMessage.MessageType.Email:
                    if (_EnableEmail)
                        sentSuccessfully = SendMail(nMessage, out notifiedRecipientsIDs);
                    else
                        return sentSuccessfully; // return immideatly
                    break;
                case NotifyMessage.MessageType.Popup:
                    return true;
                case NotifyMessage.MessageType.SMS:
                    if (_EnableSMS)
                        sentSuccessfully = SendSMS(nMessage);
                    else
                        return sentSuccessfully; // return immideatly 

                    break;
            }

            // A first failure adds a wrapper with a count of 1 and the channel to retry; a later
            // failure raises the count of the existing wrapper. Nothing is written to the DAL on
            // this path.
            if (!sentSuccessfully) //If failed add the message to the reattempt list.
            {
                int messageReattempts = GetMessageReattempts(nMessage.NotifyMessageID, out reattemptsTop);
                if (messageReattempts == -1)
                {
                    ReattemptWrapper wrapper = new ReattemptWrapper()
                    {
                        Message = nMessage,
                        NumberOfAttempts = 1,
                        PartToReattempt = type
                    };

                    _NotificationReattemptStore.Add(wrapper);
                }
                else
                {
                    reattemptsTop.NumberOfAttempts++;
                }
            }
            else
            {
                // The sent time is taken after the send completes, and reception time is passed as
                // null.
                DateTime messageSentTime = DateTime.Now;
                DateTime? messageReceptionTime = null;

                bool successfullyRecived = false;

                switch (type)
                {
                    case NotifyMessage.MessageType.Email:
                        // Full success for e-mail means every recipient's address was accepted
                        // into the To list. Trace: with three recipients and one malformed
                        // address, two IDs are notified, so the partial update below covers those
                        // two only and the third gets no update.
                        if (_EnableEmail && notifiedRecipientsIDs.Count == nMessage.Recipients.Count)
                            successfullyRecived = true;
                        break;
                    case NotifyMessage.MessageType.SMS:
                        if (_EnableSMS)
                        {
                            // clear HTML tags from a SMS messages
                            nMessage.Body = ClearHTMLTags(nMessage.Body);

                            // For SMS every recipient counts as notified once SendSMS has returned
                            // true.
                            foreach (Recipient r in nMessage.Recipients)
                            {
                                notifiedRecipientsIDs.Add(r.RecipientID);
                            }
                            successfullyRecived = true;
                        }
                        break;
                    case NotifyMessage.MessageType.Popup:
                        // Popups cannot reach this point because they returned above. Any other
                        // type passed the first switch unchanged and reaches the default case
                        // below.
                        throw new InvalidOperationException("Can't have popups here");
                    default:
                        throw new NotSupportedException(type + " is not supported");
                }

                // The e-mail flag is always true after LoadNotificationConfiguration, so this check
                // passes unless loading the configuration failed partway through.
                if (_EnableEmail || _EnableSMS)
                {
                    if (successfullyRecived)
                    {
                        // Full success: each notified recipient is updated with the Success
                        // status.
                        _DAL.Notifications.UpdateNotification(nMessage.NotifyMessageID, notifiedRecipientsIDs,
                                                              messageSentTime, messageReceptionTime,
                                                             NotificationMessage.NotificationStatus.Read,
                                                             NotificationMessage.NotificationStatus.Success, null);
                    }
                    else if (notifiedRecipientsIDs.Count > 0)
                    {
                        // Partial e-mail delivery: the notified recipients are updated with no
                        // recipient status.
                        _DAL.Notifications.UpdateNotification(nMessage.NotifyMessageID, notifiedRecipientsIDs,
                                                              messageSentTime, messageReceptionTime,
                                                             NotificationMessage.NotificationStatus.Read,
                                                             null, null);
                    }        
                }
            }

            return sentSuccessfully;
        }

        /// <summary>
        /// Linear search by message ID. Returns the stored attempt count and its wrapper, or -1
        /// with a null wrapper when the ID is not in the list. Send adds a wrapper only after
        /// getting -1, so each ID has at most one entry.
        /// </summary>
        private int GetMessageReattempts(int messageID, out ReattemptWrapper wrapper)
        {
            wrapper = null;

            foreach (ReattemptWrapper nf in _NotificationReattemptStore)
            {
                if (nf.Message.NotifyMessageID == messageID)
                {
                    wrapper = nf;
                    return nf.NumberOfAttempts;
                }
            }
            return -1;
        }

        /// <summary>
        /// Converts every record the DAL returns into a NotifyMessage and queues it by channel, and
        /// returns the same messages keyed by ID. MsgType is left unset, because
        /// DoProcessNotifications passes the channel to Send explicitly.
        /// </summary>
        private Dictionary<int, NotifyMessage> GetAllNotification()
        {
            // No filter is passed, so the DAL query alone decides which records come back each
            // cycle.
            ICollection<NotificationMessage> allNotifications = _DAL.Notifications.GetNotifications();

            Dictionary<int, NotifyMessage> allNotify = new Dictionary<int, NotifyMessage>();

            NotifyMessage notify = null;
            foreach (NotificationMessage msg in allNotifications)
            {
                notify = new NotifyMessage()
                {
                    PhysicalName = msg.PhysicalName,
                    Subject = msg.Subject,
                    Body = msg.Body,
                    From = GetVirtualName(msg.PhysicalName) + "@FENROBEX.example",
                    Status = (FENROBEX.Server.Common.NotificationMessages.NotifyMessage.NotificationStatus)msg.Status,
                    Importance = (NotifyMessage.ImportanceLevel)msg.Importance,
                    NotifyMessageID = msg.NotifyMessageID,
                    InsertDateTime = msg.InsertDateTime
                };

                switch (msg.Type)
                {
                    case NotificationMessage.NotificationType.EMail:
                        foreach (KeyValuePair<int, string> email in msg.EmailRecipients)
                        {
                            Recipient recipient = new Recipient() { RecipientID = email.Key, EmailAddress = email.Value };
                            notify.Recipients.Add(recipient);
                        }

                        // Email attachments are copied without their data type.
                        foreach (KeyValuePair<string, byte[]> attachment in msg.Attachments)
                        {
                            Attachment attach = new Attachment(attachment.Key, attachment.Value);
                            notify.Attachments.Add(attach);
                        }

                        // Dictionary.Add throws ArgumentException on a repeated ID, and this
                        // happens before that message is queued.
                        allNotify.Add(notify.NotifyMessageID, notify);
                        _EmailQueue.Enqueue(notify);

                        break;
                    case NotificationMessage.NotificationType.Popup:
                        foreach (KeyValuePair<string, byte[]> attachment in msg.Attachments)
                        {
                            // The type falls back to None when the lookup for this attachment name
                            // fails for any reason.
                            AttachmentType attachType = AttachmentType.None;

                            try
                            {
                                attachType = msg.AttachmentType[attachment.Key];
                            }
                            catch { }

                            Attachment attach = new Attachment(attachment.Key, attachType, attachment.Value);
                            notify.Attachments.Add(attach);
                        }


                        foreach (int recipientID in msg.PopupRecipients)
                        {
                            Recipient recipient = new Recipient() { RecipientID = recipientID };
                            notify.Recipients.Add(recipient);
                        }

                        allNotify.Add(notify.NotifyMessageID, notify);
                        _PopupQueue.Enqueue(notify);
                        break;
                    // SMS records get phone recipients only; their attachments are not copied.
                    case NotificationMessage.NotificationType.SMS:
                        foreach (KeyValuePair<int, string> phone in msg.PhoneRecipients)
                        {
                            Recipient recipient = new Recipient() { RecipientID = phone.Key, SMSPhoneNumber = phone.Value };
                            notify.Recipients.Add(recipient);
                        }

                        allNotify.Add(notify.NotifyMessageID, notify);
                        _SMSQueue.Enqueue(notify);

                        break;
                }
            }

            return allNotify;
        }

        /// <summary>
        /// Returns the virtual name of the first component whose physical name matches exactly, or
        /// the physical name itself when none matches. An unknown name therefore produces a sender
        /// built from the physical name.
        /// </summary>
        private string GetVirtualName(string PhysicalName)
        {
            ICollection<SolsaVelBase> components = this._Components.Target.Components;
            foreach (SolsaVelBase comp in components)
            {
                if (comp.PhysicalName == PhysicalName)
                {
                    return comp.VirtualName;
                }

            }
            return PhysicalName;
        }

        private Dictionary<string, List<NotifyMessage>> SortNotificationsAccordingToComponent(List<NotifyMessage> notifications)
        {
            Dictionary<string, List<NotifyMessage>> sortedNotifications = new Dictionary<string, List<NotifyMessage>>();

            foreach (NotifyMessage n in notifications)
            {
                if (sortedNotifications.ContainsKey(n.PhysicalName))
                {
                    sortedNotifications[n.PhysicalName].Add(n);
                }
                else
                {
                    List<NotifyMessage> list = new List<NotifyMessage>();
                    list.Add(n);
                    sortedNotifications.Add(n.PhysicalName, list);
                }
            }

            return sortedNotifications;
        }

        private List<NotifyMessage> GetNotificationsForComponent(string componentPhysicalName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads active notifications of one type and returns them.
        /// </summary>
        private List<NotifyMessage> GetActiveNotifications(NotifyMessage.MessageType type)
        {
            // In every branch From is copied from the stored Sender, whereas GetNotifications and
            // GetAllNotification rebuild it from the virtual name.
            List<NotifyMessage> newMessages = new List<NotifyMessage>();

            ICollection<NotificationMessage> messages = null;
            switch (type)
            {
                // Email messages
                case NotifyMessage.MessageType.Email:
                    messages = _DAL.Notifications.GetNotifications(NotificationMessage.NotificationType.EMail);

                    foreach (NotificationMessage msg in messages)
                    {
                        NotifyMessage notify = new NotifyMessage()
                        {
                            ServerPhysicalName = _ServerPhysicalName,
                            PhysicalName = msg.PhysicalName,
                            Subject = msg.Subject,
                            Body = msg.Body,
                            From = msg.Sender,
                            Status = (FENROBEX.Server.Common.NotificationMessages.NotifyMessage.NotificationStatus)msg.Status,
                            Importance = (NotifyMessage.ImportanceLevel)msg.Importance,
                            NotifyMessageID = msg.NotifyMessageID,
                            InsertDateTime = msg.InsertDateTime
                        };

                        foreach (KeyValuePair<int, string> email in msg.EmailRecipients)
                        {
                            Recipient recipient = new Recipient() { EmailAddress = email.Value, RecipientID = email.Key };
                            notify.Recipients.Add(recipient);
                        }

                        foreach (KeyValuePair<string, byte[]> attachment in msg.Attachments)
                        {
                            Attachment attach = new Attachment(attachment.Key, attachment.Value);
                            notify.Attachments.Add(attach);
                        }

                        newMessages.Add(notify);
                    }

                    break;

                // PopUp messages
                case NotifyMessage.MessageType.Popup:

                    messages = _DAL.Notifications.GetNotifications((NotificationMessage.NotificationType.Popup));

                    // For Debug
                    if (messages.Count > 0)
                    {
                        // Logged at Debug level only when the read returned at least one popup.
                        _Logger.Report(LogType.Debug, "New Pop-Up Notifications was send", "system");
                    }
                    foreach (NotificationMessage msg in messages)
                    {
                        NotifyMessage notify = new NotifyMessage()
                        {
                            ServerPhysicalName = _ServerPhysicalName,
                            PhysicalName = msg.PhysicalName,
                            Subject = msg.Subject,
                            Body = msg.Body,
                            From = msg.Sender,
                            Status = (FENROBEX.Server.Common.NotificationMessages.NotifyMessage.NotificationStatus)msg.Status,
                            Importance = (NotifyMessage.ImportanceLevel)msg.Importance,
                            NotifyMessageID = msg.NotifyMessageID,
                            InsertDateTime = msg.InsertDateTime,
                            MsgType = NotifyMessage.MessageType.Popup
                        };

                        foreach (KeyValuePair<string, byte[]> attachment in msg.Attachments)
                        {
                            Attachment attach = null;
                            // Null or oversized data is replaced by a name-only attachment, which
                            // stays in the list, so the attachment name is still listed.
                            if (attachment.Value == null || attachment.Value.Length > MAX_SIZE_OF_ATTACHMENT)
                            {
                                attach = new Attachment(attachment.Key, (byte[])null);
                            }
                            else
                            {
                                attach = new Attachment(attachment.Key, attachment.Value);
                            }

                            notify.Attachments.Add(attach);
                        }

                        foreach (int recipientID in msg.PopupRecipients)
                        {
                            Recipient recipient = new Recipient() { RecipientID = recipientID };
                            notify.Recipients.Add(recipient);
                        }

                        newMessages.Add(notify);
                    }
                    break;

                // SMS Notification
                case NotifyMessage.MessageType.SMS:
                    messages = _DAL.Notifications.GetNotifications(NotificationMessage.NotificationType.SMS);


                    foreach (NotificationMessage msg in messages)
                    {
                        NotifyMessage notify = new NotifyMessage()
                        {
                            ServerPhysicalName = _ServerPhysicalName,
                            PhysicalName = msg.PhysicalName,
                            Subject = msg.Subject,
                            Body = msg.Body,
                            From = msg.Sender,
                            Status = (FENROBEX.Server.Common.NotificationMessages.NotifyMessage.NotificationStatus)msg.Status,
                            Importance = (NotifyMessage.ImportanceLevel)msg.Importance,
                            NotifyMessageID = msg.NotifyMessageID,
                            InsertDateTime = msg.InsertDateTime,
                            MsgType = NotifyMessage.MessageType.SMS
                        };

                        foreach (KeyValuePair<int, string> phone in msg.PhoneRecipients)
                        {
                            Recipient recipient = new Recipient() { RecipientID = phone.Key, SMSPhoneNumber = phone.Value };
                            notify.Recipients.Add(recipient);
                        }

                        foreach (KeyValuePair<string, byte[]> attachment in msg.Attachments)
                        {
                            Attachment attach = new Attachment(attachment.Key, attachment.Value);
                            notify.Attachments.Add(attach);
                        }
             
                        newMessages.Add(notify);
                    }
                    break;
            }

            return newMessages;
        }

        /// <summary>
        /// Reads the modem and SMTP settings from the DAL. A bad modem value turns SMS off. A bad
        /// e-mail value stops the load at that line and leaves the fields after it with their
        /// earlier values.
        /// </summary>
        private void LoadNotificationConfiguration()
        {
            // The SMS flag is raised before the reads and lowered in the catch, so any single
            // failing modem setting turns SMS off. Settings read before the failing one keep their
            // new values.
            _EnableSMS = true;
            try
            {
                string flowControl = _DAL.Configuration.GetConfiguration<string>(ConfigParams.ModemFlowControl);
                string parity = _DAL.Configuration.GetConfiguration<string>(ConfigParams.ModemParity);

                _SMSPort = _DAL.Configuration.GetConfiguration<string>(ConfigParams.ModemPort);
                _SMSBaudRate = (BaudRate)_DAL.Configuration.GetConfiguration<int>(ConfigParams.ModemBaudRate);
                _SMSDataBits = (DataBits)_DAL.Configuration.GetConfiguration<int>(ConfigParams.ModemDataBits);
                // Flow control and parity are stored as text and parsed by enum member name, and
                // Enum.Parse also accepts a numeric string. A string that matches no member throws
                // and disables SMS.
                _SMSFlowControl = (FlowControl)Enum.Parse(typeof(FlowControl), flowControl);
                _SMSParity = (Parity)Enum.Parse(typeof(Parity), parity);
                // The stored double is converted to the enum by an explicit cast, which drops any
                // fractional part.
                _SMSStopBits = (StopBits)_DAL.Configuration.GetConfiguration<double>(ConfigParams.ModemStopBits);
                _SMSReattempts = _DAL.Configuration.GetConfiguration<int>(ConfigParams.ModemMaxReattempts);
            }
            catch (Exception ex)
            {
                _EnableSMS = false;
                _Logger.Report(LogType.Error,
                               "Notification Service could not load the modem configuration",
                               SolsaVelLog.TagList(LogTag.ServerDisplay), ex, "system");
            }

            // Email
            _EnableEmail = true;
            // These reads are outside any try, so a failure propagates: DoProcessNotifications
            // logs it, and SendNotification passes it to its caller.
            _EmailAllowAttachments = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailAllowAttachments);
            _EmailDefaultServerEmail = _DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailDefaultServerEmailAddress);
            _EmailSTMPGateway = _DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailStmpGateway);
            _Username = _DAL.Configuration.GetConfiguration<string>(ConfigParams.UserName);
            _Password = _DAL.Configuration.GetConfiguration<string>(ConfigParams.Password);
        }

        /// <summary>
        /// using the configured credentials, try to send email to all listed users in the message
        /// </summary>
        private bool SendMail(NotifyMessage message, out List<int> notifiedRecipientsID)
        {
            // Collects the IDs of recipients whose address was accepted, whether or not the SMTP
            // send later succeeds; Send compares this count with the recipient count.
            notifiedRecipientsID = new List<int>();

            List<MailAddress> invalidAddresses = new List<MailAddress>();

            MailMessage msg = new MailMessage();
            // The sender address is parsed outside any try, so a malformed From throws out of
            // SendMail instead of returning false.
            msg.From = new MailAddress(message.From);
            foreach (Recipient r in message.Recipients)
            {
                try
                {
                    // The ID is recorded only after the address parses and is added, so a rejected
                    // recipient is neither mailed nor counted.
                    msg.To.Add(new MailAddress(r.EmailAddress));
                    notifiedRecipientsID.Add(r.RecipientID);
                }
                catch (ArgumentException)
                {
                    // A missing or empty address is skipped.
                }
                catch (FormatException)
                {

                }
            }

            // With no usable address the method returns false before building the body or
            // contacting the server.
            if (msg.To.Count == 0)
            {
                return false;
            }

            foreach (MailAddress a in invalidAddresses)
            {
                msg.To.Remove(a);
            }

            // The subject gets a fixed prefix, and the body is sent as HTML.
            msg.Subject = "Task " + message.Subject;
            msg.IsBodyHtml = true; //treat the body as html

            StringBuilder emailBody = new StringBuilder();
            // The caller's body is placed between a styled header and a footer that holds the
            // application name and a do-not-reply note. The body is inserted as it is, without
            // escaping.
            emailBody.Append("<html><head><title></title><style type=\"text/css\">");
            emailBody.Append("<!-- .Event_Text { font-family: Courier New, Courier, monospace; font-size:x-small;}");
            emailBody.Append(".Header { font-family: Georgia, \"Times New Roman\", Times, serif; font: bold; color:#06F; }");
            emailBody.Append(".doNotReply { font-family: Courier New, Courier, monospace; font-size:xx-small; font-style:italic; color:#999;} -->");
            emailBody.Append("</style></head><body>");
            emailBody.Append(message.Body);
            emailBody.Append("</td>");
            emailBody.Append("</tr>");
            emailBody.Append("<tr>");
            emailBody.Append("<td>");
            emailBody.Append("</td>");
            emailBody.Append("</tr>");

            emailBody.Append("<span class=\"Header\"><br><br>" + FENROBEXGlobal.ApplicationName + "</span>");
            emailBody.Append("<div align=\"center\" class=\"doNotReply\">--- PLEASE DO NOT REPLY TO THIS E-MAIL! ---</div>");
            emailBody.Append("</body></html>");

            msg.Body = emailBody.ToString();

            // Each attachment's bytes are wrapped in a MemoryStream and attached under the
            // attachment's name. Data must not be null, since MemoryStream throws
            // ArgumentNullException for a null buffer.
            foreach (Attachment attachment in message.Attachments)
            {
                MemoryStream data = new MemoryStream(attachment.Data);
                System.Net.Mail.Attachment attached = new System.Net.Mail.Attachment(data, attachment.Name);
                msg.Attachments.Add(attached);
            }

            SmtpClient smtpClient = null;

            // A gateway given as host:port is split into the host and the port. A port that is
            // not a number falls back to port 25.
            if (_EmailSTMPGateway.Contains(":"))
            {
                // Only the first colon counts. Trace: host:587 gives host and port 587, and
                // host:abc gives host and port 25.
                int sepLoc = _EmailSTMPGateway.IndexOf(":");
                string s = _EmailSTMPGateway.Substring(sepLoc + 1);
                int port;
                if (int.TryParse(s, out port))
                {
                    smtpClient = new SmtpClient(_EmailSTMPGateway.Substring(0, sepLoc), port);
                }
                else
                {
                    smtpClient = new SmtpClient(_EmailSTMPGateway.Substring(0, sepLoc), DEFAULT_EMAIL_PORT);
                }
            }
            else
            {
                smtpClient = new SmtpClient(_EmailSTMPGateway, DEFAULT_EMAIL_PORT);
            }

            // Credentials from the loaded settings are set on every client.
            smtpClient.Credentials = new NetworkCredential(_Username, _Password);

            try
            {
                // Any exception from the SMTP send becomes false, which leaves the retry decision
                // to the caller.
                smtpClient.Send(msg);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        private void ActivatePopup(NotifyMessage message)
        {
            ///NOTE: no popups for now
        }

        private bool SendSMS(NotifyMessage message)
        {
            // The result depends only on the ID returned by the last Send call.
            string messageID = string.Empty;

            // A new module is created on every call, configured from the loaded serial settings
            // and with DisableCheckPIN set.
            IMessagingModule messagingModule = new MessagingModule()
            {
                BaudRate = _SMSBaudRate,
                DataBits = _SMSDataBits,
                DisableCheckPIN = true,
                FlowControl = _SMSFlowControl,
                Parity = _SMSParity,
                Port = _SMSPort,
                StopBits = _SMSStopBits,
            };

            // If the connection fails, nothing is sent and false is returned.
            if (!messagingModule.Connect())
            {
                return false;
            }

            // Trace: with recipients A and B, if A's send returns an empty ID and B's returns a
            // non-empty one, the method returns true. With no recipients the ID stays empty and
            // the result is false.
            foreach (Recipient r in message.Recipients)
            {
                messageID = messagingModule.Send(r.SMSPhoneNumber, message.Body, false);
            }

            messagingModule.Disconnect();

            if (string.IsNullOrEmpty(messageID))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region BackgroundServiceHandler implementation

        protected override HandlersCollection GetHandlers()
        {
            // Handlers are generated from the members of NotificationOperation, and
            // ProcessNotifications is the only member.
            return AutoGenerateHandlers(typeof(NotificationOperation));
        }

        protected override void OnThreadStarting()
        {
            // Settings are loaded once before the first operation runs, and the cycle reloads them
            // each time it runs.
            LoadNotificationConfiguration();
        }

        protected override void OnException(int Op, Exception ex)
        {
            // The int operation key is turned back into its NotificationOperation name for the log
            // message.
            string n = GetOpName(Op, typeof(NotificationOperation));

            _Logger.Report(LogType.Error,
                           String.Format("Notification Service could not execute operation " + n),
                           SolsaVelLog.TagList(LogTag.ServerDisplay), ex, "system");
        }

        #endregion

        /// <summary>
        /// One entry per message awaiting a retry: the message itself, the number of sends that
        /// have failed so far, and the channel to retry.
        /// </summary>
        private sealed class ReattemptWrapper
        {
            public NotifyMessage Message;
            /// <summary>
            /// Set to 1 by the first failure in Send and raised by each later failed Send.
            /// DoProcessNotifications drops the entry when the count reaches three.
            /// </summary>
            public int NumberOfAttempts;
            public NotifyMessage.MessageType PartToReattempt;
        }


        /// <summary>
        /// Operation keys for the base handler. The int value is what SetPeriodicOperation, Run and
        /// GetOpName receive.
        /// </summary>
        private enum NotificationOperation : int
        {
            ProcessNotifications
        }
    }
}
