// Stand-in for DevExpress WPF grid and tree list (DevExpress.Xpf.Grid), which no registry serves here and Mono can't
// run. The controls are plain WPF controls: they keep their ItemsSource, columns, view, summaries and selection,
// hand out rows by handle (a row handle is the row's index in the ItemsSource, in sorted order when the grid is
// sorted through SortBy) and raise the events the client's behaviors handle; they draw no cells of their own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid.TreeList")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/grid", "dxg")]

namespace DevExpress.Xpf.Grid
{
    /// <summary>Whether and how columns are made from the items' properties when ItemsSource is set.</summary>
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
        KeepOld,
        RemoveOld
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        Cell,
        MultipleRow
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        /// <summary>The column bound to a field, or null.</summary>
        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
    }

    public class GridControlBandCollection : ObservableCollection<GridControlBand>
    {
    }

    /// <summary>What the grid and the tree list share: items, columns, view and selection.</summary>
    [ContentProperty("Columns")]
    public abstract class DataControlBase : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataControlBase), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(DataControlBase), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register("AutoGenerateColumns", typeof(AutoGenerateColumnsMode), typeof(DataControlBase), new PropertyMetadata(AutoGenerateColumnsMode.None));

        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(MultiSelectMode), typeof(DataControlBase), new PropertyMetadata(MultiSelectMode.None));

        private int updateLevel;
        private int selectionLevel;
        private string sortFieldName;
        private ListSortDirection sortDirection;

        protected DataControlBase()
        {
            this.Columns = new GridColumnCollection();
            this.SelectedItems = new ObservableCollection<object>();
        }

        /// <summary>Lets grids size themselves inside unbounded containers.</summary>
        public static bool AllowInfiniteGridSize { get; set; }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public event AutoGeneratingColumnEventHandler AutoGeneratingColumn;

        public object ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (IList)this.GetValue(SelectedItemsProperty); }
            set { this.SetValue(SelectedItemsProperty, value); }
        }

        public object CurrentItem
        {
            get { return this.GetValue(CurrentItemProperty); }
            set { this.SetValue(CurrentItemProperty, value); }
        }

        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get { return (AutoGenerateColumnsMode)this.GetValue(AutoGenerateColumnsProperty); }
            set { this.SetValue(AutoGenerateColumnsProperty, value); }
        }

        public MultiSelectMode SelectionMode
        {
            get { return (MultiSelectMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        public GridColumnCollection Columns { get; private set; }

        /// <summary>True while BeginDataUpdate has not been closed by EndDataUpdate.</summary>
        public bool IsUpdateLocked
        {
            get { return this.updateLevel > 0; }
        }

        public void BeginDataUpdate()
        {
            this.updateLevel++;
        }

        public void EndDataUpdate()
        {
            if (this.updateLevel > 0) this.updateLevel--;
        }

        public void BeginSelection()
        {
            this.selectionLevel++;
        }

        public void EndSelection()
        {
            if (this.selectionLevel > 0) this.selectionLevel--;
        }

        /// <summary>The rows in the order shown (the ItemsSource, sorted when SortBy was called).</summary>
        protected virtual IList<object> Rows
        {
            get
            {
                var source = this.ItemsSource as IEnumerable;
                if (source == null) return new List<object>();

                var rows = source.Cast<object>().ToList();
                if (this.sortFieldName != null)
                {
                    Func<object, object> key = row => GetFieldValue(row, this.sortFieldName);
                    rows = (this.sortDirection == ListSortDirection.Ascending
                        ? rows.OrderBy(key, Comparer<object>.Default)
                        : rows.OrderByDescending(key, Comparer<object>.Default)).ToList();
                }
                return rows;
            }
        }

        public object GetRow(int rowHandle)
        {
            var rows = this.Rows;
            return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;
        }

        public int GetRowHandleByListIndex(int listIndex)
        {
            var source = this.ItemsSource as IEnumerable;
            if (source == null) return int.MinValue;
            object row = source.Cast<object>().ElementAtOrDefault(listIndex);
            return row == null ? int.MinValue : this.Rows.IndexOf(row);
        }

        public object GetRowByListIndex(int listSourceRowIndex)
        {
            var source = this.ItemsSource as IEnumerable;
            return source == null ? null : source.Cast<object>().ElementAtOrDefault(listSourceRowIndex);
        }

        public object GetCellValue(int rowHandle, string fieldName)
        {
            return GetFieldValue(this.GetRow(rowHandle), fieldName);
        }

        public string GetCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = this.GetCellValue(rowHandle, column.FieldName);
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>The number of rows shown (no rows are filtered or grouped away here).</summary>
        public int VisibleRowCount
        {
            get { return this.Rows.Count; }
        }

        public string GetCellDisplayTextByListIndex(int listSourceRowIndex, string fieldName)
        {
            object value = GetFieldValue(this.GetRowByListIndex(listSourceRowIndex), fieldName);
            return value == null ? string.Empty : value.ToString();
        }

        public void SortBy(string fieldName)
        {
            this.SortBy(fieldName, ColumnSortOrder.Ascending);
        }

        public void SortBy(string fieldName, ColumnSortOrder sortOrder)
        {
            if (sortOrder == ColumnSortOrder.None)
            {
                this.sortFieldName = null;
                return;
            }
            this.sortFieldName = fieldName;
            this.sortDirection = sortOrder == ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        }

        public void SortBy(GridColumn column)
        {
            this.SortBy(column.FieldName, column.SortOrder == ColumnSortOrder.None ? ColumnSortOrder.Ascending : column.SortOrder);
        }

        public void SelectItem(int rowHandle)
        {
            object row = this.GetRow(rowHandle);
            if (row != null && !this.SelectedItems.Contains(row))
            {
                this.SelectedItems.Add(row);
                this.OnItemSelectionChanged(CollectionChangeAction.Add, row);
            }
            if (row != null) this.SelectedItem = row;
        }

        public void UnselectItem(int rowHandle)
        {
            object row = this.GetRow(rowHandle);
            if (row != null && this.SelectedItems.Contains(row))
            {
                this.SelectedItems.Remove(row);
                this.OnItemSelectionChanged(CollectionChangeAction.Remove, row);
            }
        }

        public void SelectRange(int startRowHandle, int endRowHandle)
        {
            for (int handle = Math.Min(startRowHandle, endRowHandle); handle <= Math.Max(startRowHandle, endRowHandle); handle++)
            {
                this.SelectItem(handle);
            }
        }

        public void UnselectAll()
        {
            this.SelectedItems.Clear();
            this.SelectedItem = null;
            this.OnItemSelectionChanged(CollectionChangeAction.Refresh, null);
        }

        /// <summary>Called when an item joins or leaves the selection (Refresh: the selection was cleared).</summary>
        protected virtual void OnItemSelectionChanged(CollectionChangeAction action, object item)
        {
        }

        public int[] GetSelectedRowHandles()
        {
            var rows = this.Rows;
            return this.SelectedItems.Cast<object>().Select(item => rows.IndexOf(item)).Where(handle => handle >= 0).ToArray();
        }

        public void RefreshData()
        {
        }

        /// <summary>Reads a property, or a column of a DataRowView, by name.</summary>
        internal static object GetFieldValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName)) return null;

            var descriptor = TypeDescriptor.GetProperties(row).Find(fieldName, false);
            return descriptor == null ? null : descriptor.GetValue(row);
        }

        protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            var mode = this.AutoGenerateColumns;
            if (mode != AutoGenerateColumnsMode.None && newValue is IEnumerable)
            {
                object first = ((IEnumerable)newValue).Cast<object>().FirstOrDefault();
                if (first != null)
                {
                    // AddNew keeps the columns there are and adds the missing ones; RemoveOld starts anew.
                    if (mode == AutoGenerateColumnsMode.RemoveOld) this.Columns.Clear();
                    if (mode != AutoGenerateColumnsMode.KeepOld || this.Columns.Count == 0)
                    {
                        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(first))
                        {
                            if (this.Columns.Any(c => c.FieldName == property.Name)) continue;

                            var column = new GridColumn { FieldName = property.Name, Header = property.DisplayName };
                            var args = new AutoGeneratingColumnEventArgs(column);
                            var generating = this.AutoGeneratingColumn;
                            if (generating != null) generating(this, args);
                            if (!args.Cancel) this.Columns.Add(args.Column);
                        }
                    }
                }
            }

            var handler = this.ItemsSourceChanged;
            if (handler != null) handler(this, new ItemsSourceChangedEventArgs(oldValue, newValue));
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            var handler = control.SelectedItemChanged;
            if (handler != null) handler(control, new SelectedItemChangedEventArgs(e.OldValue, e.NewValue));
        }
    }

    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, OnViewChanged));

        public GridControl()
        {
            this.GroupSummary = new GridSummaryItemCollection();
            this.TotalSummary = new GridSummaryItemCollection();
            this.Bands = new GridControlBandCollection();
        }

        public event CustomColumnSortEventHandler CustomColumnSort;

        public event CustomColumnSortEventHandler CustomColumnGroup;

        public event CustomGroupDisplayTextEventHandler CustomGroupDisplayText;

        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public event RowFilterEventHandler CustomRowFilter;

        public DataViewBase View
        {
            get { return (DataViewBase)this.GetValue(ViewProperty); }
            set { this.SetValue(ViewProperty, value); }
        }

        public GridSummaryItemCollection GroupSummary { get; private set; }

        public GridSummaryItemCollection TotalSummary { get; private set; }

        public GridControlBandCollection Bands { get; private set; }

        public bool AutoExpandAllGroups { get; set; }

        /// <summary>Rows are not grouped here: no group rows, so no grouping column is set.</summary>
        public bool IsGrouped
        {
            get { return false; }
        }

        public void ClearGrouping()
        {
        }

        /// <summary>Groups by the column bound to the field: it gets the next group index, after the other
        /// grouping columns when they are kept, else as the only one.</summary>
        public void GroupBy(GridColumn column, bool keepOtherGroups)
        {
            GroupBy(column.FieldName, keepOtherGroups);
        }

        /// <summary>Groups by the column bound to the field (see GroupBy(string, bool)).</summary>
        public void GroupBy(string fieldName, bool keepOtherGroups)
        {
            var column = this.Columns[fieldName];
            if (column == null) return;
            if (!keepOtherGroups)
            {
                foreach (var other in this.Columns) other.GroupIndex = -1;
            }
            column.GroupIndex = this.Columns.Count(c => c.GroupIndex >= 0);
        }

        public bool IsGroupRowHandle(int rowHandle)
        {
            return rowHandle < 0 && rowHandle != int.MinValue;
        }

        public bool IsGroupRowExpanded(int rowHandle)
        {
            return false;
        }

        public object GetGroupRowValue(int rowHandle)
        {
            return null;
        }

        public int GetRowLevelByRowHandle(int rowHandle)
        {
            return 0;
        }

        public object GetFocusedRow()
        {
            var tableView = this.View as GridViewBase;
            return tableView != null ? this.GetRow(tableView.FocusedRowHandle) : this.CurrentItem;
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = e.NewValue as DataViewBase;
            if (view != null) view.DataControl = (DataControlBase)d;
        }
    }

    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(TreeListView), typeof(TreeListControl), new PropertyMetadata(null, OnViewChanged));

        public event TreeList.TreeListSelectionChangedEventHandler SelectionChanged;

        public TreeListView View
        {
            get { return (TreeListView)this.GetValue(ViewProperty); }
            set { this.SetValue(ViewProperty, value); }
        }

        public void SelectItem(TreeListNode node)
        {
            if (node != null) this.SelectItem(node.RowHandle);
        }

        /// <summary>The rows of a tree list are its nodes' items, parents before children.</summary>
        protected override IList<object> Rows
        {
            get { return this.View == null ? base.Rows : this.View.AllNodes.Select(n => n.Content).ToList(); }
        }

        protected override void OnItemSelectionChanged(CollectionChangeAction action, object item)
        {
            TreeListNode node = item == null || this.View == null ? null : this.View.GetNodeByContent(item);
            var handler = this.SelectionChanged;
            if (handler != null) handler(this, new TreeList.TreeListSelectionChangedEventArgs(action, node));
        }

        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (this.View != null) this.View.RebuildNodes();
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = e.NewValue as TreeListView;
            if (view != null)
            {
                view.DataControl = (DataControlBase)d;
                view.RebuildNodes();
            }
        }
    }
}
