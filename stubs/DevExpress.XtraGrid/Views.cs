// Stand-in for the DevExpress.XtraGrid views (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. A ColumnView keeps the columns, options and events; row handles are positions in the bound
// list (a DataTable is shown through its DefaultView). The GridControl it belongs to (a DataGridView)
// shows the rows; the view turns each GridColumn into a DataGridView column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>A way of showing a grid control's data.</summary>
    [ToolboxItem(false)]
    public class BaseView : Component, ISupportInitialize
    {
        GridControl gridControl;
        int initCount;

        public string Name { get; set; }
        protected bool IsInitializing { get { return initCount > 0; } }

        /// <summary>The grid control that shows this view.</summary>
        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                if (gridControl == value) return;
                gridControl = value;
                if (value != null && value.MainView == null) value.MainView = this;
            }
        }

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;

        internal void RaiseClick(EventArgs e) { Click?.Invoke(this, e); }
        internal void RaiseDoubleClick(EventArgs e) { DoubleClick?.Invoke(this, e); }
        internal void RaiseMouseUp(MouseEventArgs e) { MouseUp?.Invoke(this, e); }
        internal void RaiseMouseMove(MouseEventArgs e) { MouseMove?.Invoke(this, e); }

        public virtual void BeginInit() { initCount++; }
        public virtual void EndInit() { if (initCount > 0) initCount--; if (initCount == 0) OnLayoutChanged(); }
        public void BeginDataUpdate() { BeginInit(); }
        public void EndDataUpdate() { EndInit(); RefreshData(); }

        /// <summary>Shows the data source's current rows again.</summary>
        public virtual void RefreshData() { GridControl?.Invalidate(); }

        /// <summary>Called when the view is shown by a control, or its columns or options changed.</summary>
        protected internal virtual void OnLayoutChanged() { }

        /// <summary>Called when the grid control's data source changed.</summary>
        protected internal virtual void OnDataSourceChanged() { OnLayoutChanged(); }

        /// <summary>The number of rows the view shows.</summary>
        public virtual int RowCount { get { return 0; } }
    }

    /// <summary>A view made of columns over the rows of the bound list.</summary>
    public class ColumnView : BaseView
    {
        readonly Dictionary<GridColumn, DataGridViewColumn> shownColumns = new Dictionary<GridColumn, DataGridViewColumn>();
        int focusedRowHandle = GridControl.InvalidRowHandle;
        bool syncing;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
            OptionsBehavior = new ColumnViewOptionsBehavior { View = this };
            OptionsSelection = new ColumnViewOptionsSelection { View = this };
            OptionsFilter = new ColumnViewOptionsFilter { View = this };
        }

        public GridColumnCollection Columns { get; private set; }
        public GridColumnSortInfoCollection SortInfo { get; private set; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; private set; }
        public ColumnViewOptionsSelection OptionsSelection { get; private set; }
        public ColumnViewOptionsFilter OptionsFilter { get; private set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }

        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CancelEventHandler ShowingEditor;

        /// <summary>The rows the view shows: the grid control's list (a DataView for a DataTable).</summary>
        public object DataSource { get { return GridControl == null ? null : GridControl.BoundList; } }
        IList List { get { return GridControl == null ? null : GridControl.BoundList; } }
        GridControl Grid { get { return GridControl; } }

        public override int RowCount { get { return List == null ? 0 : List.Count; } }
        public int DataRowCount { get { return RowCount; } }
        internal bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < RowCount; }

        // ---- rows and values ----

        /// <summary>The list item of a row (a DataRowView for DataTable data), or null.</summary>
        public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? List[rowHandle] : null; }

        public DataRow GetDataRow(int rowHandle)
        {
            object row = GetRow(rowHandle);
            return row is DataRowView ? ((DataRowView)row).Row : row as DataRow;
        }

        public DataRow GetFocusedDataRow() { return GetDataRow(FocusedRowHandle); }
        bool IsBound(GridColumn column)
        {
            return column != null && column.FieldName.Length > 0 && GridControl != null && GridControl.HasField(column.FieldName);
        }

        /// <summary>A cell's value: the field of the row, or for an unbound column what CustomUnboundColumnData gives.</summary>
        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (column == null || !IsValidRowHandle(rowHandle)) return null;
            if (IsBound(column)) return GridControl.GetFieldValue(GetRow(rowHandle), column.FieldName);
            CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, rowHandle, GetRow(rowHandle), null, true);
            CustomUnboundColumnData?.Invoke(this, e);
            if (e.Value != null) return e.Value;
            DataGridViewColumn shown;
            if (shownColumns.TryGetValue(column, out shown) && Grid.DataGridViewRowsMatch(rowHandle)) return Grid.Rows[rowHandle].Cells[shown.Index].Value;
            return null;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            GridColumn column = Columns[fieldName];
            if (column != null) return GetRowCellValue(rowHandle, column);
            return IsValidRowHandle(rowHandle) ? GridControl.GetFieldValue(GetRow(rowHandle), fieldName) : null;
        }

        /// <summary>Writes a cell: the row's field, or an unbound column's cell (handed to CustomUnboundColumnData).</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (column == null || !IsValidRowHandle(rowHandle)) return;
            if (IsBound(column))
            {
                GridControl.SetFieldValue(GetRow(rowHandle), column.FieldName, value);
            }
            else
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, rowHandle, GetRow(rowHandle), value, false));
                DataGridViewColumn shown;
                if (shownColumns.TryGetValue(column, out shown) && Grid.DataGridViewRowsMatch(rowHandle))
                {
                    syncing = true;
                    try { Grid.Rows[rowHandle].Cells[shown.Index].Value = column.ColumnEdit != null ? column.ColumnEdit.GetCellValue(value) : value; }
                    finally { syncing = false; }
                }
            }
            RefreshRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            GridColumn column = Columns[fieldName];
            if (column != null) SetRowCellValue(rowHandle, column, value);
            else if (IsValidRowHandle(rowHandle)) { GridControl.SetFieldValue(GetRow(rowHandle), fieldName, value); RefreshRow(rowHandle); }
        }

        public object GetFocusedValue() { return GetRowCellValue(FocusedRowHandle, FocusedColumn); }

        public void RefreshRow(int rowHandle)
        {
            if (Grid != null && Grid.DataGridViewRowsMatch(rowHandle)) { FillUnboundCells(rowHandle); Grid.InvalidateRow(rowHandle); }
        }

        public override void RefreshData()
        {
            if (GridControl == null) return;
            CurrencyManager cm = GridControl.IsHandleCreated && GridControl.BindingContext != null && List != null ? (CurrencyManager)GridControl.BindingContext[List] : null;
            cm?.Refresh();
            FillUnboundCells();
            GridControl.Invalidate();
        }

        // ---- focus and selection ----

        public int FocusedRowHandle
        {
            get
            {
                if (Grid != null && Grid.CurrentCell != null && Grid.DataGridViewRowsMatch(Grid.CurrentCell.RowIndex)) return Grid.CurrentCell.RowIndex;
                if (IsValidRowHandle(focusedRowHandle)) return focusedRowHandle;
                return RowCount > 0 ? 0 : GridControl.InvalidRowHandle;
            }
            set
            {
                focusedRowHandle = value;
                if (Grid == null || !Grid.DataGridViewRowsMatch(value)) return;
                DataGridViewColumn first = FirstDisplayedColumn();
                if (first == null) return;
                try { Grid.CurrentCell = Grid.Rows[value].Cells[(FocusedColumn != null && shownColumns.ContainsKey(FocusedColumn) ? shownColumns[FocusedColumn] : first).Index]; }
                catch (InvalidOperationException) { }
            }
        }

        DataGridViewColumn FirstDisplayedColumn()
        {
            return Grid == null ? null : FirstShownColumn(Grid.Columns);
        }

        /// <summary>The leftmost shown column (by display order).</summary>
        static DataGridViewColumn FirstShownColumn(DataGridViewColumnCollection columns)
        {
            DataGridViewColumn first = null;
            foreach (DataGridViewColumn c in columns) if (c.Visible && (first == null || c.DisplayIndex < first.DisplayIndex)) first = c;
            return first;
        }

        public GridColumn FocusedColumn
        {
            get
            {
                if (Grid != null && Grid.CurrentCell != null) return Grid.Columns[Grid.CurrentCell.ColumnIndex].Tag as GridColumn;
                return null;
            }
            set
            {
                DataGridViewColumn shown;
                if (value == null || Grid == null || !shownColumns.TryGetValue(value, out shown)) return;
                int row = FocusedRowHandle;
                if (Grid.DataGridViewRowsMatch(row)) { try { Grid.CurrentCell = Grid.Rows[row].Cells[shown.Index]; } catch (InvalidOperationException) { } }
            }
        }

        /// <summary>The selected rows; without multi-selection, the focused row.</summary>
        public int[] GetSelectedRows()
        {
            if (Grid != null && OptionsSelection.MultiSelect)
            {
                SortedSet<int> rows = new SortedSet<int>();
                foreach (DataGridViewRow r in Grid.SelectedRows) if (!r.IsNewRow) rows.Add(r.Index);
                foreach (DataGridViewCell c in Grid.SelectedCells) if (c.RowIndex >= 0 && !Grid.Rows[c.RowIndex].IsNewRow) rows.Add(c.RowIndex);
                if (rows.Count > 0) return rows.ToArray();
            }
            int focused = FocusedRowHandle;
            return IsValidRowHandle(focused) ? new[] { focused } : new int[0];
        }


        // ---- filter and sort ----

        /// <summary>Removes the filter of every column; a DataView shows all its rows again.</summary>
        public void ClearColumnsFilter()
        {
            DataView view = List as DataView;
            if (view != null) view.RowFilter = string.Empty;
        }

        /// <summary>Applies the sort (grouped columns first) to a DataView source.</summary>
        internal void OnSortChanged()
        {
            if (IsInitializing) return;
            DataView view = List as DataView;
            if (view == null) return;
            List<string> parts = new List<string>();
            foreach (GridColumn c in Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex))
                if (IsBound(c)) parts.Add("[" + c.FieldName + "]" + (c.SortOrder == ColumnSortOrder.Descending ? " DESC" : " ASC"));
            foreach (GridColumnSortInfo s in SortInfo)
                if (IsBound(s.Column) && s.Column.GroupIndex < 0) parts.Add("[" + s.Column.FieldName + "]" + (s.SortOrder == ColumnSortOrder.Descending ? " DESC" : " ASC"));
            string sort = string.Join(", ", parts);
            if (view.Sort != sort && (sort.Length > 0 || view.Sort.Length > 0)) view.Sort = sort;
        }

        /// <summary>Compares two rows of a column for sorting, through CustomColumnSort when the column asks for it.</summary>
        internal int CompareValues(GridColumn column, int row1, int row2)
        {
            object v1 = GetRowCellValue(row1, column), v2 = GetRowCellValue(row2, column);
            if (column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
            {
                CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(column, v1, v2, row1, row2);
                CustomColumnSort(this, e);
                if (e.Handled) return e.Result;
            }
            return Comparer.Default.Compare(v1 is DBNull ? null : v1, v2 is DBNull ? null : v2);
        }

        // ---- columns ----

        internal int NextVisibleIndex(GridColumn except)
        {
            int max = -1;
            foreach (GridColumn c in Columns) if (c != except && c.VisibleIndex > max) max = c.VisibleIndex;
            return max + 1;
        }

        /// <summary>Creates a shown column for every field of the data source.</summary>
        internal void PopulateColumns()
        {
            if (GridControl == null) return;
            BeginInit();
            try
            {
                foreach (string field in GridControl.GetFieldNames())
                {
                    if (Columns.ColumnByFieldName(field) != null) continue;
                    GridColumn c = Columns.AddField(field);
                    c.VisibleIndex = NextVisibleIndex(c);
                }
            }
            finally { EndInit(); }
        }

        internal void OnColumnChanged(object sender, EventArgs e)
        {
            if (IsInitializing || syncing) return;
            GridColumn column = sender as GridColumn;
            if (column != null && Columns.Contains(column)) SyncColumn(column);
            else SyncAllColumns();
            OrderColumns();
        }

        internal void OnOptionsChanged() { if (!IsInitializing) ApplyOptions(); }

        protected internal override void OnLayoutChanged()
        {
            if (GridControl == null || GridControl.MainView != this || IsInitializing) return;
            SyncAllColumns();
            OrderColumns();
            ApplyOptions();
            OnSortChanged();
            FillUnboundCells();
        }

        protected internal override void OnDataSourceChanged()
        {
            if (Columns.Count == 0 && GridControl != null && GridControl.BoundList != null) PopulateColumns();
            base.OnDataSourceChanged();
        }

        void SyncAllColumns()
        {
            if (Grid == null || GridControl.MainView != this) return;
            foreach (GridColumn gone in shownColumns.Keys.Where(c => !Columns.Contains(c)).ToList())
            {
                Grid.Columns.Remove(shownColumns[gone]);
                shownColumns.Remove(gone);
            }
            foreach (GridColumn c in Columns) SyncColumn(c);
        }

        /// <summary>Brings the DataGridView column of a GridColumn in line with it, creating it when needed.</summary>
        void SyncColumn(GridColumn column)
        {
            if (Grid == null || GridControl.MainView != this) return;
            bool bound = IsBound(column);
            Type cellType = column.ColumnEdit == null ? typeof(DataGridViewTextBoxCell) : null;
            DataGridViewColumn shown;
            if (shownColumns.TryGetValue(column, out shown))
            {
                bool sameEditor = ReferenceEquals(shown.Tag is GridColumn ? GetShownEditor(shown) : null, column.ColumnEdit);
                bool sameBinding = shown.DataPropertyName == (bound ? column.FieldName : string.Empty);
                if (!sameEditor || !sameBinding)
                {
                    Grid.Columns.Remove(shown);
                    shownColumns.Remove(column);
                    shown = null;
                }
            }
            if (shown == null)
            {
                DataGridViewCell template = column.ColumnEdit != null ? column.ColumnEdit.CreateGridCell() : new RepositoryTextCellForColumn(column);
                shown = new DataGridViewColumn(template) { Tag = column, Name = column.Name };
                shown.DataPropertyName = bound ? column.FieldName : string.Empty;
                editors[shown] = column.ColumnEdit;
                shownColumns[column] = shown;
                Grid.Columns.Add(shown);
                if (!bound) FillUnboundCells(column);
            }
            shown.HeaderText = column.OptionsColumn.ShowCaption ? column.Caption : string.Empty;
            shown.Visible = column.Visible;
            shown.Width = Math.Max(shown.MinimumWidth, column.Width);
            shown.Resizable = column.OptionsColumn.AllowSize && !column.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
            shown.AutoSizeMode = column.OptionsColumn.FixedWidth ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.NotSet;
            shown.ReadOnly = column.OptionsColumn.ReadOnly || !column.OptionsColumn.AllowEdit;
            shown.SortMode = column.OptionsColumn.AllowSort == DefaultBoolean.False || !bound || !SortAllowed ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Automatic;
            if (column.AppearanceCell.Options.UseFont) shown.DefaultCellStyle.Font = column.AppearanceCell.Font;
            if (column.AppearanceCell.Options.UseBackColor) shown.DefaultCellStyle.BackColor = column.AppearanceCell.BackColor;
            if (column.AppearanceCell.Options.UseForeColor) shown.DefaultCellStyle.ForeColor = column.AppearanceCell.ForeColor;
            if (column.AppearanceCell.Options.UseTextOptions) shown.DefaultCellStyle.Alignment = ToCellAlignment(column.AppearanceCell.TextOptions);
            if (column.DisplayFormat.FormatType != FormatType.None && !string.IsNullOrEmpty(column.DisplayFormat.FormatString)) shown.DefaultCellStyle.Format = column.DisplayFormat.FormatString.Replace("{0:", string.Empty).TrimEnd('}');
        }

        readonly Dictionary<DataGridViewColumn, RepositoryItem> editors = new Dictionary<DataGridViewColumn, RepositoryItem>();
        RepositoryItem GetShownEditor(DataGridViewColumn shown) { RepositoryItem r; editors.TryGetValue(shown, out r); return r; }

        protected virtual bool SortAllowed { get { return true; } }

        static DataGridViewContentAlignment ToCellAlignment(TextOptions options)
        {
            return (DataGridViewContentAlignment)(int)options.ToContentAlignment();
        }

        /// <summary>Puts the shown columns in VisibleIndex order.</summary>
        void OrderColumns()
        {
            if (Grid == null || GridControl.MainView != this) return;
            int index = 0;
            foreach (GridColumn c in Columns.Where(c => c.Visible && shownColumns.ContainsKey(c)).OrderBy(c => c.VisibleIndex).ThenBy(c => Columns.IndexOf(c)))
                shownColumns[c].DisplayIndex = Math.Min(index++, Grid.Columns.Count - 1);
        }

        internal GridColumn GetColumn(int dataGridViewColumnIndex)
        {
            if (Grid == null || dataGridViewColumnIndex < 0 || dataGridViewColumnIndex >= Grid.Columns.Count) return null;
            return Grid.Columns[dataGridViewColumnIndex].Tag as GridColumn;
        }

        /// <summary>Asks CustomUnboundColumnData for the unbound cells of the rows shown.</summary>
        internal void FillUnboundCells(GridColumn only = null, int onlyRow = -1)
        {
            if (Grid == null || GridControl.MainView != this || IsInitializing) return;
            syncing = true;
            try
            {
                foreach (KeyValuePair<GridColumn, DataGridViewColumn> pair in shownColumns)
                {
                    if ((only != null && pair.Key != only) || IsBound(pair.Key)) continue;
                    for (int r = onlyRow >= 0 ? onlyRow : 0; r < Grid.Rows.Count && (onlyRow < 0 || r == onlyRow); r++)
                    {
                        if (Grid.Rows[r].IsNewRow || r >= RowCount) continue;
                        CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(pair.Key, r, GetRow(r), null, true);
                        CustomUnboundColumnData?.Invoke(this, e);
                        object value = e.Value;
                        if (value == null)
                        {
                            if (Grid.Rows[r].Cells[pair.Value.Index].Value != null) continue;
                            if (pair.Key.UnboundType == UnboundColumnType.Boolean) value = false;
                        }
                        Grid.Rows[r].Cells[pair.Value.Index].Value = pair.Key.ColumnEdit != null ? pair.Key.ColumnEdit.GetCellValue(value) : value;
                    }
                }
            }
            finally { syncing = false; }
        }

        internal void FillUnboundCells(int rowHandle) { FillUnboundCells(null, rowHandle); }

        /// <summary>An unbound cell about to be shown gets what CustomUnboundColumnData gives for it now.</summary>
        internal void FormatUnboundCell(DataGridViewCellFormattingEventArgs e)
        {
            if (CustomUnboundColumnData == null || !IsValidRowHandle(e.RowIndex)) return;
            GridColumn column = GetColumn(e.ColumnIndex);
            if (column == null || IsBound(column)) return;
            CustomColumnDataEventArgs args = new CustomColumnDataEventArgs(column, e.RowIndex, GetRow(e.RowIndex), null, true);
            CustomUnboundColumnData(this, args);
            if (args.Value == null) return;
            object value = column.ColumnEdit != null ? column.ColumnEdit.GetCellValue(args.Value) : args.Value;
            if (Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ValueType == typeof(string) || e.DesiredType == typeof(string))
                e.Value = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(args.Value) : column.DisplayFormat.GetDisplayText(args.Value);
            else
                e.Value = value;
        }

        /// <summary>An unbound cell the user changed: handed to CustomUnboundColumnData.</summary>
        internal void OnGridCellValueChanged(int rowIndex, int columnIndex)
        {
            if (syncing || rowIndex < 0) return;
            GridColumn column = GetColumn(columnIndex);
            if (column == null) return;
            object value = Grid.Rows[rowIndex].Cells[columnIndex].Value;
            if (!IsBound(column)) CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, rowIndex, GetRow(rowIndex), value, false));
            RepositoryItem editor = column.ColumnEdit;
            if (editor != null) GridControl.RaiseEditorEvents(editor, value);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowIndex, column, value));
        }

        internal bool RaiseShowingEditor(int rowIndex, int columnIndex)
        {
            GridColumn column = GetColumn(columnIndex);
            if (!OptionsBehavior.Editable || OptionsBehavior.ReadOnly || (column != null && (!column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly))) return false;
            CancelEventArgs e = new CancelEventArgs();
            OnShowingEditor(e);
            return !e.Cancel;
        }

        protected virtual void OnShowingEditor(CancelEventArgs e) { ShowingEditor?.Invoke(this, e); }

        // ---- layout ----

        /// <summary>Applies the view's options to the DataGridView.</summary>
        protected virtual void ApplyOptions()
        {
            if (Grid == null || GridControl.MainView != this) return;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
            Grid.AllowUserToDeleteRows = OptionsBehavior.AllowDeleteRows == DefaultBoolean.True;
        }

        public void BestFitColumns()
        {
            if (Grid == null) return;
            foreach (KeyValuePair<GridColumn, DataGridViewColumn> pair in shownColumns) BestFitColumn(pair.Key);
        }

        internal void BestFitColumn(GridColumn column)
        {
            DataGridViewColumn shown;
            if (Grid == null || !shownColumns.TryGetValue(column, out shown) || !shown.Visible) return;
            // Mono's GetPreferredWidth gives the minimum width; AutoResizeColumn measures the header and the cells.
            syncing = true;
            try { Grid.AutoResizeColumn(shown.Index, DataGridViewAutoSizeColumnMode.AllCells); column.Width = shown.Width; }
            finally { syncing = false; }
        }

        /// <summary>Lets the user choose the shown columns.</summary>
        public void ShowCustomization()
        {
            using (Form form = new Form())
            {
                form.Text = "Customization";
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = false;
                form.Size = new Size(240, 320);
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
                List<GridColumn> choices = Columns.Where(c => c.OptionsColumn.ShowInCustomizationForm).ToList();
                foreach (GridColumn c in choices) list.Items.Add(c.Caption, c.Visible);
                list.ItemCheck += (s, e) => choices[e.Index].Visible = e.NewValue == CheckState.Checked;
                form.Controls.Add(list);
                form.ShowDialog(GridControl == null ? null : GridControl.FindForm());
            }
        }

    }

    /// <summary>A text cell that shows a column's display format.</summary>
    internal class RepositoryTextCellForColumn : DataGridViewTextBoxCell
    {
        public RepositoryTextCellForColumn() { }
        public RepositoryTextCellForColumn(GridColumn column) { Column = column; }
        public GridColumn Column { get; set; }

        public override object Clone()
        {
            RepositoryTextCellForColumn c = (RepositoryTextCellForColumn)base.Clone();
            c.Column = Column;
            return c;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (Column != null && Column.DisplayFormat.FormatType != FormatType.None && (context & DataGridViewDataErrorContexts.Display) != 0)
                return Column.DisplayFormat.GetDisplayText(value);
            if (value is Image) return string.Empty;
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
}
