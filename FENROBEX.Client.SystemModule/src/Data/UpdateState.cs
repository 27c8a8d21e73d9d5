namespace FENROBEX.Client.SystemModule.Data
{
    /// <summary>
    /// Describes how the node(standard, custom view) in the system page changed
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// Kinds of change to a node in the system page tree.
        /// </summary>
        Add ,
        Replace,
        Refresh,
            Remove,
            RefreshServer,
            RefreshComponets,
            UpdateComponentTree
    }
    
}
