namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies how a security restriction affects a control
    /// </summary>
    public enum SecurityBehaviorType
    {
        /// <summary>
        /// Visibility is 0, so it is the default behavior when none is set.
        /// </summary>
        Visibility = 0,
        Enable = 1,
    }

    /// <summary>
    /// Specifies the security server mode
    /// </summary>
    public enum SecurityServerMode
    {
        /// <summary>
        /// Values are explicit. SingleServer is 0 and is the default.
        /// </summary>
        SingleServer = 0,
        MultiServer = 1,
        Component = 2,
    }
}
