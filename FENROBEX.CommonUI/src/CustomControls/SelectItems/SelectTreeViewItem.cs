/*
 * Tree view item extended with a display name, a group name and a flag marking it as a node.
 */
using System.Windows.Controls;


namespace FENROBEX.CommonUI.CustomControls.SelectItems
{
    public class SelectTreeViewItem : TreeViewItem
    {
        public string DisplayName { get; set; }
        public string Group { get; set; }
        public bool IsNode { get; set; }
        public SelectTreeViewItem()
        {
            this.Header = (object)DisplayName;
        }
    }
}
