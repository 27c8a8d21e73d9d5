namespace FENROBEX.Server.Components.VirtualComponent
{
    /// <summary>
    /// Represent possible states of CompositeComponent
    /// </summary>
    public enum CompositeComponentStatus
    {
        /// <summary>
        /// Composite is Active
        /// </summary>
        Active,
        /// <summary>
        /// Composite is Removed (it will be used only for History Calc)
        /// </summary>
        Removed,
        /// <summary>
        /// Composite is Deleted
        /// </summary>
        Deleted
    }

}
