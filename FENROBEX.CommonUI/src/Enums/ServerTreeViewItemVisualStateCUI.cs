/*
 * Names two tree item visual states: TagHierarchy 0, SimpleComponentHierarchy 1.
 */
namespace FENROBEX.CommonUI.Enums
{
    public enum ServerTreeViewItemVisualStateCUI
    {
        TagHierarchy,
        SimpleComponentHierarchy,
    }
}
