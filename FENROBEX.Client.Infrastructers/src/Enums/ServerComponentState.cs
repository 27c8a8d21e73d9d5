namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Server's component state
    /// </summary>
    public enum ServerComponentState
    {
        /// <summary>
        /// Loading state of a server component's data.
        /// </summary>
        None,
        Loading,
        Loaded
    }
}
