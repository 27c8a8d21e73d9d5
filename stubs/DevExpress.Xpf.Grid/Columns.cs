// Stand-in for DevExpress WPF grid columns, bands and summaries (DevExpress.Xpf.Grid), which no registry serves
// here: they keep the settings the client's code gives them.
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    public enum AllowedTotalSummaries
    {
        None,
        Sum,
        Min,
        Max,
        Count,
        Average
    }

    public abstract class BaseColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(BaseColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(BaseColumn), new PropertyMetadata(true));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(BaseColumn), new PropertyMetadata(double.NaN));

        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)this.GetValue(VisibleProperty); }
            set { this.SetValue(VisibleProperty, value); }
        }

        public double Width
        {
            get { return (double)this.GetValue(WidthProperty); }
            set { this.SetValue(WidthProperty, value); }
        }

        /// <summary>The width shown: the width set (nothing is laid out here to measure another).</summary>
        public double ActualWidth
        {
            get { return double.IsNaN(this.Width) ? 0 : this.Width; }
        }

        public double MinWidth { get; set; }

        public int VisibleIndex { get; set; }

        public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }

        public DefaultBoolean AllowResizing { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowMoving { get; set; } = DefaultBoolean.Default;

        /// <summary>The caption shown in the column chooser: the header, else the field name.</summary>
        public object ActualColumnChooserHeaderCaption
        {
            get { return this.Header ?? (this as ColumnBase)?.FieldName; }
        }
    }

    public abstract class ColumnBase : BaseColumn
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(ColumnBase), new PropertyMetadata(null));

        public string FieldName
        {
            get { return (string)this.GetValue(FieldNameProperty); }
            set { this.SetValue(FieldNameProperty, value); }
        }

        public BaseEditSettings EditSettings { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public UnboundColumnType UnboundType { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }

        public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;

        /// <summary>Whether the column's cells can be edited.</summary>
        public bool ReadOnly { get; set; }

        public event GridCellValidationEventHandler Validate;
    }

    public abstract class GridColumnBase : ColumnBase
    {
        public DefaultBoolean AllowGrouping { get; set; } = DefaultBoolean.Default;

        public int GroupIndex { get; set; } = -1;

        public AllowedTotalSummaries AllowedTotalSummaries { get; set; }
    }

    public class GridColumn : GridColumnBase
    {
        public GridColumn()
        {
        }
    }

    /// <summary>A header over several columns.</summary>
    public class GridControlBand : BaseColumn
    {
        public GridControlBand()
        {
            this.Columns = new ObservableCollection<GridColumn>();
        }

        public ObservableCollection<GridColumn> Columns { get; private set; }
    }

    public class GridSummaryItem : DependencyObject
    {
        public string FieldName { get; set; }

        public SummaryItemType SummaryType { get; set; }

        public string DisplayFormat { get; set; }

        /// <summary>
        /// The field name of the column in whose group footer the summary shows.
        /// </summary>
        public string ShowInGroupColumnFooter { get; set; }
    }
}
