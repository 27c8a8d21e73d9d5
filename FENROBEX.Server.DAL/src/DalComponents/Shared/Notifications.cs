/*
 * Saves, updates and reads notification records by calling stored procedures through a DataAgent
 * that each database method creates for itself and closes in a finally block. An insert writes the
 * notification row first and reads the new id from its return parameter. It then writes recipient
 * and attachment rows keyed to that id inside one transaction, and the multi-statement updates
 * follow the same begin, execute, commit or roll back pattern. The three GetNotifications
 * overloads first load notification rows into a list, then query recipients and, when enabled,
 * attachments for each message on the same connection. Successful writes replace a private Guid
 * that INotifications exposes as a change marker, and stored procedure failures are rethrown as
 * the nested InsertNotificationException or GetNotificationException types.
 */
using System;
using System.Collections.Generic;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework;
using FENROBEX.Server.DAL.DalComponents.Interfaces;
using FENROBEX.DAL.Database;
using System.Data.Common;
using FENROBEX.Server.DAL.Database;
using FENROBEX.Server.Common.NotificationService;
using System.IO;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    /// <summary>
    /// Implements INotifications on top of DbDALComponent and holds no connection between calls.
    /// The only field declared here is the data state Guid, so beyond the inherited parent the
    /// instance carries just that marker.
    /// </summary>
    public class Notifications : DbDALComponent, INotifications
    {
        /// <summary>
        /// Only this assembly and derived types can construct it. The parent is handed to the base
        /// as a plain DbDAL, and the Parent property below casts it back to DbServerDAL so the read
        /// methods can reach Configuration.
        /// </summary>
        protected internal Notifications(DbServerDAL Parent): base((FENROBEX.DAL.Database.DbDAL)Parent)
		{
            // Starting from default(Guid) gives DataStateID a defined value before any write; the
            // first successful insert or update replaces it with a fresh Guid.
            _CurrentDataState = default(Guid);
        }

        /// <summary>
        /// Hides the base Parent with a typed view. The cast assumes base.Parent still returns the
        /// DbServerDAL given to the constructor, and the GetNotifications overloads that consult
        /// configuration depend on it.
        /// </summary>
        public new  DbServerDAL  Parent
        {
	        get { return (DbServerDAL)base.Parent ; }
        }

        #region INotification Members


        /// <summary>
        /// Saves one notification with all its recipients and attachments in a single transaction
        /// and throws InsertNotificationException if any stored procedure fails. A null message is
        /// rejected before any connection is opened.
        /// </summary>
        public void InsertNotification(NotificationMessage message, bool InserAttachmentDataToDB, NotificationMessage.NotificationStatus RecipientsStatus, DateTime? sentDate = null, DateTime? ackDate = null)
        {

            if (message == null)
                throw new NullReferenceException("Notification cannot be null");

            using (DataAgent dataAgent = this.NewDataAgent())
            {
                // All parameters are added before the connection opens. If reading a message
                // property fails at this point, nothing is left to clean up except the agent,
                // which the using block disposes.
                StoredProcedure insertNotification = new StoredProcedure("Notify_Notifications_INSERT");
                SPParameters notificationParams = insertNotification.Parameters;
                // PhysicalName is the only parameter in this call given an explicit size, 255. The
                // same value is later written as each attachment's SourceComponent and is read
                // back to build Sender.
                notificationParams.AddInputParam("PhysicalName", 255, message.PhysicalName);
                // Type and Status are stored as bytes, and the readers cast the stored number
                // straight back to the enum. The numeric values of these enums must therefore stay
                // stable for existing rows to read back correctly.
                notificationParams.AddInputParam("Type", (byte)message.Type);
                notificationParams.AddInputParam("Status", (byte)message.Status);
                notificationParams.AddInputParam("Subject", message.Subject);
                notificationParams.AddInputParam("Body", message.Body);
                // Importance is an int on the message but is written as a byte, so only values
                // from 0 to 255 survive a round trip. The readers load it back with
                // GetDataReaderValue<int>.
                notificationParams.AddInputParam("Importance", (byte)message.Importance);
                // The insert time is stamped here in UTC rather than taken from the message. The
                // first GetNotifications overload reads it back as InsertDateTime, so the value is
                // UTC there as well.
                notificationParams.AddInputParam("InsertDate", DateTime.UtcNow);
                // Adds the slot that receives the stored procedure's return value. After execution
                // it is read as the new notification id, and the cast to int assumes the procedure
                // returns one.
                notificationParams.AddReturnParam();
                dataAgent.OpenConnection();
                // The transaction begins here, after the connection opens. It ends with the commit
                // below or with a rollback in one of the catch blocks.
                dataAgent.BeginTransaction();
                try
                {
                    // If this insert fails, its CouldNotRunStoredProcedureException goes straight
                    // to the outer catch, which rolls back and wraps it.
                    dataAgent.ExecuteNonQuery(insertNotification);
                    // The return parameter carries the new notification's id; every recipient and
                    // attachment row below is keyed to it, so this read must stay before the
                    // loops.
                    int notificationID = (int)((SPParameter)insertNotification.Parameters.GetReturnParam()).Value;
                    // Declared once and reassigned for every row. Each recipient row gets a newly
                    // built StoredProcedure, so no parameters from a previous row carry over.
                    StoredProcedure insertNotificationRecipient;
                    SPParameters recipientParams;
                    // Each email address becomes one recipient row with the same status, type and
                    // dates passed in by the caller; an empty collection simply adds no rows.
                    foreach (string recipient in message.EmailRecipients.Values)
                    {
                        insertNotificationRecipient = new StoredProcedure("Notify_Recipients_INSERT");
                        recipientParams = insertNotificationRecipient.Parameters;
                        // Every recipient row carries the notification id read above, together
                        // with the caller's RecipientsStatus, sentDate and ackDate rather than any
                        // values from the message.
                        recipientParams.AddInputParam("NotifyID", notificationID);
                        recipientParams.AddInputParam("Status", (byte)RecipientsStatus);
                        recipientParams.AddInputParam("Type", (byte)message.Type);
                        recipientParams.AddInputParam("RecipientValue", recipient);
                        recipientParams.AddInputParam("SentDate", sentDate);
                        recipientParams.AddInputParam("AckDate", ackDate);
                        recipientParams.AddReturnParam();
                        dataAgent.OpenConnection();
                        try
                        {
                            dataAgent.ExecuteNonQuery(insertNotificationRecipient);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            dataAgent.RollbackTransaction();
                            throw new InsertNotificationException(ex);

                        }
                        finally
                        {
                            dataAgent.CloseConnection();
                        }
                    }
                    // Phone recipients are stored the same way as email recipients, and both use
                    // the message's own Type rather than a per-recipient type.
                    foreach (string recipient in message.PhoneRecipients.Values)
                    {
                        insertNotificationRecipient = new StoredProcedure("Notify_Recipients_INSERT");
                        recipientParams = insertNotificationRecipient.Parameters;
                        // Because Type is the message's type, the readers sort these rows by it.
                        // For an EMail message with one phone number, that number is stored with
                        // the EMail type and comes back in EmailRecipients, not PhoneRecipients.
                        recipientParams.AddInputParam("NotifyID", notificationID);
                        recipientParams.AddInputParam("Status", (byte)RecipientsStatus);
                        recipientParams.AddInputParam("Type", (byte)message.Type);
                        recipientParams.AddInputParam("RecipientValue", recipient);
                        recipientParams.AddInputParam("SentDate", sentDate);
                        recipientParams.AddInputParam("AckDate", ackDate);
                        recipientParams.AddReturnParam();
                        dataAgent.OpenConnection();
                        try
                        {
                            dataAgent.ExecuteNonQuery(insertNotificationRecipient);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            dataAgent.RollbackTransaction();
                            throw new InsertNotificationException(ex);

                        }
                        finally
                        {
                            dataAgent.CloseConnection();
                        }
                    }

                    // A popup alert gets one extra recipient row with the fixed value "POPUP" in
                    // addition to any email or phone recipients, because popup delivery has no
                    // address of its own to store.
                    if (message.Type == NotificationMessage.NotificationType.Popup)
                    {
                        insertNotificationRecipient = new StoredProcedure("Notify_Recipients_INSERT");
                        recipientParams = insertNotificationRecipient.Parameters;
                        recipientParams.AddInputParam("NotifyID", notificationID);
                        recipientParams.AddInputParam("Status", (byte)RecipientsStatus);
                        recipientParams.AddInputParam("Type", (byte)message.Type);
                        // The readers add only the RecipientID of a Popup row to PopupRecipients,
                        // so this fixed value is never read back into the message.
                        recipientParams.AddInputParam("RecipientValue", "POPUP");
                        recipientParams.AddInputParam("SentDate", sentDate);
                        recipientParams.AddInputParam("AckDate", ackDate);
                        recipientParams.AddReturnParam();
                        dataAgent.OpenConnection();
                        try
                        {
                            dataAgent.ExecuteNonQuery(insertNotificationRecipient);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            dataAgent.RollbackTransaction();
                            throw new InsertNotificationException(ex);

                        }
                        finally
                        {
                            dataAgent.CloseConnection();
                        }
                    }

                    // Each attachment key must also be present in AttachmentType, since the type
                    // is looked up by the same file name before the row is written.
                    foreach (KeyValuePair<string, byte[]> attachment in message.Attachments)
                    {

                        StoredProcedure insertNotificationAttachment = new StoredProcedure("Notify_Attachments_INSERT");
                        SPParameters attachmentParams = insertNotificationAttachment.Parameters;
                        // The dictionary key is stored as Filename exactly as given, possibly with
                        // a path. The readers reduce it to the last name part unless a path is
                        // requested.
                        attachmentParams.AddInputParam("NotifyID", notificationID);
                        attachmentParams.AddInputParam("Filename", attachment.Key);
                        attachmentParams.AddInputParam("Type", (byte)message.AttachmentType[attachment.Key]);
                        // When the flag is false only the file name, type and source component are
                        // stored, and the "Data" parameter is left out entirely so the stored
                        // procedure's default applies.
                        if (InserAttachmentDataToDB)
                        {
                            attachmentParams.AddInputParam("Data", attachment.Value);
                        }
                        // SourceComponent comes from the message's PhysicalName;
                        // GetNotificationAttachments reads it back into each Attachment it builds.
                        attachmentParams.AddInputParam("SourceComponent", message.PhysicalName);
                        attachmentParams.AddReturnParam();
                        dataAgent.OpenConnection();
                        try
                        {
                            dataAgent.ExecuteNonQuery(insertNotificationAttachment);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            dataAgent.RollbackTransaction();
                            throw new InsertNotificationException(ex);
                        }
                        finally
                        {
                            dataAgent.CloseConnection();
                        }
                    }

                    // Commit happens only after every recipient and attachment row succeeded; any
                    // stored procedure failure above rolls back the notification row as well, so
                    // the alert is saved whole or not at all.
                    dataAgent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Reached for a CouldNotRunStoredProcedureException thrown directly in the try
                    // block, such as a failed notification insert. Failures inside the loops
                    // arrive here already wrapped as InsertNotificationException and pass this
                    // catch by.
                    dataAgent.RollbackTransaction();
                    throw new InsertNotificationException(ex);

                }
                finally
                {
                    // The connection is closed whether the insert committed or failed. On failure
                    // the data state below stays unchanged, because the exception leaves the
                    // method first.
                    dataAgent.CloseConnection();
                }
                // A new data state id is issued after every successful write so that readers of
                // DataStateID can tell the stored notifications have changed.
                _CurrentDataState = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Changes only the notification-level status; recipient rows are left as they are. The id
        /// must be positive.
        /// </summary>
        public void UpdateNotificationStatus(Int32 notificationID, NotificationMessage.NotificationStatus status)
        {
            // The check runs before any agent is created. An id of 0 or less is rejected with a
            // NullReferenceException, so callers that handle argument errors must catch that type.
            if (notificationID <= 0)
                throw new NullReferenceException("NotificationID cannot be zero or less");

            using (DataAgent dataAgent = this.NewDataAgent())
            {
                // Calls the same update procedure as UpdateNotification but passes only the id and
                // Status, with no Importance. Recipient rows are not touched.
                StoredProcedure updateNotification = new StoredProcedure("Notify_Notifications_UPDATE");
                SPParameters notificationParams = updateNotification.Parameters;
                notificationParams.AddInputParam("NotifyID", notificationID);
                notificationParams.AddInputParam("Status", (byte)status);
                notificationParams.AddReturnParam();
                // This is a single statement, so no transaction is begun and a failure leaves
                // nothing to roll back.
                dataAgent.OpenConnection();
                try
                {
                    dataAgent.ExecuteNonQuery(updateNotification);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Failures are reported with the insert exception type, the same one the other
                    // write methods use.
                    throw new Notifications.InsertNotificationException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
            // Set after the using block has disposed the agent, and only reached when the update
            // did not throw.
            _CurrentDataState = Guid.NewGuid();
        }

        /// <summary>
        /// Updates the notification's status and importance, then each listed recipient's status
        /// and dates, all in one transaction. At least one recipient id is required, and the id
        /// must be positive.
        /// </summary>
        public void UpdateNotification(Int32 notificationID, ICollection<Int32> recipientIDs, DateTime? sentDate, DateTime? ackDate, NotificationMessage.NotificationStatus? recipientStatus, NotificationMessage.NotificationStatus? status, int? importance)
        {

            if (notificationID <= 0)
                throw new NullReferenceException("NotificationID cannot be zero or less");

            // A null or empty recipient collection is rejected before any database work. To change
            // only the notification's own status, use UpdateNotificationStatus instead.
            if ((recipientIDs == null) || (recipientIDs.Count == 0))
                throw new NullReferenceException("The recipients collection should include at least one recipientID");


            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure updateNotification = new StoredProcedure("Notify_Notifications_UPDATE");
                SPParameters notificationParams = updateNotification.Parameters;
                notificationParams.AddInputParam("NotifyID", notificationID);
                // The cast from the nullable status throws when status is null, so callers must
                // always supply it even though the parameter type allows null.
                notificationParams.AddInputParam("Status", (byte)status);
                // Unlike status, a null importance does not throw: the nullable cast keeps it
                // null, and it is passed as a null parameter.
                notificationParams.AddInputParam("Importance", (byte?)importance);
                notificationParams.AddReturnParam();
                dataAgent.OpenConnection();
                // One transaction covers the notification update and every recipient update, so
                // they commit together or roll back together.
                dataAgent.BeginTransaction();
                try
                {
                    dataAgent.ExecuteNonQuery(updateNotification);
                    StoredProcedure updateNotificationRecipient;
                    SPParameters recipientParams;
                    // Recipient ids are updated in the collection's enumeration order, one
                    // procedure call each; an id listed twice is simply updated twice.
                    foreach (Int32 recipientID in recipientIDs)
                    {
                        updateNotificationRecipient = new StoredProcedure("Notify_Recipients_UPDATE");
                        recipientParams = updateNotificationRecipient.Parameters;
                        recipientParams.AddInputParam("NotifyID", notificationID);
                        recipientParams.AddInputParam("RecipientID", recipientID);
                        // An empty recipient value is passed with every update, so this method
                        // never carries new addresses.
                        string val = string.Empty;
                        recipientParams.AddInputParam("RecipientValue", val);
                        // The same applies to recipientStatus: a null value throws here, before
                        // the recipient update is executed.
                        recipientParams.AddInputParam("Status", (byte)recipientStatus);
                        recipientParams.AddInputParam("SentDate", sentDate);
                        recipientParams.AddInputParam("AckDate", ackDate);
                        recipientParams.AddReturnParam();
                        // Unlike InsertNotification, this loop does not reopen or close the
                        // connection for each row. Every call runs on the connection opened before
                        // the transaction.
                        try
                        {
                            dataAgent.ExecuteNonQuery(updateNotificationRecipient);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // As in InsertNotification, the wrapped exception bypasses the outer
                            // catch, so this rollback is the only one for a recipient failure.
                            dataAgent.RollbackTransaction();
                            throw new InsertNotificationException(ex);

                        }
                    }

                    // Reached only after every recipient update has succeeded. With two recipient
                    // ids, that means three procedure calls ran inside the transaction.
                    dataAgent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    dataAgent.RollbackTransaction();
                    throw new InsertNotificationException(ex);

                }
                finally
                {
                    dataAgent.CloseConnection();
                }
                // Changed only when the commit path completed without throwing.
                _CurrentDataState = Guid.NewGuid();
            }
        }


        /// <summary>
        /// Marks one recipient as Processed with the given acknowledgement time, then marks the
        /// whole notification Processed as well.
        /// </summary>
        public void UpdateRecipientAck(Int32 notificationID, Int32 recipientID, DateTime ackDate)
        {

            // No id check is made here. A non-positive notificationID still runs the recipient
            // update, then fails inside UpdateNotificationStatus with a NullReferenceException
            // that the catch below does not handle.
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure updateNotificationRecipient = new StoredProcedure("Notify_Recipients_UPDATE");
                SPParameters recipientParams = updateNotificationRecipient.Parameters;
                recipientParams.AddInputParam("NotifyID", notificationID);
                recipientParams.AddInputParam("RecipientID", recipientID);
                // The recipient status is fixed to Processed. Unlike UpdateNotification, this call
                // passes neither SentDate nor RecipientValue.
                recipientParams.AddInputParam("Status", (byte)NotificationMessage.NotificationStatus.Processed);
                recipientParams.AddInputParam("AckDate", ackDate);
                recipientParams.AddReturnParam();

                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    dataAgent.ExecuteNonQuery(updateNotificationRecipient);
                    // This call opens its own data agent and connection, so its update is not part
                    // of the transaction begun above.
                    UpdateNotificationStatus(notificationID, NotificationMessage.NotificationStatus.Processed);

                    dataAgent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Only a failed recipient update reaches this catch. UpdateNotificationStatus
                    // wraps its own failures as InsertNotificationException, which passes through
                    // without reaching the commit.
                    dataAgent.RollbackTransaction();
                    throw new InsertNotificationException(ex);

                }
                finally
                {
                    dataAgent.CloseConnection();
                }
                // The data state changes twice per call, once inside UpdateNotificationStatus and
                // again here, so the value readers see afterwards is this one.
                _CurrentDataState = Guid.NewGuid();
            }
        }




        /// <summary>
        /// Reads notifications inserted between the two dates, optionally filtered by component and
        /// type and capped at maxRecords, then loads each one's recipients and, when asked, its
        /// attachments.
        /// </summary>
        public ICollection<NotificationMessage> GetNotifications(DateTime startDate, DateTime endDate, string componentPhysicalName, NotificationMessage.NotificationType? type, bool includeAttachment, bool IncludeFilePath, int maxRecords)
        {
            // Filled in two passes: first all notification rows, then recipients and attachments
            // for each. The list is complete only once the method returns.
            List<NotificationMessage> returnNotifications = new List<NotificationMessage>();
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure getNotification = new StoredProcedure("Notify_Notifications_GET");
                SPParameters notificationParams = getNotification.Parameters;
                // The date range and MaxRecords are always sent. The cap is applied by the stored
                // procedure, and the loop below keeps every row it returns.
                notificationParams.AddInputParam("StartDate", startDate);
                notificationParams.AddInputParam("EndDate", endDate);
                // The name and type filters are added only when given, so a null argument leaves
                // that filter out instead of matching a null column.
                if (componentPhysicalName != null)
                {
                    notificationParams.AddInputParam("PhysicalName", componentPhysicalName);
                }
                if (type.HasValue)
                {
                    notificationParams.AddInputParam("Type", (byte)type.Value);
                }
                notificationParams.AddInputParam("MaxRecords", maxRecords);
                dataAgent.OpenConnection();
                try
                {
                    // The reader is disposed before the recipient queries start.
                    // GetNotificationException wraps stored procedure failures of this query and
                    // of every later query in the try block.
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(getNotification))
                    {
                        // With no rows the empty list is returned at once and no recipient or
                        // attachment query runs.
                        if (!dataReader.HasRows)
                            return returnNotifications;
                        while (dataReader.Read())
                        {
                            NotificationMessage message = new NotificationMessage();
                            // Columns are read by name. Type and Status come back as int and are
                            // cast to their enums, so a number with no matching member still
                            // produces an enum value rather than an error.
                            message.NotifyMessageID = DataAgent.GetDataReaderValue<Int32>(dataReader, "NotificationID");
                            message.Type = (NotificationMessage.NotificationType)DataAgent.GetDataReaderValue<int>(dataReader, "Type");
                            message.Subject = DataAgent.GetDataReaderValue<string>(dataReader, "Subject");
                            message.Body = DataAgent.GetDataReaderValue<string>(dataReader, "Body");
                            message.Importance = DataAgent.GetDataReaderValue<int>(dataReader, "Importance");
                            message.PhysicalName = DataAgent.GetDataReaderValue<string>(dataReader, "PhysicalName");
                            message.Sender = message.PhysicalName + "@NOREPLY.COM";
                            message.Status = (NotificationMessage.NotificationStatus)DataAgent.GetDataReaderValue<int>(dataReader, "Status");
                            // Only this overload fills Status and InsertDateTime; InsertDateTime
                            // holds the UTC time stamped by InsertNotification.
                            message.InsertDateTime = DataAgent.GetDataReaderValue<DateTime>(dataReader, "InsertDate");
                            returnNotifications.Add(message);
                        }
                    }

                    // Recipients are read only after the notification reader is disposed, because
                    // each query below opens its own reader on the same connection.
                    foreach (NotificationMessage message in returnNotifications)
                    {
                        // Recipients and attachments are queried per message. Reading three
                        // notifications with attachments enabled makes seven procedure calls: one
                        // list query, three recipient queries and three attachment queries.
                        StoredProcedure getRecipients = new StoredProcedure("Notify_Recipients_GET");
                        SPParameters storedProceduresParameters = getRecipients.Parameters;
                        storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                        storedProceduresParameters.AddReturnParam();
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(getRecipients))
                        {
                            while (dataReader.Read())
                            {
                                Int32 recipientID = DataAgent.GetDataReaderValue<Int32>(dataReader, "RecipientID");
                                string recipientValue = DataAgent.GetDataReaderValue<string>(dataReader, "RecipientValue");
                                // A recipient row whose type is not one of the three handled
                                // values throws NotSupportedException and aborts the whole read.
                                NotificationMessage.NotificationType recipientType = (NotificationMessage.NotificationType)Enum.Parse(typeof(NotificationMessage.NotificationType), DataAgent.GetDataReaderValue<int>(dataReader, "Type").ToString());
                                switch (recipientType)
                                {
                                    case NotificationMessage.NotificationType.EMail:
                                        // Recipient ids are dictionary keys here, so a duplicate
                                        // id for one notification would throw.
                                        message.EmailRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.SMS:
                                        message.PhoneRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.Popup:
                                        // A Popup row contributes only its id; its stored
                                        // recipient value is dropped here.
                                        message.PopupRecipients.Add(recipientID);
                                        break;
                                    default:
                                        throw new NotSupportedException("Notification type unrecognized");
                                }
                            }
                        }
                        // When attachments are not requested, the message's Attachments and
                        // AttachmentType are left as the NotificationMessage constructor made
                        // them.
                        if (includeAttachment)
                        {
                            StoredProcedure getAttachments = new StoredProcedure("Notify_Attachments_GET");
                            storedProceduresParameters = getAttachments.Parameters;
                            storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                            using (DbDataReader dataReader = dataAgent.ExecuteReader(getAttachments))
                            {
                                while (dataReader.Read())
                                {
                                    string  FileNameFullPath = DataAgent.GetDataReaderValue<string>(dataReader, "Filename");
                                    //get file names
                                    string FileName = string.Empty;
                                    // Without the path only the last name part is kept, for
                                    // example "C:\\out\\report.pdf" becomes "report.pdf"; two
                                    // attachments with the same file name in different folders
                                    // would then clash as dictionary keys.
                                    if (IncludeFilePath)
                                    {
                                        FileName = FileNameFullPath;
                                    }
                                    else
                                    {
                                        // FileInfo.Name returns the text after the last directory
                                        // separator. A null or empty Filename makes the FileInfo
                                        // constructor throw, and that exception is not wrapped.
                                        System.IO.FileInfo fileInfo = new FileInfo(FileNameFullPath);
                                        FileName = fileInfo.Name;
                                    }
                                    // If reading the data or type fails, the file is still listed
                                    // with null data so the caller sees that the attachment
                                    // exists.
                                    try
                                    {
                                        byte[] attachmentData = (byte[])DataAgent.GetDataReaderValue<byte[]>(dataReader, "Data");
                                        message.Attachments.Add(FileName, attachmentData);;
                                        // Type is read after the data has been added. If this read
                                        // fails, the catch finds the file already present and
                                        // keeps its data without a type entry.
                                        byte attachmentType = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "Type");
                                        AttachmentType typeEnum;
                                        // A stored type value that does not match an
                                        // AttachmentType member is skipped, leaving the file
                                        // without a type entry.
                                        if (Enum.TryParse<AttachmentType>(attachmentType.ToString(), out typeEnum))
                                        {
                                            message.AttachmentType.Add(FileName, typeEnum);
                                        }

                                    }
                                    catch
                                    {
                                        // Take two rows named report.pdf: the second Add throws on
                                        // the duplicate key, this check finds the first entry, and
                                        // the second file is dropped while the first one's data is
                                        // kept.
                                        if (!message.Attachments.ContainsKey(FileName))
                                            message.Attachments.Add(FileName, null);
                                    }
                                }
                            }  
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Only stored procedure failures are wrapped. Exceptions from FileInfo, from
                    // Enum.Parse or from a duplicate recipient id leave the method unchanged.
                    throw new GetNotificationException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }

                // Reached after the finally has closed the connection; the early return for an
                // empty result also passes through that finally.
                return returnNotifications;
            }
        }

        /// <summary>
        /// Reads every notification of one type. Whether attachments are loaded comes from
        /// configuration for email and popup alerts; SMS alerts never load them, and file names are
        /// always reduced to their last part.
        /// </summary>
        public ICollection<NotificationMessage> GetNotifications(NotificationMessage.NotificationType type)
        {
            List<NotificationMessage> returnNotifications = new List<NotificationMessage>();
            // includeAttachment is decided once for the whole call from the requested type, before
            // any row is read, so every message returned gets the same treatment.
            bool includeAttachment = false;
            bool IncludeFilePath = false;

            if (type == NotificationMessage.NotificationType.EMail)
            {
                includeAttachment = this.Parent.Configuration.GetConfiguration<bool>(FENROBEX.Server.Common.Configuration.ConfigParams.EMAIL_ALLOW_EMAIL_ATTACHMENTS);
            }

            else if (type == NotificationMessage.NotificationType.Popup)
            {
                includeAttachment = this.Parent.Configuration.GetConfiguration<bool>(FENROBEX.Server.Common.Configuration.ConfigParams.POPUP_INCLUDE_ATTACHMENTS);
            }

            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure getNotification = new StoredProcedure("Notify_Notifications_GET");
                SPParameters notificationParams = getNotification.Parameters;
                // Only the type filter is sent, with no date range or MaxRecords, so every row the
                // procedure returns for that type is loaded.
                notificationParams.AddInputParam("Type", (byte)type);
                dataAgent.OpenConnection();
                try
                {
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(getNotification))
                    {
                        if (!dataReader.HasRows)
                            return returnNotifications;
                        while (dataReader.Read())
                        {
                            NotificationMessage message = new NotificationMessage();
                            message.NotifyMessageID = DataAgent.GetDataReaderValue<Int32>(dataReader, "NotificationID");
                            message.Type = (NotificationMessage.NotificationType)DataAgent.GetDataReaderValue<int>(dataReader, "Type");
                            message.Subject = DataAgent.GetDataReaderValue<string>(dataReader, "Subject");
                            message.Body = DataAgent.GetDataReaderValue<string>(dataReader, "Body");
                            message.Importance = DataAgent.GetDataReaderValue<int>(dataReader, "Importance");
                            message.PhysicalName = DataAgent.GetDataReaderValue<string>(dataReader, "PhysicalName");
                            message.Sender = message.PhysicalName + "@NOREPLY.COM";
                            // Status and insert date are not read in this overload, so those
                            // properties keep their defaults.
                            returnNotifications.Add(message);
                        }
                    }

                    // As in the first overload, recipients are sorted by each row's stored type,
                    // so the message's own type does not limit which recipient collections are
                    // filled.
                    foreach (NotificationMessage message in returnNotifications)
                    {
                        StoredProcedure getRecipients = new StoredProcedure("Notify_Recipients_GET");
                        SPParameters storedProceduresParameters = getRecipients.Parameters;
                        storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                        storedProceduresParameters.AddReturnParam();
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(getRecipients))
                        {
                            while (dataReader.Read())
                            {
                                Int32 recipientID = DataAgent.GetDataReaderValue<Int32>(dataReader, "RecipientID");
                                string recipientValue = DataAgent.GetDataReaderValue<string>(dataReader, "RecipientValue");
                                NotificationMessage.NotificationType recipientType = (NotificationMessage.NotificationType)Enum.Parse(typeof(NotificationMessage.NotificationType), DataAgent.GetDataReaderValue<int>(dataReader, "Type").ToString());
                                switch (recipientType)
                                {
                                    case NotificationMessage.NotificationType.EMail:
                                        message.EmailRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.SMS:
                                        message.PhoneRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.Popup:
                                        message.PopupRecipients.Add(recipientID);
                                        break;
                                    default:
                                        throw new NotSupportedException("Notification type unrecognized");
                                }
                            }
                        }
                        // The flag fixed before the query applies to every message here, since all
                        // of them share the requested type.
                        if (includeAttachment)
                        {
                            StoredProcedure getAttachments = new StoredProcedure("Notify_Attachments_GET");
                            storedProceduresParameters = getAttachments.Parameters;
                            storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                            using (DbDataReader dataReader = dataAgent.ExecuteReader(getAttachments))
                            {
                                while (dataReader.Read())
                                {
                                    string FileNameFullPath = DataAgent.GetDataReaderValue<string>(dataReader, "Filename");
                                    //get file names
                                    string FileName = string.Empty;
                                    // IncludeFilePath is false throughout this overload, so only
                                    // the else branch runs.
                                    if (IncludeFilePath)
                                    {
                                        FileName = FileNameFullPath;
                                    }
                                    else
                                    {
                                        System.IO.FileInfo fileInfo = new FileInfo(FileNameFullPath);
                                        FileName = fileInfo.Name;
                                    }
                                    try
                                    {
                                        byte[] attachmentData = (byte[])DataAgent.GetDataReaderValue<byte[]>(dataReader, "Data");
                                        message.Attachments.Add(FileName, attachmentData);
                                        byte attachmentType = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "Type");
                                        AttachmentType typeEnum;
                                        if (Enum.TryParse<AttachmentType>(attachmentType.ToString(), out typeEnum))
                                        {
                                            message.AttachmentType.Add(FileName, typeEnum);
                                        }
                                    }
                                    catch
                                    {
                                        // This Add has no ContainsKey guard. If the Add above
                                        // failed on a duplicate name, this Add fails the same way,
                                        // and the ArgumentException leaves the method unwrapped.
                                        message.Attachments.Add(FileName, null);
                                    }

                                }
                            }
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetNotificationException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }

                return returnNotifications;
            }
        }

        /// <summary>
        /// Reads all notifications without filters. The attachment setting is looked up for each
        /// message from its own type.
        /// </summary>
        public ICollection<NotificationMessage> GetNotifications() {
            List<NotificationMessage> returnNotifications = new List<NotificationMessage>();
            // Both start false, so SMS messages before the first EMail or Popup message load no
            // attachments. IncludeFilePath is never changed, so names are always shortened.
            bool includeAttachment = false;
            bool IncludeFilePath = false;

            using (DataAgent dataAgent = this.NewDataAgent())
            {
                // No parameters are added, so the procedure runs without any date, type or record
                // limit filter from this side.
                StoredProcedure getNotification = new StoredProcedure("Notify_Notifications_GET");
                SPParameters notificationParams = getNotification.Parameters;
                dataAgent.OpenConnection();
                try
                {
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(getNotification))
                    {
                        if (!dataReader.HasRows)
                            return returnNotifications;
                        while (dataReader.Read())
                        {
                            NotificationMessage message = new NotificationMessage();
                            message.NotifyMessageID = DataAgent.GetDataReaderValue<Int32>(dataReader, "NotificationID");
                            message.Type = (NotificationMessage.NotificationType)DataAgent.GetDataReaderValue<int>(dataReader, "Type");
                            message.Subject = DataAgent.GetDataReaderValue<string>(dataReader, "Subject");
                            message.Body = DataAgent.GetDataReaderValue<string>(dataReader, "Body");
                            message.Importance = DataAgent.GetDataReaderValue<int>(dataReader, "Importance");
                            message.PhysicalName = DataAgent.GetDataReaderValue<string>(dataReader, "PhysicalName");
                            message.Sender = message.PhysicalName + "@NOREPLY.COM";
                            // Status and InsertDateTime are not set here, so those properties keep
                            // their defaults in this overload too.
                            returnNotifications.Add(message);
                        }
                    }

                    foreach (NotificationMessage message in returnNotifications)
                    {
                        StoredProcedure getRecipients = new StoredProcedure("Notify_Recipients_GET");
                        SPParameters storedProceduresParameters = getRecipients.Parameters;
                        storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                        storedProceduresParameters.AddReturnParam();
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(getRecipients))
                        {
                            while (dataReader.Read())
                            {
                                Int32 recipientID = DataAgent.GetDataReaderValue<Int32>(dataReader, "RecipientID");
                                string recipientValue = DataAgent.GetDataReaderValue<string>(dataReader, "RecipientValue");
                                NotificationMessage.NotificationType recipientType = (NotificationMessage.NotificationType)Enum.Parse(typeof(NotificationMessage.NotificationType), DataAgent.GetDataReaderValue<int>(dataReader, "Type").ToString());
                                switch (recipientType)
                                {
                                    case NotificationMessage.NotificationType.EMail:
                                        message.EmailRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.SMS:
                                        message.PhoneRecipients.Add(recipientID, recipientValue);
                                        break;
                                    case NotificationMessage.NotificationType.Popup:
                                        message.PopupRecipients.Add(recipientID);
                                        break;
                                    default:
                                        throw new NotSupportedException("Notification type unrecognized");
                                }
                            }
                        }

                        // For an SMS message includeAttachment keeps whatever value the previous
                        // message set, since it is not reset inside the loop.
                        if (message.Type == NotificationMessage.NotificationType.EMail)
                        {
                            includeAttachment = this.Parent.Configuration.GetConfiguration<bool>(FENROBEX.Server.Common.Configuration.ConfigParams.EMAIL_ALLOW_EMAIL_ATTACHMENTS);
                        }

                        else if (message.Type == NotificationMessage.NotificationType.Popup)
                        {
                            includeAttachment = this.Parent.Configuration.GetConfiguration<bool>(FENROBEX.Server.Common.Configuration.ConfigParams.POPUP_INCLUDE_ATTACHMENTS);
                        }

                        // Take the sequence Email, SMS, Popup, with email attachments enabled and
                        // popup attachments disabled: attachments load for the Email and SMS
                        // messages but not for the Popup.
                        if (includeAttachment)
                        {
                            StoredProcedure getAttachments = new StoredProcedure("Notify_Attachments_GET");
                            storedProceduresParameters = getAttachments.Parameters;
                            storedProceduresParameters.AddInputParam("NotifyID", message.NotifyMessageID);
                            using (DbDataReader dataReader = dataAgent.ExecuteReader(getAttachments))
                            {
                                while (dataReader.Read())
                                {
                                    string FileNameFullPath = DataAgent.GetDataReaderValue<string>(dataReader, "Filename");
                                    //get file names
                                    string FileName = string.Empty;
                                    if (IncludeFilePath)
                                    {
                                        FileName = FileNameFullPath;
                                    }
                                    else
                                    {
                                        System.IO.FileInfo fileInfo = new FileInfo(FileNameFullPath);
                                        FileName = fileInfo.Name;
                                    }
                                    // Unlike the other overloads there is no catch here, so a
                                    // failed data or type read ends the whole call.
                                    byte[] attachmentData = (byte[])DataAgent.GetDataReaderValue<byte[]>(dataReader, "Data");
                                    // Both columns are read before anything is added, so a failed
                                    // type read leaves this file out entirely rather than listing
                                    // it with data.
                                    byte attachmentType = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "Type");

                                    // A duplicate file name throws here and, with no catch, ends
                                    // the whole call, whereas the first overload keeps the first
                                    // file.
                                    message.Attachments.Add(FileName, attachmentData);
                                    AttachmentType typeEnum;
                                    if (Enum.TryParse<AttachmentType>(attachmentType.ToString(), out typeEnum))
                                    {
                                        message.AttachmentType.Add(FileName, typeEnum);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetNotificationException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }

                return returnNotifications;
            }
        }

        /// <summary>
        /// Returns the attachments of one notification as Attachment objects. The out value stays
        /// null when the id is not positive or when includeAttachment is false, and is an empty
        /// list when the notification has none.
        /// </summary>
        public void GetNotificationAttachments(Int32 notificationID, bool includeAttachment, bool includePath, out ICollection<Attachment> attachments)
        {
            // The out value is assigned first, so every return path, including the early one,
            // leaves it defined.
            attachments = null;
            if (notificationID <= 0)
            {
                return;
            }

            // Results are collected in a local list and assigned to the out value only after the
            // reader finishes, so a failure partway leaves attachments null rather than partly
            // filled.
            List<Attachment> _attachments = new List<Attachment>();
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                SPParameters storedProceduresParameters;
                dataAgent.OpenConnection();
                try
                {
                    
                    // With includeAttachment false, the connection is opened and closed without
                    // running any query.
                    if (includeAttachment)
                    {
                        StoredProcedure getAttachments = new StoredProcedure("Notify_Attachments_GET");
                        storedProceduresParameters = getAttachments.Parameters;
                        storedProceduresParameters.AddInputParam("NotifyID", notificationID);
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(getAttachments))
                        {
                            while (dataReader.Read())
                            {
                                string FileNameFullPath = DataAgent.GetDataReaderValue<string>(dataReader, "Filename");
                                //get file names
                                string FileName = string.Empty;
                                if (includePath)
                                {
                                    FileName = FileNameFullPath;
                                }
                                else
                                {
                                    System.IO.FileInfo fileInfo = new FileInfo(FileNameFullPath);
                                    FileName = fileInfo.Name;
                                }
                                // Data is read as byte[] with no fallback; unlike the message
                                // readers, a failed read here is not caught and ends the call.
                                Byte[] attachmentData = (byte[])DataAgent.GetDataReaderValue<byte[]>(dataReader, "Data");
                                // The type column is read as int here, while the other readers
                                // read it as byte.
                                AttachmentType attType = (AttachmentType)DataAgent.GetDataReaderValue<int>(dataReader, "Type");
                                // SourceComponent holds the PhysicalName written by
                                // InsertNotification.
                                string srcComponentName = DataAgent.GetDataReaderValue<string>(dataReader, "SourceComponent");
                                // Each row becomes one Attachment. Names are not dictionary keys
                                // here, so two files with the same name are both returned.
                                Attachment attachment = new Attachment(FileName, attType, attachmentData, srcComponentName);              
                                _attachments.Add(attachment);
                            }
                        }
                        attachments = _attachments;
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetNotificationException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }


            }
        }
        #endregion




        #region INotifications Members


        /// <summary>
        /// Changes to a new value after each successful insert or update in this instance; it
        /// starts as the empty Guid until the first write.
        /// </summary>
        Guid INotifications.DataStateID
        {
            // Returns the field directly. Comparing two reads tells a caller whether a write
            // through this instance happened in between, not whether other instances wrote.
            get { return _CurrentDataState; }
        }


        #endregion

        /// <summary>
        /// Written only by the four write methods, each time after its database work finishes
        /// without throwing.
        /// </summary>
        private Guid _CurrentDataState;
        

        #region Exceptions Implementations

        /// <summary>
        /// Wraps stored procedure failures from all write methods, with the original exception kept
        /// as the inner exception.
        /// </summary>
        public class InsertNotificationException : Exception
        {
            /// <summary>
            /// The message is empty, so the useful detail is in InnerException; the write methods
            /// pass the caught stored procedure exception here.
            /// </summary>
            public InsertNotificationException(Exception ex)
                : base(string.Empty, ex)
            { }

            public InsertNotificationException(string msg, DataAgent.CouldNotRunStoredProcedureException ex)
                : base(msg, ex)
            {
            }
        }


        /// <summary>
        /// Wraps stored procedure failures from the read methods; other exceptions, such as an
        /// unrecognised recipient type, are not wrapped.
        /// </summary>
        public class GetNotificationException : Exception
        {
            /// <summary>
            /// As with the insert type, the message is empty and the caught stored procedure
            /// exception becomes the inner exception.
            /// </summary>
            public GetNotificationException(Exception ex)
                : base(string.Empty, ex)
            { }

            public GetNotificationException(string msg, DataAgent.CouldNotRunStoredProcedureException ex)
                : base(msg, ex)
            {
            }


        }
        #endregion
    }
}
