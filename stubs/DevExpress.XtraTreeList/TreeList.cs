// Stand-in for DevExpress.XtraTreeList.TreeList (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. The tree list is a DataGridView whose rows are the expanded, visible nodes; the first shown
// column draws the indent, the expand button, the check box and the node images. Cells are edited
// with the columns' (or CustomNodeCellEdit's) repository items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using TreeListPainter = DevExpress.XtraTreeList.Painter.TreeListPainter;

namespace DevExpress.XtraTreeList
{
    public class TreeList : DataGridView
    {
        const int LevelWidth = 18;
        const int GlyphSize = 16;

        readonly Dictionary<TreeListColumn, DataGridViewColumn> shownColumns = new Dictionary<TreeListColumn, DataGridViewColumn>();
        readonly Dictionary<TreeListNode, int> rowOfNode = new Dictionary<TreeListNode, int>();
        int nextId;
        int updateCount;
        bool rowsDirty, columnsDirty, rebuildScheduled, syncing;
        TreeListNode focusedNode;
        ToolTipController toolTipController;
        Point dragStart = Point.Empty;
        TreeListNode dragNode;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            NodesIterator = new TreeListNodesIterator(this);
            OptionsView = new TreeListOptionsView { Owner = this };
            OptionsBehavior = new TreeListOptionsBehavior { Owner = this };
            OptionsSelection = new TreeListOptionsSelection { Owner = this };
            OptionsMenu = new TreeListOptionsMenu { Owner = this };
            Appearance = new TreeListAppearanceCollection();
            Appearance.OnChanged((s, e) => ApplyOptions());
            LookAndFeel = new UserLookAndFeel(this);
            ViewInfo = new TreeListViewInfo(LevelWidth);
            Painter = new TreeListPainter();
            RepositoryItems = new RepositoryItemCollection();

            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            AutoGenerateColumns = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            BackgroundColor = SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            RowHeadersWidth = 24;
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            ApplyOptions();
        }

