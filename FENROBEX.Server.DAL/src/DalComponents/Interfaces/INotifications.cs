/*
 * Declares the notification store contract. It covers inserting a message with an initial
 * recipient status, changing a notification's status, recipients, dates or importance, and
 * recording one recipient's acknowledgement. It also covers reading notifications by type or by
 * date window and component, with attachments fetched by a separate call.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Logger;
using FENROBEX.DAL.Database;
using FENROBEX.Server.DAL.DalComponents.Interfaces;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.DAL.DalComponents.Shared;

namespace FENROBEX.Server.DAL.DalComponents.Interfaces
{
    public interface INotifications
    {
        /// <summary>
        /// sentDate and ackDate default to null, so a caller inserting a new message can leave them
        /// out.
        /// </summary>
        void InsertNotification(NotificationMessage message, bool InserAttachmentDataToDB,
                                                        NotificationMessage.NotificationStatus RecipientsStatus,
                                                        DateTime? sentDate=null, DateTime? ackDate=null);
        void UpdateNotificationStatus(int notificationID, NotificationMessage.NotificationStatus status);
        void UpdateNotification(int notificationID, ICollection<int> recipientIDs, DateTime? sentDate, DateTime? ackDate,
                                                        NotificationMessage.NotificationStatus? recipientStatus,
                                                        NotificationMessage.NotificationStatus? status, int? importance);
        void UpdateRecipientAck(int notificationID, int recipientID, DateTime ackDate);
        ICollection<NotificationMessage> GetNotifications(NotificationMessage.NotificationType type);
        /// <summary>
        /// The date window is required, while the type filter is nullable and may be left unset;
        /// MaxRecords is passed alongside them.
        /// </summary>
        ICollection<NotificationMessage> GetNotifications(DateTime StartDate, DateTime EndDate, string ComponentPhysicalName, NotificationMessage.NotificationType? Type, bool IncludeAttachment, bool IncludeFilePath, int MaxRecords);
        ICollection<NotificationMessage> GetNotifications();
        void GetNotificationAttachments(int notificationID, bool includeAttachment, bool includePath, out ICollection<Attachment> attachments);
        Guid DataStateID { get; }

    }
}
