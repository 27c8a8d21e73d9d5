/*
 * Two outcomes for a selection step; DoNothing is 0, the default.
 */
namespace FENROBEX.Client.Infrastructers.Enums.ComponentTree
{
    public enum SelectionOperationStatus
    {
        DoNothing, UnselectAllExceptNewSelection
    }
}
