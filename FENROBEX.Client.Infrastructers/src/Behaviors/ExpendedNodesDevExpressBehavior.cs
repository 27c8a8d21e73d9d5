/*
 * Keeps newly added tree nodes visible: when a node is added under a parent, a collapsed parent or
 * grandparent is expanded together with all its descendants. The NodeChanged handler is hooked on
 * attach and unhooked on detach, so AssociatedObject.View must be non-null at both points.
 */
using DevExpress.Xpf.Grid;

using System.Windows.Interactivity;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ExpendedNodesDevExpressBehavior : Behavior<TreeListControl>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.View.NodeChanged += View_NodeChanged;
            base.OnAttached();
        }
        void View_NodeChanged(object sender, DevExpress.Xpf.Grid.TreeList.TreeListNodeChangedEventArgs e)
        {
            // Nodes added at root level are ignored. Ancestors above the grandparent are never
            // expanded.
            if (e.ChangeType == DevExpress.Data.TreeList.NodeChangeType.Add && e.Node.ParentNode != null)
            {
                if (!e.Node.ParentNode.IsExpanded)
                {
                    e.Node.ParentNode.IsExpanded = true;
                    e.Node.ParentNode.ExpandAll();
                }
                if (e.Node.ParentNode.ParentNode != null)
                {
                    if (!e.Node.ParentNode.ParentNode.IsExpanded)
                    {
                        e.Node.ParentNode.ParentNode.IsExpanded = true;
                        e.Node.ParentNode.ParentNode.ExpandAll();
                    }
                }
            }
        }
        protected override void OnDetaching()
        {
            this.AssociatedObject.View.NodeChanged -= View_NodeChanged;
            base.OnDetaching();
        }
    }
}
