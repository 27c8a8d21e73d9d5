namespace FENROBEX.Client.SystemModule.Data
{
    /// <summary>
    /// Describes if new component was added or deleted.
    /// </summary>
    public enum ComponentUpdateStaus
    {
        /// <summary>
        /// None means the component set is unchanged.
        /// </summary>
        Added,
        Deleted,
        None
    }
}
