/*
 * Keeps a DevExpress TreeListControl's nodes expanded during filtering: each node passed to the
 * custom node filter is expanded and the event is marked handled. When a root node is expanded,
 * the view's SearchString is set to a one-letter value and straight back to empty. Handlers added
 * in OnAttached are removed in OnDetaching.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ExpandTreeNodesBehavior : Behavior<TreeListControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.View.NodeChanged += View_NodeChanged; ;
            AssociatedObject.View.CustomNodeFilter += TreeListView_CustomNodeFilter;
            base.OnAttached();
        }

        private void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
        {
            // Expanding inside the filter callback means any node the view filters ends up
            // expanded.
            e.Node.IsExpanded = true;
            e.Handled = true;
        }

        private void View_NodeChanged(object sender, TreeListNodeChangedEventArgs e)
        {
            // Only expansion of root nodes, which have no parent node, triggers the search-string
            // toggle.
            if (e.ChangeType == DevExpress.Data.TreeList.NodeChangeType.Expand && e.Node.ParentNode == null)
            {
                (sender as TreeListView).SearchString = "a";//Change temporarily
                (sender as TreeListView).SearchString = "";//Reset

            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.View.NodeChanged -= View_NodeChanged;
            AssociatedObject.View.CustomNodeFilter -= TreeListView_CustomNodeFilter;
            base.OnDetaching();
        }

    }
}
