using FENROBEX.Server.Common.NotificationMessages;
using System.Linq;
using System.Text;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Completes a notification for a finished task by filling in the subject and appending an HTML
    /// summary to the body.
    /// </summary>
    public static class NotificationBuilder
    {
        #region Const
        private const string DEFAULT_SUBJECT = "SUBJECT ERROR, JOB HAS NO UPDATED SUBJECT";
        #endregion



        /// <summary>
        /// Changes the message it is given and returns that same instance. The body keeps any text
        /// already present, and the summary is appended after it.
        /// </summary>
        public static NotifyMessage BuildNotifications(NotifyMessage nm)
        {
            /*  Add additional information to the notification body if need be,
             *  for example, we don't include which devices the job affected in the
             *  job status.  Append it here.
            */
            var deviceInfo = string.Empty;
            if (nm.ComponentsVirtualName != null && nm.ComponentsVirtualName.Count > 0)
            {
                var builder = new StringBuilder();
                builder.Append("Device Name: ");
                // Joins all names except the last with a comma and a space, then adds the last
                // name alone. For example, names A, B and C give "Device Name: A, B, C<br>". The
                // count check above must stay, because an empty list would make the index of the
                // last name -1 and throw.
                for (var i = 0; i < nm.ComponentsVirtualName.Count - 1; i++)
                {
                    builder.Append(nm.ComponentsVirtualName[i]);
                    builder.Append(", ");
                }
                builder.Append(nm.ComponentsVirtualName[nm.ComponentsVirtualName.Count - 1]);
                deviceInfo = builder.ToString() + "<br>"; 
            }


            //Add the defaults to the Subject if no subject exists
            if (nm.Subject == null)
            {
                // The default is applied only when the subject is null. An empty subject is kept
                // as it is.
                nm.Subject = DefaultSubject(nm);
            }

            string eventMessage = GetEventInformation(nm);

            // A null body yields an empty builder, so the summary alone becomes the body.
            var body = new StringBuilder(nm.Body);

            //Add Task Completion title
            string taskCompleteTitle = "<h3>Task Execution Summary</h3>";
            body.AppendLine(taskCompleteTitle);


            if (!string.IsNullOrEmpty(deviceInfo))
            {
                body.AppendLine(deviceInfo);
            }

            //Add the task name
            var taskName = "Task Name: " + nm.JobDescription + "<br>";
            body.AppendLine(taskName);



            //Add the Task ID
            var taskId = "Task ID: " + nm.JobInstanceID + "<br>";
            body.AppendLine(taskId);


            //Add the trigger type
            var triggerType = "Trigger type:";

            if (nm.Event == null)
            {
                triggerType += "Schedule based<br>";
            }
            else
            {
                triggerType += "Event based<br>";
            }

            body.AppendLine(triggerType);
            //End trigger type



            //Add the event info
            body.AppendLine(eventMessage);
            

            //Add the task result
            var taskResult = "Task Result:" + nm.Result.ToString() + "<br>";
            body.AppendLine(taskResult);

            //Hand out the completed message
            var strBody = body.ToString();
            nm.Body = strBody;

            return nm;
        }



        private static string DefaultSubject(NotifyMessage nm)
        {
            //If the NM pertains to an event, make it apparent 
            if (nm.Event == null)
            {
                return DEFAULT_SUBJECT;
            }

            // Requires a non-null event, which the check above guarantees.
            return nm.JobDescription + " (Event Trigger): " + nm.Event.Code.ToString();

        }


        private static string GetEventInformation(NotifyMessage nm)
        {
            var messageInfo = string.Empty;
            if (nm.Event == null)
            {
                return messageInfo;
            }

            switch (nm.MsgType)
            {
                case NotifyMessage.MessageType.HTML:
                    messageInfo = nm.Event.ToReportFormatForNotification();
                    break;
                default:
                    messageInfo = nm.Event.ToShortReportFormatForNotification();
                    break;
            }

            return messageInfo;
        }
    }
}
