// Stand-in for DevExpress.XtraTreeList.Nodes (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. A TreeListNode holds one value per column, its child nodes and its state (checked,
// expanded, visible, images); the tree list shows the expanded, visible nodes as rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        readonly Dictionary<TreeListColumn, object> values = new Dictionary<TreeListColumn, object>();
        readonly List<object> pendingValues = new List<object>();
        CheckState checkState;
        bool expanded, visible = true;
        int stateImageIndex = -1, imageIndex = -1, selectImageIndex = -1;

        internal TreeListNode(int id, TreeList treeList, TreeListNode parent)
        {
            Id = id;
            TreeList = treeList;
            ParentNode = parent;
            Nodes = new TreeListNodes(treeList, this);
        }

        public int Id { get; private set; }
        public TreeList TreeList { get; private set; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; private set; }
        public object Tag { get; set; }

        public TreeListNode RootNode { get { TreeListNode n = this; while (n.ParentNode != null) n = n.ParentNode; return n; } }
        public int Level { get { int l = 0; for (TreeListNode n = ParentNode; n != null; n = n.ParentNode) l++; return l; } }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public TreeListNode FirstNode { get { return Nodes.Count > 0 ? Nodes[0] : null; } }
        public bool Focused { get { return TreeList != null && TreeList.FocusedNode == this; } }
        public bool Selected
        {
            get { return TreeList != null && TreeList.Selection.Contains(this); }
            set { if (TreeList == null) return; if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); }
        }

        /// <summary>Whether this node has the given node above it.</summary>
        public bool HasAsParent(TreeListNode node)
        {
            for (TreeListNode n = ParentNode; n != null; n = n.ParentNode) if (n == node) return true;
            return false;
        }

        public bool Checked
        {
            get { return checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        public CheckState CheckState
        {
            get { return checkState; }
            set { if (checkState == value) return; checkState = value; TreeList?.OnNodeChanged(this); }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value) return;
                expanded = value;
                TreeList?.OnNodeExpandedChanged(this);
            }
        }

        /// <summary>A hidden node and its children have no rows.</summary>
        public bool Visible
        {
            get { return visible; }
            set { if (visible == value) return; visible = value; TreeList?.OnStructureChanged(); }
        }

        public int StateImageIndex { get { return stateImageIndex; } set { stateImageIndex = value; TreeList?.OnNodeChanged(this); } }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; TreeList?.OnNodeChanged(this); } }
        public int SelectImageIndex { get { return selectImageIndex; } set { selectImageIndex = value; TreeList?.OnNodeChanged(this); } }

        public void ExpandAll()
        {
            TreeList?.BeginUpdate();
            try { Expanded = true; foreach (TreeListNode n in Nodes) n.ExpandAll(); }
            finally { TreeList?.EndUpdate(); }
        }

        public void CollapseAll()
        {
            TreeList?.BeginUpdate();
            try { Expanded = false; foreach (TreeListNode n in Nodes) n.CollapseAll(); }
            finally { TreeList?.EndUpdate(); }
        }

        /// <summary>The next node shown below this one, or null.</summary>
        public TreeListNode NextVisibleNode
        {
            get
            {
                List<TreeListNode> shown = TreeList?.GetShownNodes();
                int i = shown == null ? -1 : shown.IndexOf(this);
                return i >= 0 && i + 1 < shown.Count ? shown[i + 1] : null;
            }
        }

        public TreeListNode PrevVisibleNode
        {
            get
            {
                List<TreeListNode> shown = TreeList?.GetShownNodes();
                int i = shown == null ? -1 : shown.IndexOf(this);
                return i > 0 ? shown[i - 1] : null;
            }
        }

        /// <summary>The value of a column (given as a TreeListColumn, its field name or name, or its index).</summary>
        public object GetValue(object columnId)
        {
            TreeListColumn column = TreeList?.ResolveColumn(columnId);
            object v;
            if (column != null) return values.TryGetValue(column, out v) ? v : null;
            if (columnId is int && (int)columnId >= 0 && (int)columnId < pendingValues.Count) return pendingValues[(int)columnId];
            return null;
        }

        public void SetValue(object columnId, object value)
        {
            TreeListColumn column = TreeList?.ResolveColumn(columnId);
            if (column == null)
            {
                if (columnId is int && (int)columnId >= 0)
                {
                    while (pendingValues.Count <= (int)columnId) pendingValues.Add(null);
                    pendingValues[(int)columnId] = value;
                }
                return;
            }
            object old;
            if (values.TryGetValue(column, out old) && Equals(old, value)) return;
            values[column] = value;
            TreeList?.OnNodeValueChanged(this, column);
        }

        public object this[object columnId]
        {
            get { return GetValue(columnId); }
            set { SetValue(columnId, value); }
        }

        /// <summary>Values given by position before their columns existed are placed once the columns are there.</summary>
        internal void ApplyPendingValues()
        {
            if (TreeList == null || pendingValues.Count == 0) return;
            for (int i = 0; i < pendingValues.Count; i++)
            {
                TreeListColumn column = TreeList.ResolveColumn(i);
                if (column != null && !values.ContainsKey(column)) values[column] = pendingValues[i];
            }
        }

        internal void SetValues(object[] data)
        {
            if (data == null) return;
            pendingValues.Clear();
            pendingValues.AddRange(data);
            values.Clear();
            ApplyPendingValues();
        }

        internal void ForgetColumn(TreeListColumn column)
        {
            object v;
            if (values.TryGetValue(column, out v))
            {
                int index = column.AbsoluteIndex;
                values.Remove(column);
                if (index >= 0)
                {
                    while (pendingValues.Count <= index) pendingValues.Add(null);
                    pendingValues[index] = v;
                }
            }
        }

        internal void Detach()
        {
            TreeList = null;
            foreach (TreeListNode n in Nodes) n.Detach();
        }

        public override string ToString() { return Convert.ToString(GetValue(0)); }
    }

    /// <summary>The child nodes of a node, or the root nodes of a tree list.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly List<TreeListNode> items = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }

        public TreeList TreeList { get; private set; }
        public TreeListNode ParentNode { get; private set; }
        public int Count { get { return items.Count; } }
        public TreeListNode this[int index] { get { return items[index]; } }
        public TreeListNode FirstNode { get { return items.Count > 0 ? items[0] : null; } }

        public int IndexOf(TreeListNode node) { return items.IndexOf(node); }
        public bool Contains(TreeListNode node) { return items.Contains(node); }

        /// <summary>Adds a new node with the given column values (an object[] in column order).</summary>
        public TreeListNode Add(object nodeData)
        {
            return TreeList.AppendNode(nodeData, ParentNode);
        }

        public void Remove(TreeListNode node) { TreeList.DeleteNode(node); }
        public void Clear() { foreach (TreeListNode n in items.ToArray()) TreeList.DeleteNode(n); }

        internal void AddInternal(TreeListNode node) { items.Add(node); }
        internal void InsertInternal(int index, TreeListNode node) { items.Insert(Math.Max(0, Math.Min(index, items.Count)), node); }
        internal void RemoveInternal(TreeListNode node) { items.Remove(node); }

        public IEnumerator<TreeListNode> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>The selected nodes of a tree list, in the order they were selected.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        readonly List<TreeListNode> items = new List<TreeListNode>();
        readonly TreeList treeList;

        internal TreeListMultiSelection(TreeList treeList) { this.treeList = treeList; }

        public int Count { get { return items.Count; } }
        public TreeListNode this[int index] { get { return items[index]; } }
        public bool Contains(TreeListNode node) { return items.Contains(node); }

        public void Add(TreeListNode node)
        {
            if (node == null || items.Contains(node)) return;
            if (!treeList.OptionsSelection.MultiSelect) items.Clear();
            items.Add(node);
            treeList.OnSelectionChanged();
        }

        public void Add(IEnumerable<TreeListNode> nodes) { foreach (TreeListNode n in nodes) Add(n); }

        public void Remove(TreeListNode node)
        {
            if (items.Remove(node)) treeList.OnSelectionChanged();
        }

        public void Clear()
        {
            if (items.Count == 0) return;
            items.Clear();
            treeList.OnSelectionChanged();
        }

        internal void Set(IEnumerable<TreeListNode> nodes)
        {
            items.Clear();
            items.AddRange(nodes);
        }

        public IEnumerator<TreeListNode> GetEnumerator() { return new List<TreeListNode>(items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Walks the nodes of a tree list and runs an operation on each.</summary>
    public class TreeListNodesIterator
    {
        readonly TreeList treeList;
        internal TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }

        /// <summary>Runs the operation on every node, parents before children, as far as the operation asks.</summary>
        public void DoOperation(TreeListOperation operation)
        {
            DoOperation(operation, treeList.Nodes);
        }

        public void DoOperation(TreeListOperation operation, TreeListNodes nodes)
        {
            Visit(operation, nodes);
        }

        bool Visit(TreeListOperation operation, TreeListNodes nodes)
        {
            foreach (TreeListNode n in new List<TreeListNode>(nodes))
            {
                if (!operation.CanContinueIteration(n)) return false;
                operation.Execute(n);
                if (operation.NeedsVisitChildren(n) && n.Nodes.Count > 0 && !Visit(operation, n.Nodes)) return false;
            }
            return true;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    /// <summary>Work run on each node by TreeListNodesIterator.DoOperation.</summary>
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
        public virtual bool NeedsVisitChildren(TreeListNode node) { return true; }
        public virtual bool CanContinueIteration(TreeListNode node) { return true; }
    }
}
