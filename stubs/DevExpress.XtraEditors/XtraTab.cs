// Stand-in for DevExpress.XtraTab (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// XtraTabControl is a Windows Forms TabControl and XtraTabPage a TabPage; a page whose PageVisible
// is off is taken out of the control and put back at its place when it is turned on again.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraTab
{
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; private set; }
        public XtraTabPage Page { get; private set; }
    }

    /// <summary>The appearances of a tab page: its header and its client area.</summary>
    public class PageAppearance
    {
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }

    public class XtraTabPage : TabPage
    {
        bool pageVisible = true;

        public XtraTabPage()
        {
            Appearance = new PageAppearance();
            Appearance.PageClient.Changed += (s, e) =>
            {
                if (Appearance.PageClient.Options.UseBackColor)
                {
                    // A transparent page shows the tab control's colour.
                    Color c = Appearance.PageClient.BackColor;
                    UseVisualStyleBackColor = false;
                    BackColor = c.A == 0 ? SystemColors.Control : c;
                }
            };
        }

        public PageAppearance Appearance { get; private set; }

        internal XtraTabControl Owner { get; set; }
        internal int HiddenIndex { get; set; }

        /// <summary>Whether the page has a tab; a hidden page keeps its controls and its place.</summary>
        public bool PageVisible
        {
            get { return pageVisible; }
            set
            {
                if (pageVisible == value) return;
                pageVisible = value;
                Owner?.UpdatePageVisibility(this);
            }
        }
    }

    /// <summary>The pages of a tab control, including the hidden ones, in their order.</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly XtraTabControl owner;
        internal readonly List<XtraTabPage> pages = new List<XtraTabPage>();

        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }

        public int Count { get { return pages.Count; } }
        public XtraTabPage this[int index] { get { return pages[index]; } }

        public void Add(XtraTabPage page) { pages.Add(page); owner.Attach(page); }
        public XtraTabPage Add(string text) { XtraTabPage page = new XtraTabPage { Text = text }; Add(page); return page; }
        public void AddRange(XtraTabPage[] newPages) { foreach (XtraTabPage p in newPages) Add(p); }
        public void Insert(int index, XtraTabPage page) { pages.Insert(index, page); owner.Attach(page); }
        public void Remove(XtraTabPage page) { pages.Remove(page); owner.Detach(page); }
        public void Clear() { foreach (XtraTabPage p in pages.ToArray()) Remove(p); }
        public int IndexOf(XtraTabPage page) { return pages.IndexOf(page); }
        public bool Contains(XtraTabPage page) { return pages.Contains(page); }

        public IEnumerator<XtraTabPage> GetEnumerator() { return pages.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return pages.GetEnumerator(); }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        XtraTabPage lastSelected;
        DefaultBoolean multiLine;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            LookAndFeel = new UserLookAndFeel(this);
        }

        public new XtraTabPageCollection TabPages { get; private set; }
        /// <summary>The tab control's appearance (accepted; the pages draw themselves).</summary>
        public new AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; private set; }
        public BorderStyles BorderStyle { get; set; }
        public BorderStyles BorderStylePage { get; set; }
        /// <summary>True lets the tabs wrap onto several rows.</summary>
        public DefaultBoolean MultiLine
        {
            get { return multiLine; }
            set { multiLine = value; Multiline = value == DefaultBoolean.True; }
        }

        public event TabPageChangedEventHandler SelectedPageChanged;

        public XtraTabPage SelectedTabPage
        {
            get { return base.SelectedTab as XtraTabPage; }
            set { if (value != null && value.PageVisible) base.SelectedTab = value; }
        }

        /// <summary>The selected page's position among all the pages, hidden ones included.</summary>
        public int SelectedTabPageIndex
        {
            get { return SelectedTabPage == null ? -1 : TabPages.IndexOf(SelectedTabPage); }
            set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; }
        }

        internal void Attach(XtraTabPage page)
        {
            page.Owner = this;
            UpdatePageVisibility(page);
        }

        internal void Detach(XtraTabPage page)
        {
            page.Owner = null;
            if (base.TabPages.Contains(page)) base.TabPages.Remove(page);
        }

        /// <summary>Shows a page's tab at its place among the visible pages, or takes it away.</summary>
        internal void UpdatePageVisibility(XtraTabPage page)
        {
            bool shown = base.TabPages.Contains(page);
            if (page.PageVisible && !shown)
            {
                int index = 0;
                foreach (XtraTabPage p in TabPages.pages)
                {
                    if (p == page) break;
                    if (base.TabPages.Contains(p)) index++;
                }
                base.TabPages.Insert(index, page);
            }
            else if (!page.PageVisible && shown)
            {
                base.TabPages.Remove(page);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            XtraTabPage page = SelectedTabPage;
            if (page == lastSelected) return;
            XtraTabPage prev = lastSelected;
            lastSelected = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            XtraTabPage page = e.Control as XtraTabPage;
            if (page != null && !TabPages.Contains(page)) { TabPages.pages.Add(page); page.Owner = this; }
            if (lastSelected == null) lastSelected = SelectedTabPage;
        }

        public void BeginInit() { }
        public void EndInit() { lastSelected = SelectedTabPage; }
    }
}
