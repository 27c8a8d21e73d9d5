/*
 * Visual states for the notification window. Values are implicit, so NotificationsHidden is 0 and
 * the default.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Visual state of Notification window
    /// </summary>
    public enum MessageWindowVisualState
    {
        NotificationsHidden,
        LoadingData,
        Success,
        Fail,
        SuccessfulFinish,
        // Names the server and other parts use.
        MessageView,
        GridView,
        MessageHidden,
        ShowWaitIndicator,
        HideMessage,
        ShowMessage,
        Content,
        Message,
        DisplayStartup,
        ProgressIndetermitate,
        Error,
        PQZCompleteState,
        PQZSendLoadingState,
        PQZDefaultState,
        PQZErrorState,
        Main,
        NotificationMessage,
        InLoading,
        Normal,
        ShowWithOkButton,
        BeforeStart,
        Processing,
        Aborted,
        Completed,
        Succeeded,
        Progress,
        Hide,
        None,
        /// <summary>
        /// OK here and Ok further down are separate members that differ only in letter case. The
        /// same is true of pairs such as Success/Successfull and Hide/Hidden, which are distinct
        /// values with their own numbers.
        /// </summary>
        OK,
        Loading,
        Successfull,
        Idle,
        Busy,
        Ok,
        Hidden,
        Notification,
        Visible
    }
}
