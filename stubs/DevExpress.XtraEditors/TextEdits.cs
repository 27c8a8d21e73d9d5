// Stand-in for the DevExpress.XtraEditors text editors (DevExpress 19.1): no registry serves DevExpress
// and Mono has none. TextEdit is a Windows Forms TextBox; the button, popup, lookup, date, time, spin
// and memo editors build on it. EditValue and its events follow the text the user types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>Something that gives editors a shared look; editors accept it and keep their own look.</summary>
    public interface IStyleController
    {
        AppearanceObject Appearance { get; }
        UserLookAndFeel LookAndFeel { get; }
    }

    /// <summary>A one-line text editor.</summary>
    [ToolboxItem(true)]
    public class TextEdit : TextBox, IEditValueHost
    {
        RepositoryItemTextEdit properties;
        object editValue;
        bool settingText;
        string lastAcceptedText = string.Empty;
        ToolTipController toolTipController;

        public TextEdit()
        {
            properties = (RepositoryItemTextEdit)CreateRepositoryItem();
            properties.PropertiesChanged += (s, e) => OnPropertiesChanged();
            properties.Appearance.Changed += (s, e) => ApplyAppearance();
            properties.Mask.Changed += (s, e) => UpdateDisplayText();
            OnPropertiesChanged();
        }

        protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }

        public RepositoryItemTextEdit Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }
        public IStyleController StyleController { get; set; }
        public string ToolTip { get { return toolTip; } set { toolTip = value; ToolTipController.DefaultController.SetToolTip(this, value); } }
        string toolTip;
        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }

        public event EventHandler EditValueChanged;

        /// <summary>The value before the last change of EditValue.</summary>
        public object OldEditValue { get; private set; }

        /// <summary>The editor's value; for a plain text editor, the text.</summary>
        [Bindable(true)]
        public virtual object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        /// <summary>Sets the value, raises EditValueChanged, and shows it as text when asked.</summary>
        protected bool SetEditValue(object value, bool updateText)
        {
            if (Equals(value, editValue) && !(value is DBNull))
            {
                if (updateText) UpdateDisplayText();
                return false;
            }
            OldEditValue = editValue;
            editValue = value;
            if (updateText) UpdateDisplayText();
            OnEditValueChanged();
            return true;
        }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this);
        }

        /// <summary>The text the current value shows while the editor is not being typed in.</summary>
        protected virtual string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return Focused ? string.Empty : (properties.NullText ?? string.Empty);
            return properties.GetDisplayText(value);
        }

        /// <summary>The value that typed text stands for; null when the text is not acceptable.</summary>
        protected virtual object ParseText(string text, out bool ok)
        {
            ok = properties.Mask.IsAcceptable(text);
            if (!ok) return null;
            if (text.Length == 0) return editValue is string ? string.Empty : null;
            if (properties.Mask.MaskType == MaskType.Numeric)
            {
                decimal d;
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out d)) return ConvertNumber(d);
            }
            return text;
        }

        /// <summary>A typed number in the type the current value has, so int values stay ints.</summary>
        object ConvertNumber(decimal d)
        {
            if (editValue == null || editValue is DBNull || editValue is string) return d;
            try { return Convert.ChangeType(d, editValue.GetType(), CultureInfo.CurrentCulture); }
            catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException) { return d; }
        }

        /// <summary>Whether typed text becomes the value at once, or only when the editor is left.</summary>
        protected virtual bool ParseWhileTyping { get { return true; } }

        protected void UpdateDisplayText()
        {
            settingText = true;
            try
            {
                string text = GetDisplayText(editValue);
                if (base.Text != text) base.Text = text;
                lastAcceptedText = text;
            }
            finally { settingText = false; }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (settingText) { base.Text = value; return; }
                base.Text = value;
                bool ok;
                object parsed = ParseText(value ?? string.Empty, out ok);
                if (ok) SetEditValue(parsed, false);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!settingText && !properties.Mask.IsAcceptablePartial(base.Text))
            {
                // Typing that can never fit the mask is undone, as a masked editor refuses the key.
                int caret = Math.Max(0, SelectionStart - 1);
                settingText = true;
                base.Text = lastAcceptedText;
                settingText = false;
                SelectionStart = Math.Min(caret, base.Text.Length);
                return;
            }
            base.OnTextChanged(e);
            if (settingText) return;
            lastAcceptedText = base.Text;
            if (!ParseWhileTyping) return;
            bool ok;
            object parsed = ParseText(base.Text, out ok);
            if (ok) SetEditValue(parsed, false);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (e.Cancel) return;
            bool ok;
            object parsed = ParseText(base.Text, out ok);
            if (ok) SetEditValue(parsed, false);
            UpdateDisplayText();
        }

        protected override void OnEnter(EventArgs e)
        {
            if ((editValue == null || editValue is DBNull) && base.Text.Length > 0) UpdateDisplayText();
            base.OnEnter(e);
            properties.RaiseEnter(this);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (editValue == null || editValue is DBNull) BeginInvokeIfCreated(UpdateDisplayText);
        }

        void BeginInvokeIfCreated(Action action)
        {
            if (IsHandleCreated) BeginInvoke(action); else action();
        }

        /// <summary>Applies the repository item's settings to the text box.</summary>
        protected virtual void OnPropertiesChanged()
        {
            base.ReadOnly = properties.ReadOnly || properties.TextEditStyle != TextEditStyles.Standard;
            base.PasswordChar = properties.PasswordChar;
            base.MaxLength = properties.MaxLength > 0 ? properties.MaxLength : 32767;
            base.BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            if (properties.ContextMenuStrip != null) ContextMenuStrip = properties.ContextMenuStrip;
            TabStop = properties.AllowFocused;
            ApplyAppearance();
            UpdateDisplayText();
        }

        void ApplyAppearance()
        {
            AppearanceObject a = properties.ReadOnly && properties.AppearanceReadOnly.Options.UseBackColor ? properties.AppearanceReadOnly : properties.Appearance;
            properties.Appearance.ApplyTo(this);
            if (a != properties.Appearance) a.ApplyTo(this);
        }

        /// <summary>The layout of the editor's parts, measured from the text box.</summary>
        public virtual BaseEditViewInfo GetViewInfo() { return new TextEditViewInfo(this); }

        public new bool ReadOnly { get { return properties.ReadOnly; } set { properties.ReadOnly = value; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ToolTipController = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>A multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            base.Multiline = true;
            OnPropertiesChanged();
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoEdit(); }
        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            RepositoryItemMemoEdit p = base.Properties as RepositoryItemMemoEdit;
            if (p == null) return;
            Multiline = true;
            AcceptsReturn = p.AcceptsReturn;
            ScrollBars = p.ScrollBars;
            WordWrap = p.WordWrap;
            if (p.UseParentBackground && Parent != null && !p.Appearance.Options.UseBackColor)
            {
                // A text box can't be transparent: the first opaque background up the parents is taken.
                System.Drawing.Color c = Parent.BackColor;
                for (Control a = Parent; c.A < 255 && a.Parent != null; a = a.Parent) c = a.Parent.BackColor;
                if (c.A == 255) BackColor = c;
            }
        }

        public override BaseEditViewInfo GetViewInfo() { return new MemoEditViewInfo(this); }
    }

    /// <summary>A text editor with buttons inside it on the right or left.</summary>
    public class ButtonEdit : TextEdit
    {
        readonly List<EditorButtonControl> buttonControls = new List<EditorButtonControl>();

        public ButtonEdit()
        {
            Properties.Buttons.CollectionChanged += (s, e) => CreateButtons();
            CreateButtons();
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }
        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        /// <summary>Whether a spin editor's default button was pressed in its upper half.</summary>
        internal bool PressedUpperHalf { get; private set; }

        /// <summary>Whether a button of this kind acts as the editor's up/down button.</summary>
        internal virtual bool IsSpinButton(EditorButton button) { return false; }

        void CreateButtons()
        {
            if (buttonControls == null) return;
            SuspendLayout();
            foreach (EditorButtonControl c in buttonControls) { Controls.Remove(c); c.Dispose(); }
            buttonControls.Clear();
            foreach (EditorButton button in Properties.Buttons)
            {
                if (!button.Visible) continue;
                EditorButtonControl b = new EditorButtonControl(button, IsSpinButton(button));
                b.Width = button.Width > 0 ? button.Width : 17;
                b.Dock = button.IsLeft ? DockStyle.Left : DockStyle.Right;
                EditorButton target = button;
                b.MouseDown += (s, e) =>
                {
                    if (e.Button != MouseButtons.Left || !target.Enabled) return;
                    PressedUpperHalf = e.Y < b.Height / 2;
                    OnEditorButtonPressed(target);
                };
                b.Click += (s, e) => { if (target.Enabled) OnEditorButtonClick(target); };
                buttonControls.Add(b);
                Controls.Add(b);
            }
            ResumeLayout();
        }

        protected virtual void OnEditorButtonPressed(EditorButton button)
        {
            if (Properties.ReadOnly) return;
            ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(button));
            Properties.RaiseButtonPressed(this, button);
            foreach (EditorButtonControl c in buttonControls) c.Invalidate();
        }

        protected virtual void OnEditorButtonClick(EditorButton button)
        {
            if (Properties.ReadOnly) return;
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
            Properties.RaiseButtonClick(this, button);
        }
    }

    /// <summary>One button inside a button editor, drawn with the glyph of its kind.</summary>
    internal class EditorButtonControl : Control
    {
        readonly EditorButton button;
        readonly bool spin;

        public EditorButtonControl(EditorButton button, bool spin)
        {
            this.button = button;
            this.spin = spin;
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Default;
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            ControlPaint.DrawButton(e.Graphics, r, button.Enabled ? ButtonState.Normal : ButtonState.Inactive);
            Color fore = button.Appearance.Options.UseForeColor ? button.Appearance.ForeColor : button.Enabled ? SystemColors.ControlText : SystemColors.GrayText;
            int cx = r.Width / 2, cy = r.Height / 2;
            using (Brush brush = new SolidBrush(fore))
            using (Pen pen = new Pen(fore))
            {
                ButtonPredefines kind = button.Kind;
                if (spin && kind != ButtonPredefines.SpinUp && kind != ButtonPredefines.SpinDown)
                {
                    e.Graphics.FillPolygon(brush, new[] { new Point(cx - 3, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy - 6) });
                    e.Graphics.FillPolygon(brush, new[] { new Point(cx - 3, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy + 6) });
                    return;
                }
                switch (kind)
                {
                    case ButtonPredefines.Combo: case ButtonPredefines.Down: case ButtonPredefines.DropDown: case ButtonPredefines.SpinDown:
                        e.Graphics.FillPolygon(brush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 5, cy - 2), new Point(cx, cy + 3) });
                        break;
                    case ButtonPredefines.Up: case ButtonPredefines.SpinUp:
                        e.Graphics.FillPolygon(brush, new[] { new Point(cx - 4, cy + 2), new Point(cx + 5, cy + 2), new Point(cx, cy - 3) });
                        break;
                    case ButtonPredefines.Plus:
                        e.Graphics.DrawLine(pen, cx - 4, cy, cx + 4, cy);
                        e.Graphics.DrawLine(pen, cx, cy - 4, cx, cy + 4);
                        break;
                    case ButtonPredefines.Minus:
                        e.Graphics.DrawLine(pen, cx - 4, cy, cx + 4, cy);
                        break;
                    default:
                        if (button.Image != null) e.Graphics.DrawImage(button.Image, cx - button.Image.Width / 2, cy - button.Image.Height / 2);
                        else TextRenderer.DrawText(e.Graphics, button.GetDisplayText(), Font, r, fore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        break;
                }
            }
        }
    }

    /// <summary>A button editor that opens a drop-down below itself.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        ToolStripDropDown dropDown;

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupBase(); }
        public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)base.Properties; } }

        public event CancelEventHandler QueryPopUp;

        bool IsPopupOpen { get { return dropDown != null && dropDown.Visible; } }

        /// <summary>The control the drop-down shows; null shows nothing.</summary>
        protected virtual Control CreatePopupControl() { return null; }

        /// <summary>Called when the drop-down closes, to take its choice.</summary>
        protected virtual void OnPopupClosed(Control popupControl) { }

        internal void ShowPopup()
        {
            if (Properties.ReadOnly || !Enabled || IsPopupOpen) return;
            CancelEventArgs e = new CancelEventArgs();
            QueryPopUp?.Invoke(this, e);
            if (e.Cancel) return;
            Control content = CreatePopupControl();
            if (content == null) return;
            Size min = Properties.PopupFormMinSize;
            content.Size = new Size(Math.Max(Math.Max(Width, min.Width), content.Width), Math.Max(min.Height, content.Height));
            ToolStripControlHost host = new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size };
            ToolStripDropDown closed = dropDown;
            dropDown = new ToolStripDropDown { Padding = Padding.Empty, DropShadowEnabled = Properties.ShowPopupShadow };
            dropDown.Items.Add(host);
            dropDown.Closed += (s, args) => OnPopupClosed(content);
            dropDown.Show(this, new Point(0, Height));
            // Mono's message loop keeps using a drop-down after it closes (its keyboard capture) until another one
            // opens: the one that closed before is disposed only now.
            if (closed != null) closed.Dispose();
            content.Focus();
        }

        internal void ClosePopup()
        {
            if (IsPopupOpen) dropDown.Close(ToolStripDropDownCloseReason.CloseCalled);
        }

        protected override void OnEditorButtonClick(EditorButton button)
        {
            base.OnEditorButtonClick(button);
            if (button.Kind != ButtonPredefines.Plus && button.Kind != ButtonPredefines.Minus && button.Kind != ButtonPredefines.Glyph) ShowPopup();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)))
            {
                ShowPopup();
                e.Handled = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && ((TextBoxBase)this).ReadOnly && !Properties.ReadOnly) ShowPopup();
        }
    }

    /// <summary>An editor that picks one row of a data source: EditValue is its ValueMember, the text its DisplayMember.</summary>
    public class LookUpEdit : PopupBaseEdit
    {
        public LookUpEdit()
        {
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemLookUpEdit(); }
        public new RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)base.Properties; } }

        protected override object ParseText(string text, out bool ok)
        {
            // The text only shows the chosen row; typing does not change the value.
            ok = false;
            return null;
        }

        /// <summary>The data source row of the current value, or null.</summary>
        public object GetSelectedDataRow() { return Properties.GetDataSourceRowByKeyValue(EditValue); }

        /// <summary>The position of the current value's row in the data source; setting it selects that row.</summary>
        public int ItemIndex
        {
            get
            {
                IList rows = Properties.GetRows();
                object row = GetSelectedDataRow();
                return rows == null || row == null ? -1 : rows.IndexOf(row);
            }
            set
            {
                IList rows = Properties.GetRows();
                if (rows == null || value < 0 || value >= rows.Count) EditValue = null;
                else EditValue = Properties.GetKeyValue(rows[value]);
            }
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            ((TextBoxBase)this).ReadOnly = true;
            BackColor = Properties.ReadOnly ? SystemColors.Control : SystemColors.Window;
            if (Properties.Appearance.Options.UseBackColor) BackColor = Properties.Appearance.BackColor;
        }

        protected override Control CreatePopupControl()
        {
            IList rows = Properties.GetRows();
            if (rows == null) return null;
            ListView list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, GridLines = Properties.ShowLines, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            list.HeaderStyle = Properties.ShowHeader ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
            System.Collections.Generic.List<LookUpColumnInfo> columns = new System.Collections.Generic.List<LookUpColumnInfo>();
            foreach (LookUpColumnInfo c in Properties.Columns) if (c.Visible) columns.Add(c);
            if (columns.Count == 0)
            {
                string field = Properties.DisplayMember.Length > 0 ? Properties.DisplayMember : Properties.ValueMember;
                columns.Add(new LookUpColumnInfo(field, field));
            }
            foreach (LookUpColumnInfo c in columns) list.Columns.Add(c.Caption ?? c.FieldName, -2);
            object current = GetSelectedDataRow();
            foreach (object row in rows)
            {
                string[] texts = new string[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    object v = RepositoryItemLookUpEdit.GetFieldValue(row, columns[i].FieldName);
                    texts[i] = columns[i].FormatType == FormatType.None || string.IsNullOrEmpty(columns[i].FormatString)
                        ? Convert.ToString(v) : string.Format("{0:" + columns[i].FormatString + "}", v);
                }
                ListViewItem item = new ListViewItem(texts) { Tag = row };
                list.Items.Add(item);
                if (row == current) { item.Selected = true; item.Focused = true; }
            }
            list.AutoResizeColumns(Properties.ShowHeader ? ColumnHeaderAutoResizeStyle.HeaderSize : ColumnHeaderAutoResizeStyle.ColumnContent);
            int rowHeight = list.Items.Count > 0 ? list.GetItemRect(0).Height : 18;
            int visibleRows = Math.Max(1, Math.Min(rows.Count, Properties.DropDownRows > 0 ? Properties.DropDownRows : 7));
            list.Size = new Size(Math.Max(Width, Properties.PopupWidth), rowHeight * visibleRows + (Properties.ShowHeader ? rowHeight + 6 : 6));
            EventHandler choose = (s, e) => { if (list.SelectedItems.Count > 0) { list.Tag = list.SelectedItems[0].Tag; ClosePopup(); } };
            list.ItemActivate += choose;
            list.Click += choose;
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) ClosePopup(); };
            return list;
        }

        protected override void OnPopupClosed(Control popupControl)
        {
            object row = popupControl.Tag;
            if (row != null) EditValue = Properties.GetKeyValue(row);
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Properties.ReadOnly) return;
            IList rows = Properties.GetRows();
            if (rows == null || rows.Count == 0) return;
            int index = ItemIndex;
            if (e.KeyCode == Keys.Down && !e.Alt) { ItemIndex = Math.Min(rows.Count - 1, index + 1); e.Handled = true; }
            else if (e.KeyCode == Keys.Up && !e.Alt) { ItemIndex = Math.Max(0, index - 1); e.Handled = true; }
            else if ((e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) && Properties.AllowNullInput != DefaultBoolean.False) { EditValue = null; e.Handled = true; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || Properties.ReadOnly || char.IsControl(e.KeyChar)) return;
            // Typing a letter selects the next row whose text starts with it.
            IList rows = Properties.GetRows();
            if (rows == null) return;
            int start = ItemIndex;
            for (int n = 1; n <= rows.Count; n++)
            {
                int i = (start + n) % rows.Count;
                if (Properties.GetRowText(rows[i]).StartsWith(e.KeyChar.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    ItemIndex = i;
                    break;
                }
            }
            e.Handled = true;
        }
    }

    /// <summary>A date editor with a calendar drop-down; EditValue is a DateTime or null.</summary>
    public class DateEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemDateEdit(); }
        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

        /// <summary>The value as a date; DateTime.MinValue while there is none.</summary>
        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override object ParseText(string text, out bool ok)
        {
            ok = true;
            if (text.Trim().Length == 0) return null;
            DateTime d;
            ok = Properties.Mask.TryParseDateTime(text, out d);
            return ok ? (object)d : null;
        }

        /// <summary>A half-typed date is taken when the editor is left.</summary>
        protected override bool ParseWhileTyping { get { return false; } }

        protected override Control CreatePopupControl()
        {
            MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1 };
            if (EditValue is DateTime) calendar.SetDate((DateTime)EditValue);
            calendar.DateSelected += (s, e) => { calendar.Tag = e.Start; ClosePopup(); };
            calendar.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { calendar.Tag = calendar.SelectionStart; ClosePopup(); } };
            calendar.Size = calendar.PreferredSize;
            return calendar;
        }

        protected override void OnPopupClosed(Control popupControl)
        {
            if (popupControl.Tag is DateTime)
            {
                DateTime day = (DateTime)popupControl.Tag;
                DateTime time = EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue;
                EditValue = day.Date + time.TimeOfDay;
            }
            Focus();
        }
    }

    /// <summary>A time editor with spin buttons; EditValue is a DateTime whose time of day counts.</summary>
    public class TimeEdit : ButtonEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTimeEdit(); }
        public new RepositoryItemTimeEdit Properties { get { return (RepositoryItemTimeEdit)base.Properties; } }

        public DateTime Time
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : EditValue is TimeSpan ? DateTime.MinValue + (TimeSpan)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override object ParseText(string text, out bool ok)
        {
            ok = true;
            if (text.Trim().Length == 0) return null;
            DateTime d;
            ok = Properties.Mask.TryParseDateTime(text, out d);
            if (!ok) return null;
            DateTime day = EditValue is DateTime ? ((DateTime)EditValue).Date : DateTime.MinValue.Date;
            return day + d.TimeOfDay;
        }

        protected override bool ParseWhileTyping { get { return false; } }

        internal override bool IsSpinButton(EditorButton button) { return button.Kind != ButtonPredefines.Plus && button.Kind != ButtonPredefines.Minus && button.Kind != ButtonPredefines.Glyph; }

        protected override void OnEditorButtonPressed(EditorButton button)
        {
            base.OnEditorButtonPressed(button);
            if (!IsSpinButton(button)) return;
            bool up = button.Kind == ButtonPredefines.SpinUp || (button.Kind != ButtonPredefines.SpinDown && PressedUpperHalf);
            Spin(up ? 1 : -1);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            if (e.KeyCode == Keys.Up) { Spin(1); e.Handled = true; }
            else if (e.KeyCode == Keys.Down) { Spin(-1); e.Handled = true; }
        }

        /// <summary>Moves the hour or the minute (whichever the caret is in) by one step.</summary>
        void Spin(int direction)
        {
            if (Properties.ReadOnly) return;
            DateTime t = Time;
            string text = base.Text;
            int colon = text.IndexOf(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, StringComparison.Ordinal);
            bool hour = colon >= 0 && SelectionStart <= colon;
            int caret = SelectionStart;
            EditValue = hour ? t.AddHours(direction) : t.AddMinutes(direction);
            SelectionStart = Math.Min(caret, base.Text.Length);
        }
    }

    /// <summary>A number editor with spin buttons; EditValue and Value are decimals.</summary>
    public class SpinEdit : ButtonEdit
    {
        public SpinEdit() { EditValue = 0m; }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }
        public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }

        public decimal Value
        {
            get
            {
                object v = EditValue;
                if (v == null || v is DBNull) return 0m;
                try { return Convert.ToDecimal(v, CultureInfo.CurrentCulture); }
                catch (FormatException) { return 0m; }
            }
            set { EditValue = Properties.Clamp(value); }
        }

        protected override object ParseText(string text, out bool ok)
        {
            ok = true;
            if (text.Trim().Length == 0) return 0m;
            decimal d;
            ok = decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out d) && Properties.Mask.IsAcceptablePartial(text);
            return ok ? (object)Properties.Clamp(d) : null;
        }

        internal override bool IsSpinButton(EditorButton button) { return button.Kind != ButtonPredefines.Plus && button.Kind != ButtonPredefines.Minus && button.Kind != ButtonPredefines.Glyph; }

        protected override void OnEditorButtonPressed(EditorButton button)
        {
            base.OnEditorButtonPressed(button);
            if (Properties.ReadOnly || !IsSpinButton(button)) return;
            bool up = button.Kind == ButtonPredefines.SpinUp || (button.Kind != ButtonPredefines.SpinDown && PressedUpperHalf);
            Value = Value + (up ? Properties.Increment : -Properties.Increment);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Properties.ReadOnly) return;
            if (e.KeyCode == Keys.Up) { Value = Value + Properties.Increment; e.Handled = true; }
            else if (e.KeyCode == Keys.Down) { Value = Value - Properties.Increment; e.Handled = true; }
        }
    }
}
