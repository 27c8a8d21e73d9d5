// Stand-in for the DevExpress.XtraGrid view options and appearances (DevExpress 19.1): no registry
// serves DevExpress and Mono has none. Every change goes back to the view, which applies it to the
// DataGridView that shows it.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    /// <summary>Base of the option groups: tells the view when something changed.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ViewOptionsBase
    {
        internal ColumnView View { get; set; }
        protected void Set<T>(ref T field, T value) { field = value; View?.OnOptionsChanged(); }
    }

    public class ColumnViewOptionsBehavior : ViewOptionsBase
    {
        bool editable = true, readOnly;
        DefaultBoolean allowAddRows = DefaultBoolean.Default, allowDeleteRows = DefaultBoolean.Default;
        public bool Editable { get { return editable; } set { Set(ref editable, value); } }
        public bool ReadOnly { get { return readOnly; } set { Set(ref readOnly, value); } }
        public DefaultBoolean AllowAddRows { get { return allowAddRows; } set { Set(ref allowAddRows, value); } }
        public DefaultBoolean AllowDeleteRows { get { return allowDeleteRows; } set { Set(ref allowDeleteRows, value); } }
        public EditorShowMode EditorShowMode { get; set; }
    }

    public class ColumnViewOptionsSelection : ViewOptionsBase
    {
        bool multiSelect, enableAppearanceFocusedCell = true, enableAppearanceFocusedRow = true, enableAppearanceHideSelection = true;
        public bool MultiSelect { get { return multiSelect; } set { Set(ref multiSelect, value); } }
        public bool EnableAppearanceFocusedCell { get { return enableAppearanceFocusedCell; } set { Set(ref enableAppearanceFocusedCell, value); } }
        public bool EnableAppearanceFocusedRow { get { return enableAppearanceFocusedRow; } set { Set(ref enableAppearanceFocusedRow, value); } }
        public bool EnableAppearanceHideSelection { get { return enableAppearanceHideSelection; } set { Set(ref enableAppearanceHideSelection, value); } }
    }

    public class ColumnViewOptionsFilter : ViewOptionsBase
    {
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public bool AllowColumnMRUFilterList { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum NewItemRowPosition { None, Top, Bottom }

    public class GridOptionsView : ViewOptionsBase
    {
        bool showGroupPanel = true, showIndicator = true, showColumnHeaders = true, columnAutoWidth = true, showDetailButtons = true;
        ShowFilterPanelMode showFilterPanelMode;
        NewItemRowPosition newItemRowPosition;
        public bool ShowGroupPanel { get { return showGroupPanel; } set { Set(ref showGroupPanel, value); } }
        public bool ShowIndicator { get { return showIndicator; } set { Set(ref showIndicator, value); } }
        public bool ShowColumnHeaders { get { return showColumnHeaders; } set { Set(ref showColumnHeaders, value); } }
        public bool ColumnAutoWidth { get { return columnAutoWidth; } set { Set(ref columnAutoWidth, value); } }
        public bool ShowDetailButtons { get { return showDetailButtons; } set { Set(ref showDetailButtons, value); } }
        public ShowFilterPanelMode ShowFilterPanelMode { get { return showFilterPanelMode; } set { Set(ref showFilterPanelMode, value); } }
        public NewItemRowPosition NewItemRowPosition { get { return newItemRowPosition; } set { Set(ref newItemRowPosition, value); } }
    }

    public class GridOptionsCustomization : ViewOptionsBase
    {
        bool allowColumnMoving = true, allowSort = true;
        public bool AllowColumnMoving { get { return allowColumnMoving; } set { Set(ref allowColumnMoving, value); } }
        public bool AllowSort { get { return allowSort; } set { Set(ref allowSort, value); } }
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
    }

    public class GridOptionsMenu : ViewOptionsBase
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
    }

    public class GridOptionsNavigation : ViewOptionsBase
    {
        public bool AutoFocusNewRow { get; set; }
    }

    /// <summary>The appearances of a grid view's parts.</summary>
    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();

        internal void OnChanged(EventHandler handler)
        {
            foreach (AppearanceObject a in new[] { Row, Empty, FocusedRow, HeaderPanel })
                a.Changed += handler;
        }
    }
}
