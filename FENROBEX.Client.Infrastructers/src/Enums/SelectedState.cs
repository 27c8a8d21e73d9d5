/*
 * Checked states for tree nodes. AllSelected is 0 and the default value.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Select state enumeration
    /// </summary>
    public enum SelectedState
    {
        AllSelected,
        PartiallySelected,
        NotSelected,
        SharedButNotSelected,
        NotShared
    }
}
