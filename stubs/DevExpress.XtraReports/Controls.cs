// Stand-in for DevExpress.XtraReports.UI report controls (DevExpress 19.1): no registry serves DevExpress and
// Mono has none. A control keeps its place, size, text and look (own, from its style, or from its parent), its
// children, its data bindings and its print events; the report's layout reads them to lay out its pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;

namespace DevExpress.XtraReports.UI
{
    public delegate void PrintOnPageEventHandler(object sender, PrintOnPageEventArgs e);

    /// <summary>Raised for a control placed on a page, once the pages are counted, with the page's index.</summary>
    public class PrintOnPageEventArgs : EventArgs
    {
        internal PrintOnPageEventArgs(int pageIndex) { PageIndex = pageIndex; }
        public int PageIndex { get; private set; }
    }

    /// <summary>Which of a style's settings win over the control's own.</summary>
    public class StylePriority
    {
        public bool UseFont { get; set; } = true;
        public bool UseForeColor { get; set; } = true;
        public bool UseBackColor { get; set; } = true;
        public bool UseBorderColor { get; set; } = true;
        public bool UseBorders { get; set; } = true;
        public bool UseBorderWidth { get; set; } = true;
        public bool UseTextAlignment { get; set; } = true;
    }

    /// <summary>A named set of look settings that controls take through StyleName or Styles.Style.</summary>
    public class XRControlStyle
    {
        internal Font font;
        internal Color? foreColor, backColor;
        internal BorderSide? borders;
        internal PaddingInfo? padding;
        internal TextAlignment? textAlignment;

        public XRControlStyle() { }
        public string Name { get; set; }
        public Font Font { get { return font; } set { font = value; } }
        public Color ForeColor { get { return foreColor ?? Color.Empty; } set { foreColor = value; } }
        public Color BackColor { get { return backColor ?? Color.Empty; } set { backColor = value; } }
        public BorderSide Borders { get { return borders ?? BorderSide.None; } set { borders = value; } }
        public PaddingInfo Padding { get { return padding ?? new PaddingInfo(); } set { padding = value; } }
        public TextAlignment TextAlignment { get { return textAlignment ?? TextAlignment.TopLeft; } set { textAlignment = value; } }
    }

    public class XRControlStyles
    {
        public XRControlStyle Style { get; set; }
    }

