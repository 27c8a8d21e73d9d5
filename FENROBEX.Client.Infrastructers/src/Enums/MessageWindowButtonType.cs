namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Notifications' buttons fro closing
    /// </summary>
    public enum MessageWindowButtonType
    {
        /// <summary>
        /// The button set offered to close a message window.
        /// </summary>
        OK,
        OKCancel,
        YesNo,
        // Names the server and other parts use.
        Accept_Cancel,
        OK_AND_CANCEL,
        YES_AND_NO,
    }
}
