// Stand-in for DevExpress.XtraEditors.Controls (DevExpress 19.1): no registry serves DevExpress and
// Mono has none. The editors' buttons, lookup columns, radio items and event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, Plus, Minus, Delete, OK, Undo, Redo, Search, Clear, DropDown }
    public enum BestFitMode { None, BestFit, BestFitResizePopup }
    public enum CheckStyles { Standard, Radio, Check, UserDefined1, UserDefined2, UserDefined3, UserDefined4, Style1, Style2 }
    public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze, StretchHorizontal, StretchVertical }
    public enum PictureStoreMode { Default, Image, ByteArray }
    public enum ProgressViewStyle { Broken, Solid }
    public enum ProgressKind { Horizontal, Vertical }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PopupBorderStyles { Default, NoBorder, Simple, Flat, Style3D }

    /// <summary>A button shown inside a button editor.</summary>
    public class EditorButton
    {
        ButtonPredefines kind;
        bool visible = true, enabled = true, isLeft;
        string caption = string.Empty;

        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { this.kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) : this(kind) { this.caption = caption ?? string.Empty; }

        internal event EventHandler Changed;
        void OnChanged() { IsDefault = false; Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>Whether this is the button the editor made itself and nobody has changed; buttons added later replace it.</summary>
        internal bool IsDefault { get; set; }

        public ButtonPredefines Kind { get { return kind; } set { kind = value; OnChanged(); } }
        public string Caption { get { return caption; } set { caption = value ?? string.Empty; OnChanged(); } }
        public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
        public bool IsLeft { get { return isLeft; } set { isLeft = value; OnChanged(); } }
        public Image Image { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public int Width { get; set; } = -1;
        public object Tag { get; set; }
        public int Index { get { return Collection == null ? -1 : Collection.IndexOf(this); } }
        internal EditorButtonCollection Collection { get; set; }

        /// <summary>The text the stand-in's button face shows for this kind of button.</summary>
        internal string GetDisplayText()
        {
            if (kind == ButtonPredefines.Glyph) return caption;
            switch (kind)
            {
                case ButtonPredefines.Combo: case ButtonPredefines.Down: case ButtonPredefines.DropDown: case ButtonPredefines.SpinDown: return "\u25BE";
                case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "\u25B4";
                case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "<";
                case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return ">";
                case ButtonPredefines.Plus: return "+";
                case ButtonPredefines.Minus: return "\u2212";
                case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "\u00D7";
                case ButtonPredefines.OK: return "\u2713";
                case ButtonPredefines.Search: return "?";
                default: return "\u2026";
            }
        }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public event EventHandler CollectionChanged;
        void OnChanged(object sender, EventArgs e) { CollectionChanged?.Invoke(this, EventArgs.Empty); }

        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) Add(b); }

        protected override void InsertItem(int index, EditorButton item)
        {
            // Buttons given to an editor (as the designer does) take the place of its own default button.
            if (Count > 0 && this.All(b => b.IsDefault)) { ClearItems(); index = 0; }
            base.InsertItem(index, item);
            item.Collection = this;
            item.Changed += OnChanged;
            OnChanged(this, EventArgs.Empty);
        }
        protected override void RemoveItem(int index)
        {
            this[index].Changed -= OnChanged;
            this[index].Collection = null;
            base.RemoveItem(index);
            OnChanged(this, EventArgs.Empty);
        }
        protected override void ClearItems()
        {
            foreach (EditorButton b in this) { b.Changed -= OnChanged; b.Collection = null; }
            base.ClearItems();
            OnChanged(this, EventArgs.Empty);
        }
        protected override void SetItem(int index, EditorButton item)
        {
            this[index].Changed -= OnChanged;
            base.SetItem(index, item);
            item.Collection = this;
            item.Changed += OnChanged;
            OnChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>A column of a lookup editor's drop-down list.</summary>
    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() : this(string.Empty) { }
        public LookUpColumnInfo(string fieldName) : this(fieldName, fieldName) { }
        public LookUpColumnInfo(string fieldName, string caption) : this(fieldName, caption, 20) { }
        public LookUpColumnInfo(string fieldName, int width) : this(fieldName, fieldName, width) { }
        public LookUpColumnInfo(string fieldName, string caption, int width) : this(fieldName, caption, width, FormatType.None, string.Empty, true, HorzAlignment.Default) { }
        public LookUpColumnInfo(string fieldName, int width, string caption) : this(fieldName, caption, width) { }
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible, HorzAlignment alignment)
        {
            FieldName = fieldName;
            Caption = caption;
            Width = width;
            FormatType = formatType;
            FormatString = formatString;
            Visible = visible;
            Alignment = alignment;
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }
        public bool Visible { get; set; }
        public HorzAlignment Alignment { get; set; }
        public Data.ColumnSortOrder SortOrder { get; set; }
    }

    public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
    {
        /// <summary>Adds the column and returns its index.</summary>
        public new int Add(LookUpColumnInfo column) { base.Add(column); return Count - 1; }
        public void AddRange(LookUpColumnInfo[] columns) { foreach (LookUpColumnInfo c in columns) Add(c); }
        public LookUpColumnInfo this[string fieldName]
        {
            get { foreach (LookUpColumnInfo c in this) if (c.FieldName == fieldName) return c; return null; }
        }
        public LookUpColumnInfo Add(string fieldName) { LookUpColumnInfo c = new LookUpColumnInfo(fieldName); Add(c); return c; }
        public LookUpColumnInfo Add(string fieldName, string caption) { LookUpColumnInfo c = new LookUpColumnInfo(fieldName, caption); Add(c); return c; }
    }

    /// <summary>One choice of a radio group: the value it stands for and its caption.</summary>
    public class RadioGroupItem
    {
        public RadioGroupItem() : this(null, string.Empty) { }
        public RadioGroupItem(object value, string description) : this(value, description, true) { }
        public RadioGroupItem(object value, string description, bool enabled) { Value = value; Description = description; Enabled = enabled; }

        public object Value { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Description; }
    }

    public class RadioGroupItemCollection : Collection<RadioGroupItem>
    {
        public event EventHandler CollectionChanged;
        public void AddRange(RadioGroupItem[] items) { foreach (RadioGroupItem i in items) Add(i); }
        internal int GetItemIndexByValue(object value)
        {
            for (int i = 0; i < Count; i++) if (Equals(this[i].Value, value)) return i;
            return -1;
        }
        void OnChanged() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void InsertItem(int index, RadioGroupItem item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        protected override void SetItem(int index, RadioGroupItem item) { base.SetItem(index, item); OnChanged(); }
    }

    /// <summary>The items of a combo box editor.</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        public event EventHandler CollectionChanged;
        public void AddRange(object[] items) { foreach (object i in items) Add(i); }
        public void AddRange(ICollection items) { foreach (object i in items) Add(i); }
        public void BeginUpdate() { }
        public void EndUpdate() { OnChanged(); }
        void OnChanged() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); OnChanged(); }
    }

    /// <summary>An item of a list box: the value it stands for.</summary>
    public class ListBoxItem
    {
        public ListBoxItem() { }
        public ListBoxItem(object value) { Value = value; }
        public object Value { get; set; }
        public override string ToString() { return Convert.ToString(Value); }
    }

    /// <summary>An item of a checked list box; changing its CheckState ticks its box.</summary>
    public class CheckedListBoxItem : ListBoxItem
    {
        System.Windows.Forms.CheckState checkState;

        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value) : base(value) { }
        public CheckedListBoxItem(object value, bool isChecked) : this(value) { checkState = isChecked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked; }
        public CheckedListBoxItem(object value, string description) : this(value) { Description = description; }
        public CheckedListBoxItem(object value, string description, System.Windows.Forms.CheckState checkState) : this(value, description) { this.checkState = checkState; }

        internal CheckedListBoxControl Owner { get; set; }
        internal bool Syncing { get; private set; }

        public string Description { get; set; }
        public bool Enabled { get; set; } = true;

        public System.Windows.Forms.CheckState CheckState
        {
            get { return checkState; }
            set
            {
                checkState = value;
                if (Owner == null) return;
                int index = ((System.Windows.Forms.CheckedListBox)Owner).Items.IndexOf(this);
                if (index < 0) return;
                Syncing = true;
                try { Owner.SetItemCheckState(index, value); }
                finally { Syncing = false; }
            }
        }

        internal void SetState(System.Windows.Forms.CheckState state) { checkState = state; }

        public override string ToString() { return Description ?? Convert.ToString(Value); }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);
    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, System.Windows.Forms.CheckState state) { Index = index; State = state; }
        public int Index { get; private set; }
        public System.Windows.Forms.CheckState State { get; private set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);
    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; private set; }
        public object NewValue { get; set; }
    }
}
