// Stand-in for DevExpress.XtraTreeList.Columns (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. A TreeListColumn is one column of a tree list: caption, field, place, width, editor.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        readonly TreeListColumn owner;
        bool allowEdit = true, readOnly, allowMove = true, allowSize = true, allowSort = true, fixedWidth, showInCustomizationForm = true;
        internal TreeListOptionsColumn(TreeListColumn owner) { this.owner = owner; }
        void Changed() { owner.OnChanged(); }
        public bool AllowEdit { get { return allowEdit; } set { allowEdit = value; Changed(); } }
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; Changed(); } }
        public bool AllowMove { get { return allowMove; } set { allowMove = value; Changed(); } }
        public bool AllowSize { get { return allowSize; } set { allowSize = value; Changed(); } }
        public bool AllowSort { get { return allowSort; } set { allowSort = value; Changed(); } }
        public bool FixedWidth { get { return fixedWidth; } set { fixedWidth = value; Changed(); } }
        public bool ShowInCustomizationForm { get { return showInCustomizationForm; } set { showInCustomizationForm = value; } }
    }

    public class TreeListColumn
    {
        string caption, fieldName = string.Empty, name = string.Empty;
        bool visible;
        int visibleIndex = -1, width = 75;
        RepositoryItem columnEdit;
        System.Windows.Forms.SortOrder sortOrder;

        public TreeListColumn()
        {
            OptionsColumn = new TreeListOptionsColumn(this);
            AppearanceCell = new AppearanceObject();
            AppearanceCell.Changed += (s, e) => OnChanged();
        }

        internal event EventHandler Changed;
        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        public TreeList TreeList { get; internal set; }
        public TreeListOptionsColumn OptionsColumn { get; private set; }
        public AppearanceObject AppearanceCell { get; private set; }
        public object Tag { get; set; }
        internal int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }

        public string Name { get { return name; } set { name = value ?? string.Empty; OnChanged(); } }
        public string Caption { get { return caption ?? fieldName; } set { caption = value; OnChanged(); } }
        public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; OnChanged(); } }
        public int Width { get { return width; } set { width = value; OnChanged(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; OnChanged(); } }
        public System.Windows.Forms.SortOrder SortOrder { get { return sortOrder; } set { sortOrder = value; OnChanged(); } }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = TreeList == null ? 0 : TreeList.Columns.NextVisibleIndex(this);
                if (!value) visibleIndex = -1;
                OnChanged();
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { visibleIndex = value < 0 ? -1 : value; visible = visibleIndex >= 0; OnChanged(); }
        }

        public void BestFit() { TreeList?.BestFitColumn(this); }

        public override string ToString() { return Caption; }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        readonly List<TreeListColumn> items = new List<TreeListColumn>();
        readonly TreeList treeList;

        internal TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }

        public int Count { get { return items.Count; } }
        public TreeListColumn this[int index] { get { return index >= 0 && index < items.Count ? items[index] : null; } }

        /// <summary>A column by field name, or else by name.</summary>
        public TreeListColumn this[string fieldName]
        {
            get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); }
        }

        internal TreeListColumn ColumnByFieldName(string fieldName) { return items.Find(c => c.FieldName == fieldName); }
        internal TreeListColumn ColumnByName(string name) { return items.Find(c => c.Name == name); }
        public int IndexOf(TreeListColumn column) { return items.IndexOf(column); }
        public bool Contains(TreeListColumn column) { return items.Contains(column); }

        /// <summary>Adds a new hidden column and returns it.</summary>
        public TreeListColumn Add() { TreeListColumn c = new TreeListColumn(); Add(c); return c; }

        public void Add(TreeListColumn column)
        {
            column.TreeList = treeList;
            column.Changed += treeList.OnColumnChanged;
            items.Add(column);
            treeList.OnColumnsChanged();
        }

        public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) Add(c); }

        public void Remove(TreeListColumn column)
        {
            if (!items.Contains(column)) return;
            treeList.OnColumnRemoving(column);
            column.Changed -= treeList.OnColumnChanged;
            items.Remove(column);
            column.TreeList = null;
            treeList.OnColumnsChanged();
        }

        public void RemoveAt(int index) { Remove(items[index]); }

        public void Clear()
        {
            foreach (TreeListColumn c in items.ToArray())
            {
                treeList.OnColumnRemoving(c);
                c.Changed -= treeList.OnColumnChanged;
                c.TreeList = null;
            }
            items.Clear();
            treeList.OnColumnsChanged();
        }

        internal int NextVisibleIndex(TreeListColumn except)
        {
            int max = -1;
            foreach (TreeListColumn c in items) if (c != except && c.VisibleIndex > max) max = c.VisibleIndex;
            return max + 1;
        }

        public IEnumerator<TreeListColumn> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
