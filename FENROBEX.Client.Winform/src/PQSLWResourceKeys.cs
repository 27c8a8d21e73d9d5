// Written from its callers (the notifications viewer; the original file is not in the sources): the language
// pack keys of the notifications viewer, each under its own name.
namespace FENROBEX.Client.Winform
{
    public static class PQSLWResourceKeys
    {
        public const string NotificationsViewer_Column_Body = "NotificationsViewer_Column_Body";
        public const string NotificationsViewer_Column_Component = "NotificationsViewer_Column_Component";
        public const string NotificationsViewer_Column_Importance = "NotificationsViewer_Column_Importance";
        public const string NotificationsViewer_Column_InsertDate = "NotificationsViewer_Column_InsertDate";
        public const string NotificationsViewer_Column_Message = "NotificationsViewer_Column_Message";
        public const string NotificationsViewer_Column_MessageStatus = "NotificationsViewer_Column_MessageStatus";
        public const string NotificationsViewer_Column_MessageStatus_Disabled = "NotificationsViewer_Column_MessageStatus_Disabled";
        public const string NotificationsViewer_Column_MessageStatus_Error = "NotificationsViewer_Column_MessageStatus_Error";
        public const string NotificationsViewer_Column_MessageStatus_Processed = "NotificationsViewer_Column_MessageStatus_Processed";
        public const string NotificationsViewer_Column_MessageStatus_Sent = "NotificationsViewer_Column_MessageStatus_Sent";
        public const string NotificationsViewer_Column_MessageStatus_UnProcessed = "NotificationsViewer_Column_MessageStatus_UnProcessed";
        public const string NotificationsViewer_Column_Subject = "NotificationsViewer_Column_Subject";
        public const string NotificationsViewer_Column_Type = "NotificationsViewer_Column_Type";
        public const string NotificationsViewer_GridContextMenu_SelectAll = "NotificationsViewer_GridContextMenu_SelectAll";
        public const string NotificationsViewer_GridContextMenu_UnselectAll = "NotificationsViewer_GridContextMenu_UnselectAll";
        public const string NotificationsViewer_GridView_Caption = "NotificationsViewer_GridView_Caption";
        public const string NotificationsViewer_Msg_Disable = "NotificationsViewer_Msg_Disable";
    }
}