        public new TreeListNodes Nodes { get; private set; }
        public new TreeListColumnCollection Columns { get; private set; }
        public TreeListMultiSelection Selection { get; private set; }
        public TreeListNodesIterator NodesIterator { get; private set; }
        public TreeListOptionsView OptionsView { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; private set; }
        public TreeListOptionsSelection OptionsSelection { get; private set; }
        public TreeListOptionsMenu OptionsMenu { get; private set; }
        public TreeListAppearanceCollection Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public TreeListViewInfo ViewInfo { get; private set; }
        public TreeListPainter Painter { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; private set; }
        public object StateImageList { get; set; }
        public object SelectImageList { get; set; }
        public ScrollVisibility HorzScrollVisibility { get { return horzScrollVisibility; } set { horzScrollVisibility = value; ApplyOptions(); } }
        ScrollVisibility horzScrollVisibility = ScrollVisibility.Auto;

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }

        public event NodeEventHandler AfterCheckNode;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public new event CancelEventHandler ShowingEditor;
        public event GetCustomNodeCellEditEventHandler CustomNodeCellEdit;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;
        public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;
        public event GetStateImageEventHandler GetStateImage;
        public event BeforeDragNodeEventHandler BeforeDragNode;
        public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;

        // ---------------------------------------------------------------- nodes

        /// <summary>Adds a node under a parent (null for a root) with its column values (an object[] in column order).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            return AppendNode(nodeData, parentNode, null);
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            TreeListNode node = new TreeListNode(nextId++, this, parentNode) { Tag = tag };
            node.SetValues(nodeData as object[] ?? (nodeData == null ? null : new[] { nodeData }));
            (parentNode != null ? parentNode.Nodes : Nodes).AddInternal(node);
            OnStructureChanged();
            return node;
        }

        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId));
        }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null) return;
            TreeListNodes owner = node.ParentNode != null ? node.ParentNode.Nodes : Nodes;
            if (!owner.Contains(node)) return;
            owner.RemoveInternal(node);
            foreach (TreeListNode n in AllNodes(node)) { Selection.Remove(n); if (focusedNode == n) focusedNode = null; }
            node.Detach();
            OnStructureChanged();
        }

        public void ClearNodes()
        {
            foreach (TreeListNode n in Nodes.ToArray()) { Nodes.RemoveInternal(n); n.Detach(); }
            Selection.Set(new TreeListNode[0]);
            focusedNode = null;
            OnStructureChanged();
        }

        /// <summary>Moves a node (with its children) under another parent (null for the root level).</summary>
        public bool MoveNode(TreeListNode sourceNode, TreeListNode destinationNode)
        {
            return MoveNode(sourceNode, destinationNode, false);
        }

        public bool MoveNode(TreeListNode sourceNode, TreeListNode destinationNode, bool modifySource)
        {
            if (sourceNode == null || sourceNode == destinationNode || (destinationNode != null && destinationNode.HasAsParent(sourceNode))) return false;
            (sourceNode.ParentNode != null ? sourceNode.ParentNode.Nodes : Nodes).RemoveInternal(sourceNode);
            sourceNode.ParentNode = destinationNode;
            (destinationNode != null ? destinationNode.Nodes : Nodes).AddInternal(sourceNode);
            OnStructureChanged();
            return true;
        }

        /// <summary>Every node, parents before children.</summary>
        IEnumerable<TreeListNode> AllNodes(TreeListNode start = null)
        {
            Stack<TreeListNode> stack = new Stack<TreeListNode>();
            if (start != null) stack.Push(start);
            else foreach (TreeListNode n in Nodes.Reverse()) stack.Push(n);
            while (stack.Count > 0)
            {
                TreeListNode n = stack.Pop();
                yield return n;
                for (int i = n.Nodes.Count - 1; i >= 0; i--) stack.Push(n.Nodes[i]);
            }
        }

        public int AllNodesCount { get { return AllNodes().Count(); } }

        public TreeListNode FindNodeByID(int nodeID) { return AllNodes().FirstOrDefault(n => n.Id == nodeID); }

        public TreeListNode FindNodeByFieldValue(string fieldName, object cellValue)
        {
            return AllNodes().FirstOrDefault(n => Equals(n.GetValue(fieldName), cellValue));
        }

        /// <summary>The node in a shown row (counting from 0), or null.</summary>
        public TreeListNode GetNodeByVisibleIndex(int visibleIndex)
        {
            List<TreeListNode> shown = GetShownNodes();
            return visibleIndex >= 0 && visibleIndex < shown.Count ? shown[visibleIndex] : null;
        }

        /// <summary>The node's values, in column order.</summary>
        public object GetDataRecordByNode(TreeListNode node)
        {
            if (node == null) return null;
            return Columns.Select(c => node.GetValue(c)).ToArray();
        }

        /// <summary>The nodes that have rows: visible, with every parent visible and expanded.</summary>
        internal List<TreeListNode> GetShownNodes()
        {
            List<TreeListNode> result = new List<TreeListNode>();
            AddShown(Nodes, result);
            return result;
        }

        static void AddShown(TreeListNodes nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode n in nodes)
            {
                if (!n.Visible) continue;
                result.Add(n);
                if (n.Expanded) AddShown(n.Nodes, result);
            }
        }

        public void ExpandAll() { BeginUpdate(); try { foreach (TreeListNode n in AllNodes()) n.Expanded = true; } finally { EndUpdate(); } }
        public void CollapseAll() { BeginUpdate(); try { foreach (TreeListNode n in AllNodes()) n.Expanded = false; } finally { EndUpdate(); } }

        internal TreeListColumn ResolveColumn(object columnId)
        {
            TreeListColumn column = columnId as TreeListColumn;
            if (column != null) return Columns.Contains(column) ? column : null;
            if (columnId is int) return Columns[(int)columnId];
            string name = columnId as string;
            return name == null ? null : Columns[name];
        }

        // ---------------------------------------------------------------- focus and selection

        public TreeListNode FocusedNode
        {
            get { EnsureRows(); return focusedNode; }
            set { SetFocusedNode(value); }
        }

        public void SetFocusedNode(TreeListNode node)
        {
            EnsureRows();
            if (node != null)
            {
                // The parents open so that the node has a row.
                BeginUpdate();
                try { for (TreeListNode p = node.ParentNode; p != null; p = p.ParentNode) p.Expanded = true; }
                finally { EndUpdate(); }
                EnsureRows();
            }
            TreeListNode old = focusedNode;
            int row;
            if (node != null && rowOfNode.TryGetValue(node, out row))
            {
                syncing = true;
                try
                {
                    DataGridViewColumn column = FirstShownColumn(base.Columns);
                    if (column != null) CurrentCell = Rows[row].Cells[column.Index];
                    if (!OptionsSelection.MultiSelect) { ClearSelection(); Rows[row].Selected = true; }
                }
                catch (InvalidOperationException) { }
                finally { syncing = false; }
            }
            focusedNode = node;
            if (!OptionsSelection.MultiSelect) Selection.Set(node == null ? new TreeListNode[0] : new[] { node });
            if (old != node) FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        public TreeListColumn FocusedColumn
        {
            get { return CurrentCell == null ? null : base.Columns[CurrentCell.ColumnIndex].Tag as TreeListColumn; }
            set
            {
                DataGridViewColumn shown;
                int row;
                if (value == null || focusedNode == null || !shownColumns.TryGetValue(value, out shown) || !rowOfNode.TryGetValue(focusedNode, out row)) return;
                try { CurrentCell = Rows[row].Cells[shown.Index]; } catch (InvalidOperationException) { }
            }
        }

        internal void OnSelectionChanged()
        {
            if (syncing) return;
            syncing = true;
            try
            {
                EnsureRows();
                ClearSelection();
                foreach (TreeListNode n in Selection)
                {
                    int row;
                    if (rowOfNode.TryGetValue(n, out row)) Rows[row].Selected = true;
                }
            }
            finally { syncing = false; }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (syncing) return;
            List<TreeListNode> selected = new List<TreeListNode>();
            foreach (DataGridViewRow r in SelectedRows) if (r.Tag is TreeListNode) selected.Add((TreeListNode)r.Tag);
            selected.Sort((a, b) => rowOfNode[a].CompareTo(rowOfNode[b]));
            Selection.Set(selected);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            if (syncing || CurrentCell == null) return;
            TreeListNode node = Rows[CurrentCell.RowIndex].Tag as TreeListNode;
            if (node == focusedNode) return;
            TreeListNode old = focusedNode;
            focusedNode = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        // ---------------------------------------------------------------- updates

        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0) updateCount--; if (updateCount == 0) FlushChanges(); }
        public void BeginUnboundLoad() { BeginUpdate(); }
        public void EndUnboundLoad() { EndUpdate(); }
        public void RefreshNode(TreeListNode node) { OnNodeChanged(node); }

        public override void Refresh() { EnsureRows(); base.Refresh(); }

        internal void OnStructureChanged()
        {
            rowsDirty = true;
            ScheduleFlush();
        }

        internal void OnNodeExpandedChanged(TreeListNode node)
        {
            OnStructureChanged();
        }

        internal void OnNodeChanged(TreeListNode node)
        {
            int row;
            if (!rowsDirty && rowOfNode.TryGetValue(node, out row)) InvalidateRow(row);
        }

        internal void OnNodeValueChanged(TreeListNode node, TreeListColumn column)
        {
            int row;
            DataGridViewColumn shown;
            if (rowsDirty || !rowOfNode.TryGetValue(node, out row) || !shownColumns.TryGetValue(column, out shown)) return;
            syncing = true;
            try { FillCell(Rows[row], shown, node, column); }
            finally { syncing = false; }
            InvalidateRow(row);
        }

        internal void OnColumnChanged(object sender, EventArgs e) { columnsDirty = true; ScheduleFlush(); }
        internal void OnColumnsChanged() { columnsDirty = true; ScheduleFlush(); }
        internal void OnColumnRemoving(TreeListColumn column) { foreach (TreeListNode n in AllNodes()) n.ForgetColumn(column); }
        internal void OnOptionsChanged() { ApplyOptions(); }

        void ScheduleFlush()
        {
            if (updateCount > 0 || rebuildScheduled) return;
            if (IsHandleCreated)
            {
                rebuildScheduled = true;
                BeginInvoke(new Action(() => { rebuildScheduled = false; if (updateCount == 0) FlushChanges(); }));
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            FlushChanges();
        }

        /// <summary>Brings the rows up to date now, where a caller needs a node's row.</summary>
        void EnsureRows() { if (updateCount == 0 && (rowsDirty || columnsDirty)) FlushChanges(); }

        void FlushChanges()
        {
            if (columnsDirty) { columnsDirty = false; SyncColumns(); rowsDirty = true; }
            if (rowsDirty) { rowsDirty = false; RebuildRows(); }
        }

        void SyncColumns()
        {
            syncing = true;
            try
            {
                foreach (TreeListNode n in AllNodes()) n.ApplyPendingValues();
                base.Rows.Clear();
                rowOfNode.Clear();
                base.Columns.Clear();
                shownColumns.Clear();
                foreach (TreeListColumn c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ThenBy(c => Columns.IndexOf(c)))
                {
                    DataGridViewCell template = c.ColumnEdit != null ? c.ColumnEdit.CreateGridCell() : new DataGridViewTextBoxCell();
                    DataGridViewColumn shown = new DataGridViewColumn(template) { Tag = c, Name = c.Name, HeaderText = c.Caption, Width = Math.Max(20, c.Width) };
                    shown.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    shown.SortMode = DataGridViewColumnSortMode.NotSortable;
                    shown.Resizable = c.OptionsColumn.AllowSize && !c.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
                    if (c.OptionsColumn.FixedWidth) shown.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    if (c.AppearanceCell.Options.UseTextOptions) shown.DefaultCellStyle.Alignment = (DataGridViewContentAlignment)(int)c.AppearanceCell.TextOptions.ToContentAlignment();
                    if (c.AppearanceCell.Options.UseFont) shown.DefaultCellStyle.Font = c.AppearanceCell.Font;
                    base.Columns.Add(shown);
                    shownColumns[c] = shown;
                }
            }
            finally { syncing = false; }
        }

        void RebuildRows()
        {
            TreeListNode keepFocus = focusedNode;
            List<TreeListNode> keepSelection = Selection.ToList();
            int firstShown = FirstDisplayedScrollingRowIndex;
            syncing = true;
            try
            {
                base.Rows.Clear();
                rowOfNode.Clear();
                if (base.Columns.Count == 0) return;
                List<TreeListNode> shown = GetShownNodes();
                if (shown.Count == 0) return;
                base.Rows.Add(shown.Count);
                for (int i = 0; i < shown.Count; i++)
                {
                    DataGridViewRow row = Rows[i];
                    row.Tag = shown[i];
                    rowOfNode[shown[i]] = i;
                    foreach (KeyValuePair<TreeListColumn, DataGridViewColumn> pair in shownColumns) FillCell(row, pair.Value, shown[i], pair.Key);
                }
                ClearSelection();
                foreach (TreeListNode n in keepSelection) { int r; if (rowOfNode.TryGetValue(n, out r)) Rows[r].Selected = true; }
                int focusRow;
                if (keepFocus != null && rowOfNode.TryGetValue(keepFocus, out focusRow))
                {
                    DataGridViewColumn first = FirstShownColumn(base.Columns);
                    if (first != null) { try { CurrentCell = Rows[focusRow].Cells[first.Index]; } catch (InvalidOperationException) { } }
                    if (!OptionsSelection.MultiSelect) Rows[focusRow].Selected = true;
                }
                else
                {
                    CurrentCell = null;
                }
                if (firstShown >= 0 && firstShown < Rows.Count) { try { FirstDisplayedScrollingRowIndex = firstShown; } catch (InvalidOperationException) { } }
            }
            finally { syncing = false; }
            Selection.Set(keepSelection.Where(n => n.TreeList == this));
            if (keepFocus != null && keepFocus.TreeList != this) focusedNode = null;
        }

        /// <summary>The editor of one cell: CustomNodeCellEdit's choice, or the column's.</summary>
        RepositoryItem GetCellEditor(TreeListNode node, TreeListColumn column)
        {
            if (CustomNodeCellEdit == null) return column.ColumnEdit;
            GetCustomNodeCellEditEventArgs e = new GetCustomNodeCellEditEventArgs(column, node, column.ColumnEdit);
            CustomNodeCellEdit(this, e);
            return e.RepositoryItem;
        }

        void FillCell(DataGridViewRow row, DataGridViewColumn shown, TreeListNode node, TreeListColumn column)
        {
            RepositoryItem editor = GetCellEditor(node, column);
            DataGridViewCell cell = row.Cells[shown.Index];
            if (editor != column.ColumnEdit || (cell.Tag != null && cell.Tag != editor))
            {
                if (cell.Tag != editor)
                {
                    cell = editor != null ? editor.CreateGridCell() : new DataGridViewTextBoxCell();
                    cell.Tag = editor;
                    row.Cells[shown.Index] = cell;
                }
            }
            object value = node.GetValue(column);
            try { cell.Value = editor != null ? editor.GetCellValue(value) : value; }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException) { cell.Value = null; }
        }

        // ---------------------------------------------------------------- options

        void ApplyOptions()
        {
            ColumnHeadersVisible = OptionsView.ShowColumns;
            RowHeadersVisible = OptionsView.ShowIndicator;
            MultiSelect = OptionsSelection.MultiSelect;
            ReadOnly = !OptionsBehavior.Editable;
            AutoSizeColumnsMode = OptionsView.AutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            CellBorderStyle = OptionsView.ShowHorzLines && OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single
                : OptionsView.ShowHorzLines ? DataGridViewCellBorderStyle.SingleHorizontal : OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
            Apply(Appearance.Row, DefaultCellStyle);
            Apply(Appearance.HeaderPanel, ColumnHeadersDefaultCellStyle);
            if (Appearance.Empty.Options.UseBackColor && Appearance.Empty.BackColor.A > 0) BackgroundColor = Appearance.Empty.BackColor;
            if (Appearance.SelectedRow.Options.UseBackColor) DefaultCellStyle.SelectionBackColor = Appearance.SelectedRow.BackColor;
            else if (Appearance.FocusedRow.Options.UseBackColor) DefaultCellStyle.SelectionBackColor = Appearance.FocusedRow.BackColor;
            if (Appearance.SelectedRow.Options.UseForeColor) DefaultCellStyle.SelectionForeColor = Appearance.SelectedRow.ForeColor;
            else if (Appearance.FocusedRow.Options.UseForeColor) DefaultCellStyle.SelectionForeColor = Appearance.FocusedRow.ForeColor;
            ScrollBars = HorzScrollVisibility == ScrollVisibility.Never ? System.Windows.Forms.ScrollBars.Vertical : System.Windows.Forms.ScrollBars.Both;
            Invalidate();
        }

        static void Apply(AppearanceObject appearance, DataGridViewCellStyle style)
        {
            if (appearance.Options.UseFont) style.Font = appearance.Font;
            if (appearance.Options.UseBackColor && appearance.BackColor.A > 0) style.BackColor = appearance.BackColor;
            if (appearance.Options.UseForeColor) style.ForeColor = appearance.ForeColor;
            if (appearance.Options.UseTextOptions) style.Alignment = (DataGridViewContentAlignment)(int)appearance.TextOptions.ToContentAlignment();
        }

        public void BestFitColumns()
        {
            foreach (TreeListColumn c in shownColumns.Keys.ToList()) BestFitColumn(c);
        }

        /// <summary>Sizes the columns to their contents; the argument (apply to visible nodes only) changes nothing here.</summary>
        public void BestFitColumns(bool applyAutoWidth)
        {
            BestFitColumns();
        }

        internal void BestFitColumn(TreeListColumn column)
        {
            DataGridViewColumn shown;
            EnsureRows();
            if (!shownColumns.TryGetValue(column, out shown)) return;
            shown.Width = shown.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true) + (shown.DisplayIndex == 0 ? TreePartsWidth(2) : 0);
        }

        // ---------------------------------------------------------------- drawing

        /// <summary>The leftmost shown column (by display order).</summary>
        static DataGridViewColumn FirstShownColumn(DataGridViewColumnCollection columns)
        {
            DataGridViewColumn first = null;
            foreach (DataGridViewColumn c in columns) if (c.Visible && (first == null || c.DisplayIndex < first.DisplayIndex)) first = c;
            return first;
        }

        bool IsTreeColumn(int columnIndex)
        {
            DataGridViewColumn first = FirstShownColumn(base.Columns);
            return first != null && first.Index == columnIndex;
        }

        ImageList StateImages { get { return StateImageList as ImageList; } }
        ImageList SelectImages { get { return SelectImageList as ImageList; } }

        int TreePartsWidth(int level)
        {
            int w = (level + (OptionsView.ShowRoot ? 1 : 0)) * LevelWidth;
            if (OptionsView.ShowCheckBoxes) w += GlyphSize + 2;
            if (SelectImages != null) w += GlyphSize + 2;
            if (StateImages != null) w += GlyphSize + 2;
            return w;
        }

        /// <summary>Where the parts of the first cell of a node's row go.</summary>
        void LayoutTreeCell(Rectangle cell, TreeListNode node, out Rectangle button, out Rectangle check, out Rectangle images, out Rectangle text)
        {
            int x = cell.X + 2 + node.Level * LevelWidth;
            int midY = cell.Y + cell.Height / 2;
            button = OptionsView.ShowRoot || node.Level > 0 ? new Rectangle(x + (LevelWidth - 9) / 2, midY - 4, 9, 9) : Rectangle.Empty;
            if (OptionsView.ShowRoot) x += LevelWidth;
            check = OptionsView.ShowCheckBoxes ? new Rectangle(x, midY - GlyphSize / 2, GlyphSize, GlyphSize) : Rectangle.Empty;
            if (OptionsView.ShowCheckBoxes) x += GlyphSize + 2;
            int imageWidth = (SelectImages != null ? GlyphSize + 2 : 0) + (StateImages != null ? GlyphSize + 2 : 0);
            images = new Rectangle(x, cell.Y, imageWidth, cell.Height);
            x += imageWidth;
            text = new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x), cell.Height);
        }

        AppearanceObject CellAppearance(TreeListNode node, TreeListColumn column, DataGridViewCellStyle style)
        {
            AppearanceObject appearance = new AppearanceObject();
            appearance.Font = style.Font ?? Font;
            appearance.ForeColor = style.ForeColor.IsEmpty ? ForeColor : style.ForeColor;
            appearance.BackColor = style.BackColor.IsEmpty ? BackColor : style.BackColor;
            appearance.Options.UseFont = appearance.Options.UseForeColor = appearance.Options.UseBackColor = false;
            if (column.AppearanceCell.Options.UseTextOptions) appearance.TextOptions.HAlignment = column.AppearanceCell.TextOptions.HAlignment;
            appearance.Options.UseTextOptions = column.AppearanceCell.Options.UseTextOptions;
            NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(column, node, appearance));
            return appearance;
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.Handled || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeListNode node = Rows[e.RowIndex].Tag as TreeListNode;
            TreeListColumn column = base.Columns[e.ColumnIndex].Tag as TreeListColumn;
            if (node == null || column == null) return;

            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            AppearanceObject appearance = CellAppearance(node, column, e.CellStyle);
            Color back = selected ? e.CellStyle.SelectionBackColor : appearance.Options.UseBackColor ? appearance.BackColor : e.CellStyle.BackColor;
            Color fore = selected ? e.CellStyle.SelectionForeColor : appearance.Options.UseForeColor ? appearance.ForeColor : e.CellStyle.ForeColor;
            using (Brush b = new SolidBrush(back)) e.Graphics.FillRectangle(b, e.CellBounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);

            Rectangle content = Rectangle.Inflate(e.CellBounds, -2, 0);
            if (IsTreeColumn(e.ColumnIndex))
            {
                Rectangle button, check, images;
                LayoutTreeCell(e.CellBounds, node, out button, out check, out images, out content);
                if (!button.IsEmpty && node.Nodes.Any(n => n.Visible))
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, button);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, button);
                    int my = button.Y + button.Height / 2, mx = button.X + button.Width / 2;
                    e.Graphics.DrawLine(SystemPens.ControlText, button.X + 2, my, button.Right - 2, my);
                    if (!node.Expanded) e.Graphics.DrawLine(SystemPens.ControlText, mx, button.Y + 2, mx, button.Bottom - 2);
                }
                if (!check.IsEmpty)
                {
                    CustomDrawNodeCheckBoxEventArgs ce = new CustomDrawNodeCheckBoxEventArgs(e.Graphics, check, node);
                    CustomDrawNodeCheckBox?.Invoke(this, ce);
                    if (!ce.Handled)
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, check.Location, node.CheckState == CheckState.Checked ? CheckBoxState.CheckedNormal
                            : node.CheckState == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal);
                }
                if (images.Width > 0)
                {
                    int stateIndex = node.StateImageIndex;
                    if (GetStateImage != null)
                    {
                        GetStateImageEventArgs ge = new GetStateImageEventArgs(node, stateIndex);
                        GetStateImage(this, ge);
                        stateIndex = ge.NodeImageIndex;
                    }
                    int selectIndex = node.Focused && node.SelectImageIndex >= 0 ? node.SelectImageIndex : node.ImageIndex;
                    CustomDrawNodeImagesEventArgs ie = new CustomDrawNodeImagesEventArgs(e.Graphics, images, node, stateIndex, selectIndex);
                    CustomDrawNodeImages?.Invoke(this, ie);
                    if (!ie.Handled)
                    {
                        int x = images.X;
                        int y = images.Y + (images.Height - GlyphSize) / 2;
                        if (SelectImages != null)
                        {
                            if (ie.SelectImageIndex >= 0 && ie.SelectImageIndex < SelectImages.Images.Count) e.Graphics.DrawImage(SelectImages.Images[ie.SelectImageIndex], x, y, GlyphSize, GlyphSize);
                            x += GlyphSize + 2;
                        }
                        if (StateImages != null && ie.StateImageIndex >= 0 && ie.StateImageIndex < StateImages.Images.Count)
                            e.Graphics.DrawImage(StateImages.Images[ie.StateImageIndex], x, y, GlyphSize, GlyphSize);
                    }
                }
            }

            RepositoryItem editor = e.Value == null && !(Rows[e.RowIndex].Cells[e.ColumnIndex].Tag is RepositoryItem) ? column.ColumnEdit : (Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as RepositoryItem ?? column.ColumnEdit);
            object value = node.GetValue(column);
            BaseEditViewInfo viewInfo = editor is RepositoryItemProgressBar ? new ProgressBarViewInfo(editor) : (BaseEditViewInfo)new TextEditViewInfo(editor);
            viewInfo.EditValue = value;
            viewInfo.Bounds = content;
            string text = editor != null ? editor.GetDisplayText(value) : (value == null || value is DBNull ? string.Empty : Convert.ToString(value));
            CustomDrawNodeCellEventArgs de = new CustomDrawNodeCellEventArgs(e.Graphics, content, column, node, appearance, viewInfo, text);
            CustomDrawNodeCell?.Invoke(this, de);
            if (!de.Handled)
            {
                if (de.Appearance.Options.UseForeColor && !selected) fore = de.Appearance.ForeColor;
                Font font = de.Appearance.Options.UseFont ? de.Appearance.Font : e.CellStyle.Font;
                DrawCellContent(e.Graphics, content, editor, value, de.CellText, font, fore, de.Appearance);
            }
            e.Handled = true;
        }

        void DrawCellContent(Graphics g, Rectangle bounds, RepositoryItem editor, object value, string text, Font font, Color fore, AppearanceObject appearance)
        {
            TextFormatFlags align = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            HorzAlignment h = appearance.Options.UseTextOptions ? appearance.TextOptions.HAlignment : HorzAlignment.Default;
            align |= h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
            RepositoryItemCheckEdit check = editor as RepositoryItemCheckEdit;
            if (check != null)
            {
                CheckState state = check.GetCheckState(value);
                Point p = new Point(bounds.X + (bounds.Width - GlyphSize) / 2, bounds.Y + (bounds.Height - GlyphSize) / 2);
                CheckBoxRenderer.DrawCheckBox(g, p, state == CheckState.Checked ? CheckBoxState.CheckedNormal : state == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal);
                return;
            }
            if (editor is RepositoryItemPictureEdit)
            {
                Image image = RepositoryItemPictureEdit.GetImage(value);
                if (image != null)
                {
                    float scale = Math.Min(1f, Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height));
                    int w = (int)(image.Width * scale), hgt = (int)(image.Height * scale);
                    g.DrawImage(image, bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - hgt) / 2, w, hgt);
                }
                return;
            }
            RepositoryItemProgressBar bar = editor as RepositoryItemProgressBar;
            if (bar != null && bar.Maximum > bar.Minimum)
            {
                Rectangle r = Rectangle.Inflate(bounds, -1, -3);
                int w = (int)((long)r.Width * (bar.GetPosition(value) - bar.Minimum) / (bar.Maximum - bar.Minimum));
                using (Brush b = new SolidBrush(Color.FromArgb(140, SystemColors.Highlight))) g.FillRectangle(b, r.X, r.Y, w, r.Height);
                g.DrawRectangle(SystemPens.ControlDark, r);
                if (bar.ShowTitle || text.Length > 0) TextRenderer.DrawText(g, text, font, Rectangle.Inflate(r, -2, 0), fore, align);
                return;
            }
            TextRenderer.DrawText(g, text ?? string.Empty, font, bounds, fore, align);
        }

        // ---------------------------------------------------------------- mouse and keys

        /// <summary>What is at a point of the tree list.</summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            EnsureRows();
            TreeListHitInfo info = new TreeListHitInfo();
            HitTestInfo hit = HitTest(point.X, point.Y);
            if (hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                info.HitInfoType = HitInfoType.Column;
                info.Column = base.Columns[hit.ColumnIndex].Tag as TreeListColumn;
                return info;
            }
            if (hit.RowIndex < 0 || hit.RowIndex >= Rows.Count)
            {
                info.HitInfoType = hit.Type == DataGridViewHitTestType.None ? HitInfoType.Empty : HitInfoType.None;
                return info;
            }
            info.Node = Rows[hit.RowIndex].Tag as TreeListNode;
            if (hit.Type == DataGridViewHitTestType.RowHeader) { info.HitInfoType = HitInfoType.RowIndicator; return info; }
            if (hit.ColumnIndex < 0) { info.HitInfoType = HitInfoType.Row; return info; }
            info.Column = base.Columns[hit.ColumnIndex].Tag as TreeListColumn;
            Rectangle cell = GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
            info.Bounds = cell;
            info.HitInfoType = HitInfoType.Cell;
            if (IsTreeColumn(hit.ColumnIndex) && info.Node != null)
            {
                Rectangle button, check, images, text;
                LayoutTreeCell(cell, info.Node, out button, out check, out images, out text);
                Rectangle buttonArea = Rectangle.Inflate(button, 4, 4);
                if (!button.IsEmpty && buttonArea.Contains(point) && info.Node.HasChildren) info.HitInfoType = HitInfoType.Button;
                else if (!check.IsEmpty && check.Contains(point)) info.HitInfoType = HitInfoType.NodeCheckBox;
                else if (images.Width > 0 && images.Contains(point)) info.HitInfoType = StateImages != null ? HitInfoType.StateImage : HitInfoType.SelectImage;
                else if (point.X < text.X) info.HitInfoType = HitInfoType.Row;
            }
            return info;
        }

        public TreeListHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeListHitInfo hit = CalcHitInfo(e.Location);
            if (e.Button == MouseButtons.Left && hit.Node != null)
            {
                if (hit.HitInfoType == HitInfoType.Button) { hit.Node.Expanded = !hit.Node.Expanded; return; }
                if (hit.HitInfoType == HitInfoType.NodeCheckBox) { ToggleCheck(hit.Node); return; }
                dragStart = e.Location;
                dragNode = hit.Node;
            }
            if (e.Button == MouseButtons.Right && hit.Node != null && !Selection.Contains(hit.Node)) SetFocusedNode(hit.Node);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragNode = null;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragNode == null || e.Button != MouseButtons.Left || !OptionsBehavior.DragNodes) return;
            Size drag = SystemInformation.DragSize;
            if (Math.Abs(e.X - dragStart.X) < drag.Width && Math.Abs(e.Y - dragStart.Y) < drag.Height) return;
            TreeListNode node = dragNode;
            dragNode = null;
            BeforeDragNodeEventArgs args = new BeforeDragNodeEventArgs(node);
            BeforeDragNode?.Invoke(this, args);
            if (!args.CanDrag) return;
            DataObject data = new DataObject();
            data.SetData(typeof(TreeListNode), node);
            DoDragDrop(data, DragDropEffects.Move | DragDropEffects.Copy);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (CalcNodeDragImageIndex == null) return;
            Point client = PointToClient(new Point(drgevent.X, drgevent.Y));
            TreeListHitInfo hit = CalcHitInfo(client);
            CalcNodeDragImageIndexEventArgs e = new CalcNodeDragImageIndexEventArgs(hit.Node, 0);
            CalcNodeDragImageIndex(this, e);
            if (e.ImageIndex < 0) drgevent.Effect = DragDropEffects.None;
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex < 0 || !OptionsBehavior.AllowExpandOnDblClick) return;
            TreeListNode node = Rows[e.RowIndex].Tag as TreeListNode;
            if (node != null && node.HasChildren && (base.Columns[Math.Max(0, e.ColumnIndex)].ReadOnly || ReadOnly)) node.Expanded = !node.Expanded;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            TreeListNode node = FocusedNode;
            if (node != null && !IsCurrentCellInEditMode)
            {
                if (e.KeyCode == Keys.Right && node.HasChildren && !node.Expanded) { node.Expanded = true; e.Handled = true; }
                else if (e.KeyCode == Keys.Left && node.Expanded) { node.Expanded = false; e.Handled = true; }
                else if (e.KeyCode == Keys.Left && node.ParentNode != null) { SetFocusedNode(node.ParentNode); e.Handled = true; }
                else if (e.KeyCode == Keys.Space && OptionsView.ShowCheckBoxes) { ToggleCheck(node); e.Handled = true; }
            }
            if (!e.Handled) base.OnKeyDown(e);
        }

        void ToggleCheck(TreeListNode node)
        {
            node.Checked = !node.Checked;
            AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        }

        // ---------------------------------------------------------------- editing

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            base.OnCellBeginEdit(e);
            if (e.Cancel) return;
            TreeListColumn column = base.Columns[e.ColumnIndex].Tag as TreeListColumn;
            if (!OptionsBehavior.Editable || (column != null && (!column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly))) { e.Cancel = true; return; }
            CancelEventArgs args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel;
            if (!e.Cancel) (Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as RepositoryItem ?? column?.ColumnEdit)?.RaiseEnter(this);
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            base.OnCurrentCellDirtyStateChanged(e);
            if (IsCurrentCellDirty && (CurrentCell is DataGridViewCheckBoxCell || CurrentCell is DataGridViewComboBoxCell)) CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (syncing || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeListNode node = Rows[e.RowIndex].Tag as TreeListNode;
            TreeListColumn column = base.Columns[e.ColumnIndex].Tag as TreeListColumn;
            if (node == null || column == null) return;
            object value = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            syncing = true;
            try { node.SetValue(column, value); }
            finally { syncing = false; }
            RepositoryItem editor = Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as RepositoryItem ?? column.ColumnEdit;
            editor?.RaiseEditValueChanged(this);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column, node, value));
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ToolTipController = null;
            base.Dispose(disposing);
        }
    }
}
