// Stand-in for DevExpress WPF grid event data and cell data (DevExpress.Xpf.Grid), which no registry serves here.
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Grid
{
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public delegate void CustomGroupDisplayTextEventHandler(object sender, CustomGroupDisplayTextEventArgs e);

    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);

    public delegate void AutoGeneratingColumnEventHandler(object sender, AutoGeneratingColumnEventArgs e);

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    /// <summary>Asks for the order of two rows of a column sorted with SortMode Custom: set Result and Handled.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2, object value1, object value2)
        {
            this.Column = column;
            this.ListSourceRowIndex1 = listSourceRowIndex1;
            this.ListSourceRowIndex2 = listSourceRowIndex2;
            this.Value1 = value1;
            this.Value2 = value2;
        }

        public GridColumn Column { get; private set; }

        public int ListSourceRowIndex1 { get; private set; }

        public int ListSourceRowIndex2 { get; private set; }

        public object Value1 { get; private set; }

        public object Value2 { get; private set; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Asks for the text of a group row: set DisplayText.</summary>
    public class CustomGroupDisplayTextEventArgs : EventArgs
    {
        public CustomGroupDisplayTextEventArgs(GridColumn column, int rowHandle, object row, object value, string displayText)
        {
            this.Column = column;
            this.RowHandle = rowHandle;
            this.Row = row;
            this.Value = value;
            this.DisplayText = displayText;
        }

        public GridColumn Column { get; private set; }

        public int RowHandle { get; private set; }

        public object Row { get; private set; }

        public object Value { get; private set; }

        public string DisplayText { get; set; }
    }

    /// <summary>Asks for (IsGetData) or gives (IsSetData) the value of an unbound column's cell.</summary>
    public class GridColumnDataEventArgs : EventArgs
    {
        public GridColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData)
        {
            this.Column = column;
            this.ListSourceRowIndex = listSourceRowIndex;
            this.Value = value;
            this.IsGetData = isGetData;
        }

        public GridColumn Column { get; private set; }

        public int ListSourceRowIndex { get; private set; }

        public bool IsGetData { get; private set; }

        public bool IsSetData
        {
            get { return !this.IsGetData; }
        }

        public object Value { get; set; }
    }

    /// <summary>Asks whether a row is shown: set Visible and Handled.</summary>
    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRowIndex)
        {
            this.ListSourceRowIndex = listSourceRowIndex;
            this.Visible = true;
        }

        public int ListSourceRowIndex { get; private set; }

        public bool Visible { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Where a mouse event happened in a grid.</summary>
    public class GridViewHitInfoBase
    {
        public GridViewHitInfoBase(int rowHandle)
        {
            this.RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(GridViewHitInfoBase hitInfo)
        {
            this.HitInfo = hitInfo;
        }

        public GridViewHitInfoBase HitInfo { get; private set; }
    }

    public class FilterPopupEventArgs : RoutedEventArgs
    {
    }

    /// <summary>A cell's new value to check: set IsValid, ErrorContent and ErrorType.</summary>
    public class GridCellValidationEventArgs : RoutedEventArgs
    {
        public GridCellValidationEventArgs(object value, object row, int rowHandle, ColumnBase column)
        {
            this.Value = value;
            this.Row = row;
            this.RowHandle = rowHandle;
            this.Column = column;
            this.IsValid = true;
        }

        public object Value { get; private set; }

        public object Row { get; private set; }

        public int RowHandle { get; private set; }

        public ColumnBase Column { get; private set; }

        public bool IsValid { get; set; }

        public object ErrorContent { get; set; }

        public DevExpress.XtraEditors.DXErrorProvider.ErrorType ErrorType { get; set; }
    }

    public class AutoGeneratingColumnEventArgs : RoutedEventArgs
    {
        public AutoGeneratingColumnEventArgs(GridColumn column)
        {
            this.Column = column;
        }

        public GridColumn Column { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class ItemsSourceChangedEventArgs : RoutedEventArgs
    {
        public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource)
        {
            this.OldItemsSource = oldItemsSource;
            this.NewItemsSource = newItemsSource;
        }

        public object OldItemsSource { get; private set; }

        public object NewItemsSource { get; private set; }
    }

    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(object oldItem, object newItem)
        {
            this.OldItem = oldItem;
            this.NewItem = newItem;
        }

        public object OldItem { get; private set; }

        public object NewItem { get; private set; }
    }

    public class EditorEventArgs : RoutedEventArgs
    {
    }

    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>The items of the grid's context menu about to be shown.</summary>
    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuEventArgs(IEnumerable<BarItem> items)
        {
            this.Items = new List<BarItem>(items);
        }

        public List<BarItem> Items { get; private set; }
    }

    /// <summary>A row as the cell templates see it.</summary>
    public class RowData
    {
        public RowData(object row)
        {
            this.Row = row;
        }

        public object Row { get; private set; }
    }

    /// <summary>A cell as the cell templates and template selectors see it.</summary>
    public class GridCellData : DependencyObject
    {
        public GridCellData(RowData rowData, ColumnBase column, object value)
        {
            this.RowData = rowData;
            this.Column = column;
            this.Value = value;
        }

        public RowData RowData { get; private set; }

        public ColumnBase Column { get; private set; }

        public object Value { get; set; }
    }

    public class EditGridCellData : GridCellData
    {
        public EditGridCellData(RowData rowData, ColumnBase column, object value)
            : base(rowData, column, value)
        {
        }
    }
}
