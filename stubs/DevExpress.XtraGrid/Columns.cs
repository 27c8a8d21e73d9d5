// Stand-in for DevExpress.XtraGrid columns and summaries (DevExpress 19.1): no registry serves
// DevExpress and Mono has none. A GridColumn describes one column of a grid view: the field it shows,
// its caption, place, width, editor and sort; the view turns its columns into DataGridView columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>What the user may do with a column.</summary>
    public class OptionsColumn
    {
        readonly GridColumn owner;
        bool allowEdit = true, readOnly, allowMove = true, allowSize = true, fixedWidth, showInCustomizationForm = true, showCaption = true;
        DefaultBoolean allowSort = DefaultBoolean.Default;

        internal OptionsColumn(GridColumn owner) { this.owner = owner; }
        bool Set(ref bool field, bool value) { field = value; owner.OnChanged(); return value; }

        public bool AllowEdit { get { return allowEdit; } set { Set(ref allowEdit, value); } }
        public bool ReadOnly { get { return readOnly; } set { Set(ref readOnly, value); } }
        public bool AllowMove { get { return allowMove; } set { Set(ref allowMove, value); } }
        public bool AllowSize { get { return allowSize; } set { Set(ref allowSize, value); } }
        public bool FixedWidth { get { return fixedWidth; } set { Set(ref fixedWidth, value); } }
        public bool ShowInCustomizationForm { get { return showInCustomizationForm; } set { showInCustomizationForm = value; } }
        public bool ShowCaption { get { return showCaption; } set { Set(ref showCaption, value); } }
        public DefaultBoolean AllowSort { get { return allowSort; } set { allowSort = value; owner.OnChanged(); } }
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    /// <summary>One column of a grid view.</summary>
    public class GridColumn
    {
        string caption, fieldName = string.Empty;
        bool visible;
        int visibleIndex = -1, width = 75, groupIndex = -1;
        RepositoryItem columnEdit;
        UnboundColumnType unboundType;
        ColumnSortOrder sortOrder;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn(this);
            OptionsFilter = new OptionsColumnFilter();
            AppearanceCell = new AppearanceObject();
            DisplayFormat = new FormatInfo();
            AppearanceCell.Changed += (s, e) => OnChanged();
        }

        internal event EventHandler Changed;
        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>The view the column belongs to.</summary>
        public ColumnView View { get; internal set; }
        public string Name { get; set; } = string.Empty;
        public object Tag { get; set; }
        public OptionsColumn OptionsColumn { get; private set; }
        public OptionsColumnFilter OptionsFilter { get; private set; }
        public AppearanceObject AppearanceCell { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public ColumnSortMode SortMode { get; set; }

        public string Caption { get { return caption ?? fieldName; } set { caption = value; OnChanged(); } }
        public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; OnChanged(); } }
        public int Width { get { return width; } set { width = value; OnChanged(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; OnChanged(); } }
        public UnboundColumnType UnboundType { get { return unboundType; } set { unboundType = value; OnChanged(); } }
        public int GroupIndex { get { return groupIndex; } set { groupIndex = value; OnChanged(); } }

        public ColumnSortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                if (View != null) View.SortInfo.SetOrder(this, value);
                OnChanged();
            }
        }
        internal void SetSortOrderOnly(ColumnSortOrder value) { sortOrder = value; }

        /// <summary>Shown columns have a VisibleIndex of 0 or more; hidden ones -1.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = View == null ? 0 : View.NextVisibleIndex(this);
                if (!value) visibleIndex = -1;
                OnChanged();
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set
            {
                visibleIndex = value < 0 ? -1 : value;
                visible = visibleIndex >= 0;
                OnChanged();
            }
        }

        /// <summary>Sizes the column to fit its header and values.</summary>
        public void BestFit() { View?.BestFitColumn(this); }

        public override string ToString() { return Caption; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }

        /// <summary>A column by field name, or else by name.</summary>
        public GridColumn this[string fieldName]
        {
            get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); }
        }

        internal GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn c in this) if (string.Equals(c.FieldName, fieldName, StringComparison.Ordinal)) return c;
            return null;
        }

        internal GridColumn ColumnByName(string name)
        {
            foreach (GridColumn c in this) if (string.Equals(c.Name, name, StringComparison.Ordinal)) return c;
            return null;
        }

        /// <summary>Adds a new hidden column and returns it.</summary>
        public GridColumn Add() { GridColumn c = new GridColumn(); Add(c); return c; }
        internal GridColumn AddField(string fieldName) { GridColumn c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName }; Add(c); return c; }
        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) Add(c); }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            item.Changed += view.OnColumnChanged;
            base.InsertItem(index, item);
            view.OnColumnChanged(item, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            GridColumn c = this[index];
            c.Changed -= view.OnColumnChanged;
            base.RemoveItem(index);
            c.View = null;
            view.OnColumnChanged(c, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            foreach (GridColumn c in this) { c.Changed -= view.OnColumnChanged; c.View = null; }
            base.ClearItems();
            view.OnColumnChanged(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraGrid
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>A summary shown for groups or for the whole view.</summary>
    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; } = string.Empty;
        public object Tag { get; set; }
    }

    public class GridGroupSummaryItem : GridSummaryItem { }

    public class GridGroupSummaryItemCollection : Collection<GridGroupSummaryItem> { }

    /// <summary>A column with its sort direction.</summary>
    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; private set; }
        public ColumnSortOrder SortOrder { get; internal set; }
    }

    /// <summary>The columns a view sorts by, first one first.</summary>
    public class GridColumnSortInfoCollection : IEnumerable<GridColumnSortInfo>
    {
        readonly List<GridColumnSortInfo> items = new List<GridColumnSortInfo>();
        readonly ColumnView view;
        internal GridColumnSortInfoCollection(ColumnView view) { this.view = view; }

        public int Count { get { return items.Count; } }
        public GridColumnSortInfo this[int index] { get { return items[index]; } }

        public GridColumnSortInfo Add(GridColumn column, ColumnSortOrder sortOrder)
        {
            items.RemoveAll(i => i.Column == column);
            GridColumnSortInfo info = new GridColumnSortInfo(column, sortOrder);
            if (sortOrder != ColumnSortOrder.None) items.Add(info);
            column.SetSortOrderOnly(sortOrder);
            view.OnSortChanged();
            return info;
        }

        public void Clear()
        {
            foreach (GridColumnSortInfo i in items) i.Column.SetSortOrderOnly(ColumnSortOrder.None);
            items.Clear();
            view.OnSortChanged();
        }

        internal void SetOrder(GridColumn column, ColumnSortOrder order)
        {
            GridColumnSortInfo existing = items.Find(i => i.Column == column);
            if (order == ColumnSortOrder.None) { if (existing != null) items.Remove(existing); }
            else if (existing != null) existing.SortOrder = order;
            else items.Add(new GridColumnSortInfo(column, order));
            view.OnSortChanged();
        }

        public IEnumerator<GridColumnSortInfo> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A detail level of a grid (master-detail); the stand-in shows the main level only.</summary>
    public class GridLevelNode
    {
        public string RelationName { get; set; }
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class GridLevelNodeCollection : Collection<GridLevelNode>
    {
        public void AddRange(GridLevelNode[] nodes) { foreach (GridLevelNode n in nodes) Add(n); }
    }

    public class GridLevelTree : GridLevelNode { }
}
