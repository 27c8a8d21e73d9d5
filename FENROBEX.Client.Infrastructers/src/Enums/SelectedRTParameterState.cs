namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Tree state
    /// </summary>
    public enum SelectedRTParameterState
    {
        /// <summary>
        /// Part of item's children are checked.
        /// </summary>
        PartlySelected,
        /// <summary>
        /// All children are checked.
        /// </summary>
        AllSelected,
        /// <summary>
        /// Node is share but it is not selected.
        /// </summary>
        SharedButNotSelected,
        /// <summary>
        /// Node is not shared.
        /// </summary>
        NotShared
    }
}
