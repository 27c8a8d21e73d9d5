// Stand-in for DevExpress WPF tree list nodes and their events (DevExpress.Xpf.Grid, DevExpress.Xpf.Grid.TreeList),
// which no registry serves here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.TreeList;

namespace DevExpress.Xpf.Grid.TreeList
{
    /// <summary>What a node has as a row.</summary>
    public abstract class TreeListNodeBase
    {
        public int RowHandle { get; internal set; }
    }

    public delegate void TreeListNodeFilterEventHandler(object sender, TreeListNodeFilterEventArgs e);

    public delegate void TreeListNodeChangedEventHandler(object sender, TreeListNodeChangedEventArgs e);

    public delegate void TreeListCustomColumnSortEventHandler(object sender, TreeListCustomColumnSortEventArgs e);

    public delegate void TreeListSelectionChangedEventHandler(object sender, TreeListSelectionChangedEventArgs e);

    /// <summary>Asks whether a node is shown: set Visible and Handled.</summary>
    public class TreeListNodeFilterEventArgs : EventArgs
    {
        public TreeListNodeFilterEventArgs(TreeListNode node)
        {
            this.Node = node;
            this.Visible = true;
        }

        public TreeListNode Node { get; private set; }

        public bool Visible { get; set; }

        public bool Handled { get; set; }
    }

    public class TreeListNodeChangedEventArgs : EventArgs
    {
        public TreeListNodeChangedEventArgs(TreeListNode node, NodeChangeType changeType)
        {
            this.Node = node;
            this.ChangeType = changeType;
        }

        public TreeListNode Node { get; private set; }

        public NodeChangeType ChangeType { get; private set; }
    }

    /// <summary>Asks for the order of two nodes: set Result (negative, 0, positive) and Handled.</summary>
    public class TreeListCustomColumnSortEventArgs : EventArgs
    {
        public TreeListCustomColumnSortEventArgs(GridColumn column, TreeListNode node1, TreeListNode node2, object value1, object value2)
        {
            this.Column = column;
            this.Node1 = node1;
            this.Node2 = node2;
            this.Value1 = value1;
            this.Value2 = value2;
        }

        public GridColumn Column { get; private set; }

        public TreeListNode Node1 { get; private set; }

        public TreeListNode Node2 { get; private set; }

        public object Value1 { get; private set; }

        public object Value2 { get; private set; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    public class TreeListSelectionChangedEventArgs : EventArgs
    {
        public TreeListSelectionChangedEventArgs(CollectionChangeAction action, TreeListNode node)
        {
            this.Action = action;
            this.Node = node;
        }

        public CollectionChangeAction Action { get; private set; }

        public TreeListNode Node { get; private set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    /// <summary>A node of a tree list: an item, its parent and its children.</summary>
    public class TreeListNode : TreeList.TreeListNodeBase
    {
        public TreeListNode()
        {
            this.Nodes = new List<TreeListNode>();
        }

        public TreeListNode(object content)
            : this()
        {
            this.Content = content;
        }

        public object Content { get; set; }

        public TreeListNode ParentNode { get; internal set; }

        public IList<TreeListNode> Nodes { get; private set; }

        public bool IsExpanded { get; set; }

        internal TreeListView View { get; set; }

        public void ExpandAll()
        {
            foreach (var node in this.SelfAndDescendants())
            {
                if (!node.IsExpanded)
                {
                    node.IsExpanded = true;
                    if (node.View != null) node.View.OnNodeChanged(node, NodeChangeType.Expand);
                }
            }
        }

        internal IEnumerable<TreeListNode> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in this.Nodes)
            {
                foreach (var node in child.SelfAndDescendants())
                {
                    yield return node;
                }
            }
        }
    }
}
