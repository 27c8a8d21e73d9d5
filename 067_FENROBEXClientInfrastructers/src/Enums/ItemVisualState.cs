namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ItemVisualState
    {
        /// <summary>
        /// Used to style items by pending change. None means unchanged.
        /// </summary>
        Deleted,
        Added,
        Changed,
        None
    }
}
