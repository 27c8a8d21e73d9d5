namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    /// <summary>
    /// What changed in the overview component set.
    /// </summary>
    public enum OverviewComponentsChangedState
    {
        ServerChanged, SelectionChanged, SelectionAdded,ServerSelected
    }
}
