// Stand-in for DevExpress WPF grid views (DevExpress.Xpf.Grid), which no registry serves here: a table view and a
// tree list view keep their settings and the focused row or node; the tree list view builds its nodes from the
// tree list's items (children through ChildNodesPath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public enum GridViewNavigationStyle
    {
        Row,
        Cell,
        None
    }

    public enum ShowSearchPanelMode
    {
        Default,
        Always,
        HotKey,
        Never
    }

    public enum RowDetailsVisibilityMode
    {
        Collapsed,
        Visible,
        VisibleWhenFocused
    }

    public enum GroupSummaryDisplayMode
    {
        Default,
        AlignByColumns
    }

    /// <summary>The element that shows one row (styled through TableView.RowStyle).</summary>
    public class RowControl : Control
    {
    }

    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty AllowEditingProperty =
            DependencyProperty.Register("AllowEditing", typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));

        public DataControlBase DataControl { get; internal set; }

        public bool AllowEditing
        {
            get { return (bool)this.GetValue(AllowEditingProperty); }
            set { this.SetValue(AllowEditingProperty, value); }
        }

        public bool AllowColumnFiltering { get; set; } = true;

        public bool AllowColumnMoving { get; set; } = true;

        public bool AllowSorting { get; set; } = true;

        public bool AllowBestFit { get; set; }

        public BestFitMode BestFitMode { get; set; }

        public bool IsColumnMenuEnabled { get; set; } = true;

        public bool ShowSearchPanelFindButton { get; set; }

        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }

        public GridViewNavigationStyle NavigationStyle { get; set; }

        public Style CellStyle { get; set; }

        public Style ColumnHeaderContentStyle { get; set; }

        public string SearchString { get; set; }

        public event RowDoubleClickEventHandler RowDoubleClick;

        public event GridMenuEventHandler ShowGridMenu;

        /// <summary>The row under the mouse: nothing is laid out here, so no row is.</summary>
        public int GetRowHandleByMouseEventArgs(MouseEventArgs e)
        {
            return int.MinValue;
        }

        public FrameworkElement GetRowElementByMouseEventArgs(MouseEventArgs e)
        {
            return null;
        }

        public FrameworkElement GetRowElementByRowHandle(int rowHandle)
        {
            return null;
        }

        public int GetRowHandleByTreeElement(DependencyObject element)
        {
            return int.MinValue;
        }

        /// <summary>Writes the rows' column values, comma separated, with the headers first.</summary>
        public void ExportToCsv(string filePath)
        {
            var control = this.DataControl;
            using (var writer = new System.IO.StreamWriter(filePath))
            {
                if (control == null) return;

                var columns = control.Columns.Where(c => c.Visible).ToList();
                writer.WriteLine(string.Join(",", columns.Select(c => Quote(Convert.ToString(c.ActualColumnChooserHeaderCaption)))));
                var rows = control.ItemsSource as IEnumerable;
                if (rows == null) return;
                foreach (object row in rows)
                {
                    writer.WriteLine(string.Join(",", columns.Select(c => Quote(Convert.ToString(DataControlBase.GetFieldValue(row, c.FieldName))))));
                }
            }
        }

        private static string Quote(string text)
        {
            text = text ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }

    public abstract class GridViewBase : DataViewBase
    {
        public static readonly DependencyProperty FocusedRowHandleProperty =
            DependencyProperty.Register("FocusedRowHandle", typeof(int), typeof(GridViewBase), new PropertyMetadata(int.MinValue));

        public int FocusedRowHandle
        {
            get { return (int)this.GetValue(FocusedRowHandleProperty); }
            set { this.SetValue(FocusedRowHandleProperty, value); }
        }

        public bool ShowGroupPanel { get; set; } = true;

        public bool AllowGrouping { get; set; } = true;

        public bool AllowMoveColumnToDropArea { get; set; } = true;

        public bool ShowGroupFooters { get; set; }

        public bool ShowTotalSummary { get; set; }

        public bool ShowGroupPanelsForUngroupedDetails { get; set; }

        public GroupSummaryDisplayMode GroupSummaryDisplayMode { get; set; }
    }

    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty RowStyleProperty =
            DependencyProperty.Register("RowStyle", typeof(Style), typeof(TableView), new PropertyMetadata(null));

        public Style RowStyle
        {
            get { return (Style)this.GetValue(RowStyleProperty); }
            set { this.SetValue(RowStyleProperty, value); }
        }

        public bool AutoWidth { get; set; }

        public bool AllowBandMoving { get; set; } = true;

        public bool AllowHorizontalScrollingVirtualization { get; set; }

        public DataTemplate RowDetailsTemplate { get; set; }

        /// <summary>Writes the rows to an Excel workbook (one sheet, the headers on the first row).</summary>
        public void ExportToXlsx(System.IO.Stream stream)
        {
            XlsxWriter.Write(stream, this.DataControl);
        }

        public RowDetailsVisibilityMode RowDetailsVisibilityMode { get; set; }
    }

    public class TreeListView : DataViewBase
    {
        public static readonly DependencyProperty ChildNodesPathProperty =
            DependencyProperty.Register("ChildNodesPath", typeof(string), typeof(TreeListView), new PropertyMetadata(null, (d, e) => ((TreeListView)d).RebuildNodes()));

        public static readonly DependencyProperty FocusedNodeProperty =
            DependencyProperty.Register("FocusedNode", typeof(TreeListNode), typeof(TreeListView), new PropertyMetadata(null));

        private readonly List<TreeListNode> nodes = new List<TreeListNode>();

        public event TreeListNodeFilterEventHandler CustomNodeFilter;

        public event TreeListNodeChangedEventHandler NodeChanged;

        public event TreeListCustomColumnSortEventHandler CustomColumnSort;

        /// <summary>The property of an item that holds its child items.</summary>
        public string ChildNodesPath
        {
            get { return (string)this.GetValue(ChildNodesPathProperty); }
            set { this.SetValue(ChildNodesPathProperty, value); }
        }

        public TreeListNode FocusedNode
        {
            get { return (TreeListNode)this.GetValue(FocusedNodeProperty); }
            set { this.SetValue(FocusedNodeProperty, value); }
        }

        public IList<TreeListNode> Nodes
        {
            get { return this.nodes; }
        }

        /// <summary>Every node, parents before children (the row handle is the place in this order).</summary>
        internal IEnumerable<TreeListNode> AllNodes
        {
            get { return this.nodes.SelectMany(n => n.SelfAndDescendants()); }
        }

        public TreeListNode GetNodeByRowHandle(int rowHandle)
        {
            return rowHandle >= 0 ? this.AllNodes.ElementAtOrDefault(rowHandle) : null;
        }

        public TreeListNode GetNodeByContent(object content)
        {
            return this.AllNodes.FirstOrDefault(n => Equals(n.Content, content));
        }

        /// <summary>Makes the nodes anew from the tree list's items and tells NodeChanged of each added node.</summary>
        internal void RebuildNodes()
        {
            this.nodes.Clear();
            var control = this.DataControl;
            var items = control == null ? null : control.ItemsSource as IEnumerable;
            if (items == null) return;

            int handle = 0;
            foreach (object item in items)
            {
                this.nodes.Add(this.CreateNode(item, null, ref handle));
            }

            foreach (var node in this.AllNodes.ToList())
            {
                this.OnNodeChanged(node, DevExpress.Data.TreeList.NodeChangeType.Add);
            }
        }

        internal void OnNodeChanged(TreeListNode node, DevExpress.Data.TreeList.NodeChangeType changeType)
        {
            var handler = this.NodeChanged;
            if (handler != null) handler(this, new TreeListNodeChangedEventArgs(node, changeType));
        }

        private TreeListNode CreateNode(object item, TreeListNode parent, ref int handle)
        {
            var node = new TreeListNode(item) { ParentNode = parent, View = this, RowHandle = handle++ };
            var children = string.IsNullOrEmpty(this.ChildNodesPath) ? null : DataControlBase.GetFieldValue(item, this.ChildNodesPath) as IEnumerable;
            if (children != null && !(children is string))
            {
                foreach (object child in children)
                {
                    node.Nodes.Add(this.CreateNode(child, node, ref handle));
                }
            }
            return node;
        }
    }
}
