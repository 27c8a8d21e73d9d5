// Stand-in for DevExpress.XtraBars.Ribbon (DevExpress 19.1): no registry serves DevExpress and Mono has
// none. The ribbon is a Windows Forms control docked at the top of its form: an application button
// that drops the ApplicationMenu, and a TabControl with one tab per visible page, whose groups show
// their item links as tool strips; a click on a link raises the item's ItemClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public delegate void RibbonCustomizationMenuEventHandler(object sender, RibbonCustomizationMenuEventArgs e);
    public class RibbonCustomizationMenuEventArgs : EventArgs
    {
        public RibbonCustomizationMenuEventArgs(BarItemLink link) { Link = link; ShowCustomizationMenu = true; }
        public BarItemLink Link { get; private set; }
        public bool ShowCustomizationMenu { get; set; }
    }

    /// <summary>A group of item links on a ribbon page.</summary>
    public class RibbonPageGroup : Component
    {
        string text = string.Empty;
        bool visible = true;

        public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(); ItemLinks.Changed += (s, e) => OnChanged(); }

        public string Name { get; set; }
        internal RibbonPage Page { get; set; }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public bool AllowMinimize { get; set; } = true;
        public bool AllowTextClipping { get; set; } = true;
        public bool ShowCaptionButton { get; set; } = true;

        public string Text { get { return text; } set { text = value ?? string.Empty; OnChanged(); } }
        public bool Visible { get { return visible; } set { if (visible == value) return; visible = value; OnChanged(); } }

        void OnChanged() { Page?.OnChanged(); }
    }

    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        readonly RibbonPage page;
        internal RibbonPageGroupCollection(RibbonPage page) { this.page = page; }
        public void AddRange(RibbonPageGroup[] groups) { foreach (RibbonPageGroup g in groups) Add(g); }
        protected override void InsertItem(int index, RibbonPageGroup item) { item.Page = page; base.InsertItem(index, item); page.OnChanged(); }
        protected override void RemoveItem(int index) { this[index].Page = null; base.RemoveItem(index); page.OnChanged(); }
    }

    /// <summary>A page (tab) of the ribbon.</summary>
    public class RibbonPage : Component
    {
        string text = string.Empty;
        bool visible = true;

        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }

        public string Name { get; set; }
        internal RibbonControl Ribbon { get; set; }
        public RibbonPageGroupCollection Groups { get; private set; }

        public string Text { get { return text; } set { text = value ?? string.Empty; OnChanged(); } }
        public bool Visible { get { return visible; } set { if (visible == value) return; visible = value; Ribbon?.OnPagesChanged(); } }

        /// <summary>The page's position among the ribbon's pages.</summary>
        public int PageIndex { get { return Ribbon == null ? -1 : Ribbon.Pages.IndexOf(this); } }

        internal void OnChanged() { Ribbon?.OnPageChanged(this); }
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
        readonly RibbonControl ribbon;
        internal RibbonPageCollection(RibbonControl ribbon) { this.ribbon = ribbon; }
        public void AddRange(RibbonPage[] pages) { foreach (RibbonPage p in pages) Add(p); }
        protected override void InsertItem(int index, RibbonPage item) { item.Ribbon = ribbon; base.InsertItem(index, item); ribbon.OnPagesChanged(); }
        protected override void RemoveItem(int index) { this[index].Ribbon = null; base.RemoveItem(index); ribbon.OnPagesChanged(); }
        protected override void ClearItems() { foreach (RibbonPage p in this) p.Ribbon = null; base.ClearItems(); ribbon.OnPagesChanged(); }
    }

    /// <summary>The quick access toolbar above the ribbon.</summary>
    public class RibbonQuickAccessToolbar
    {
        public RibbonQuickAccessToolbar() { ItemLinks = new BarItemLinkCollection(); }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public bool ShowCustomizeItem { get; set; } = true;
    }

    /// <summary>The ribbon: pages with groups of item links, an application menu and a quick access toolbar.</summary>
    public class RibbonControl : Control, ISupportInitialize, IDXMenuManager
    {
        readonly ToolStrip header = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, RenderMode = ToolStripRenderMode.System };
        readonly ToolStripDropDownButton applicationButton = new ToolStripDropDownButton { ShowDropDownArrow = false, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        readonly Dictionary<RibbonPage, TabPage> tabOfPage = new Dictionary<RibbonPage, TabPage>();
        int initCount;
        bool building;
        RibbonPage selectedPage;
        ApplicationMenu applicationMenu;
        Bitmap applicationIcon;

        public RibbonControl()
        {
            Pages = new RibbonPageCollection(this);
            Items = new BarItems(null);
            RepositoryItems = new RepositoryItemCollection();
            Toolbar = new RibbonQuickAccessToolbar();
            Toolbar.ItemLinks.Changed += (s, e) => BuildHeader();
            ExpandCollapseItem = new BarButtonItem { Caption = "Minimize the Ribbon" };
            Dock = DockStyle.Top;
            Height = 124;
            header.Items.Add(applicationButton);
            applicationButton.DropDownOpening += ApplicationButton_DropDownOpening;
            applicationButton.DropDown = new ToolStripDropDownMenu();
            tabs.SelectedIndexChanged += (s, e) => OnTabSelected();
            tabs.MouseUp += Tabs_MouseUp;
            Controls.Add(tabs);
            Controls.Add(header);
            BuildHeader();
        }

        public RibbonPageCollection Pages { get; private set; }
        public BarItems Items { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; private set; }
        public RibbonQuickAccessToolbar Toolbar { get; private set; }
        public BarButtonItem ExpandCollapseItem { get; private set; }
        public RibbonStatusBar StatusBar { get; set; }
        public BarAndDockingController Controller { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public bool AutoSizeItems { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        public bool TransparentEditors { get; set; }
        public string ApplicationButtonText { get { return applicationButton.Text; } set { applicationButton.Text = value; BuildHeader(); } }

        public event EventHandler SelectedPageChanged;
        public event RibbonCustomizationMenuEventHandler ShowCustomizationMenu;

        /// <summary>The menu the application button drops down.</summary>
        public object ApplicationButtonDropDownControl
        {
            get { return applicationMenu; }
            set { applicationMenu = value as ApplicationMenu; if (applicationMenu != null) applicationMenu.Ribbon = this; BuildHeader(); }
        }

        public Bitmap ApplicationIcon
        {
            get { return applicationIcon; }
            set { applicationIcon = value; applicationButton.Image = value; BuildHeader(); }
        }

        public RibbonPage SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (value == null || !Pages.Contains(value)) return;
                TabPage tab;
                if (tabOfPage.TryGetValue(value, out tab)) tabs.SelectedTab = tab;
                SetSelectedPage(value);
            }
        }

        void SetSelectedPage(RibbonPage page)
        {
            if (selectedPage == page) return;
            selectedPage = page;
            SelectedPageChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnTabSelected()
        {
            if (building) return;
            RibbonPage page = tabs.SelectedTab == null ? null : tabs.SelectedTab.Tag as RibbonPage;
            if (page != null) SetSelectedPage(page);
        }

        void Tabs_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            // A right click would open the customization menu; the stand-in has none to offer beyond asking.
            RibbonCustomizationMenuEventArgs args = new RibbonCustomizationMenuEventArgs(null);
            ShowCustomizationMenu?.Invoke(this, args);
        }

        void ApplicationButton_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripDropDown drop = applicationButton.DropDown;
            drop.Items.Clear();
            if (applicationMenu == null) return;
            CancelEventArgs args = new CancelEventArgs();
            applicationMenu.RaiseBeforePopup(args);
            if (args.Cancel) return;
            drop.Items.AddRange(applicationMenu.ItemLinks.CreateToolStripItems(false).ToArray());
            if (applicationMenu.MenuAppearance.Menu.Options.UseFont) drop.Font = applicationMenu.MenuAppearance.Menu.Font;
        }

        void BuildHeader()
        {
            for (int i = header.Items.Count - 1; i >= 0; i--) if (header.Items[i] != applicationButton) { ToolStripItem item = header.Items[i]; header.Items.RemoveAt(i); item.Dispose(); }
            applicationButton.Visible = applicationMenu != null || applicationIcon != null || !string.IsNullOrEmpty(applicationButton.Text);
            applicationButton.DisplayStyle = string.IsNullOrEmpty(applicationButton.Text) ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
            if (applicationButton.Image == null && string.IsNullOrEmpty(applicationButton.Text)) { applicationButton.Text = "\u2630"; applicationButton.DisplayStyle = ToolStripItemDisplayStyle.Text; }
            header.Items.AddRange(Toolbar.ItemLinks.CreateToolStripItems(false).ToArray());
        }

        internal void OnPagesChanged() { if (initCount == 0) BuildPages(); }

        internal void OnPageChanged(RibbonPage page)
        {
            if (initCount > 0) return;
            TabPage tab;
            if (!tabOfPage.TryGetValue(page, out tab)) { BuildPages(); return; }
            tab.Text = page.Text;
            FillTab(tab, page);
        }

        /// <summary>One tab per visible page, in page order; the selected page stays selected while it is visible.</summary>
        void BuildPages()
        {
            building = true;
            try
            {
                RibbonPage keep = selectedPage;
                tabs.SuspendLayout();
                foreach (TabPage tab in tabOfPage.Values) { tabs.TabPages.Remove(tab); tab.Dispose(); }
                tabOfPage.Clear();
                foreach (RibbonPage page in Pages.Where(p => p.Visible))
                {
                    TabPage tab = new TabPage(page.Text) { Tag = page, UseVisualStyleBackColor = true };
                    tabs.TabPages.Add(tab);
                    FillTab(tab, page);
                    tabOfPage[page] = tab;
                }
                tabs.ResumeLayout();
                if (keep != null && tabOfPage.ContainsKey(keep)) tabs.SelectedTab = tabOfPage[keep];
                building = false;
                RibbonPage now = tabs.SelectedTab == null ? null : (RibbonPage)tabs.SelectedTab.Tag;
                if (now != selectedPage) SetSelectedPage(now);
            }
            finally { building = false; }
        }

        /// <summary>The page's visible groups side by side, each a tool strip with its caption below; the page scrolls when they are wider.</summary>
        void FillTab(TabPage tab, RibbonPage page)
        {
            tab.SuspendLayout();
            foreach (Control c in tab.Controls.Cast<Control>().ToList()) { tab.Controls.Remove(c); c.Dispose(); }
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true, Padding = new Padding(0), Margin = new Padding(0) };
            foreach (RibbonPageGroup group in page.Groups.Where(g => g.Visible))
            {
                Panel panel = new Panel { Margin = new Padding(0, 0, 4, 0), BorderStyle = BorderStyle.None };
                ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None, AutoSize = true, Location = Point.Empty, LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow, RenderMode = ToolStripRenderMode.System, ImageScalingSize = new Size(32, 32), CanOverflow = false };
                foreach (BarItemLink link in group.ItemLinks)
                {
                    if (link.Item == null) continue;
                    bool large = (link.Item.RibbonStyle & RibbonItemStyles.Large) != 0 || (link.Item.RibbonStyle == RibbonItemStyles.Default && link.Item.LargeGlyph != null);
                    BarItemLinkCollection single = new BarItemLinkCollection();
                    single.Add(link.Item, link.BeginGroup && strip.Items.Count > 0);
                    strip.Items.AddRange(single.CreateToolStripItems(large).ToArray());
                }
                Label caption = new Label { Text = group.Text, Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, AutoSize = false, Height = 16, ForeColor = SystemColors.GrayText };
                if (Controller != null && Controller.AppearancesRibbon.PageGroupCaption.Options.UseFont) caption.Font = Controller.AppearancesRibbon.PageGroupCaption.Font;
                panel.Controls.Add(strip);
                panel.Controls.Add(caption);
                Size stripSize = strip.GetPreferredSize(Size.Empty);
                panel.Size = new Size(Math.Max(Math.Max(60, stripSize.Width), TextRenderer.MeasureText(group.Text, caption.Font).Width + 8), GroupHeight);
                strip.AutoSize = false;
                strip.Size = new Size(panel.Width, Math.Max(20, panel.Height - caption.Height));
                strip.PerformLayout(); // Mono lays a tool strip out again on its size or parent only now and then
                flow.Controls.Add(panel);
                flow.Controls.Add(new Label { Width = 1, Height = GroupHeight - 8, BackColor = SystemColors.ControlDark, Margin = new Padding(0, 4, 4, 4) });
            }
            tab.Controls.Add(flow);
            tab.ResumeLayout();
        }

        public void BeginInit() { initCount++; }
        public void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount > 0) return;
            BuildHeader();
            BuildPages();
        }

        /// <summary>The height a group has on its page: the page area less some margin and the scroll bar's height.</summary>
        int GroupHeight { get { return Math.Max(60, tabs.DisplayRectangle.Height - 6 - SystemInformation.HorizontalScrollBarHeight); } }
    }

    /// <summary>A form with a ribbon; it finds its ribbon among its controls.</summary>
    public class RibbonForm : XtraForm
    {
        /// <summary>Glass frame of the ribbon form (accepted; Windows Forms draws its own frame here).</summary>
        public DevExpress.Utils.DefaultBoolean AllowFormGlass { get; set; }

        public RibbonControl Ribbon
        {
            get { return Controls.OfType<RibbonControl>().FirstOrDefault(); }
            set { if (value != null && !Controls.Contains(value)) Controls.Add(value); }
        }

        public RibbonStatusBar StatusBar
        {
            get { return Controls.OfType<RibbonStatusBar>().FirstOrDefault(); }
            set { if (value != null && !Controls.Contains(value)) Controls.Add(value); }
        }

    }

    /// <summary>The status bar at the bottom of a ribbon form.</summary>
    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            ItemLinks = new BarItemLinkCollection();
            ItemLinks.Changed += (s, e) => Build();
            Dock = DockStyle.Bottom;
            SizingGrip = false;
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public RibbonControl Ribbon { get; set; }

        void Build()
        {
            List<ToolStripItem> old = Items.Cast<ToolStripItem>().ToList();
            Items.Clear();
            foreach (ToolStripItem item in old) item.Dispose();
            Items.AddRange(ItemLinks.CreateToolStripItems(false).ToArray());
        }
    }

    public class BarSubMenuAppearances
    {
        public AppearanceObject Menu { get; } = new AppearanceObject();
    }

    /// <summary>The menu the ribbon's application button drops down.</summary>
    public class ApplicationMenu : Component, ISupportInitialize
    {
        public ApplicationMenu() { ItemLinks = new BarItemLinkCollection(); MenuAppearance = new BarSubMenuAppearances(); }
        public ApplicationMenu(IContainer container) : this() { container?.Add(this); }

        public string Name { get; set; }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public BarSubMenuAppearances MenuAppearance { get; private set; }
        public MenuDrawMode MenuDrawMode { get; set; }
        public RibbonControl Ribbon { get; set; }
        public Control BottomPaneControlContainer { get; set; }
        public Control RightPaneControlContainer { get; set; }

        public event CancelEventHandler BeforePopup;
        internal void RaiseBeforePopup(CancelEventArgs e) { BeforePopup?.Invoke(this, e); }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
