// Stand-in for DevExpress.Utils (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// AppearanceObject keeps the colours, font and text options that designer code sets; the stand-in
// controls apply them to the Windows Forms control they are built on.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }

    /// <summary>Which of an appearance's settings are in force.</summary>
    public class AppearanceOptions
    {
        readonly AppearanceObject owner;
        bool useBackColor, useForeColor, useFont, useBorderColor, useTextOptions, useImage;

        public AppearanceOptions(AppearanceObject owner) { this.owner = owner; }

        bool Set(ref bool field, bool value) { if (field != value) { field = value; owner.RaiseChanged(); } return value; }
        public bool UseBackColor { get { return useBackColor; } set { Set(ref useBackColor, value); } }
        public bool UseForeColor { get { return useForeColor; } set { Set(ref useForeColor, value); } }
        public bool UseFont { get { return useFont; } set { Set(ref useFont, value); } }
        public bool UseBorderColor { get { return useBorderColor; } set { Set(ref useBorderColor, value); } }
        public bool UseTextOptions { get { return useTextOptions; } set { Set(ref useTextOptions, value); } }
        public bool UseImage { get { return useImage; } set { Set(ref useImage, value); } }
    }

    /// <summary>Alignment and wrapping of an appearance's text.</summary>
    public class TextOptions
    {
        readonly AppearanceObject owner;
        HorzAlignment hAlignment;
        VertAlignment vAlignment;
        WordWrap wordWrap;
        Trimming trimming;

        public TextOptions(AppearanceObject owner) { this.owner = owner; }

        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; owner.Options.UseTextOptions = true; owner.RaiseChanged(); } }
        public VertAlignment VAlignment { get { return vAlignment; } set { vAlignment = value; owner.Options.UseTextOptions = true; owner.RaiseChanged(); } }
        public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; owner.Options.UseTextOptions = true; owner.RaiseChanged(); } }
        public Trimming Trimming { get { return trimming; } set { trimming = value; owner.Options.UseTextOptions = true; owner.RaiseChanged(); } }

        /// <summary>The content alignment these options give, for a Windows Forms control.</summary>
        internal ContentAlignment ToContentAlignment()
        {
            int col = hAlignment == HorzAlignment.Center ? 1 : hAlignment == HorzAlignment.Far ? 2 : 0;
            int row = vAlignment == VertAlignment.Top ? 0 : vAlignment == VertAlignment.Bottom ? 2 : 1;
            return (ContentAlignment)(1 << (row * 4 + col));
        }
    }

    /// <summary>Colours, font, image and text options of one element of a control.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AppearanceObject
    {
        Color backColor = Color.Empty, backColor2 = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
        Font font;
        Image image;
        LinearGradientMode gradientMode;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        /// <summary>Raised whenever a setting changes, so that the owning control can apply it.</summary>
        public event EventHandler Changed;
        internal void RaiseChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }

        // Setting a value turns its Use* option on, as the designer code expects both to go together.
        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = !value.IsEmpty; RaiseChanged(); } }
        public Color BackColor2 { get { return backColor2; } set { backColor2 = value; RaiseChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = !value.IsEmpty; RaiseChanged(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; Options.UseBorderColor = !value.IsEmpty; RaiseChanged(); } }
        public Font Font { get { return font ?? Control.DefaultFont; } set { font = value; Options.UseFont = value != null; RaiseChanged(); } }
        public Image Image { get { return image; } set { image = value; Options.UseImage = value != null; RaiseChanged(); } }
        public LinearGradientMode GradientMode { get { return gradientMode; } set { gradientMode = value; RaiseChanged(); } }

        /// <summary>Copies every setting of another appearance.</summary>
        public void Assign(AppearanceObject source)
        {
            if (source == null) return;
            backColor = source.backColor; backColor2 = source.backColor2; foreColor = source.foreColor;
            borderColor = source.borderColor; font = source.font; image = source.image; gradientMode = source.gradientMode;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseFont = source.Options.UseFont; Options.UseBorderColor = source.Options.UseBorderColor;
            Options.UseImage = source.Options.UseImage; Options.UseTextOptions = source.Options.UseTextOptions;
            RaiseChanged();
        }

        /// <summary>Puts every setting back to its default.</summary>
        public void Reset()
        {
            backColor = backColor2 = foreColor = borderColor = Color.Empty;
            font = null; image = null;
            Options.UseBackColor = Options.UseForeColor = Options.UseFont = Options.UseBorderColor = Options.UseImage = Options.UseTextOptions = false;
            RaiseChanged();
        }

        /// <summary>Applies the settings in force to a Windows Forms control.</summary>
        internal void ApplyTo(Control control)
        {
            if (control == null) return;
            if (Options.UseFont && font != null && !Equals(control.Font, font)) control.Font = font;
            if (Options.UseBackColor && !backColor.IsEmpty && control.BackColor != backColor)
            {
                try { control.BackColor = backColor; } catch (ArgumentException) { /* transparent colours are not allowed on every control */ }
            }
            if (Options.UseForeColor && !foreColor.IsEmpty && control.ForeColor != foreColor) control.ForeColor = foreColor;
        }

        /// <summary>Keeps a control in step with this appearance: applies it now and on every change.</summary>
        internal void BindTo(Control control)
        {
            ApplyTo(control);
            Changed += (s, e) => ApplyTo(control);
        }
    }

    /// <summary>Formatting of the values an editor or column displays.</summary>
    public enum FormatType { None, Numeric, DateTime, Custom }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;
        public IFormatProvider Format { get; set; }

        /// <summary>The text of a value under this format: "{0:...}" patterns and plain format strings both work.</summary>
        internal string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString)) return Convert.ToString(value);
            try
            {
                if (FormatString.Contains("{")) return string.Format(Format, FormatString, value);
                IFormattable f = value as IFormattable;
                return f != null ? f.ToString(FormatString, Format) : Convert.ToString(value);
            }
            catch (FormatException) { return Convert.ToString(value); }
        }
    }

    public enum Locations { Default, Top, Bottom, Left, Right }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }
}
