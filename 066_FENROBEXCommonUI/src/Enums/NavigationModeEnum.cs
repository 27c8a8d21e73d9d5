namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the posiible states of navigation mode
    /// </summary>
    public enum NavigationModeEnum
    {
        /// <summary>
        /// Zoom is 0, so it is the default navigation mode.
        /// </summary>
        Zoom = 0,
        Drill = 1,
    }
}
