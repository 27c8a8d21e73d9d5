// Stand-in for DevExpress.XtraBars.Docking (DevExpress 19.1): no registry serves DevExpress and Mono has
// none. A DockPanel is a Windows Forms panel docked to a side of its form, with a caption bar (and a
// close button when allowed) above its ControlContainer and a splitter that resizes it; the dock
// manager raises Sizing while the splitter moves.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }
    public enum TabsPosition { Bottom, Top, Left, Right }

    public delegate void SizingEventHandler(object sender, SizingEventArgs e);
    public class SizingEventArgs : CancelEventArgs
    {
        public SizingEventArgs(DockPanel panel, Size newSize) { Panel = panel; NewSize = newSize; }
        public DockPanel Panel { get; private set; }
        public Size NewSize { get; set; }
    }

    public class DockPanelOptions
    {
        public bool AllowDockBottom { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
    }

    public class DockingOptions
    {
        public bool HideImmediatelyOnAutoHide { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
    }

    /// <summary>The area of a dock panel that holds its controls.</summary>
    [ToolboxItem(false)]
    public class ControlContainer : Panel
    {
        public ControlContainer() { Dock = DockStyle.Fill; }
    }

    /// <summary>Where auto-hidden panels wait; the stand-in shows hidden panels nowhere.</summary>
    [ToolboxItem(false)]
    public class AutoHideContainer : Panel { }

    /// <summary>A panel docked to a side of the form, with a caption and a splitter.</summary>
    public class DockPanel : Panel
    {
        readonly Panel captionBar = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
        readonly Label captionLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText, AutoEllipsis = true };
        readonly Button closeButton = new Button { Dock = DockStyle.Right, Width = 20, Text = "\u00D7", FlatStyle = FlatStyle.Flat, TabStop = false };
        Splitter splitter;
        DockingStyle dock = DockingStyle.Float;
        DockVisibility visibility = DockVisibility.Visible;

        public DockPanel()
        {
            Options = new DockPanelOptions();
            closeButton.FlatAppearance.BorderSize = 0;
            closeButton.Click += (s, e) => Visibility = DockVisibility.Hidden;
            captionBar.Controls.Add(captionLabel);
            captionBar.Controls.Add(closeButton);
            base.Controls.Add(captionBar);
        }

        public Guid ID { get; set; }
        public DockPanelOptions Options { get; private set; }
        public Size OriginalSize { get; set; }
        public TabsPosition TabsPosition { get; set; }
        internal DockManager DockManager { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; captionLabel.Text = value; }
        }

        /// <summary>The side the panel is docked to.</summary>
        public new DockingStyle Dock
        {
            get { return dock; }
            set
            {
                dock = value;
                switch (value)
                {
                    case DockingStyle.Top: base.Dock = DockStyle.Top; break;
                    case DockingStyle.Bottom: base.Dock = DockStyle.Bottom; break;
                    case DockingStyle.Left: base.Dock = DockStyle.Left; break;
                    case DockingStyle.Right: base.Dock = DockStyle.Right; break;
                    case DockingStyle.Fill: base.Dock = DockStyle.Fill; break;
                    default: base.Dock = DockStyle.None; break;
                }
                UpdateSplitter();
            }
        }

        public DockVisibility Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility == value) return;
                visibility = value;
                base.Visible = value == DockVisibility.Visible;
                if (splitter != null) splitter.Visible = base.Visible;
            }
        }

        /// <summary>Hides the panel at once.</summary>
        public void HideImmediately() { Visibility = DockVisibility.Hidden; }

        /// <summary>Shows the panel again where it was docked.</summary>
        public void Restore() { Visibility = DockVisibility.Visible; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != captionBar) captionBar.SendToBack();
            closeButton.Visible = Options.ShowCloseButton && (DockManager == null || DockManager.DockingOptions.ShowCloseButton);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateSplitter();
        }

        /// <summary>A splitter beside a panel docked to a side lets the user resize it.</summary>
        void UpdateSplitter()
        {
            if (splitter != null) { splitter.Parent?.Controls.Remove(splitter); splitter.Dispose(); splitter = null; }
            if (Parent == null || base.Dock == DockStyle.Fill || base.Dock == DockStyle.None) return;
            splitter = new Splitter { Dock = base.Dock, Width = 4, Height = 4, Visible = base.Visible };
            splitter.SplitterMoving += (s, e) =>
            {
                Size size = base.Dock == DockStyle.Left || base.Dock == DockStyle.Right ? new Size(e.SplitX - Left, Height) : new Size(Width, e.SplitY - Top);
                SizingEventArgs args = new SizingEventArgs(this, size);
                DockManager?.RaiseSizing(args);
            };
            Parent.Controls.Add(splitter);
            // The splitter goes just inside the panel, so that it docks next to it.
            Parent.Controls.SetChildIndex(splitter, Parent.Controls.GetChildIndex(this));
        }
    }

    public class DockPanelCollection : Collection<DockPanel>
    {
        readonly DockManager manager;
        internal DockPanelCollection(DockManager manager) { this.manager = manager; }
        public void AddRange(DockPanel[] panels) { foreach (DockPanel p in panels) Add(p); }
        protected override void InsertItem(int index, DockPanel item) { item.DockManager = manager; base.InsertItem(index, item); manager.Place(item); }
    }

    /// <summary>Keeps a form's dock panels and puts them on the form.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        Control form;

        public DockManager() { RootPanels = new DockPanelCollection(this); TopZIndexControls = new System.Collections.Specialized.StringCollection(); DockingOptions = new DockingOptions(); }
        public DockManager(IContainer container) : this() { container?.Add(this); }

        public DockPanelCollection RootPanels { get; private set; }
        public System.Collections.Specialized.StringCollection TopZIndexControls { get; private set; }
        public DockingOptions DockingOptions { get; private set; }
        public BarAndDockingController Controller { get; set; }

        public event SizingEventHandler Sizing;
        internal void RaiseSizing(SizingEventArgs e) { Sizing?.Invoke(this, e); }

        public Control Form
        {
            get { return form; }
            set { form = value; foreach (DockPanel p in RootPanels) Place(p); }
        }

        internal void Place(DockPanel panel)
        {
            if (form != null && panel.Parent == null) form.Controls.Add(panel);
        }

        public void BeginInit() { }
        public void EndInit()
        {
            if (form == null) return;
            foreach (DockPanel p in RootPanels) Place(p);
            // Controls named in TopZIndexControls (bars, ribbons) stay outermost, as docking goes by z-order.
            foreach (Control c in form.Controls.Cast<Control>().Where(c => TopZIndexControls.Contains(c.GetType().FullName)).ToList()) c.SendToBack();
        }
    }
}