    /// <summary>Binds a property of a control to a member of the rows of its report's data source.</summary>
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataMember = dataMember;
        }

        internal string PropertyName { get; private set; }
        internal string DataMember { get; private set; }
    }

    public class XRBindingCollection : Collection<XRBinding> { }

    /// <summary>The children of a control or band, in the order they were added.</summary>
    public class XRControlCollection : Collection<XRControl>
    {
        readonly XRControl owner;
        internal XRControlCollection(XRControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, XRControl item) { item.Parent = owner; base.InsertItem(index, item); }
        protected override void RemoveItem(int index) { this[index].Parent = null; base.RemoveItem(index); }
        public void AddRange(XRControl[] controls) { foreach (XRControl c in controls) Add(c); }
        public XRControl this[string name] { get { return this.FirstOrDefault(c => c.Name == name); } }
    }

    /// <summary>The base of every report element: bounds in report units, text, look, children, bindings and print events.</summary>
    public class XRControl : Component
    {
        float left, top, width = 100f, height = 23f;
        Font font;
        Color? foreColor, backColor, borderColor;
        BorderSide? borders;
        float? borderWidth;
        PaddingInfo? padding;
        TextAlignment? textAlignment;
        string text = string.Empty;

        public XRControl()
        {
            Controls = new XRControlCollection(this);
            DataBindings = new XRBindingCollection();
            StylePriority = new StylePriority();
            Styles = new XRControlStyles();
        }

        public string Name { get; set; }
        public virtual float Dpi { get; set; } = 100f;
        public bool Visible { get; set; } = true;
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool Multiline { get; set; }
        public bool KeepTogether { get; set; }
        public string StyleName { get; set; }
        public string EvenStyleName { get; set; }
        public XRControlStyles Styles { get; private set; }
        public StylePriority StylePriority { get; private set; }
        public XRControlCollection Controls { get; private set; }
        public XRBindingCollection DataBindings { get; private set; }
        public XRControl Parent { get; internal set; }
        public bool LockedInUserDesigner { get; set; }
        public PaddingInfo SnapLinePadding { get; set; }

        /// <summary>Every control below this one, depth first.</summary>
        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            foreach (XRControl child in Controls)
            {
                if (child is T match) yield return match;
                foreach (T inner in child.AllControls<T>()) yield return inner;
            }
            if (this is XtraReport report)
                foreach (Band band in report.Bands)
                {
                    if (band is T match) yield return match;
                    foreach (T inner in band.AllControls<T>()) yield return inner;
                }
        }

        /// <summary>Moves the control to the end of its parent's children, so it is drawn over the others.</summary>
        public void BringToFront()
        {
            if (Parent == null) return;
            XRControl parent = Parent;
            parent.Controls.Remove(this);
            parent.Controls.Add(this);
        }

        /// <summary>Moves the control to the start of its parent's children, so the others are drawn over it.</summary>
        public void SendToBack()
        {
            if (Parent == null) return;
            XRControl parent = Parent;
            parent.Controls.Remove(this);
            parent.Controls.Insert(0, this);
        }

        public event PrintEventHandler BeforePrint;
        public event PrintOnPageEventHandler PrintOnPage;
        public event EventHandler TextChanged;

        internal void OnBeforePrint() { BeforePrint?.Invoke(this, new PrintEventArgs()); }
        internal bool HasPrintOnPage { get { return PrintOnPage != null; } }
        internal void OnPrintOnPage(int pageIndex) { PrintOnPage?.Invoke(this, new PrintOnPageEventArgs(pageIndex)); }

        public virtual string Text
        {
            get { return text; }
            set { string old = text; text = value ?? string.Empty; if (old != text) TextChanged?.Invoke(this, EventArgs.Empty); }
        }

        #region Bounds

        public virtual float LeftF { get { return left; } set { left = value; } }
        public virtual float TopF { get { return top; } set { top = value; } }
        public virtual float WidthF { get { return width; } set { width = value; } }
        public virtual float HeightF { get { return height; } set { height = value; } }
        public int Width { get { return (int)Math.Round(WidthF); } set { WidthF = value; } }
        public int Height { get { return (int)Math.Round(HeightF); } set { HeightF = value; } }
        public PointFloat LocationFloat { get { return new PointFloat(LeftF, TopF); } set { LeftF = value.X; TopF = value.Y; } }
        public PointF LocationF { get { return new PointF(LeftF, TopF); } set { LeftF = value.X; TopF = value.Y; } }
        public SizeF SizeF { get { return new SizeF(WidthF, HeightF); } set { WidthF = value.Width; HeightF = value.Height; } }

        #endregion

        #region Look: own setting, else the style's, else the parent's

        /// <summary>The style in force: the one set directly, else the one named from the report's style sheet.</summary>
        internal XRControlStyle Style
        {
            get
            {
                if (Styles.Style != null) return Styles.Style;
                if (string.IsNullOrEmpty(StyleName)) return null;
                for (XRControl c = this; c != null; c = c.Parent ?? (c as XtraReport)?.OwnerSubreport)
                    if (c is XtraReport report && report.StyleSheet[StyleName] != null) return report.StyleSheet[StyleName];
                return null;
            }
        }

        T Resolve<T>(T? own, Func<XRControlStyle, T?> fromStyle, bool stylePriority, Func<XRControl, T> fromParent, T fallback) where T : struct
        {
            XRControlStyle style = Style;
            T? styled = style == null ? null : fromStyle(style);
            if (styled.HasValue && (stylePriority || !own.HasValue)) return styled.Value;
            if (own.HasValue) return own.Value;
            return Parent != null ? fromParent(Parent) : fallback;
        }

        public virtual Font Font
        {
            get
            {
                XRControlStyle style = Style;
                if (style != null && style.font != null && (StylePriority.UseFont || font == null)) return style.font;
                return font ?? (Parent != null ? Parent.Font : (this as XtraReport)?.OwnerSubreport?.Font ?? DefaultFont);
            }
            set { font = value; }
        }

        internal static readonly Font DefaultFont = new Font("Times New Roman", 9.75f);

        public virtual Color ForeColor { get { return Resolve(foreColor, s => s.foreColor, StylePriority.UseForeColor, p => p.ForeColor, Color.Black); } set { foreColor = value; } }
        public virtual Color BackColor { get { return Resolve(backColor, s => s.backColor, StylePriority.UseBackColor, p => p.BackColor, Color.Transparent); } set { backColor = value; } }
        public virtual Color BorderColor { get { return borderColor ?? (Parent != null ? Parent.BorderColor : Color.Black); } set { borderColor = value; } }
        public virtual BorderSide Borders { get { return Resolve(borders, s => s.borders, StylePriority.UseBorders, p => p.Borders, BorderSide.None); } set { borders = value; } }
        public virtual float BorderWidth { get { return borderWidth ?? (Parent != null ? Parent.BorderWidth : 1f); } set { borderWidth = value; } }
        public virtual TextAlignment TextAlignment { get { return Resolve(textAlignment, s => s.textAlignment, StylePriority.UseTextAlignment, p => p.TextAlignment, TextAlignment.TopLeft); } set { textAlignment = value; } }
        public virtual PaddingInfo Padding { get { return Resolve(padding, s => s.padding, true, p => DefaultPadding, DefaultPadding); } set { padding = value; } }
        internal virtual PaddingInfo DefaultPadding { get { return new PaddingInfo(); } }

        #endregion

        #region Report tree

        /// <summary>The report the control belongs to.</summary>
        internal XtraReport Report
        {
            get
            {
                for (XRControl c = this; c != null; c = c.Parent) if (c is XtraReport r) return r;
                return null;
            }
        }

        /// <summary>The report at the top: through the subreports that show the control's report.</summary>
        public XtraReport RootReport
        {
            get
            {
                XtraReport report = Report;
                while (report != null && report.OwnerSubreport != null && report.OwnerSubreport.Report != null) report = report.OwnerSubreport.Report;
                return report;
            }
        }

        /// <summary>The band the control is in; a band is its own band.</summary>
        public Band Band
        {
            get
            {
                for (XRControl c = this; c != null; c = c.Parent) if (c is Band b) return b;
                return null;
            }
        }

        #endregion
    }

    /// <summary>A control that shows a text.</summary>
    public class XRLabel : XRControl
    {
        object value;
        public float Angle { get; set; }

        /// <summary>The text as lines.</summary>
        public string[] Lines
        {
            get { return Text.Replace("\r\n", "\n").Split('\n'); }
            set { Text = string.Join("\r\n", value ?? new string[0]); }
        }

        /// <summary>A value shown as its text.</summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; Text = Convert.ToString(value); }
        }

        internal override PaddingInfo DefaultPadding { get { return new PaddingInfo(2, 2, 0, 0, 100f); } }
    }

    /// <summary>Shows the page number and the last page number, through its format.</summary>
    public class XRPageInfo : XRLabel
    {
        public PageInfo PageInfo { get; set; }
        public int StartPageNumber { get; set; } = 1;
        public string Format { get; set; }

        /// <summary>The text shown on a page (index from 0) of a document of count pages: its number and the last number.</summary>
        internal string TextOn(int pageIndex, int pageCount)
        {
            return string.Format(Format ?? "{0} / {1}", pageIndex + StartPageNumber, pageCount + StartPageNumber - 1);
        }
    }

    /// <summary>A table: rows of cells laid out across its width.</summary>
    public class XRTable : XRControl, ISupportInitialize
    {
        public XRTable() { Rows = new XRTableRowCollection(this); }
        public XRTableRowCollection Rows { get; private set; }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>The table's size follows its rows and cells already.</summary>
        public void AdjustSize() { }

        public override float HeightF
        {
            get { return Rows.Count == 0 ? base.HeightF : Rows.Sum(r => r.HeightF); }
            set
            {
                if (Rows.Count == 0) { base.HeightF = value; return; }
                float k = value / Math.Max(1f, HeightF);
                foreach (XRTableRow r in Rows) r.HeightF *= k;
            }
        }
    }

    /// <summary>The controls of a given kind among a control's children (a table's rows, a row's cells).</summary>
    public class XRTypedControlCollection<T> : IEnumerable<T> where T : XRControl
    {
        readonly XRControl owner;
        internal XRTypedControlCollection(XRControl owner) { this.owner = owner; }

        IEnumerable<T> Items { get { return owner.Controls.OfType<T>(); } }
        public int Count { get { return Items.Count(); } }
        public T this[int index] { get { return Items.ElementAt(index); } }
        public void Add(T item) { owner.Controls.Add(item); }
        public void AddRange(T[] items) { foreach (T item in items) Add(item); }
        internal int IndexOf(T item) { return Items.ToList().IndexOf(item); }

        public IEnumerator<T> GetEnumerator() { return Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class XRTableRowCollection : XRTypedControlCollection<XRTableRow>
    {
        internal XRTableRowCollection(XRTable table) : base(table) { }
    }

    /// <summary>A row of a table; its cells share its height.</summary>
    public class XRTableRow : XRControl
    {
        float? height;

        public XRTableRow() { Cells = new XRTableCellCollection(this); }
        public XRTableCellCollection Cells { get; private set; }
        public double Weight { get; set; } = 1;
        internal XRTable Table { get { return Parent as XRTable; } }
        public override float HeightF { get { return height ?? 25f; } set { height = value; } }
        public override float WidthF { get { return Table != null ? Table.WidthF : base.WidthF; } set { if (Table != null) Table.WidthF = value; else base.WidthF = value; } }

        public override float TopF
        {
            get { return Table == null ? base.TopF : Table.Rows.TakeWhile(r => r != this).Sum(r => r.HeightF); }
            set { }
        }
    }

    public class XRTableCellCollection : XRTypedControlCollection<XRTableCell>
    {
        internal XRTableCellCollection(XRTableRow row) : base(row) { }
    }

    /// <summary>A cell: its width is set directly, or a share of the row by its weight.</summary>
    public class XRTableCell : XRLabel
    {
        float? width;

        public double Weight { get; set; } = 1;
        internal XRTableRow Row { get { return Parent as XRTableRow; } }
        internal bool HasOwnWidth { get { return width.HasValue; } }

        public override float WidthF
        {
            get
            {
                if (width.HasValue || Row == null) return width ?? base.WidthF;
                return TableLayout.CellWidths(Row)[Row.Cells.IndexOf(this)];
            }
            set { width = value; }
        }

        public override float HeightF { get { return Row != null ? Row.HeightF : base.HeightF; } set { if (Row != null) Row.HeightF = value; else base.HeightF = value; } }

        public override float LeftF
        {
            get { return Row == null ? base.LeftF : TableLayout.CellWidths(Row).Take(Row.Cells.IndexOf(this)).Sum(); }
            set { }
        }

        public override float TopF { get { return 0; } set { } }
    }

    internal static class TableLayout
    {
        /// <summary>Widths of a row's cells: those set directly, and the rest of the table's width shared by weight.</summary>
        internal static float[] CellWidths(XRTableRow row)
        {
            var cells = row.Cells;
            var widths = new float[cells.Count];
            float fixedWidth = 0;
            double weights = 0;
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].HasOwnWidth) { widths[i] = cells[i].WidthF; fixedWidth += widths[i]; }
                else weights += cells[i].Weight;
            }
            float tableWidth = row.Table != null ? row.Table.WidthF : row.WidthF;
            float rest = Math.Max(0, tableWidth - fixedWidth);
            for (int i = 0; i < cells.Count; i++)
                if (!cells[i].HasOwnWidth) widths[i] = weights > 0 ? (float)(rest * cells[i].Weight / weights) : 0;
            return widths;
        }
    }

    /// <summary>Shows an image.</summary>
    public class XRPictureBox : XRControl
    {
        Image image;
        public Image Image { get { return image ?? ImageSource?.Image; } set { image = value; } }
        public ImageSource ImageSource { get; set; }

        /// <summary>An image file to show; it is read when the image is first needed.</summary>
        public string ImageUrl { get; set; }
        public ImageSizeMode Sizing { get; set; }

        internal Image ImageToShow
        {
            get
            {
                if (Image == null && !string.IsNullOrEmpty(ImageUrl) && System.IO.File.Exists(ImageUrl)) image = System.Drawing.Image.FromFile(ImageUrl);
                return Image;
            }
        }
    }

    public enum LineDirection { Horizontal, BackSlant }

    /// <summary>Draws a line across its bounds.</summary>
    public class XRLine : XRControl
    {
        public XRLine() { HeightF = 2f; }
        public float LineWidth { get; set; } = 1;
        public LineDirection LineDirection { get; set; }
        public System.Drawing.Drawing2D.DashStyle LineStyle { get; set; }
    }

    /// <summary>Starts a new page where it stands.</summary>
    public class XRPageBreak : XRControl
    {
        public XRPageBreak() { HeightF = 0f; }
    }

    /// <summary>Shows another report at its place; the report grows it as tall as it needs.</summary>
    public class XRSubreport : XRControl
    {
        XtraReport source;

        public XtraReport ReportSource
        {
            get { return source; }
            set { source = value; if (value != null) value.OwnerSubreport = this; }
        }
    }

    /// <summary>Shows rich text; the pages show its plain text.</summary>
    public class XRRichText : XRControl
    {
        string rtf;

        public string Rtf
        {
            get { return rtf ?? string.Empty; }
            set
            {
                rtf = value;
                using (var server = new DevExpress.XtraRichEdit.RichEditDocumentServer())
                {
                    server.RtfText = value ?? string.Empty;
                    base.Text = server.Text;
                }
            }
        }

        public override string Text { get { return base.Text; } set { rtf = null; html = null; base.Text = value; } }

        string html;

        /// <summary>HTML content; the pages show its text without the tags.</summary>
        public string Html
        {
            get { return html ?? string.Empty; }
            set
            {
                string plain = System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, @"<br\s*/?>|</p>|</div>|</tr>", "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                plain = System.Text.RegularExpressions.Regex.Replace(plain, "<[^>]*>", string.Empty);
                base.Text = System.Net.WebUtility.HtmlDecode(plain).Trim();
                rtf = null;
                html = value;
            }
        }
    }
}
