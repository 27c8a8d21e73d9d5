// Stand-in for DevExpress.XtraEditors.Repository (DevExpress 19.1): no registry serves DevExpress and
// Mono has none. A repository item holds an editor's settings; the editors, the grid and the tree
// list read them, and the grid and tree list use them to show and edit cells.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public enum ScrollThumbStyle { Rectangle, ArrowDownRight }

    /// <summary>Settings shared by every editor.</summary>
    [ToolboxItem(false)]
    public class RepositoryItem : Component, ISupportInitialize
    {
        int updateCount;
        bool readOnly;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            AppearanceDisabled = new AppearanceObject();
            AppearanceFocused = new AppearanceObject();
            AppearanceReadOnly = new AppearanceObject();
            LookAndFeel = new UserLookAndFeel(this);
            DisplayFormat = new FormatInfo();
            AutoHeight = true;
            AllowFocused = true;
            NullText = string.Empty;
        }

        /// <summary>Raised when a setting that the owning editor shows changes.</summary>
        internal event EventHandler PropertiesChanged;
        protected internal void OnPropertiesChanged() { if (updateCount == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty); }

        public virtual string EditorTypeName { get { return GetType().Name.Replace("RepositoryItem", string.Empty); } }
        public string Name { get; set; }
        public object Tag { get; set; }
        public AppearanceObject Appearance { get; private set; }
        public AppearanceObject AppearanceDisabled { get; private set; }
        public AppearanceObject AppearanceFocused { get; private set; }
        public AppearanceObject AppearanceReadOnly { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public bool AutoHeight { get; set; }
        public bool AllowFocused { get; set; }
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnPropertiesChanged(); } }
        public string NullText { get; set; }
        public bool UseParentBackground { get; set; }
        /// <summary>Whether clearing the editor sets its value to null.</summary>
        public DefaultBoolean AllowNullInput { get; set; }

        /// <summary>Delay of EditValueChanged for editors that buffer it; the stand-in's editors raise it at once.</summary>
        public static int EditValueChangedFiringDelay { get; set; }

        /// <summary>Raised when an editor with these settings (or a cell using them) gets the focus.</summary>
        public event EventHandler Enter;
        internal void RaiseEnter(object sender) { Enter?.Invoke(sender, EventArgs.Empty); }
        public BorderStyles BorderStyle { get; set; }
        public ContextMenuStrip ContextMenuStrip { get; set; }

        public event EventHandler EditValueChanged;
        internal void RaiseEditValueChanged(object sender) { EditValueChanged?.Invoke(sender, EventArgs.Empty); }

        public virtual void BeginInit() { updateCount++; }
        public virtual void EndInit() { if (updateCount > 0) updateCount--; OnPropertiesChanged(); }
        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0) updateCount--; OnPropertiesChanged(); }

        /// <summary>Copies the settings of another item.</summary>
        public virtual void Assign(RepositoryItem item)
        {
            if (item == null) return;
            Appearance.Assign(item.Appearance);
            AppearanceDisabled.Assign(item.AppearanceDisabled);
            AppearanceFocused.Assign(item.AppearanceFocused);
            AppearanceReadOnly.Assign(item.AppearanceReadOnly);
            LookAndFeel.Assign(item.LookAndFeel);
            DisplayFormat.FormatType = item.DisplayFormat.FormatType; DisplayFormat.FormatString = item.DisplayFormat.FormatString;
            AutoHeight = item.AutoHeight; AllowFocused = item.AllowFocused; readOnly = item.ReadOnly;
            NullText = item.NullText; BorderStyle = item.BorderStyle; ContextMenuStrip = item.ContextMenuStrip;
            OnPropertiesChanged();
        }

        /// <summary>The text this item shows for a value.</summary>
        protected internal virtual string GetDisplayText(object editValue)
        {
            if (editValue == null || editValue is DBNull) return NullText ?? string.Empty;
            return DisplayFormat.GetDisplayText(editValue);
        }

        /// <summary>The cell that shows and edits this item's values in a grid or tree list.</summary>
        protected internal virtual DataGridViewCell CreateGridCell()
        {
            return new RepositoryTextCell(this);
        }

        /// <summary>The value a grid or tree list cell holds for an edit value.</summary>
        protected internal virtual object GetCellValue(object editValue) { return editValue; }
    }

    /// <summary>A text cell that shows values through a repository item's display text.</summary>
    internal class RepositoryTextCell : DataGridViewTextBoxCell
    {
        public RepositoryTextCell() { }
        public RepositoryTextCell(RepositoryItem item) { Item = item; }
        public RepositoryItem Item { get; set; }

        public override object Clone()
        {
            RepositoryTextCell c = (RepositoryTextCell)base.Clone();
            c.Item = Item;
            return c;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (Item != null && (context & DataGridViewDataErrorContexts.Display) != 0)
            {
                RepositoryItemTextEdit text = Item as RepositoryItemTextEdit;
                if (text != null && text.PasswordChar != '\0' && value != null && !(value is DBNull))
                    return new string(text.PasswordChar, Convert.ToString(value).Length);
                bool plain = text != null && Item.GetType() == typeof(RepositoryItemTextEdit) && text.Mask.MaskType == MaskType.None && Item.DisplayFormat.FormatType == FormatType.None;
                if (!plain) return Item.GetDisplayText(value);
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            RepositoryItemTextEdit text = Item as RepositoryItemTextEdit;
            if (text != null && formattedValue is string && !text.Mask.IsAcceptable((string)formattedValue))
                throw new FormatException("The text does not fit the editor's mask.");
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override bool ReadOnly
        {
            get { return base.ReadOnly || (Item != null && Item.ReadOnly); }
            set { base.ReadOnly = value; }
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            Mask.Changed += (s, e) => OnPropertiesChanged();
        }

        public MaskProperties Mask { get; private set; }
        public int MaxLength { get; set; }
        public char PasswordChar { get; set; }
        public TextEditStyles TextEditStyle { get; set; }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemTextEdit source = item as RepositoryItemTextEdit;
            if (source == null) return;
            Mask.Assign(source.Mask);
            MaxLength = source.MaxLength; PasswordChar = source.PasswordChar;
            TextEditStyle = source.TextEditStyle;
        }

        protected internal override string GetDisplayText(object editValue)
        {
            if (editValue == null || editValue is DBNull) return NullText ?? string.Empty;
            if (Mask.UseMaskAsDisplayFormat && Mask.MaskType != MaskType.None) return Mask.Format(editValue);
            return base.GetDisplayText(editValue);
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public bool AcceptsReturn { get; set; } = true;
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection();
            EditorButton button = CreateDefaultButton();
            button.IsDefault = true;
            Buttons.Add(button);
            Buttons.CollectionChanged += (s, e) => OnPropertiesChanged();
        }

        protected virtual EditorButton CreateDefaultButton() { return new EditorButton(ButtonPredefines.Ellipsis); }

        public EditorButtonCollection Buttons { get; private set; }
        public BorderStyles ButtonsStyle { get; set; }

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButtonClick(object sender, EditorButton button) { ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button)); }
        internal void RaiseButtonPressed(object sender, EditorButton button) { ButtonPressed?.Invoke(sender, new ButtonPressedEventArgs(button)); }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemButtonEdit source = item as RepositoryItemButtonEdit;
            if (source == null) return;
            ButtonsStyle = source.ButtonsStyle;
        }

        protected internal override DataGridViewCell CreateGridCell() { return new RepositoryButtonCell(this); }
    }

    /// <summary>A grid cell that shows a button editor's first button and raises its ButtonClick.</summary>
    internal class RepositoryButtonCell : DataGridViewButtonCell
    {
        public RepositoryButtonCell() { }
        public RepositoryButtonCell(RepositoryItemButtonEdit item) { Item = item; UseColumnTextForButtonValue = false; }
        public RepositoryItemButtonEdit Item { get; set; }

        public override object Clone()
        {
            RepositoryButtonCell c = (RepositoryButtonCell)base.Clone();
            c.Item = Item;
            return c;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            string text = Item.GetDisplayText(value);
            if (text.Length == 0 && Item.Buttons.Count > 0)
            {
                text = Item.Buttons[0].GetDisplayText();
                if (Item.Buttons[0].Appearance.Options.UseForeColor) cellStyle.ForeColor = Item.Buttons[0].Appearance.ForeColor;
            }
            return text;
        }

        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            base.OnContentClick(e);
            if (Item != null && Item.Buttons.Count > 0)
            {
                Item.RaiseButtonPressed(DataGridView, Item.Buttons[0]);
                Item.RaiseButtonClick(DataGridView, Item.Buttons[0]);
            }
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        protected override EditorButton CreateDefaultButton() { return new EditorButton(ButtonPredefines.Combo); }
        public bool PopupSizeable { get; set; } = true;
        public bool ShowPopupShadow { get; set; } = true;
        public Size PopupFormMinSize { get; set; }
        public PopupBorderStyles PopupBorderStyle { get; set; }
        public AppearanceObject AppearanceDropDown { get; } = new AppearanceObject();
    }

    /// <summary>Settings of a lookup editor: the rows to choose from and which fields give the value and the text.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        object dataSource;

        public RepositoryItemLookUpEdit()
        {
            Columns = new LookUpColumnInfoCollection();
            ShowHeader = true;
            ShowFooter = true;
            ShowLines = true;
            DropDownRows = 7;
            TextEditStyle = TextEditStyles.Standard;
        }

        public object DataSource { get { return dataSource; } set { dataSource = value; OnPropertiesChanged(); } }
        public string DisplayMember { get; set; } = string.Empty;
        public string ValueMember { get; set; } = string.Empty;
        public LookUpColumnInfoCollection Columns { get; private set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowLines { get; set; }
        public int DropDownRows { get; set; }
        public BestFitMode BestFitMode { get; set; }
        public int BestFitRowCount { get; set; }
        public int SortColumnIndex { get; set; }
        public int PopupWidth { get; set; }

        /// <summary>The rows of the data source, as a list.</summary>
        internal IList GetRows()
        {
            object source = dataSource;
            if (source is IListSource) source = ((IListSource)source).GetList();
            return source as IList;
        }

        /// <summary>A field of a data source row, by name (DataRowView, DataRow and plain objects all work).</summary>
        internal static object GetFieldValue(object row, string field)
        {
            if (row == null) return null;
            if (string.IsNullOrEmpty(field)) return row;
            DataRowView view = row as DataRowView;
            if (view != null) return view.Row.Table.Columns.Contains(field) ? view[field] : null;
            DataRow dataRow = row as DataRow;
            if (dataRow != null) return dataRow.Table.Columns.Contains(field) ? dataRow[field] : null;
            PropertyDescriptor p = TypeDescriptor.GetProperties(row)[field];
            return p == null ? null : p.GetValue(row);
        }

        string ValueField { get { return ValueMember.Length > 0 ? ValueMember : DisplayMember; } }
        string DisplayField
        {
            get
            {
                if (DisplayMember.Length > 0) return DisplayMember;
                if (ValueMember.Length > 0) return ValueMember;
                foreach (LookUpColumnInfo c in Columns) if (c.Visible) return c.FieldName;
                return string.Empty;
            }
        }

        /// <summary>The data source row whose value field holds the value, or null.</summary>
        internal object GetDataSourceRowByKeyValue(object keyValue)
        {
            IList rows = GetRows();
            if (rows == null || keyValue == null) return null;
            foreach (object row in rows)
            {
                object v = GetFieldValue(row, ValueField);
                if (Equals(v, keyValue) || (v != null && keyValue != null && Convert.ToString(v) == Convert.ToString(keyValue) && v.GetType() != keyValue.GetType()))
                    return row;
            }
            return null;
        }

        internal object GetKeyValue(object row) { return GetFieldValue(row, ValueField); }
        internal string GetRowText(object row) { return Convert.ToString(GetFieldValue(row, DisplayField)); }

        protected internal override string GetDisplayText(object editValue)
        {
            if (editValue == null || editValue is DBNull) return NullText ?? string.Empty;
            object row = GetDataSourceRowByKeyValue(editValue);
            if (row == null) return NullText ?? string.Empty;
            return GetRowText(row);
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemLookUpEdit source = item as RepositoryItemLookUpEdit;
            if (source == null) return;
            dataSource = source.dataSource; DisplayMember = source.DisplayMember; ValueMember = source.ValueMember;
            Columns.Clear();
            foreach (LookUpColumnInfo c in source.Columns) Columns.Add(c);
            ShowHeader = source.ShowHeader; ShowFooter = source.ShowFooter; ShowLines = source.ShowLines;
            DropDownRows = source.DropDownRows; BestFitMode = source.BestFitMode;
        }

        protected internal override DataGridViewCell CreateGridCell()
        {
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
            cell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            cell.FlatStyle = FlatStyle.Flat;
            IList rows = GetRows();
            if (rows != null)
            {
                DataTable table = new DataTable();
                table.Columns.Add("Value", typeof(object));
                table.Columns.Add("Text", typeof(string));
                foreach (object row in rows) table.Rows.Add(GetKeyValue(row), GetRowText(row));
                cell.DataSource = table;
                cell.ValueMember = "Value";
                cell.DisplayMember = "Text";
            }
            return cell;
        }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public RepositoryItemDateEdit()
        {
            VistaTimeProperties = new RepositoryItemTimeEdit();
            Mask.MaskType = MaskType.DateTime;
            Mask.EditMask = "d";
        }
        public RepositoryItemTimeEdit VistaTimeProperties { get; private set; }

        protected internal override string GetDisplayText(object editValue)
        {
            if (editValue is DateTime) return Mask.Format(editValue);
            return base.GetDisplayText(editValue);
        }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit()
        {
            Mask.MaskType = MaskType.DateTime;
            Mask.EditMask = "T";
        }

        protected internal override string GetDisplayText(object editValue)
        {
            if (editValue is DateTime) return Mask.Format(editValue);
            if (editValue is TimeSpan) return Mask.Format(DateTime.Today + (TimeSpan)editValue);
            return base.GetDisplayText(editValue);
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemSpinEdit()
        {
            Mask.MaskType = MaskType.Numeric;
        }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1;

        /// <summary>A value kept inside MinValue..MaxValue (no limit while both are 0).</summary>
        internal decimal Clamp(decimal value)
        {
            if (MinValue == 0 && MaxValue == 0) return value;
            return Math.Max(MinValue, Math.Min(MaxValue, value));
        }
    }

    /// <summary>Settings of a check editor; a grid or tree list shows its values as check boxes.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; } = string.Empty;
        public bool AllowGrayed { get; set; }
        public CheckStyles CheckStyle { get; set; }
        public object ValueChecked { get; set; } = true;
        object ValueUnchecked { get { return false; } }
        object ValueGrayed { get { return null; } }
        public bool AutoWidth { get; set; }

        public event EventHandler CheckedChanged;
        internal void RaiseCheckedChanged(object sender) { CheckedChanged?.Invoke(sender, EventArgs.Empty); }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemCheckEdit source = item as RepositoryItemCheckEdit;
            if (source == null) return;
            Caption = source.Caption; AllowGrayed = source.AllowGrayed; CheckStyle = source.CheckStyle;
            ValueChecked = source.ValueChecked;
            OnPropertiesChanged();
        }

        /// <summary>The check state a value stands for.</summary>
        internal CheckState GetCheckState(object value)
        {
            if (Equals(value, ValueChecked) || (value is bool && (bool)value && ValueChecked is bool)) return CheckState.Checked;
            if (Equals(value, ValueUnchecked) || (value is bool && !(bool)value)) return CheckState.Unchecked;
            return AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        internal object GetValueByCheckState(CheckState state)
        {
            return state == CheckState.Checked ? ValueChecked : state == CheckState.Unchecked ? ValueUnchecked : ValueGrayed;
        }

        protected internal override string GetDisplayText(object editValue)
        {
            return GetCheckState(editValue) == CheckState.Checked ? "\u2611" : "\u2610";
        }

        protected internal override DataGridViewCell CreateGridCell()
        {
            DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell(AllowGrayed);
            cell.TrueValue = ValueChecked;
            cell.FalseValue = ValueUnchecked;
            if (AllowGrayed) cell.IndeterminateValue = ValueGrayed;
            return cell;
        }

        protected internal override object GetCellValue(object editValue)
        {
            if (editValue == null || editValue is DBNull) return ValueUnchecked;
            return GetCheckState(editValue) == CheckState.Checked ? ValueChecked : ValueUnchecked;
        }
    }

    /// <summary>Settings of a picture editor; a grid or tree list shows its values as images.</summary>
    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public PictureSizeMode SizeMode { get; set; }
        public PictureStoreMode PictureStoreMode { get; set; }
        public bool ShowMenu { get; set; } = true;

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemPictureEdit source = item as RepositoryItemPictureEdit;
            if (source == null) return;
            SizeMode = source.SizeMode; PictureStoreMode = source.PictureStoreMode; ShowMenu = source.ShowMenu;
            OnPropertiesChanged();
        }

        /// <summary>The image a value stands for: an Image, or the bytes of one.</summary>
        internal static Image GetImage(object value)
        {
            Image image = value as Image;
            if (image != null) return image;
            byte[] bytes = value as byte[];
            if (bytes != null && bytes.Length > 0)
            {
                try { return Image.FromStream(new System.IO.MemoryStream(bytes)); }
                catch (ArgumentException) { return null; }
            }
            return null;
        }

        protected internal override DataGridViewCell CreateGridCell()
        {
            DataGridViewImageCell cell = new DataGridViewImageCell();
            cell.ImageLayout = SizeMode == PictureSizeMode.Clip ? DataGridViewImageCellLayout.Normal : SizeMode == PictureSizeMode.Stretch ? DataGridViewImageCellLayout.Stretch : DataGridViewImageCellLayout.Zoom;
            return cell;
        }

        protected internal override object GetCellValue(object editValue) { return GetImage(editValue); }
    }

    /// <summary>Settings of a progress bar; a grid or tree list draws its values as bars.</summary>
    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Step { get; set; } = 10;
        public bool ShowTitle { get; set; }
        public bool PercentView { get; set; } = true;
        public ProgressViewStyle ProgressViewStyle { get; set; }
        public ProgressKind ProgressKind { get; set; }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemProgressBar source = item as RepositoryItemProgressBar;
            if (source == null) return;
            Minimum = source.Minimum; Maximum = source.Maximum; Step = source.Step; ShowTitle = source.ShowTitle; PercentView = source.PercentView;
            OnPropertiesChanged();
        }

        /// <summary>The position a value stands for, inside Minimum..Maximum.</summary>
        internal int GetPosition(object value)
        {
            if (value == null || value is DBNull) return Minimum;
            double d;
            if (value is string)
            {
                if (!double.TryParse((string)value, out d)) return Minimum;
            }
            else
            {
                try { d = Convert.ToDouble(value); } catch (InvalidCastException) { return Minimum; } catch (FormatException) { return Minimum; }
            }
            return (int)Math.Max(Minimum, Math.Min(Maximum, d));
        }

        /// <summary>The title drawn over the bar: the percentage, or the value's own text when PercentView is off.</summary>
        internal string GetTitle(object value)
        {
            if (!ShowTitle) return string.Empty;
            if (PercentView)
            {
                int range = Maximum - Minimum;
                return range <= 0 ? "0%" : (100 * (GetPosition(value) - Minimum) / range) + "%";
            }
            return GetDisplayText(value);
        }

        protected internal override DataGridViewCell CreateGridCell() { return new ProgressBarCell(this); }
    }

    /// <summary>A grid cell that draws its value as a progress bar with the item's title.</summary>
    internal class ProgressBarCell : DataGridViewTextBoxCell
    {
        public ProgressBarCell() { }
        public ProgressBarCell(RepositoryItemProgressBar item) { Item = item; }
        public RepositoryItemProgressBar Item { get; set; }

        public override object Clone()
        {
            ProgressBarCell c = (ProgressBarCell)base.Clone();
            c.Item = Item;
            return c;
        }

        public override bool ReadOnly { get { return true; } set { } }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if (Item == null || (paintParts & DataGridViewPaintParts.ContentForeground) == 0) return;
            Rectangle bar = new Rectangle(cellBounds.X + 2, cellBounds.Y + 3, cellBounds.Width - 5, cellBounds.Height - 7);
            int range = Item.Maximum - Item.Minimum;
            int position = Item.GetPosition(value);
            if (range > 0 && bar.Width > 0 && bar.Height > 0)
            {
                int w = (int)((long)bar.Width * (position - Item.Minimum) / range);
                using (Brush b = new SolidBrush(Color.FromArgb(160, SystemColors.Highlight))) graphics.FillRectangle(b, bar.X, bar.Y, w, bar.Height);
                graphics.DrawRectangle(SystemPens.ControlDark, bar);
            }
            string title = Item.GetTitle(value);
            if (title.Length > 0)
                TextRenderer.DrawText(graphics, title, cellStyle.Font, bar, cellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis |
                    (Item.Appearance.TextOptions.HAlignment == HorzAlignment.Near ? TextFormatFlags.Left : TextFormatFlags.HorizontalCenter));
        }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup() { Items = new RadioGroupItemCollection(); Items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public RadioGroupItemCollection Items { get; private set; }

        protected internal override string GetDisplayText(object editValue)
        {
            int i = Items.GetItemIndexByValue(editValue);
            return i < 0 ? base.GetDisplayText(editValue) : Items[i].Description;
        }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 10;
        public ScrollThumbStyle ScrollThumbStyle { get; set; }
        public bool ShowValueToolTip { get; set; }

        public event EventHandler ValueChanged;
        internal void RaiseValueChanged(object sender) { ValueChanged?.Invoke(sender, EventArgs.Empty); }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemTrackBar source = item as RepositoryItemTrackBar;
            if (source == null) return;
            Minimum = source.Minimum; Maximum = source.Maximum; ScrollThumbStyle = source.ScrollThumbStyle; ShowValueToolTip = source.ShowValueToolTip;
            OnPropertiesChanged();
        }
    }

    public class RepositoryItemZoomTrackBar : RepositoryItemTrackBar
    {
        public RepositoryItemZoomTrackBar() { Maximum = 100; }
    }

    /// <summary>Settings of a hyperlink editor; a grid or tree list shows its values as links and raises OpenLink.</summary>
    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
        public string Caption { get; set; }

        public event OpenLinkEventHandler OpenLink;

        /// <summary>Raises OpenLink; when no handler marks it handled, the link is started with the shell.</summary>
        internal void RaiseOpenLink(object sender, object editValue)
        {
            OpenLinkEventArgs e = new OpenLinkEventArgs(editValue);
            OpenLink?.Invoke(sender, e);
            if (!e.Handled && e.EditValue != null && Convert.ToString(e.EditValue).Length > 0)
            {
                try { System.Diagnostics.Process.Start(Convert.ToString(e.EditValue)); }
                catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is System.IO.FileNotFoundException || ex is InvalidOperationException) { }
            }
        }

        protected internal override string GetDisplayText(object editValue)
        {
            if (!string.IsNullOrEmpty(Caption)) return Caption;
            return base.GetDisplayText(editValue);
        }

        protected internal override DataGridViewCell CreateGridCell() { return new HyperLinkCell(this); }
    }

    internal class HyperLinkCell : DataGridViewLinkCell
    {
        public HyperLinkCell() { }
        public HyperLinkCell(RepositoryItemHyperLinkEdit item) { Item = item; TrackVisitedState = false; }
        public RepositoryItemHyperLinkEdit Item { get; set; }

        public override object Clone()
        {
            HyperLinkCell c = (HyperLinkCell)base.Clone();
            c.Item = Item;
            return c;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return Item == null ? Convert.ToString(value) : Item.GetDisplayText(value);
        }

        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            base.OnContentClick(e);
            if (Item != null) Item.RaiseOpenLink(DataGridView, GetValue(e.RowIndex));
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The editor settings a grid, tree list or bar manager keeps for its cells and items.</summary>
    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem i in items) Add(i); }
        public RepositoryItem this[string name]
        {
            get { foreach (RepositoryItem i in this) if (i.Name == name) return i; return null; }
        }
    }
}
