// Stand-in for DevExpress.XtraGrid.GridControl (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. The grid control is a DataGridView bound to the DataSource (a DataTable through its
// DefaultView); its MainView decides the columns, options and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (BaseView v in views) Add(v); }
    }

    public class GridControl : DataGridView
    {
        /// <summary>The designer's initialization bracket (DataGridView's own, made callable).</summary>
        public void BeginInit() { ((System.ComponentModel.ISupportInitialize)this).BeginInit(); }
        public void EndInit() { ((System.ComponentModel.ISupportInitialize)this).EndInit(); }

        /// <summary>The handle of "no row".</summary>
        internal const int InvalidRowHandle = int.MinValue;

        object dataSource;
        IList boundList;
        PropertyDescriptorCollection fields;
        BaseView mainView;
        ToolTipController toolTipController;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersWidth = 24;
            BackgroundColor = SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            ViewCollection = new ViewRepositoryCollection();
            LevelTree = new GridLevelTree();
            RepositoryItems = new RepositoryItemCollection();
            LookAndFeel = new UserLookAndFeel(this);
        }

        public ViewRepositoryCollection ViewCollection { get; private set; }
        public GridLevelTree LevelTree { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        /// <summary>The views shown now: the main view.</summary>
        public ReadOnlyCollection<BaseView> Views { get { return new ReadOnlyCollection<BaseView>(mainView == null ? new BaseView[0] : new[] { mainView }); } }

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }

        /// <summary>The view that shows the data.</summary>
        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value) return;
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.GridControl = this;
                }
                base.Columns.Clear();
                value?.OnLayoutChanged();
            }
        }

        ColumnView ActiveView
        {
            get
            {
                if (mainView == null)
                {
                    // A grid control without a view gets a plain grid view, as it would in the designer.
                    mainView = new GridView();
                    mainView.GridControl = this;
                }
                return mainView as ColumnView;
            }
        }

        /// <summary>The data the grid shows: a DataTable, DataView, DataSet (first table) or any list.</summary>
        public new object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                boundList = ResolveList(value);
                fields = boundList == null ? null : ListBindingHelper.GetListItemProperties(boundList);
                base.DataSource = null;
                ColumnView view = ActiveView;
                view?.OnDataSourceChanged();
                base.DataSource = boundList;
                view?.OnLayoutChanged();
            }
        }

        internal IList BoundList { get { return boundList; } }

        static IList ResolveList(object source)
        {
            if (source == null) return null;
            DataTable table = source as DataTable;
            if (table != null) return table.DefaultView;
            DataSet set = source as DataSet;
            if (set != null) return set.Tables.Count > 0 ? set.Tables[0].DefaultView : null;
            IListSource listSource = source as IListSource;
            if (listSource != null) return listSource.GetList();
            return source as IList;
        }

        internal bool HasField(string name) { return fields != null && fields.Find(name, false) != null; }

        internal IEnumerable<string> GetFieldNames()
        {
            if (fields == null) yield break;
            foreach (PropertyDescriptor p in fields) yield return p.Name;
        }

        internal object GetFieldValue(object row, string field)
        {
            if (row == null || fields == null) return null;
            PropertyDescriptor p = fields.Find(field, false);
            return p == null ? null : p.GetValue(row);
        }

        internal void SetFieldValue(object row, string field, object value)
        {
            if (row == null || fields == null) return;
            PropertyDescriptor p = fields.Find(field, false);
            if (p == null) return;
            DataRowView view = row as DataRowView;
            if (view != null) view.Row[field] = value ?? DBNull.Value;
            else p.SetValue(row, value);
        }

        /// <summary>Whether the DataGridView's rows are the view's rows, so row handle h is row h.</summary>
        internal bool DataGridViewRowsMatch(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Rows.Count && !Rows[rowHandle].IsNewRow && boundList != null && rowHandle < boundList.Count && base.DataSource == boundList;
        }

        /// <summary>Shows the data source's rows again (after it changed without notifying).</summary>

        /// <summary>Raises a cell editor's events (EditValueChanged, CheckedChanged) for a value changed in a cell.</summary>
        internal void RaiseEditorEvents(RepositoryItem editor, object value)
        {
            RepositoryItemCheckEdit check = editor as RepositoryItemCheckEdit;
            if (check != null)
            {
                // Handlers read the editor from the sender, as with an in-place CheckEdit.
                CheckEdit sender = new CheckEdit();
                sender.Properties.Assign(check);
                sender.CheckState = check.GetCheckState(value);
                check.RaiseEditValueChanged(sender);
                check.RaiseCheckedChanged(sender);
                sender.Dispose();
                return;
            }
            editor.RaiseEditValueChanged(this);
        }

        // ---- DataGridView events handed to the view ----

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            ColumnView view = ActiveView;
            if (view == null) return;
            view.FillUnboundCells();
            (view as GridView)?.ApplyCustomCellEditors();
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            (mainView as GridView)?.FormatCell(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (!e.Handled) (mainView as GridView)?.PaintCell(e);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            base.OnCellBeginEdit(e);
            if (!e.Cancel && ActiveView != null && !ActiveView.RaiseShowingEditor(e.RowIndex, e.ColumnIndex)) e.Cancel = true;
            if (!e.Cancel) (Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as RepositoryItem ?? (base.Columns[e.ColumnIndex].Tag as Columns.GridColumn)?.ColumnEdit)?.RaiseEnter(this);
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            base.OnCurrentCellDirtyStateChanged(e);
            // Check boxes take effect at once, as a DevExpress check editor does.
            if (IsCurrentCellDirty && CurrentCell is DataGridViewCheckBoxCell) CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            ActiveView?.OnGridCellValueChanged(e.RowIndex, e.ColumnIndex);
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // A value the cell cannot show or take is refused quietly, as the DevExpress editors do.
            e.ThrowException = false;
            e.Cancel = true;
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            GridView view = mainView as GridView;
            if (view == null) return;
            Rectangle cell = e.RowIndex >= -1 && e.ColumnIndex >= -1 ? GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false) : Rectangle.Empty;
            Point location = new Point(cell.X + e.X, cell.Y + e.Y);
            if (e.RowIndex == -1 && e.Button == MouseButtons.Right)
                view.ShowColumnMenu(view.GetColumn(e.ColumnIndex), location);
            else if (e.RowIndex >= 0)
                view.RaiseRowClick(new MouseEventArgs(e.Button, e.Clicks, location.X, location.Y, e.Delta), e.RowIndex);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A right click also moves the focus, so a context menu acts on the row under the mouse.
            if (e.Button == MouseButtons.Right)
            {
                HitTestInfo hit = HitTest(e.X, e.Y);
                if (hit.RowIndex >= 0 && hit.ColumnIndex >= 0 && !Rows[hit.RowIndex].Selected)
                {
                    try { CurrentCell = Rows[hit.RowIndex].Cells[hit.ColumnIndex]; } catch (InvalidOperationException) { }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); mainView?.RaiseMouseUp(e); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); mainView?.RaiseMouseMove(e); }
        protected override void OnClick(EventArgs e) { base.OnClick(e); mainView?.RaiseClick(e); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); mainView?.RaiseDoubleClick(e); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ToolTipController = null;
            base.Dispose(disposing);
        }
    }
}
