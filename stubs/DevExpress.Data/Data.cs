// Stand-in for DevExpress.Data (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// Holds the data-side enums and event arguments that the grids, tree lists and the WPF clients use.
using System;

namespace DevExpress.Data
{
    /// <summary>Sort direction of a grid or tree list column.</summary>
    public enum ColumnSortOrder { None, Ascending, Descending }

    /// <summary>Type of the values of a column that has no field in the data source.</summary>
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    /// <summary>How a summary item computes its value.</summary>
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    /// <summary>Stage of a custom summary calculation.</summary>
    public enum CustomSummaryProcess { Start, Calculate, Finalize }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    /// <summary>Arguments of a custom summary calculation: the item, the stage and the value it produces.</summary>
    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(object item, CustomSummaryProcess summaryProcess, bool isGroupSummary, int groupRowHandle)
        {
            Item = item;
            SummaryProcess = summaryProcess;
            IsGroupSummary = isGroupSummary;
            GroupRowHandle = groupRowHandle;
        }

        public object Item { get; private set; }
        public CustomSummaryProcess SummaryProcess { get; private set; }
        public bool IsGroupSummary { get; private set; }
        public int GroupRowHandle { get; private set; }
        public object TotalValue { get; set; }
    }
}

namespace DevExpress.Data.TreeList
{
    /// <summary>What happened to a tree list node.</summary>
    public enum NodeChangeType { Add, Remove, Expand, Collapse }
}

namespace DevExpress.Utils
{
    /// <summary>A three-state boolean option: True, False or the control's default.</summary>
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.XtraGrid
{
    /// <summary>How a column sorts: by value, by display text, or through the CustomColumnSort event.</summary>
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>Severity of a validation error shown next to an editor.</summary>
    public enum ErrorType { None, Default, Information, Warning, Critical }
}
