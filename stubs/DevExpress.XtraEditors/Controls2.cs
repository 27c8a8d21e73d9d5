// Stand-in for the DevExpress.XtraEditors buttons, labels, check editors, panels and forms
// (DevExpress 19.1): no registry serves DevExpress and Mono has none. Each is the Windows Forms
// control closest to it (SimpleButton a Button, LabelControl a Label, CheckEdit a CheckBox ...),
// with the DevExpress settings (Appearance, Properties, LookAndFeel) applied to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum SplitCollapsePanel { None, Panel1, Panel2 }

    /// <summary>A push button.</summary>
    public class SimpleButton : Button
    {
        ImageLocation imageLocation;
        ToolTipController toolTipController;

        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => ApplyAppearance();
            LookAndFeel = new UserLookAndFeel(this);
        }

        public new AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public string ToolTip { get { return toolTip; } set { toolTip = value; ToolTipController.DefaultController.SetToolTip(this, value); } }
        string toolTip;

        /// <summary>The size that fits the button's text and image.</summary>
        public Size CalcBestSize() { return GetPreferredSize(Size.Empty); }
        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }

        /// <summary>Where the image sits; MiddleCenter shows the image alone over the text.</summary>
        public ImageLocation ImageLocation
        {
            get { return imageLocation; }
            set
            {
                imageLocation = value;
                switch (value)
                {
                    case ImageLocation.MiddleCenter: ImageAlign = ContentAlignment.MiddleCenter; TextImageRelation = TextImageRelation.Overlay; break;
                    case ImageLocation.TopCenter: ImageAlign = ContentAlignment.TopCenter; TextImageRelation = TextImageRelation.ImageAboveText; break;
                    case ImageLocation.BottomCenter: ImageAlign = ContentAlignment.BottomCenter; TextImageRelation = TextImageRelation.TextAboveImage; break;
                    case ImageLocation.MiddleRight: ImageAlign = ContentAlignment.MiddleRight; TextImageRelation = TextImageRelation.TextBeforeImage; break;
                    default: ImageAlign = ContentAlignment.MiddleLeft; TextImageRelation = TextImageRelation.ImageBeforeText; break;
                }
            }
        }

        void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            if (Appearance.Options.UseImage && Appearance.Image != null) Image = Appearance.Image;
            if (Appearance.Options.UseTextOptions && Appearance.TextOptions.HAlignment != HorzAlignment.Default) TextAlign = Appearance.TextOptions.ToContentAlignment();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ToolTipController = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>A button that stays down while checked.</summary>
    public class CheckButton : CheckBox
    {
        public CheckButton()
        {
            base.Appearance = System.Windows.Forms.Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
            LookAndFeel = new UserLookAndFeel(this);
        }

        public new AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public int GroupIndex { get; set; } = -1;
    }

    /// <summary>A text label.</summary>
    public class LabelControl : Label
    {
        LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
        ToolTipController toolTipController;
        BorderStyles borderStyle;

        public LabelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => ApplyAppearance();
            LookAndFeel = new UserLookAndFeel(this);
            base.AutoSize = true;
        }

        public new AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public string ToolTip { get { return toolTip; } set { toolTip = value; ToolTipController.DefaultController.SetToolTip(this, value); } }
        string toolTip;
        public ToolTipIconType ToolTipIconType { get; set; }
        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder || value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        /// <summary>None keeps the size; Horizontal grows the width to the text; Vertical wraps the text and grows the height.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set { autoSizeMode = value; base.AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; FitHeight(); }
        }

        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; if (!value && autoSizeMode != LabelAutoSizeMode.Vertical) autoSizeMode = LabelAutoSizeMode.None; }
        }

        void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            if (Appearance.Options.UseTextOptions) TextAlign = Appearance.TextOptions.ToContentAlignment();
            FitHeight();
        }

        void FitHeight()
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0) return;
            Size s = TextRenderer.MeasureText(Text ?? string.Empty, Font, new Size(Width - Padding.Horizontal, int.MaxValue), TextFormatFlags.WordBreak);
            int h = s.Height + Padding.Vertical + (base.BorderStyle == System.Windows.Forms.BorderStyle.None ? 0 : 2);
            if (Height != h) Height = h;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ToolTipController = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>A check box whose settings live in Properties; EditValue follows the check state.</summary>
    public class CheckEdit : CheckBox, IEditValueHost
    {
        readonly RepositoryItemCheckEdit properties = new RepositoryItemCheckEdit();
        bool applying;

        public CheckEdit()
        {
            properties.PropertiesChanged += (s, e) => ApplyProperties();
            properties.Appearance.BindTo(this);
            ApplyProperties();
        }

        public RepositoryItemCheckEdit Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }
        public bool AutoSizeInLayoutControl { get; set; }
        public IStyleController StyleController { get; set; }
        public object OldEditValue { get; private set; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return properties.GetValueByCheckState(CheckState); }
            set { CheckState = properties.GetCheckState(value); }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; if (!applying) properties.Caption = value; }
        }

        void ApplyProperties()
        {
            applying = true;
            try
            {
                if (!string.IsNullOrEmpty(properties.Caption) || base.Text.Length == 0) base.Text = properties.Caption;
                ThreeState = properties.AllowGrayed;
                AutoCheck = !properties.ReadOnly;
                if (properties.ContextMenuStrip != null) ContextMenuStrip = properties.ContextMenuStrip;
            }
            finally { applying = false; }
        }

        /// <summary>Caption set through Properties after construction.</summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (!applying && properties.Caption != base.Text && properties.Caption.Length > 0) { applying = true; base.Text = properties.Caption; applying = false; }
            base.OnPaint(pevent);
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            object value = EditValue;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this);
            properties.RaiseCheckedChanged(this);
            OldEditValue = value;
        }
    }

    /// <summary>A set of option buttons built from Properties.Items; EditValue is the chosen item's Value.</summary>
    public class RadioGroup : Panel, IEditValueHost
    {
        readonly RepositoryItemRadioGroup properties = new RepositoryItemRadioGroup();
        readonly List<RadioButton> buttons = new List<RadioButton>();
        int selectedIndex = -1;
        object pendingValue;

        public RadioGroup()
        {
            properties.PropertiesChanged += (s, e) => BuildButtons();
            properties.Items.CollectionChanged += (s, e) => BuildButtons();
            properties.Appearance.BindTo(this);
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public RepositoryItemRadioGroup Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }
        public object OldEditValue { get; private set; }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler EditValueChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= properties.Items.Count) value = -1;
                if (value == selectedIndex) return;
                OldEditValue = EditValue;
                selectedIndex = value;
                for (int i = 0; i < buttons.Count; i++) buttons[i].Checked = i == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                properties.RaiseEditValueChanged(this);
            }
        }

        public object EditValue
        {
            get { return selectedIndex >= 0 && selectedIndex < properties.Items.Count ? properties.Items[selectedIndex].Value : pendingValue; }
            set
            {
                int i = IndexOfValue(value);
                pendingValue = i < 0 ? value : null;
                SelectedIndex = i;
            }
        }

        int IndexOfValue(object value)
        {
            for (int i = 0; i < properties.Items.Count; i++)
            {
                object v = properties.Items[i].Value;
                if (Equals(v, value) || (v != null && value != null && v.ToString() == value.ToString())) return i;
            }
            return -1;
        }

        void BuildButtons()
        {
            SuspendLayout();
            foreach (RadioButton b in buttons) { Controls.Remove(b); b.Dispose(); }
            buttons.Clear();
            base.BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            for (int i = 0; i < properties.Items.Count; i++)
            {
                RadioGroupItem item = properties.Items[i];
                RadioButton b = new RadioButton { Text = item.Description, Enabled = item.Enabled && !properties.ReadOnly, AutoSize = false, Tag = i, AutoCheck = false };
                b.Click += (s, e) => { if (!properties.ReadOnly) SelectedIndex = (int)((RadioButton)s).Tag; };
                buttons.Add(b);
                Controls.Add(b);
            }
            if (pendingValue != null && IndexOfValue(pendingValue) >= 0) { object v = pendingValue; pendingValue = null; SelectedIndex = IndexOfValue(v); }
            for (int i = 0; i < buttons.Count; i++) buttons[i].Checked = i == selectedIndex;
            LayoutButtons();
            ResumeLayout();
        }

        /// <summary>Items go in one row when the group is too low for a column, else in one column.</summary>
        void LayoutButtons()
        {
            if (buttons.Count == 0) return;
            Rectangle r = DisplayRectangle;
            int columns = r.Height < buttons.Count * 22 ? buttons.Count : 1;
            int rows = (buttons.Count + columns - 1) / columns;
            int w = Math.Max(1, r.Width / columns), h = Math.Max(1, r.Height / rows);
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Bounds = new Rectangle(r.X + (i % columns) * w + 2, r.Y + (i / columns) * h, w - 4, Math.Min(h, Math.Max(20, h)));
        }

        protected override void OnLayout(LayoutEventArgs levent) { base.OnLayout(levent); LayoutButtons(); }

        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); }
    }

    /// <summary>A picture box whose value is its image.</summary>
    public class PictureEdit : PictureBox, IEditValueHost
    {
        readonly RepositoryItemPictureEdit properties = new RepositoryItemPictureEdit();
        object editValue;

        public PictureEdit()
        {
            properties.PropertiesChanged += (s, e) => ApplyProperties();
            properties.Appearance.BindTo(this);
            ApplyProperties();
        }

        public RepositoryItemPictureEdit Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }
        public IStyleController StyleController { get; set; }
        public IDXMenuManager MenuManager { get; set; }
        public object OldEditValue { get; private set; }
        public string ToolTip { get { return toolTip; } set { toolTip = value; ToolTipController.DefaultController.SetToolTip(this, value); } }
        string toolTip;

        public new BorderStyles BorderStyle { get { return properties.BorderStyle; } set { properties.BorderStyle = value; ApplyProperties(); } }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(value, editValue)) return;
                OldEditValue = editValue;
                editValue = value;
                base.Image = RepositoryItemPictureEdit.GetImage(value);
                ApplyProperties();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                properties.RaiseEditValueChanged(this);
            }
        }

        public new Image Image
        {
            get { return base.Image; }
            set { EditValue = value; }
        }

        void ApplyProperties()
        {
            Image image = base.Image;
            switch (properties.SizeMode)
            {
                case PictureSizeMode.Stretch: SizeMode = PictureBoxSizeMode.StretchImage; break;
                case PictureSizeMode.Zoom: SizeMode = PictureBoxSizeMode.Zoom; break;
                case PictureSizeMode.Squeeze:
                    SizeMode = image != null && (image.Width > ClientSize.Width || image.Height > ClientSize.Height) ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.CenterImage;
                    break;
                default: SizeMode = PictureBoxSizeMode.Normal; break;
            }
            base.BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            if (properties.ContextMenuStrip != null) ContextMenuStrip = properties.ContextMenuStrip;
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (properties.SizeMode == PictureSizeMode.Squeeze) ApplyProperties(); }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (base.Image == null && !string.IsNullOrEmpty(properties.NullText))
                TextRenderer.DrawText(pe.Graphics, properties.NullText, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }

    /// <summary>Something that gives editors their context menus; editors accept it and use their own.</summary>
    public interface IDXMenuManager { }

    /// <summary>A progress bar; Position and EditValue are its value.</summary>
    public class ProgressBarControl : ProgressBar, IEditValueHost
    {
        readonly RepositoryItemProgressBar properties = new RepositoryItemProgressBar();

        public ProgressBarControl()
        {
            properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemProgressBar Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }

        public event EventHandler EditValueChanged;

        void ApplyProperties()
        {
            int max = Math.Max(properties.Minimum, properties.Maximum);
            if (Maximum != max || Minimum != properties.Minimum)
            {
                base.Value = Math.Max(properties.Minimum, Math.Min(max, base.Value));
                Minimum = properties.Minimum;
                Maximum = max;
            }
            Step = properties.Step;
            Style = ProgressBarStyle.Continuous;
        }

        public int Position
        {
            get { ApplyProperties(); return base.Value; }
            set
            {
                ApplyProperties();
                int v = Math.Max(Minimum, Math.Min(Maximum, value));
                if (v == base.Value) return;
                base.Value = v;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object EditValue
        {
            get { return Position; }
            set { Position = properties.GetPosition(value); }
        }

    }

    /// <summary>A track bar; EditValue is its value.</summary>
    public class TrackBarControl : TrackBar, IEditValueHost
    {
        readonly RepositoryItemTrackBar properties;

        public TrackBarControl()
        {
            properties = CreateProperties();
            properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
            // The base event, not OnValueChanged, so that it works whichever way the track bar raises it.
            ValueChanged += (s, e) =>
            {
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                properties.RaiseEditValueChanged(this);
                properties.RaiseValueChanged(this);
            };
        }

        internal virtual RepositoryItemTrackBar CreateProperties() { return new RepositoryItemTrackBar(); }
        public RepositoryItemTrackBar Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return properties.LookAndFeel; } }

        public event EventHandler EditValueChanged;

        void ApplyProperties()
        {
            Minimum = properties.Minimum;
            Maximum = Math.Max(properties.Minimum, properties.Maximum);
        }

        public object EditValue
        {
            get { return Value; }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(value))); }
        }

    }

    /// <summary>A zoom track bar.</summary>
    public class ZoomTrackBarControl : TrackBarControl
    {
        internal override RepositoryItemTrackBar CreateProperties() { return new RepositoryItemZoomTrackBar(); }
        public new RepositoryItemZoomTrackBar Properties { get { return (RepositoryItemZoomTrackBar)base.Properties; } }
    }

    /// <summary>A panel with a DevExpress border style and appearance.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles borderStyle;

        public PanelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
            LookAndFeel = new UserLookAndFeel(this);
            BorderStyle = BorderStyles.Default;
        }

        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A group box with a caption that can be hidden.</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        bool showCaption = true;
        string text = string.Empty;

        public GroupControl()
        {
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
            AppearanceCaption = new AppearanceObject();
            LookAndFeel = new UserLookAndFeel(this);
        }

        public AppearanceObject Appearance { get; private set; }
        public AppearanceObject AppearanceCaption { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public BorderStyles BorderStyle { get; set; }

        public bool ShowCaption
        {
            get { return showCaption; }
            set { showCaption = value; base.Text = value ? text : string.Empty; }
        }

        public override string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; base.Text = showCaption ? text : string.Empty; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public delegate void SplitGroupPanelCollapsingEventHandler(object sender, SplitGroupPanelCollapsingEventArgs e);
    public class SplitGroupPanelCollapsingEventArgs : CancelEventArgs
    {
        public SplitGroupPanelCollapsingEventArgs(bool collapsed) { Collapsed = collapsed; }
        public bool Collapsed { get; private set; }
    }

    /// <summary>One side of a SplitContainerControl, filling the SplitterPanel.</summary>
    public class SplitGroupPanel : Panel
    {
        readonly SplitContainerControl owner;
        readonly bool first;

        internal SplitGroupPanel(SplitContainerControl owner, bool first)
        {
            this.owner = owner;
            this.first = first;
            Dock = DockStyle.Fill;
        }

        public new int Width
        {
            get { return base.Width; }
            set { owner.SplitterPosition = first ? value : owner.Width - value - owner.SplitterWidth; }
        }
    }

    /// <summary>Two panels with a splitter; Horizontal puts them side by side.</summary>
    public class SplitContainerControl : SplitContainer
    {
        SplitCollapsePanel collapsePanel;
        BorderStyles borderStyle;

        public SplitContainerControl()
        {
            Appearance = new AppearanceObject();
            LookAndFeel = new UserLookAndFeel(this);
            Orientation = Orientation.Vertical;
            Panel1 = new SplitGroupPanel(this, true);
            Panel2 = new SplitGroupPanel(this, false);
            base.Panel1.Controls.Add(Panel1);
            base.Panel2.Controls.Add(Panel2);
        }

        /// <summary>The panels' contents; unlike a SplitterPanel, their Width can be set (it moves the splitter).</summary>
        public new SplitGroupPanel Panel1 { get; private set; }
        public new SplitGroupPanel Panel2 { get; private set; }

        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public event SplitGroupPanelCollapsingEventHandler SplitGroupPanelCollapsing;

        /// <summary>True: the panels sit side by side; false: one above the other.</summary>
        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        /// <summary>The splitter's distance from the left (or top).</summary>
        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set
            {
                int limit = Horizontal ? Width : Height;
                if (limit > 0 && value >= limit - Panel2MinSize) value = Math.Max(Panel1MinSize, limit - Panel2MinSize - SplitterWidth);
                try { SplitterDistance = Math.Max(Panel1MinSize, value); }
                catch (ArgumentException) { /* the control is still too small for the position */ }
            }
        }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        /// <summary>The panel that SetPanelCollapsed hides.</summary>
        public SplitCollapsePanel CollapsePanel
        {
            get { return collapsePanel; }
            set
            {
                bool collapsed = IsPanelCollapsed;
                if (collapsed) { Panel1Collapsed = false; Panel2Collapsed = false; }
                collapsePanel = value;
                if (collapsed && value != SplitCollapsePanel.None) Collapse(true);
            }
        }

        public bool IsPanelCollapsed { get { return Panel1Collapsed || Panel2Collapsed; } }

        /// <summary>Hides or shows the CollapsePanel, unless a SplitGroupPanelCollapsing handler refuses.</summary>
        public void SetPanelCollapsed(bool collapsed)
        {
            if (collapsePanel == SplitCollapsePanel.None || collapsed == IsPanelCollapsed) return;
            SplitGroupPanelCollapsingEventArgs e = new SplitGroupPanelCollapsingEventArgs(collapsed);
            SplitGroupPanelCollapsing?.Invoke(this, e);
            if (e.Cancel) return;
            Collapse(collapsed);
        }

        void Collapse(bool collapsed)
        {
            if (collapsePanel == SplitCollapsePanel.Panel1) Panel1Collapsed = collapsed;
            else if (collapsePanel == SplitCollapsePanel.Panel2) Panel2Collapsed = collapsed;
        }

        public new void BeginInit() { }
        public new void EndInit() { }
    }

    /// <summary>A form with a DevExpress look and feel.</summary>
    public class XtraForm : Form
    {
        public XtraForm()
        {
            LookAndFeel = new UserLookAndFeel(this);
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
        }

        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    /// <summary>A list box with a DevExpress border and appearance; SortOrder sorts its items.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        BorderStyles borderStyle;
        SortOrder sortOrder;

        public ListBoxControl()
        {
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
            LookAndFeel = new UserLookAndFeel(this);
            IntegralHeight = false;
        }

        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; Sorted = value != SortOrder.None; }
        }
    }

    /// <summary>The items of a checked list box, reachable by position or by value.</summary>
    public class CheckedListBoxItemCollection : IEnumerable
    {
        readonly CheckedListBoxControl owner;
        internal CheckedListBoxItemCollection(CheckedListBoxControl owner) { this.owner = owner; }

        CheckedListBox.ObjectCollection Native { get { return ((CheckedListBox)owner).Items; } }

        public int Count { get { return Native.Count; } }
        public CheckedListBoxItem this[int index] { get { return (CheckedListBoxItem)Native[index]; } }
        public CheckedListBoxItem this[object value]
        {
            get { foreach (CheckedListBoxItem i in Native) if (Equals(i.Value, value)) return i; return null; }
        }

        public int Add(CheckedListBoxItem item)
        {
            item.Owner = owner;
            int index = Native.Add(item);
            owner.SetItemCheckState(index, item.CheckState);
            return index;
        }
        public int Add(object value) { return Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value)); }
        public int Add(object value, string description) { return Add(new CheckedListBoxItem(value, description)); }
        public int Add(object value, bool isChecked) { return Add(new CheckedListBoxItem(value, isChecked)); }
        public void AddRange(CheckedListBoxItem[] items) { foreach (CheckedListBoxItem i in items) Add(i); }
        public void Remove(object item) { Native.Remove(item as CheckedListBoxItem ?? this[item]); }
        public void RemoveAt(int index) { Native.RemoveAt(index); }
        public void Clear() { Native.Clear(); }
        public IEnumerator GetEnumerator() { return new ArrayList(Native).GetEnumerator(); }
    }

    /// <summary>A list of check boxes; each item is a CheckedListBoxItem with a value, a description and a check state.</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        /// <summary>Kept as set: the check boxes' own list selects one item at a time.</summary>
        public new SelectionMode SelectionMode { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
            Appearance = new AppearanceObject();
            Appearance.BindTo(this);
            LookAndFeel = new UserLookAndFeel(this);
            IntegralHeight = false;
        }

        public new CheckedListBoxItemCollection Items { get; private set; }
        public new AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }

        /// <summary>Raised after an item's check state has changed.</summary>
        public new event Controls.ItemCheckEventHandler ItemCheck;

        protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            CheckedListBoxItem item = ice.Index >= 0 && ice.Index < Items.Count ? Items[ice.Index] : null;
            if (item != null && !item.Syncing) item.SetState(ice.NewValue);
            if (ItemCheck != null)
            {
                int index = ice.Index;
                CheckState state = ice.NewValue;
                // The native event comes before the change; the DevExpress one after it.
                if (IsHandleCreated) BeginInvoke(new Action(() => ItemCheck?.Invoke(this, new Controls.ItemCheckEventArgs(index, state))));
                else ItemCheck(this, new Controls.ItemCheckEventArgs(index, state));
            }
        }
    }
}
