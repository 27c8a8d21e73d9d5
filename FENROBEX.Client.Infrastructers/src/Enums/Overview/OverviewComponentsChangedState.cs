/*
 * Reasons the overview's component set changed. ServerChanged is 0, so an uninitialized value
 * reads as ServerChanged.
 */
namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    public enum OverviewComponentsChangedState
    {
        ServerChanged, SelectionChanged, SelectionAdded,ServerSelected,
        // Names the server and other parts use.
        Grouped,
        Alone,
        NewSelectionOnSameServer,
        SelectionCanceled,
        ServerOrderChanged,
        RemoveComponents,
        AddComponents,
        ReplaceComponents
    }
}
