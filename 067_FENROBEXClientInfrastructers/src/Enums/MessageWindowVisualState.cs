namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Visual state of Notification window
    /// </summary>
    public enum MessageWindowVisualState
    {
        /// <summary>
        /// The visual state names are used as strings when switching visual states.
        /// </summary>
        NotificationsHidden,
        LoadingData,
        Success,
        Fail,
        SuccessfulFinish
    }
}
