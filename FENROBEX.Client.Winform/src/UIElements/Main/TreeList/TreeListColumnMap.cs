// Written from its callers (ucMainTreeList's drag and drop; the original file is not in the sources): the tree
// list's columns by what they hold.
namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    internal static class TreeListColumnMap
    {
        public static readonly string PhysicalName = ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString();
    }
}
