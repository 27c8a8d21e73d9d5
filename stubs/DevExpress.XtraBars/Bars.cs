// Stand-in for DevExpress.XtraBars (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// Bar items are commands that any number of links show as Windows Forms tool strip items (in a bar,
// a ribbon group, the application menu or a status bar); clicking a link raises the item's ItemClick.
// A BarManager puts its bars as tool strips into the BarDockControls of its form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    [Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Width = 2, PaintStyle = 4, KeyTip = 8, Glyph = 16 }
    public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText, LargeImagesTextRecent }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);
    public class HighlightedLinkChangedEventArgs : EventArgs
    {
        public HighlightedLinkChangedEventArgs(BarItemLink link) { Link = link; }
        public BarItemLink Link { get; private set; }
    }

    /// <summary>One place where an item is shown.</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; private set; }
        internal bool BeginGroup { get; set; }
        internal int Width { get; set; }
    }

    /// <summary>The links of a bar, ribbon group, menu or status bar; changing them rebuilds what shows them.</summary>
    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        readonly List<BarItemLink> links = new List<BarItemLink>();
        internal event EventHandler Changed;

        public int Count { get { return links.Count; } }
        public BarItemLink this[int index] { get { return links[index]; } }

        public BarItemLink Add(BarItem item) { return Add(item, false); }
        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = new BarItemLink(item, beginGroup);
            links.Add(link);
            Changed?.Invoke(this, EventArgs.Empty);
            return link;
        }


        /// <summary>Tool strip items for the links whose items are visible, with separators before groups.</summary>
        internal IEnumerable<ToolStripItem> CreateToolStripItems(bool large)
        {
            bool any = false;
            foreach (BarItemLink link in links)
            {
                if (link.Item == null || link.Item.Visibility == BarItemVisibility.Never || link.Item.Visibility == BarItemVisibility.OnlyInCustomizing) continue;
                if (link.BeginGroup && any) yield return new ToolStripSeparator();
                ToolStripItem item = link.Item.CreateToolStripItem(link, large);
                if (link.Width > 0) { item.AutoSize = false; item.Width = link.Width; }
                any = true;
                yield return item;
            }
        }

        public IEnumerator<BarItemLink> GetEnumerator() { return links.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return links.GetEnumerator(); }
    }

    /// <summary>A command of bars and ribbons.</summary>
    [ToolboxItem(false)]
    public class BarItem : Component
    {
        readonly List<ToolStripItem> shown = new List<ToolStripItem>();
        string caption = string.Empty, hint = string.Empty;
        bool enabled = true;
        BarItemVisibility visibility = BarItemVisibility.Always;
        Image glyph, largeGlyph;

        public BarItem()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => UpdateShown();
        }

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public BarManager Manager { get; set; }
        public AppearanceObject Appearance { get; private set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public int LargeWidth { get; set; }
        public Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public Font Font { get { return Appearance.Font; } set { Appearance.Font = value; } }

        public string Caption { get { return caption; } set { caption = value ?? string.Empty; UpdateShown(); } }
        public string Hint { get { return hint; } set { hint = value ?? string.Empty; UpdateShown(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; UpdateShown(); } }
        public Image Glyph { get { return glyph; } set { glyph = value; UpdateShown(); } }
        public Image LargeGlyph { get { return largeGlyph; } set { largeGlyph = value; UpdateShown(); } }

        public BarItemVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; UpdateShown(); VisibilityChanged?.Invoke(this, EventArgs.Empty); }
        }

        internal event EventHandler VisibilityChanged;

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemDoubleClick;

        protected internal virtual void OnClick(BarItemLink link)
        {
            if (!enabled) return;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }

        internal void OnDoubleClick(BarItemLink link) { if (enabled) ItemDoubleClick?.Invoke(this, new ItemClickEventArgs(this, link)); }

        /// <summary>A tool strip item that shows this item for one link.</summary>
        internal ToolStripItem CreateToolStripItem(BarItemLink link, bool large)
        {
            ToolStripItem item = CreateToolStripItemCore(link, large);
            item.Tag = link;
            item.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            shown.Add(item);
            item.Disposed += (s, e) => shown.Remove(item);
            item.MouseEnter += (s, e) => Manager?.RaiseHighlightedLinkChanged(link);
            item.MouseLeave += (s, e) => Manager?.RaiseHighlightedLinkChanged(null);
            UpdateToolStripItem(item);
            return item;
        }

        protected virtual ToolStripItem CreateToolStripItemCore(BarItemLink link, bool large)
        {
            ToolStripButton button = new ToolStripButton();
            button.Click += (s, e) => OnClick(link);
            button.DoubleClickEnabled = true;
            button.DoubleClick += (s, e) => OnDoubleClick(link);
            if (large)
            {
                button.TextImageRelation = TextImageRelation.ImageAboveText;
                button.ImageScaling = ToolStripItemImageScaling.None;
            }
            return button;
        }

        /// <summary>Shows the item's current caption, image, state and look on one of its tool strip items.</summary>
        protected virtual void UpdateToolStripItem(ToolStripItem item)
        {
            BarItemLink link = item.Tag as BarItemLink;
            bool large = item is ToolStripButton && ((ToolStripButton)item).TextImageRelation == TextImageRelation.ImageAboveText;
            item.Text = caption;
            item.ToolTipText = hint.Length > 0 ? hint : caption;
            item.Enabled = enabled;
            item.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing;
            if (!(item is ToolStripControlHost))
            {
                item.Image = large ? (largeGlyph ?? glyph) : (glyph ?? largeGlyph);
                item.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text
                    : (RibbonStyle & Ribbon.RibbonItemStyles.SmallWithoutText) != 0 && RibbonStyle != Ribbon.RibbonItemStyles.All ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
                if (large && LargeWidth > 0) { item.AutoSize = false; item.Size = new Size(LargeWidth, Math.Max(item.Height, 70)); }
            }
            if (Appearance.Options.UseFont) item.Font = Appearance.Font;
            if (Appearance.Options.UseForeColor) item.ForeColor = Appearance.ForeColor;
        }

        protected void UpdateShown()
        {
            foreach (ToolStripItem item in shown.ToArray()) UpdateToolStripItem(item);
        }

        /// <summary>Shows the item again with its current settings.</summary>
        public virtual void Refresh() { UpdateShown(); }

        protected IEnumerable<ToolStripItem> ShownItems { get { return shown; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) shown.Clear();
            base.Dispose(disposing);
        }
    }

    /// <summary>A button; with ButtonStyle Check it stays down while Down is true.</summary>
    public class BarButtonItem : BarItem
    {
        bool down;

        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }

        public BarButtonStyle ButtonStyle { get; set; }

        public event ItemClickEventHandler DownChanged;

        public bool Down
        {
            get { return down; }
            set
            {
                if (down == value) return;
                down = value;
                UpdateShown();
                DownChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        protected internal override void OnClick(BarItemLink link)
        {
            if (!Enabled) return;
            if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown)
            {
                Down = !down;
            }
            base.OnClick(link);
        }

        protected override void UpdateToolStripItem(ToolStripItem item)
        {
            base.UpdateToolStripItem(item);
            ToolStripButton button = item as ToolStripButton;
            if (button != null) button.Checked = (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) && down;
        }
    }

    /// <summary>A text item, such as a status bar pane.</summary>
    public class BarStaticItem : BarItem
    {
        public BorderStyles Border { get; set; }
        public StringAlignment TextAlignment { get; set; }

        protected override ToolStripItem CreateToolStripItemCore(BarItemLink link, bool large)
        {
            ToolStripStatusLabel label = new ToolStripStatusLabel();
            label.DoubleClickEnabled = true;
            label.Click += (s, e) => OnClick(link);
            label.DoubleClick += (s, e) => OnDoubleClick(link);
            return label;
        }

        protected override void UpdateToolStripItem(ToolStripItem item)
        {
            base.UpdateToolStripItem(item);
            ToolStripStatusLabel label = item as ToolStripStatusLabel;
            if (label == null) return;
            label.BorderSides = Border == BorderStyles.NoBorder ? ToolStripStatusLabelBorderSides.None : ToolStripStatusLabelBorderSides.All;
            label.TextAlign = TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter : TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }

        public override string ToString() { return Caption; }
    }

    /// <summary>An item that hosts an editor built from its Edit repository item; EditValue is the editor's value.</summary>
    public class BarEditItem : BarItem
    {
        RepositoryItem edit;
        object editValue;
        bool updatingEditors;

        public int Width { get; set; }
        public event EventHandler EditValueChanged;

        public RepositoryItem Edit
        {
            get { return edit; }
            set { edit = value; Refresh(); }
        }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                PushValue();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void PushValue()
        {
            updatingEditors = true;
            try
            {
                foreach (ToolStripControlHost host in ShownItems.OfType<ToolStripControlHost>())
                {
                    try { EditorFactory.SetEditValue(host.Control, editValue); }
                    catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException) { }
                }
            }
            finally { updatingEditors = false; }
        }

        protected override ToolStripItem CreateToolStripItemCore(BarItemLink link, bool large)
        {
            Control editor = EditorFactory.CreateEditor(edit ?? new RepositoryItemTextEdit());
            editor.Width = Width > 0 ? Width : Math.Max(editor.Width, 100);
            if (editor is PictureEdit) editor.Size = new Size(Width > 0 ? Width : 16, 16);
            try { if (editValue != null) EditorFactory.SetEditValue(editor, editValue); }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException) { }
            EditorFactory.WatchEditValue(editor, (s, e) =>
            {
                if (updatingEditors) return;
                editValue = EditorFactory.GetEditValue(editor);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            });
            ToolStripControlHost host = new ToolStripControlHost(editor) { AutoSize = false, Size = editor.Size };
            return host;
        }

        protected override void UpdateToolStripItem(ToolStripItem item)
        {
            base.UpdateToolStripItem(item);
            item.Text = string.Empty;
        }

        /// <summary>Puts the value back to none, or a progress bar back to its minimum.</summary>
        public void Reset() { EditValue = edit is RepositoryItemProgressBar ? (object)((RepositoryItemProgressBar)edit).Minimum : null; }

        public override void Refresh()
        {
            base.Refresh();
            PushValue();
        }
    }

    /// <summary>Stored link of a bar: the item, whether a group starts there, and its width.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; Visible = true; }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width)
            : this(item, beginGroup)
        {
            UserDefine = userDefine; Visible = visible; Width = width;
        }
        internal BarItem Item { get; private set; }
        internal bool BeginGroup { get; private set; }
        internal bool Visible { get; private set; }
        internal BarLinkUserDefines UserDefine { get; private set; }
        internal int Width { get; private set; }
    }

    public class LinksInfo : Collection<LinkPersistInfo>
    {
        internal event EventHandler Changed;
        public void AddRange(LinkPersistInfo[] infos) { foreach (LinkPersistInfo i in infos) Add(i); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool UseWholeRow { get; set; }
    }

    /// <summary>A toolbar, main menu or status bar of a bar manager.</summary>
    public class Bar
    {
        public Bar() { LinksPersistInfo = new LinksInfo(); ItemLinks = new BarItemLinkCollection(); OptionsBar = new BarOptions(); DockStyle = BarDockStyle.Top; Visible = true; }

        public BarManager Manager { get; internal set; }
        public string BarName { get; set; }
        public string Text { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public bool Visible { get; set; }
        public LinksInfo LinksPersistInfo { get; private set; }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public BarOptions OptionsBar { get; private set; }

        /// <summary>The links of the bar: the stored ones, then those added at run time.</summary>
        internal IEnumerable<ToolStripItem> CreateToolStripItems()
        {
            BarItemLinkCollection links = new BarItemLinkCollection();
            foreach (LinkPersistInfo info in LinksPersistInfo)
            {
                if (!info.Visible || info.Item == null) continue;
                BarItemLink link = links.Add(info.Item, info.BeginGroup);
                if ((info.UserDefine & BarLinkUserDefines.Width) != 0) link.Width = info.Width;
            }
            foreach (BarItemLink l in ItemLinks) links.Add(l.Item, l.BeginGroup).Width = l.Width;
            return links.CreateToolStripItems(false);
        }
    }

    public class Bars : Collection<Bar>
    {
        readonly BarManager manager;
        internal Bars(BarManager manager) { this.manager = manager; }
        public void AddRange(Bar[] bars) { foreach (Bar b in bars) Add(b); }
        protected override void InsertItem(int index, Bar item) { item.Manager = manager; base.InsertItem(index, item); manager.OnBarsChanged(); }
    }

    public class BarItems : Collection<BarItem>
    {
        readonly BarManager manager;
        internal BarItems(BarManager manager) { this.manager = manager; }
        public void AddRange(BarItem[] items) { foreach (BarItem i in items) Add(i); }
        protected override void InsertItem(int index, BarItem item) { if (manager != null && item.Manager == null) item.Manager = manager; base.InsertItem(index, item); }
    }

    public class BarDockControls : Collection<BarDockControl>
    {
        readonly BarManager manager;
        internal BarDockControls(BarManager manager) { this.manager = manager; }
        protected override void InsertItem(int index, BarDockControl item) { item.Manager = manager; base.InsertItem(index, item); manager.OnBarsChanged(); }
    }

    /// <summary>One side of the form where a bar manager's bars go.</summary>
    [ToolboxItem(false)]
    public class BarDockControl : Panel
    {
        public BarDockControl() { AutoSize = true; AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink; Size = Size.Empty; }
        public BarManager Manager { get; set; }
        public BarManagerProperties PropertiesBar { get; } = new BarManagerProperties();
    }

    /// <summary>Owns a form's bars and items and puts the bars into the form's BarDockControls.</summary>
    public class BarManager : Component, ISupportInitialize, IDXMenuManager
    {
        Control form;
        int initCount;
        Bar statusBar;

        public BarManager() { Bars = new Bars(this); Items = new BarItems(this); DockControls = new BarDockControls(this); RepositoryItems = new RepositoryItemCollection(); }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public Bars Bars { get; private set; }
        public BarItems Items { get; private set; }
        public BarDockControls DockControls { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; private set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; } = true;
        public bool AllowMoveBarOnToolbar { get; set; } = true;
        public bool CloseButtonAffectAllTabs { get; set; }
        public bool DockingEnabled { get; set; } = true;
        public BarAndDockingController Controller { get; set; }

        public event HighlightedLinkChangedEventHandler HighlightedLinkChanged;

        internal void RaiseHighlightedLinkChanged(BarItemLink link) { HighlightedLinkChanged?.Invoke(this, new HighlightedLinkChangedEventArgs(link)); }

        public Bar StatusBar { get { return statusBar; } set { statusBar = value; OnBarsChanged(); } }

        /// <summary>The form (or container) whose BarDockControls show the bars.</summary>
        public Control Form
        {
            get { return form; }
            set { form = value; OnBarsChanged(); }
        }

        public void BeginInit() { initCount++; }
        public void EndInit() { if (initCount > 0) initCount--; OnBarsChanged(); }
        /// <summary>Builds each bar as a tool strip in the dock control of its side.</summary>
        internal void OnBarsChanged()
        {
            if (initCount > 0 || form == null) return;
            foreach (BarDockControl dock in DockControls)
            {
                foreach (Control c in dock.Controls.Cast<Control>().ToList()) { dock.Controls.Remove(c); c.Dispose(); }
                if (dock.Parent == null && !form.Controls.Contains(dock)) form.Controls.Add(dock);
            }
            foreach (Bar bar in Bars.Where(b => b.Visible).OrderBy(b => b.DockRow).ThenBy(b => b.DockCol))
            {
                BarDockControl dock = DockControls.FirstOrDefault(d => d.Dock == ToDockStyle(bar.DockStyle));
                if (dock == null) continue;
                ToolStrip strip = bar == statusBar ? new StatusStrip { SizingGrip = false } : new ToolStrip();
                strip.Dock = bar.DockStyle == BarDockStyle.Left || bar.DockStyle == BarDockStyle.Right ? DockStyle.Left : DockStyle.Top;
                strip.GripStyle = bar.OptionsBar.DrawDragBorder && bar != statusBar ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
                strip.Text = bar.Text;
                strip.Items.AddRange(bar.CreateToolStripItems().ToArray());
                if (Controller != null && bar == statusBar && Controller.AppearancesBar.StatusBar.Options.UseBackColor) strip.BackColor = Controller.AppearancesBar.StatusBar.BackColor;
                if (Controller != null && bar == statusBar && Controller.AppearancesBar.StatusBar.Options.UseFont) strip.Font = Controller.AppearancesBar.StatusBar.Font;
                dock.Controls.Add(strip);
                strip.BringToFront();
            }
        }

        static DockStyle ToDockStyle(BarDockStyle style)
        {
            switch (style)
            {
                case BarDockStyle.Left: return DockStyle.Left;
                case BarDockStyle.Right: return DockStyle.Right;
                case BarDockStyle.Bottom: return DockStyle.Bottom;
                default: return DockStyle.Top;
            }
        }
    }

    // ---- look and feel of bars and ribbons ----

    public class BarSubMenuAppearance
    {
        public AppearanceObject Menu { get; } = new AppearanceObject();
    }

    public class BarAppearances
    {
        public AppearanceObject Bar { get; } = new AppearanceObject();
        public AppearanceObject MainMenu { get; } = new AppearanceObject();
        public AppearanceObject StatusBar { get; } = new AppearanceObject();
        public BarSubMenuAppearance SubMenu { get; } = new BarSubMenuAppearance();
        public Font ItemsFont { get; set; }
    }

    public class GalleryAppearances
    {
        public AppearanceObject GroupCaption { get; } = new AppearanceObject();
        public AppearanceObject ItemDescription { get; } = new AppearanceObject();
    }

    public class RibbonAppearances
    {
        public AppearanceObject FormCaption { get; } = new AppearanceObject();
        public Color FormCaptionForeColor2 { get; set; }
        public Color FormCaptionForeColorInactive { get; set; }
        public GalleryAppearances Gallery { get; } = new GalleryAppearances();
        public AppearanceObject Item { get; } = new AppearanceObject();
        public AppearanceObject ItemDisabled { get; } = new AppearanceObject();
        public AppearanceObject PageGroupCaption { get; } = new AppearanceObject();
        public AppearanceObject PageHeader { get; } = new AppearanceObject();
    }

    public class BarManagerProperties
    {
        public bool AllowLinkLighting { get; set; } = true;
    }

    /// <summary>Shared look of the bars, ribbons and dock panels that use it.</summary>
    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) : this() { container?.Add(this); }

        public BarAppearances AppearancesBar { get; } = new BarAppearances();
        public RibbonAppearances AppearancesRibbon { get; } = new RibbonAppearances();
        public BarManagerProperties PropertiesBar { get; } = new BarManagerProperties();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel(null);
        public string PaintStyleName { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The controller used by bars and ribbons that name none.</summary>
    public class DefaultBarAndDockingController : Component
    {
        static readonly BarAndDockingController shared = new BarAndDockingController();
        public DefaultBarAndDockingController() { }
        public DefaultBarAndDockingController(IContainer container) : this() { container?.Add(this); }
        public BarAndDockingController Controller { get { return shared; } }
    }
}
