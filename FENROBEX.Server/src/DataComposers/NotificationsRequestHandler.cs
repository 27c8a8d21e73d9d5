/*
 * Builds a notification response by querying the server. When both dates are set, it queries each
 * requested component in turn and adds the results together. Otherwise it falls back to a single
 * query by type.
 */
namespace FENROBEX.Server.DataComposers
{
    using System;
    using FENROBEX.Server.Common.RequestResponse.Server;
    using FENROBEX.Server;
    using FENROBEX.Server.Common.NotificationMessages;
    using static FENROBEX.Server.DAL.DalComponents.Shared.Notifications;
    using FENROBEX.Server.DAL;

    public static class NotificationsRequestHandler
    {
        public static ServerGetNotificationResponse GetMessages(ServerGetNotificationRequest Request, FENROBEXServer Server)
        {
            ServerGetNotificationResponse Response = new ServerGetNotificationResponse();
            string ComponentPhysicalName;

            System.Collections.Generic.List<NotifyMessage> MsgList;

            // If only one of the two dates is set, the date range is ignored and the type-only
            // branch below decides what is returned.
            if (Request.StartDate != null && Request.EndDate != null)
            {

                foreach (string c in Request.Components)
                {
                    ComponentPhysicalName = c;
                    try
                    {
                        MsgList = null;

                        // The maximum count is passed on each component's call, so three
                        // components with a limit of 100 can return up to 300 messages in total.
                        MsgList = Server.GetNotifications(Request.StartDate.Value,
                            Request.EndDate.Value,
                            ComponentPhysicalName,
                            Request.Type,
                            Request.IncludeAttachmentData,
                            Request.IncludeFilePath,
                            Request.MaxNumOfNotifications);

                        Response.Messages.AddRange(MsgList);
                    }
                    catch (GetNotificationException)
                    {
                        //lets ignore the error and try to itereate over the next table
                    }
                }
            }
            else if (Request.Type != null)
            {
                Response.Messages.AddRange(Server.GetNotifications(Request.Type.Value));
            }
            // If neither both dates nor a type is given, the response comes back with no messages
            // added.
            return Response;
        }
    }
}
