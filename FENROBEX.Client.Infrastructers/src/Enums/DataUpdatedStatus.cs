namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum DataUpdatedStatus
    {
        /// <summary>
        /// How a data item changed compared with its previous state.
        /// </summary>
        Added,
        Removed,
        Updated,
        // Names the server and other parts use.
        Accepted,
        RemovedConfigurationValue,
        NewConfigurationValue,
        UpdatedConfigurationValue
    }
}
