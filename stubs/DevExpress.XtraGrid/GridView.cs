// Stand-in for DevExpress.XtraGrid.Views.Grid.GridView (DevExpress 19.1): no registry serves DevExpress
// and Mono has none. The grid view adds the row/cell styling, custom drawing, per-cell editors, the
// column header menu and hit testing to the column view; grouping is kept as a sort by the grouped
// columns, without group rows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : ColumnView
    {
        public GridView()
        {
            OptionsView = new GridOptionsView { View = this };
            OptionsCustomization = new GridOptionsCustomization { View = this };
            OptionsMenu = new GridOptionsMenu { View = this };
            OptionsNavigation = new GridOptionsNavigation { View = this };
            Appearance = new GridViewAppearances();
            Appearance.OnChanged((s, e) => OnOptionsChanged());
            GroupSummary = new GridGroupSummaryItemCollection();
            GroupPanelText = string.Empty;
            GroupFormat = "{0}: [#image]{1} {2}";
        }

        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridOptionsView OptionsView { get; private set; }
        public GridOptionsCustomization OptionsCustomization { get; private set; }
        public GridOptionsMenu OptionsMenu { get; private set; }
        public GridOptionsNavigation OptionsNavigation { get; private set; }
        public GridViewAppearances Appearance { get; private set; }
        public GridGroupSummaryItemCollection GroupSummary { get; private set; }
        public string GroupPanelText { get; set; }
        public string GroupFormat { get; set; }
        public int GroupRowHeight { get; set; } = -1;
        public int BestFitMaxRowCount { get; set; } = -1;
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

        public event RowCellStyleEventHandler RowCellStyle;
        public event RowStyleEventHandler RowStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event GridMenuEventHandler ShowGridMenu;
        public event RowClickEventHandler RowClick;
        /// <summary>Raised for custom group summaries; the stand-in shows no group rows, so it has none to compute.</summary>
        public event CustomSummaryEventHandler CustomSummaryCalculate;

        protected override bool SortAllowed { get { return OptionsCustomization.AllowSort; } }

        /// <summary>The view has no group rows, so a group row handle is already a data row handle.</summary>
        public int GetDataRowHandleByGroupRowHandle(int groupRowHandle) { return groupRowHandle; }

        /// <summary>What is at a point of the grid control.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo info = new GridHitInfo();
            if (GridControl == null) return info;
            DataGridView.HitTestInfo hit = GridControl.HitTest(point.X, point.Y);
            switch (hit.Type)
            {
                case DataGridViewHitTestType.Cell:
                    info.HitTest = GridHitTest.RowCell;
                    info.RowHandle = IsValidRowHandle(hit.RowIndex) ? hit.RowIndex : GridControl.InvalidRowHandle;
                    info.Column = GetColumn(hit.ColumnIndex);
                    if (info.RowHandle == GridControl.InvalidRowHandle) info.HitTest = GridHitTest.EmptyRow;
                    break;
                case DataGridViewHitTestType.RowHeader:
                    info.HitTest = GridHitTest.RowIndicator;
                    info.RowHandle = IsValidRowHandle(hit.RowIndex) ? hit.RowIndex : GridControl.InvalidRowHandle;
                    break;
                case DataGridViewHitTestType.ColumnHeader:
                    info.HitTest = GridHitTest.Column;
                    info.Column = GetColumn(hit.ColumnIndex);
                    break;
                default:
                    info.HitTest = GridHitTest.None;
                    break;
            }
            return info;
        }

        public GridHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }

        protected override void ApplyOptions()
        {
            base.ApplyOptions();
            DataGridView grid = GridControl;
            if (grid == null || GridControl.MainView != this) return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            grid.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
            grid.AllowUserToAddRows = OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.AllowAddRows != DefaultBoolean.False && OptionsBehavior.Editable;
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            grid.SelectionMode = FocusRectStyle == DrawFocusRectStyle.RowFocus || FocusRectStyle == DrawFocusRectStyle.RowFullFocus || !OptionsSelection.EnableAppearanceFocusedCell
                ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            Apply(Appearance.Row, grid.DefaultCellStyle);
            Apply(Appearance.HeaderPanel, grid.ColumnHeadersDefaultCellStyle);
            if (Appearance.Empty.Options.UseBackColor && Appearance.Empty.BackColor.A > 0) grid.BackgroundColor = Appearance.Empty.BackColor;
            if (Appearance.FocusedRow.Options.UseBackColor) grid.DefaultCellStyle.SelectionBackColor = Appearance.FocusedRow.BackColor;
            if (Appearance.FocusedRow.Options.UseForeColor) grid.DefaultCellStyle.SelectionForeColor = Appearance.FocusedRow.ForeColor;
            if (!OptionsSelection.EnableAppearanceFocusedRow)
            {
                grid.DefaultCellStyle.SelectionBackColor = grid.DefaultCellStyle.BackColor.IsEmpty ? SystemColors.Window : grid.DefaultCellStyle.BackColor;
                grid.DefaultCellStyle.SelectionForeColor = grid.DefaultCellStyle.ForeColor.IsEmpty ? SystemColors.ControlText : grid.DefaultCellStyle.ForeColor;
            }
        }

        static void Apply(AppearanceObject appearance, DataGridViewCellStyle style)
        {
            if (appearance.Options.UseFont) style.Font = appearance.Font;
            if (appearance.Options.UseBackColor && appearance.BackColor.A > 0) style.BackColor = appearance.BackColor;
            if (appearance.Options.UseForeColor) style.ForeColor = appearance.ForeColor;
            if (appearance.Options.UseTextOptions) style.Alignment = (DataGridViewContentAlignment)(int)appearance.TextOptions.ToContentAlignment();
            if (appearance.Options.UseTextOptions && appearance.TextOptions.WordWrap != WordWrap.Default) style.WrapMode = appearance.TextOptions.WordWrap == WordWrap.Wrap ? DataGridViewTriState.True : DataGridViewTriState.False;
        }

        /// <summary>Raises RowStyle and RowCellStyle for a cell about to be shown and applies what they set.</summary>
        internal void FormatCell(DataGridViewCellFormattingEventArgs e)
        {
            FormatUnboundCell(e);
            if ((RowStyle == null && RowCellStyle == null) || !IsValidRowHandle(e.RowIndex)) return;
            GridColumn column = GetColumn(e.ColumnIndex);
            AppearanceObject appearance = new AppearanceObject();
            RowStyle?.Invoke(this, new RowStyleEventArgs(e.RowIndex, appearance));
            if (column != null) RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, column, e.Value, appearance));
            Apply(appearance, e.CellStyle);
        }

        /// <summary>Raises CustomDrawCell and draws the cell with the text and look its handlers chose.</summary>
        internal void PaintCell(DataGridViewCellPaintingEventArgs e)
        {
            if (CustomDrawCell == null || !IsValidRowHandle(e.RowIndex) || e.ColumnIndex < 0) return;
            GridColumn column = GetColumn(e.ColumnIndex);
            if (column == null) return;
            string text = Convert.ToString(e.FormattedValue);
            AppearanceObject appearance = new AppearanceObject();
            RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, e.RowIndex, column, e.Value, text, appearance);
            CustomDrawCell(this, args);
            if (args.Handled) { e.Handled = true; return; }
            bool changedLook = appearance.Options.UseFont || appearance.Options.UseForeColor || appearance.Options.UseBackColor;
            if (args.DisplayText == text && !changedLook) return;
            if (!(e.FormattedValue is string) && args.DisplayText == text) return;
            DataGridViewCellStyle style = e.CellStyle.Clone();
            Apply(appearance, style);
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            using (Brush back = new SolidBrush(selected ? style.SelectionBackColor : style.BackColor)) e.Graphics.FillRectangle(back, e.CellBounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
            TextRenderer.DrawText(e.Graphics, args.DisplayText ?? string.Empty, style.Font, Rectangle.Inflate(e.CellBounds, -2, 0),
                selected ? style.SelectionForeColor : style.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | ToTextFlags(style.Alignment));
            e.Handled = true;
        }

        static TextFormatFlags ToTextFlags(DataGridViewContentAlignment alignment)
        {
            switch (alignment)
            {
                case DataGridViewContentAlignment.TopCenter: case DataGridViewContentAlignment.MiddleCenter: case DataGridViewContentAlignment.BottomCenter: return TextFormatFlags.HorizontalCenter;
                case DataGridViewContentAlignment.TopRight: case DataGridViewContentAlignment.MiddleRight: case DataGridViewContentAlignment.BottomRight: return TextFormatFlags.Right;
                default: return TextFormatFlags.Left;
            }
        }

        /// <summary>Gives each cell of the shown rows the editor CustomRowCellEdit chooses for it.</summary>
        internal void ApplyCustomCellEditors()
        {
            DataGridView grid = GridControl;
            if (CustomRowCellEdit == null || grid == null || GridControl.MainView != this) return;
            for (int r = 0; r < grid.Rows.Count && r < RowCount; r++)
            {
                foreach (DataGridViewColumn shown in grid.Columns)
                {
                    GridColumn column = shown.Tag as GridColumn;
                    if (column == null) continue;
                    DataGridViewCell cell = grid.Rows[r].Cells[shown.Index];
                    CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(r, column, column.ColumnEdit, cell.Value);
                    CustomRowCellEdit(this, e);
                    if (e.RepositoryItem == null || e.RepositoryItem == column.ColumnEdit) continue;
                    DataGridViewCell replacement = e.RepositoryItem.CreateGridCell();
                    object value = cell.Value;
                    grid.Rows[r].Cells[shown.Index] = replacement;
                    replacement.Tag = e.RepositoryItem;
                    if (string.IsNullOrEmpty(shown.DataPropertyName)) replacement.Value = e.RepositoryItem.GetCellValue(value);
                }
            }
        }

        internal void RaiseRowClick(MouseEventArgs mouse, int rowHandle)
        {
            RowClick?.Invoke(this, new RowClickEventArgs(mouse, rowHandle));
        }

        /// <summary>The column header menu: sort, hide, choose columns, best fit; ShowGridMenu may change it.</summary>
        internal void ShowColumnMenu(GridColumn column, Point location)
        {
            if (!OptionsMenu.EnableColumnMenu || GridControl == null) return;
            GridViewColumnMenu menu = new GridViewColumnMenu(column);
            if (column != null && column.OptionsColumn.AllowSort != DefaultBoolean.False && OptionsCustomization.AllowSort)
            {
                menu.Items.Add(new DXMenuItem("Sort Ascending", (s, e) => { SortInfo.Clear(); SortInfo.Add(column, ColumnSortOrder.Ascending); }));
                menu.Items.Add(new DXMenuItem("Sort Descending", (s, e) => { SortInfo.Clear(); SortInfo.Add(column, ColumnSortOrder.Descending); }));
                menu.Items.Add(new DXMenuItem("Clear Sorting", (s, e) => SortInfo.Clear()));
            }
            if (column != null && OptionsCustomization.AllowQuickHideColumns)
                menu.Items.Add(new DXMenuItem("Hide This Column", (s, e) => column.Visible = false) { BeginGroup = true });
            menu.Items.Add(new DXMenuItem("Column Chooser", (s, e) => ShowCustomization()));
            if (column != null) menu.Items.Add(new DXMenuItem("Best Fit", (s, e) => column.BestFit()));
            GridMenuEventArgs args = new GridMenuEventArgs(menu, CalcHitInfo(location));
            ShowGridMenu?.Invoke(this, args);
            if (args.Allow && args.Menu != null) args.Menu.ShowPopup(GridControl, location);
        }
    }
}
