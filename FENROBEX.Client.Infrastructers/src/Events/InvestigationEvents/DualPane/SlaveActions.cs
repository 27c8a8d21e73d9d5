namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane
{
    /// <summary>
    /// User actions that inform a subscriber that slave clone view is changed
    /// </summary>
    public enum SlaveActions
    {
        /// <summary>
        /// Slave view is added to the container
        /// </summary>
        Add,
        /// <summary>
        /// Slave view is moved to the master position of dual pane.
        /// </summary>
        OpenInNewView,
        /// <summary>
        /// Slave view is closed.
        /// </summary>
        Close,
        // Names the server and other parts use.
        AddSlave,
        AddSlaveWizard,
        OpenSlaveInNewView,
        CloseSlaveInNewView
    }
}
