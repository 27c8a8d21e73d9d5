namespace FENROBEX.Client.Infrastructers.Commands
{
    /// <summary>
    /// Buttons for toolbar
    /// </summary>
    public enum ToolbarButtonType
    {
        /// <summary>
        /// Add new configurations
        /// </summary>
        Add,
        /// <summary>
        /// Delete configurations
        /// </summary>
        Delete,
        /// <summary>
        /// Edit configurations
        /// </summary>
        Edit,
        /// <summary>
        /// Cancel edit configurations
        /// </summary>
        Cancel,
        /// <summary>
        /// None of them (used for validity only)
        /// </summary>
        None,
        /// <summary>
        /// These values were added after None, so Add through None keep the values 0 to 4 and
        /// Download is 5.
        /// </summary>
        Download,
        Open,
        Save,
        // Names the server and other parts use.
        Remove,
        CreateNewGroup,
        DeleteCategory,
        AddButton,
        DeleteButton,
        Undo,
        Main,
        DelItem,
        Folder,
    }


}
