// Stand-in for DevExpress.XtraEditors.ViewInfo, .Drawing and .Registrator (DevExpress 19.1): no registry
// serves DevExpress and Mono has none. View infos measure an editor's parts from the Windows Forms
// control or the cell they stand for; painters and the editor registry are kept as plain records.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>The layout of an editor or an editor cell: its bounds, its border and the room inside.</summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; BorderPainter = new BorderPainter(item != null && item.BorderStyle == Controls.BorderStyles.NoBorder ? 0 : 2); }

        public RepositoryItem Item { get; private set; }
        public object EditValue { get; set; }
        public Rectangle Bounds { get; set; }
        public BorderPainter BorderPainter { get; private set; }
        public string DisplayText { get { return Item == null ? Convert.ToString(EditValue) : Item.GetDisplayText(EditValue); } }

        /// <summary>The room inside the border.</summary>
        public Rectangle ClientRect
        {
            get { return BorderPainter.GetObjectClientRectangle(new ObjectInfoArgs { Bounds = Bounds }); }
        }

        /// <summary>Recomputes the layout for the current bounds and value.</summary>
        public virtual void CalcViewInfo(Graphics g) { }
    }

    public class TextEditViewInfo : BaseEditViewInfo
    {
        readonly TextBox textBox;

        public TextEditViewInfo(RepositoryItem item) : base(item) { }
        internal TextEditViewInfo(TextEdit edit) : base(edit.Properties)
        {
            textBox = edit;
            EditValue = edit.EditValue;
            Bounds = new Rectangle(Point.Empty, edit.Size);
        }

        /// <summary>Where the text goes: the inside of the border, less the text box's own margins.</summary>
        public Rectangle MaskBoxRect
        {
            get
            {
                Rectangle r = textBox != null ? textBox.ClientRectangle : ClientRect;
                r.Inflate(-1, 0);
                return r;
            }
        }

        public Font Font { get { return textBox != null ? textBox.Font : Item.Appearance.Font; } }

        /// <summary>The height the text needs when it is wrapped at the given width.</summary>
        public int CalcHeight(GraphicsCache cache, int width)
        {
            string text = textBox != null ? textBox.Text : DisplayText;
            SizeF size = cache.CalcTextSize(string.IsNullOrEmpty(text) ? " " : text, Font, StringFormat.GenericTypographic, Math.Max(1, width));
            return (int)Math.Ceiling(size.Height);
        }
    }

    public class MemoEditViewInfo : TextEditViewInfo
    {
        public MemoEditViewInfo(RepositoryItem item) : base(item) { }
        internal MemoEditViewInfo(MemoEdit edit) : base(edit) { }
    }

    public class ProgressBarViewInfo : BaseEditViewInfo
    {
        public ProgressBarViewInfo(RepositoryItem item) : base(item) { }

        /// <summary>Where the bar ends for the current value.</summary>
        internal Rectangle ProgressBounds { get; private set; }

        public override void CalcViewInfo(Graphics g)
        {
            RepositoryItemProgressBar bar = Item as RepositoryItemProgressBar;
            Rectangle r = ClientRect;
            if (bar == null || bar.Maximum <= bar.Minimum) { ProgressBounds = new Rectangle(r.Location, new Size(0, r.Height)); return; }
            int w = (int)((long)r.Width * (bar.GetPosition(EditValue) - bar.Minimum) / (bar.Maximum - bar.Minimum));
            ProgressBounds = new Rectangle(r.X, r.Y, w, r.Height);
        }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>Draws an editor's frame and face; the stand-in's editors are drawn by Windows Forms.</summary>
    public class BaseEditPainter { }
    public class TextEditPainter : BaseEditPainter { }
    public class ButtonEditPainter : TextEditPainter { }
}

namespace DevExpress.XtraEditors.Registrator
{
    /// <summary>An editor kind: its name and the types that make it up.</summary>
    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, Drawing.BaseEditPainter painter, bool designTimeVisible)
        {
            Name = name;
            PropertiesType = propertiesType;
        }

        public string Name { get; private set; }
        internal Type PropertiesType { get; private set; }
    }

    public class EditorClassInfoCollection : Collection<EditorClassInfo>
    {
        public EditorClassInfo this[string name]
        {
            get { foreach (EditorClassInfo i in this) if (i.Name == name) return i; return null; }
        }

        /// <summary>Registering a name again replaces the earlier entry.</summary>
        protected override void InsertItem(int index, EditorClassInfo item)
        {
            EditorClassInfo old = this[item.Name];
            if (old != null) { int i = IndexOf(old); RemoveAt(i); if (index > i) index--; }
            base.InsertItem(Math.Min(index, Count), item);
        }
    }

    /// <summary>The editor kinds the application has registered, by name.</summary>
    public class EditorRegistrationInfo
    {
        public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}
