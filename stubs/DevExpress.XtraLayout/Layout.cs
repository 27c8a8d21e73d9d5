// Stand-in for DevExpress.XtraLayout (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// A layout control is a panel that places each item's control at the item's bounds (less its caption
// and padding), scaled with the control when it is resized.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>Space around an item, in pixels.</summary>
    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    using Padding = DevExpress.XtraLayout.Utils.Padding;

    /// <summary>An item of a layout: a rectangle of the layout, with an optional caption.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public string Name { get; set; }
        public string Text { get; set; } = string.Empty;
        public bool TextVisible { get; set; } = true;
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Padding Padding { get; set; }
        public Padding Spacing { get; set; }
        public Locations TextLocation { get; set; }
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; }
        public LayoutControlGroup Parent { get; internal set; }
        public Rectangle Bounds { get { return new Rectangle(Location, Size); } }
    }

    /// <summary>A layout item that shows one control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layout, Control control) { Control = control; layout?.Root.Items.Add(this); }
        public Control Control { get; set; }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem { }

    public class LayoutGroupItemCollection : Collection<BaseLayoutItem>
    {
        readonly LayoutControlGroup group;
        internal LayoutGroupItemCollection(LayoutControlGroup group) { this.group = group; }
        public void AddRange(BaseLayoutItem[] items) { foreach (BaseLayoutItem i in items) Add(i); }
        protected override void InsertItem(int index, BaseLayoutItem item) { item.Parent = group; base.InsertItem(index, item); }
    }

    /// <summary>A group of layout items; the root group covers the whole layout control.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup() { Items = new LayoutGroupItemCollection(this); }
        public LayoutGroupItemCollection Items { get; private set; }
        public bool GroupBordersVisible { get; set; } = true;
        public bool EnableIndentsWithoutBorders { get; set; }
        public LayoutControlItem AddItem(string text, Control control) { LayoutControlItem item = new LayoutControlItem { Text = text, Control = control }; Items.Add(item); return item; }
    }

    public class LayoutAppearanceCollection
    {
        public AppearanceObject Control { get; } = new AppearanceObject();
        public AppearanceObject ControlDisabled { get; } = new AppearanceObject();
        public AppearanceObject DisabledLayoutGroupCaption { get; } = new AppearanceObject();
        public AppearanceObject DisabledLayoutItem { get; } = new AppearanceObject();
    }

    public class OptionsCustomizationForm
    {
        public bool EnableUndoManager { get; set; } = true;
        public bool ShowLayoutTreeView { get; set; } = true;
        public bool ShowLoadButton { get; set; } = true;
        public bool ShowRedoButton { get; set; } = true;
        public bool ShowSaveButton { get; set; } = true;
        public bool ShowUndoButton { get; set; } = true;
    }

    /// <summary>Places its items' controls at the items' bounds, scaled to the control's size.</summary>
    public class LayoutControl : Panel, ISupportInitialize, IStyleController
    {
        LayoutControlGroup root;

        public LayoutControl()
        {
            Root = new LayoutControlGroup { Name = "Root" };
            Appearance = new LayoutAppearanceCollection();
            OptionsCustomizationForm = new OptionsCustomizationForm();
            LookAndFeel = new UserLookAndFeel(this);
        }

        public LayoutAppearanceCollection Appearance { get; private set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        AppearanceObject IStyleController.Appearance { get { return Appearance.Control; } }

        public LayoutControlGroup Root
        {
            get { return root; }
            set { root = value ?? new LayoutControlGroup(); PerformLayout(); }
        }

        public void BeginInit() { }
        public void EndInit() { PerformLayout(); }
        public void BeginUpdate() { SuspendLayout(); }
        public void EndUpdate() { ResumeLayout(); }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (root == null) return;
            Size design = root.Size.Width > 0 && root.Size.Height > 0 ? root.Size : ClientSize;
            float sx = design.Width > 0 ? (float)ClientSize.Width / design.Width : 1f;
            float sy = design.Height > 0 ? (float)ClientSize.Height / design.Height : 1f;
            Place(root, Point.Empty, sx, sy);
        }

        void Place(LayoutControlGroup group, Point origin, float sx, float sy)
        {
            foreach (BaseLayoutItem item in group.Items)
            {
                Point at = new Point(origin.X + item.Location.X, origin.Y + item.Location.Y);
                LayoutControlGroup inner = item as LayoutControlGroup;
                if (inner != null) { Place(inner, at, sx, sy); continue; }
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (controlItem == null || controlItem.Control == null) continue;
                Rectangle r = new Rectangle((int)(at.X * sx), (int)(at.Y * sy), (int)Math.Ceiling(item.Size.Width * sx), (int)Math.Ceiling(item.Size.Height * sy));
                r = new Rectangle(r.X + item.Padding.Left, r.Y + item.Padding.Top, r.Width - item.Padding.Left - item.Padding.Right, r.Height - item.Padding.Top - item.Padding.Bottom);
                if (item.TextVisible && !string.IsNullOrEmpty(item.Text))
                {
                    int room = (item.TextSize.Width > 0 ? item.TextSize.Width : TextRenderer.MeasureText(item.Text, Font).Width) + item.TextToControlDistance;
                    if (item.TextLocation == Locations.Top) { int h = Font.Height + item.TextToControlDistance; r.Y += h; r.Height -= h; }
                    else { r.X += room; r.Width -= room; }
                }
                if (controlItem.Control.Parent != this) Controls.Add(controlItem.Control);
                controlItem.Control.Bounds = r;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (root == null) return;
            Size design = root.Size.Width > 0 && root.Size.Height > 0 ? root.Size : ClientSize;
            float sx = design.Width > 0 ? (float)ClientSize.Width / design.Width : 1f;
            float sy = design.Height > 0 ? (float)ClientSize.Height / design.Height : 1f;
            foreach (LayoutControlItem item in root.Items.OfType<LayoutControlItem>().Where(i => i.TextVisible && !string.IsNullOrEmpty(i.Text) && i.Text.Trim().Length > 0))
                TextRenderer.DrawText(e.Graphics, item.Text, Font, new Point((int)(item.Location.X * sx) + item.Padding.Left, (int)(item.Location.Y * sy) + item.Padding.Top + 3), ForeColor);
        }
    }
}
