/*
 * Sends task notifications by mail and SMS using the settings stored through the server DAL, and
 * runs test sends that use settings passed in by the caller. HandleTaskNotifications is the entry
 * point for task results: it calls SendMail and then SendSMS, and SMS sending reads its modem
 * settings through GetSMSConfigurations. Send failures are raised and stored as system events
 * through FENROBEXEventManager. The test methods also turn failures into ErrorException statuses,
 * while the task-result path mostly returns false. One shared instance is created lazily under a
 * lock.
 */
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.CommonUI;
using FENROBEX.Compression;
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Notifications;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.FTP;
using FENROBEX.PQZIP;
using FENROBEX.Security;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.PushData;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using FENROBEX.Server.Common.GlobalConfigurations;
using MessagingModule = FENROBEX.SMS.MessagingModule;
using MessagingModuleProperties = FENROBEX.SMS.MessagingModuleProperties;

namespace FENROBEX.Server.Managers.Notifications
{
    public partial class FENROBEXNotificationManager : FENROBEXService
    {
        /// <summary>
        /// Used as the From address whenever the configured sender is empty or null.
        /// </summary>
        private const string DEFAULT_MAIL_SENDER = "FENROBEX@NOREPLY.COM";

        #region Singelton

        /// <summary>
        /// Marked volatile so that a thread reading instance outside the lock sees the object only
        /// after its construction has been published by the thread that wrote it inside the lock.
        /// </summary>
        static volatile FENROBEXNotificationManager instance = null;
        /// <summary>
        /// Guards creation only; it is taken just while instance is still null, so reads after
        /// creation never lock.
        /// </summary>
        static object _Lock = new object();

