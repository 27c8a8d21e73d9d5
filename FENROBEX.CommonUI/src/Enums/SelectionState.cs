namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the selection types
    /// </summary>
    public enum SelectionState
    {
        /// <summary>
        /// Added
        /// </summary>
        Added,

        /// <summary>
        /// Removed
        /// </summary>
        Removed,

        /// <summary>
        /// Replaced
        /// </summary>
        Replaced,

        /// <summary>
        /// Reset
        /// </summary>
        Reset,
        UnSelectAllAndSelectOne,
        UnselectAll,
        OnlyUnselect,
        OnlySelect,
        Clear,
        IsSelected,
        IsNotSelected,
        Replace,
        // Names the server and other parts use.
        None,
        Append,
        Unselect,
        Add,
        New,
        Remove,
        Update,
        Change,
        SELECT,
        DESELECT,
        SET,
        ShowProperties,
        AddQuery,
        AddToQueryWorkspace,
        ReplaceQuery,
        SelectionCanceled
    }
}
