// Stand-in for DevExpress.Utils.Menu (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The DX menu items are a small model that is shown through a Windows Forms ContextMenuStrip.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    /// <summary>One command of a DX menu.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() : this(string.Empty) { }
        public DXMenuItem(string caption) { Caption = caption; Enabled = true; Visible = true; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }

        public string Caption { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool BeginGroup { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }

        public event EventHandler Click;

        /// <summary>Runs the item's Click handlers, as a click on its menu entry does.</summary>
        internal void GenerateClickEvent() { Click?.Invoke(this, EventArgs.Empty); }

        internal virtual ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Caption, Image);
            item.Enabled = Enabled;
            item.Click += (s, e) => GenerateClickEvent();
            return item;
        }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem> { }

    /// <summary>A menu item that holds other items.</summary>
    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { Items = new DXMenuItemCollection(); }
        public DXSubMenuItem(string caption) : base(caption) { Items = new DXMenuItemCollection(); }

        public DXMenuItemCollection Items { get; private set; }

        internal override ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = (ToolStripMenuItem)base.CreateToolStripItem();
            AddItems(item.DropDownItems);
            return item;
        }

        internal void AddItems(ToolStripItemCollection target)
        {
            foreach (DXMenuItem child in Items)
            {
                if (!child.Visible) continue;
                if (child.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(child.CreateToolStripItem());
            }
        }
    }

    /// <summary>A context menu built from DX menu items.</summary>
    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu() { }

        /// <summary>Shows the menu at a point of a control.</summary>
        internal void ShowPopup(Control control, Point point)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            AddItems(strip.Items);
            if (strip.Items.Count == 0) { strip.Dispose(); return; }
            strip.Closed += (s, e) => control.BeginInvoke(new Action(strip.Dispose));
            strip.Show(control, point);
        }
    }
}