        /// <summary>
        /// Private, so Instance is the only way to get an object; the base constructor receives the
        /// service type's name as a string.
        /// </summary>
        private FENROBEXNotificationManager() : base(FENROBEXServiceType.NotificationManager.ToString())
        {
        }
        public static FENROBEXNotificationManager Instance
        {
            get
            {
                // The first check lets every call after creation return without taking the lock.
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        // The second check is needed because two threads can both pass the first
                        // check; the one that enters second finds instance set and creates
                        // nothing.
                        if (instance == null)
                        {
                            instance = new FENROBEXNotificationManager();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion Singelton

        #region Public Methods

        /// <summary>
        /// Each channel is used only when it has at least one recipient and a non-empty message
        /// text; mail is sent before SMS, and an exception from SendMail prevents the SMS step.
        /// </summary>
        public void HandleTaskNotifications(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments, ITaskState taskState)
        {
            // RequiredNotifications itself is dereferenced without a check, so it must be set;
            // only the Emails list inside it may be null or empty.
            if (taskResult.RequiredNotifications.Emails != null && taskResult.RequiredNotifications.Emails.Count > 0
                && !string.IsNullOrEmpty(taskState.EmailNotificationMessage))
            {
                // An exception thrown from SendMail leaves this method at once, for example an
                // invalid stored setting, a malformed sender address or an attachment file that
                // can't be read.
                SendMail(taskResult, attachments, taskState.EmailNotificationMessage);
            }

            if (taskResult.RequiredNotifications.Phones != null && taskResult.RequiredNotifications.Phones.Count > 0
                && !string.IsNullOrEmpty(taskState.SMSNotificationMessage))
            {
                // Settings that can't be read make SendSMS return false rather than throw, and
                // each failed number is reported as an event.
                SendSMS(taskResult, taskState.SMSNotificationMessage);
            }
        }
        /// <summary>
        /// Sends one fixed test SMS using the settings passed in rather than the stored ones; any
        /// read or cast failure becomes InvalidConfigurationValue, and a send failure is both
        /// raised as an event and rethrown.
        /// </summary>
        public void TestSMS(ConfigurationParameterAndValueContainer configuration)
        {
            // These locals have no initial values; the try block assigns every one and its catch
            // always throws, so all are definitely assigned when the send starts.
            byte flowControl;
            int comParityValue;
            string portName;
            BaudRate baudRate;
            DataBits dataBits;
            FlowControl comFlowControl;
            System.IO.Ports.Parity comParity;
            System.IO.Ports.StopBits comStopBits;
            int comMemoryLocation;
            string phoneNumber;

            try
            {
                // Flow control is read as a byte and cast to the local FlowControl enum further
                // down, not at the point of reading.
                flowControl = configuration.GetConfigurationValue<byte>(StandardConfigurationEnum.FlowControl);
                comParityValue = configuration.GetConfigurationValue<int>(StandardConfigurationEnum.Parity);
                portName = configuration.GetConfigurationValue<string>(StandardConfigurationEnum.PortName);
                // An integer cast to an enum keeps its number even if no named member has it, so
                // these casts themselves never fail.
                baudRate = (BaudRate)configuration.GetConfigurationValue<int>(StandardConfigurationEnum.BaudRate);
                dataBits = (DataBits)configuration.GetConfigurationValue<int>(StandardConfigurationEnum.DataBits);
                comFlowControl = (FlowControl)flowControl;
                comParity = (System.IO.Ports.Parity)comParityValue;
                // Stop bits arrive as a double and are truncated to int before the enum cast, so
                // 1.5 becomes 1.
                comStopBits = (System.IO.Ports.StopBits)(int)configuration.GetConfigurationValue<double>(StandardConfigurationEnum.StopBits);
                comMemoryLocation = configuration.GetConfigurationValue<int>(StandardConfigurationEnum.MemoryLocation);
                phoneNumber = configuration.GetConfigurationValue<string>(StandardConfigurationEnum.PhoneNumber);
            }
            catch
            {
                // The bare catch maps any failure from any read to the same status with an empty
                // message, so the underlying exception text is not passed on.
                throw new ErrorException(PQZStatus.InvalidConfigurationValue, "");
            }

            var messagingModule = MessagingModule.Instance;
            const bool readResponse = true;

            // Each local enum is cast to the SMS library's enum with the same name, and a cast
            // keeps the underlying number, so both enums must use the same numbering.
            var properties = new MessagingModuleProperties(portName, (FENROBEX.SMS.BaudRate)baudRate, (FENROBEX.SMS.DataBits)dataBits, comParity, comStopBits, (FENROBEX.SMS.FlowControl)comFlowControl, readResponse);
            try
            {
                messagingModule.Send(phoneNumber, "Test Message", false, properties);
            }
            catch (Exception ex)
            {
                // The event's only parameter is the exception message from the messaging module.
                SystemEvent eventOnInvalidPhone = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MessageSmsSendError, PQZDateTime.UtcNowTelroLor,
                new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnInvalidPhone);
                // The event is raised and stored before the throw, so it is kept even if the
                // caller catches the ErrorException.
                throw new ErrorException(PQZStatus.ErrorSendingSms, ex.Message);
            }
        }
        /// <summary>
        /// Tests the mail settings passed in by sending a plain "Test Mail" to one recipient. The
        /// password is used as given, unlike SendMail, which decrypts the stored one.
        /// </summary>
        public void TestMail(ConfigurationParameterAndValueContainer mailConfigurations)
        {
            // Start values are only placeholders, because every one is overwritten in the try
            // block or the method throws.
            var host = string.Empty;
            var sender = string.Empty;
            var port = 0;
            var enableSsl = false;
            var userName = string.Empty;
            var passward = string.Empty;
            var receipent = string.Empty;


            try
            {
                // The value is read only so that a missing or invalid setting fails here with
                // InvalidConfigurationValue.
                mailConfigurations.GetConfigurationValue<bool>(StandardConfigurationEnum.SendAttachmentsInMail);
                // An empty or null sender address is allowed here and is replaced further down.
                sender = mailConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.NotificationEmailAddress);
                host = mailConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.SMTPServerName);
                port = mailConfigurations.GetConfigurationValue<int>(StandardConfigurationEnum.SMTPServerPort);
                enableSsl = mailConfigurations.GetConfigurationValue<bool>(StandardConfigurationEnum.EnableSSLForMail);
                userName = mailConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.SenderEmailUsername);
                passward = mailConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.SenderEmailPassword);
                receipent = mailConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.recipientOfEmail);
            }
            catch
            {
                throw new ErrorException(PQZStatus.InvalidConfigurationValue, "");
            }



            var mail = new MailMessage();
            // A sender that is not empty but badly formed is not caught here; new MailAddress
            // throws FormatException, which reaches the caller as it is rather than as an
            // ErrorException.
            if (string.IsNullOrEmpty(sender))
            {
                sender = DEFAULT_MAIL_SENDER;
            }

            mail.From = new MailAddress(sender);

            try
            {
                // An empty or badly formed recipient is reported as a configuration error, not a
                // send error.
                mail.To.Add(new MailAddress(receipent));
            }
            catch
            {
                throw new ErrorException(PQZStatus.InvalidConfigurationValue, "");
            }


            // The test body is plain text, while SendMail sends HTML bodies.
            mail.IsBodyHtml = false;
            mail.Body = "Test Mail";
            mail.Subject = "Test Mail";

            SmtpClient smtp = null;

            // A new client is built on every call, so settings changed between tests are always
            // applied.
            smtp = new SmtpClient(host, port);
            smtp.EnableSsl = enableSsl;
            // Credentials are set even when the user name is empty; they are built from exactly
            // the strings read above.
            smtp.Credentials = new System.Net.NetworkCredential(userName, passward);

            try
            {
                // The send is synchronous, so the caller waits until the SMTP exchange completes
                // or fails.
                smtp.Send(mail);
            }
            catch (System.Security.Authentication.AuthenticationException ex)
            {
                // The authentication catch must come before the general one, which would otherwise
                // take this exception. Both a MailAuthenticationError and a MailSendFailed event
                // are stored, so the failure appears under both event classes.
                SystemEvent authenticationErrorEventEmail = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MailAuthenticationError, PQZDateTime.UtcNowTelroLor,
                new List<string>() { ex.Message }, 30, string.Empty, "", "", "", EventStatusEnum.Message);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(authenticationErrorEventEmail);

                SystemEvent eventOnMainSendFailed = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MailSendFailed, PQZDateTime.UtcNowTelroLor,
                new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnMainSendFailed);

                throw new ErrorException(PQZStatus.SmptAuthenticationError, ex.Message);
            }
            catch (Exception ex)
            {
                // Every other failure, such as a host or port that can't be reached, raises only
                // the MailSendFailed event.
                SystemEvent eventOnMainSendFailed = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MailSendFailed, PQZDateTime.UtcNowTelroLor,
                new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnMainSendFailed);

                throw new ErrorException(PQZStatus.ErrorSendingMail, ex.Message);
            }
        }
        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Sends the same text to every phone and keeps going after a failed number; returns false
        /// if settings can't be read or any send failed, with one event raised per failure.
        /// </summary>
        /// <summary>
        /// Reads the stored SMS modem settings; false when one of them is missing or invalid.
        /// </summary>
        private bool GetSMSConfigurations(out string portName, out BaudRate baudRate, out DataBits dataBits, out FlowControl comFlowControl,
            out System.IO.Ports.Parity comParity, out System.IO.Ports.StopBits comStopBits, out int comMemoryLocation)
        {
            // Out parameters must be assigned before any return, so defaults are set first; the
            // false return from the catch then still leaves every out value defined.
            portName = null;
            baudRate = default(BaudRate);
            dataBits = default(DataBits);
            comFlowControl = default(FlowControl);
            comParity = default(System.IO.Ports.Parity);
            comStopBits = default(System.IO.Ports.StopBits);
            comMemoryLocation = 0;

            try
            {
                // The DAL is fetched once and reused for all seven reads.
                var serverDAL = SolsaVelsManager.Instance.ServerDAL;
                comFlowControl = (FlowControl)serverDAL.GetLastConfiguration<byte>(StandardConfigurationEnum.FlowControl);
                comParity = (System.IO.Ports.Parity)serverDAL.GetLastConfiguration<int>(StandardConfigurationEnum.Parity);
                portName = serverDAL.GetLastConfiguration<string>(StandardConfigurationEnum.PortName);
                baudRate = (BaudRate)serverDAL.GetLastConfiguration<int>(StandardConfigurationEnum.BaudRate);
                dataBits = (DataBits)serverDAL.GetLastConfiguration<int>(StandardConfigurationEnum.DataBits);
                // The same truncation as in TestSMS applies: a stored 1.5 becomes 1, and 2.0
                // becomes 2.
                comStopBits = (System.IO.Ports.StopBits)(int)serverDAL.GetLastConfiguration<double>(StandardConfigurationEnum.StopBits);
                comMemoryLocation = serverDAL.GetLastConfiguration<int>(StandardConfigurationEnum.MemoryLocation);
            }
            catch
            {
                // Any read or cast failure gives false without raising an event, so the caller
                // learns only that the settings are unusable.
                return false;
            }

            // Even when every read succeeds, a null or empty port name counts as missing settings;
            // for example, a port name of "" returns false.
            return !string.IsNullOrEmpty(portName);
        }

        /// <summary>
        /// When the settings can't be read, it returns before any send and raises no event; only
        /// failures of individual numbers produce events.
        /// </summary>
        private bool SendSMS(FENROBEXTaskResult taskResult, string smsMessage)
        {
            string portName;
            BaudRate baudRate;
            DataBits dataBits;
            FlowControl comFlowControl;
            System.IO.Ports.Parity comParity;
            System.IO.Ports.StopBits comStopBits;
            int comMemoryLocation;

            if (!GetSMSConfigurations(out portName, out baudRate, out dataBits, out comFlowControl, out comParity, out comStopBits, out comMemoryLocation))
            {
                return false;
            }
            var messagingModule = MessagingModule.Instance;
            const bool readResponse = true;

            // The same numbering rule between local and SMS-library enums applies as in TestSMS.
            var properties = new MessagingModuleProperties(portName, (FENROBEX.SMS.BaudRate)baudRate, (FENROBEX.SMS.DataBits)dataBits, comParity, comStopBits, (FENROBEX.SMS.FlowControl)comFlowControl, readResponse);
            // Failures are collected in a flag instead of returning early, so one bad number
            // doesn't stop the numbers after it.
            var error = false;

            foreach (var phone in taskResult.RequiredNotifications.Phones)
            {
                var smsMessageToSend = smsMessage;
                try
                {
                    messagingModule.Send(phone, smsMessageToSend, false, properties);
                }
                catch (Exception ex)
                {
                    // The flag is set and the loop goes on to the next phone.
                    error = true;
                    SystemEvent eventOnInvalidPhone = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MessageSmsSendError, PQZDateTime.UtcNowTelroLor,
                    new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                    // One event is stored for each failed number, carrying that send's exception
                    // message.
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnInvalidPhone);                                        
                }
            }

            // For example, with three phones where only the second fails, the first and third are
            // sent, one event is stored and false is returned.
            if (error)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the stored mail settings, builds one message to all valid addresses and sends it.
        /// emailMessage is split on '$': exactly two parts give subject and body with all
        /// attachments; otherwise parts are taken in subject/body pairs, one mail per pair, where
        /// pair n carries only attachment n.
        /// </summary>
        private bool SendMail(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments, string emailMessage)
        {
            bool sendAttachments;
            var userName = "";
            int port;
            bool enableSSL;
            string host = "";
            string sender = "";
            string encryptedPassward;
            string passward;

            try
            {
                // The server DAL is read through the singleton on every call; any failed read
                // jumps to the outer catch.
                sendAttachments = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<bool>(StandardConfigurationEnum.SendAttachmentsInMail);
                sender = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.NotificationEmailAddress);
                host = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.SMTPServerName);
                port = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<int>(StandardConfigurationEnum.SMTPServerPort);
                enableSSL = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<bool>(StandardConfigurationEnum.EnableSSLForMail);
                userName = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.SenderEmailUsername);
                encryptedPassward = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.SenderEmailPassword);
                // Set to null first so the variable is assigned before the inner try, which the
                // compiler requires for use after it.
                passward = null;
                // A stored password that can't be decrypted is used as it stands.
                try
                {
                    // The inner catch handles decryption failures, so only read failures reach the
                    // outer catch and its InvalidConfigurationValue.
                    passward = Encryption.DecryptWithTripleDES(encryptedPassward);
                }
                catch
                {
                    passward = encryptedPassward;
                }
            }
            catch
            {
                // The original exception is not kept; the caller sees only the status and an empty
                // message.
                throw new ErrorException(PQZStatus.InvalidConfigurationValue, "");
            }

            var senders = new List<MailAddress>();
            var mail = new MailMessage();
            // The same fallback as in TestMail: only a null or empty sender is replaced by the
            // constant.
            if (string.IsNullOrEmpty(sender))
            {
                sender = DEFAULT_MAIL_SENDER;
            }
            // A badly formed sender throws FormatException here, before any recipient is examined.
            mail.From = new MailAddress(sender);
            // Emails is enumerated without a null check; HandleTaskNotifications calls this only
            // after finding the list non-empty.
            foreach (var email in taskResult.RequiredNotifications.Emails)
            {
                try
                {
                    mail.To.Add(new MailAddress(email));
                }
                catch (ArgumentException)
                {
                }
                catch (FormatException)
                {
                }
            }
            // No usable recipient means nothing is sent and false is returned, with no event
            // raised.
            if (mail.To.Count == 0)
            {
                return false;
            }

            foreach (var senderToDel in senders)
            {
                mail.To.Remove(senderToDel);
            }

            // The body is sent as HTML, so the task text is rendered as markup rather than shown
            // literally.
            mail.IsBodyHtml = true;
            // Example: "Report$Done" gives subject "Report" and body "Done"; "A$1$B$2" gives two
            // mails, (A,1) and (B,2).
            var texts = emailMessage.Split('$');
            if (texts.Length == 2)
            {
                mail.Subject = texts[0];
                mail.Body = texts[1];
                // Attachments are added only when the stored setting is true and a collection was
                // passed; otherwise the mail goes without any.
                if (sendAttachments && attachments != null)
                {
                    foreach (var taskAttach in attachments)
                    {
                        // The whole file is read into memory, and a missing or unreadable file
                        // throws out of SendMail, so nothing is sent.
                        var fileInfo = File.ReadAllBytes(taskAttach.FullPath);
                        if (fileInfo == null)
                        {
                            break;
                        }
                        var memoryStream = new MemoryStream(fileInfo);

                        // Only the file name, without its directory, is used as the attachment's
                        // name.
                        var fileName = new FileInfo(taskAttach.FullPath).Name;
                        var attachment = new Attachment(memoryStream, fileName);
                        mail.Attachments.Add(attachment);
                    }
                }

                SmtpClient smtp = null;

                // All recipients share one message and one send, so a single failure affects every
                // address.
                smtp = new SmtpClient(host, port);
                smtp.EnableSsl = enableSSL;
                smtp.Credentials = new System.Net.NetworkCredential(userName, passward);

                try
                {
                    // True is returned only after Send returns without throwing.
                    smtp.Send(mail);
                    return true;
                }
                catch (Exception ex)
                {
                    SystemEvent eventOnMainSendFailed = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MailSendFailed, PQZDateTime.UtcNowTelroLor,
                    new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnMainSendFailed);

                    // A failed send stores one event and returns false; it does not throw.
                    return false;
                }
            }
            else
            {
                // The attachments are copied into a list so that they can be picked by pair index
                // below.
                var attachList = attachments != null ? attachments.ToList() : new List<TaskAttachment>();
                // Steps by 2 and reads texts[i + 1]; a last part without a body, such as a message
                // with no '$', is sent with an empty body.
                for (var i = 0; i < texts.Length; i += 2)
                {
                    // For example, "A$1$B" gives the pairs (A,1) and then (B, empty body).
                    mail.Subject = texts[i];
                    mail.Body = i + 1 < texts.Length ? texts[i + 1] : string.Empty;
                    // The same MailMessage is reused for each pair, so the previous pair's
                    // attachment is cleared first.
                    mail.Attachments.Clear();
                    // i / 2 is the pair index; with 3 pairs and 2 attachments, the third mail goes
                    // without one.
                    if (sendAttachments && attachments != null && attachList.Count > (i / 2))
                    {
                        // The attachment for this pair is read in full; a file that can't be read
                        // throws out of SendMail and stops the loop.
                        var fileInfo = File.ReadAllBytes(attachList[i / 2].FullPath);
                        if (fileInfo == null)
                        {
                            break;
                        }
                        var memoryStream = new MemoryStream(fileInfo);

                        var fileName = new FileInfo(attachList[i / 2].FullPath).Name;
                        var attachment = new Attachment(memoryStream, fileName);
                        mail.Attachments.Add(attachment);
                    }

                    SmtpClient smtp = null;

                    // A new client is built for each pair, with the same host, port, SSL flag and
                    // credentials.
                    smtp = new SmtpClient(host, port);
                    smtp.EnableSsl = enableSSL;
                    smtp.Credentials = new System.Net.NetworkCredential(userName, passward);

                    try
                    {
                        // Each pair is sent to the same recipient list built before the loop.
                        smtp.Send(mail);
                    }
                    catch (Exception ex)
                    {
                        SystemEvent eventOnMainSendFailed = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.MailSendFailed, PQZDateTime.UtcNowTelroLor,
                        new List<string>() { ex.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Message);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventOnMainSendFailed);

                        // The first failure stops the loop, so later pairs are never sent.
                        return false;
                    }
                }

                // Reached only when every pair was sent without an exception.
                return true;
            }
        }

        #endregion Private Methods

        /// <summary>
        /// The override is empty, so initialization adds no setup for this manager.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Accepts a certificate with no policy errors. With chain errors, the only status it lets
        /// through is UntrustedRoot on a self-signed certificate (subject equals issuer); any other
        /// non-NoError status rejects it. Name mismatch or a missing certificate rejects it.
        /// </summary>
        private static bool CertificateValidationCallBack(object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // No policy errors at all: the certificate is accepted without looking at the chain.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            // Only the chain-error flag leads to the chain check; any other combination without it
            // is rejected in the else branch.
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                // With chain errors but a null chain or null ChainStatus, the loop is skipped and
                // the method returns true below.
                if (chain != null && chain.ChainStatus != null)
                {
                    foreach (X509ChainStatus status in chain.ChainStatus)
                    {
                        // Subject and issuer are compared as plain strings, and only the
                        // UntrustedRoot status is skipped when they match.
                        if ((certificate.Subject == certificate.Issuer) && (status.Status == X509ChainStatusFlags.UntrustedRoot))
                        {
                            continue;
                        }
                        else
                        {
                            // Any other status on any element that is not NoError rejects the
                            // certificate at once.
                            if (status.Status != X509ChainStatusFlags.NoError)
                            {
                                return false;
                            }
                        }
                    }
                }
                // For example, a self-signed certificate whose only status is UntrustedRoot is
                // accepted, while one with UntrustedRoot plus RevocationStatusUnknown is rejected
                // above.
                return true;
            }
            else
            {
                // This branch covers errors such as a name mismatch or no certificate, when the
                // chain-error flag is not set.
                return false;
            }
        }

    }
}
