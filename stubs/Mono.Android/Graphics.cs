// Stand-in for Android.Graphics, Android.Graphics.Drawables, Android.Util and Android.Text (Mono.Android):
// colours (real ARGB arithmetic and parsing), points, drawables that remember their colour or resource,
// typed values and the text helpers the app calls. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b) { }
        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a) { }
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;
        public int ToArgb() => _argb;
        public static implicit operator int(Color c) => c._argb;
        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;
        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;

        /// <summary>#RRGGBB, #AARRGGBB or a colour name, as android.graphics.Color.parseColor takes.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString.StartsWith("#"))
            {
                string hex = colorString.Substring(1);
                if (hex.Length == 6) return new Color(unchecked((int)0xff000000) | int.Parse(hex, NumberStyles.HexNumber));
                if (hex.Length == 8) return new Color(unchecked((int)uint.Parse(hex, NumberStyles.HexNumber)));
                if (hex.Length == 3) return ParseColor("#" + hex[0] + hex[0] + hex[1] + hex[1] + hex[2] + hex[2]);
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            var named = System.Drawing.Color.FromName(colorString);
            if (!named.IsKnownColor) throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(named.ToArgb());
        }

        public override string ToString() => "#" + _argb.ToString("X8");
        public override bool Equals(object obj) => obj is Color c && c._argb == _argb;
        public override int GetHashCode() => _argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color Red => new Color(unchecked((int)0xffff0000));
        public static Color Green => new Color(unchecked((int)0xff00ff00));
        public static Color Blue => new Color(unchecked((int)0xff0000ff));
        public static Color Yellow => new Color(unchecked((int)0xffffff00));
        public static Color Gray => new Color(unchecked((int)0xff888888));
        public static Color DarkGray => new Color(unchecked((int)0xff444444));
        public static Color LightGray => new Color(unchecked((int)0xffcccccc));
        public static Color Transparent => new Color(0);
        public static Color Orange => new Color(unchecked((int)0xffffa500));
        public static Color DarkOrange => new Color(unchecked((int)0xffff8c00));
        public static Color Brown => new Color(unchecked((int)0xffa52a2a));
        public static Color Purple => new Color(unchecked((int)0xff800080));
        public static Color DodgerBlue => new Color(unchecked((int)0xff1e90ff));
        public static Color DarkRed => new Color(unchecked((int)0xff8b0000));
        public static Color DarkGreen => new Color(unchecked((int)0xff006400));
        public static Color DarkBlue => new Color(unchecked((int)0xff00008b));
        public static Color DeepPink => new Color(unchecked((int)0xffff1493));
        public static Color LightGreen => new Color(unchecked((int)0xff90ee90));
        public static Color LightBlue => new Color(unchecked((int)0xffadd8e6));
        public static Color Cyan => new Color(unchecked((int)0xff00ffff));
        public static Color Magenta => new Color(unchecked((int)0xffff00ff));
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
        public static Typeface Default => new Typeface(TypefaceStyle.Normal);
        public static Typeface DefaultBold => new Typeface(TypefaceStyle.Bold);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(style);
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, SrcIn = 5, SrcAtop = 9, Multiply = 13, Screen = 14 }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
        public Paint() { }
        public Paint(PaintFlags flags) { }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; }
        public bool AntiAlias { get; set; }
        public void SetStyle(Style style) { }
    }
    [Flags] public enum PaintFlags { AntiAlias = 1 }

    public class Path : Java.Lang.Object
    {
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void Close() { }
        public void Reset() { }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }
        public Canvas(Bitmap bitmap) { }
        public int Width { get; set; }
        public int Height { get; set; }
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawRect(Rect r, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
        public void DrawText(string text, float x, float y, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawColor(Color color) { }
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public enum Config { Argb8888 = 5, Rgb565 = 3 }
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };
        public void Recycle() { }
    }

    /// <summary>Decodes a drawable resource: the placeholder images are 1 x 1.</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            if (opts != null) { opts.OutWidth = 1; opts.OutHeight = 1; opts.OutMimeType = "image/png"; }
            return opts != null && opts.InJustDecodeBounds ? null : new Bitmap { Width = 1, Height = 1 };
        }
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => DecodeResource(res, id, null);
        public static Task<Bitmap> DecodeResourceAsync(Android.Content.Res.Resources res, int id, Options opts) => Task.FromResult(DecodeResource(res, id, opts));
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        internal Drawable(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
        public Rect Bounds { get; private set; } = new Rect();
        public ColorFilter ColorFilter { get; private set; }
        public int Alpha { get; set; } = 255;
        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = new PorterDuffColorFilter(color, mode); }
        public virtual void SetColorFilter(ColorFilter cf) { ColorFilter = cf; }
        public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); }
        public virtual void Draw(Canvas canvas) { }
        public int IntrinsicHeight { get; set; } = 1;
        public int IntrinsicWidth { get; set; } = 1;
        public Drawable Mutate() => this;
        public void SetTint(int tintColor) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    /// <summary>A shape drawable: the fill colour, stroke and corner radius are kept.</summary>
    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public Color FillColor { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public float CornerRadius { get; set; }
        public void SetColor(int argb) => FillColor = new Color(argb);
        public void SetColor(Color color) => FillColor = color;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetStroke(int width, int color) => SetStroke(width, new Color(color));
        public void SetStroke(int width, Color color, float dashWidth, float dashGap) => SetStroke(width, color);
        public void SetShape(ShapeType shape) { }
        public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }
    }

    public class ShapeDrawable : Drawable { }

    /// <summary>Layers of drawables (a layer-list), drawn one over another.</summary>
    public class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;
        public LayerDrawable(Drawable[] layers) { _layers = layers; }
        public int NumberOfLayers => _layers.Length;
        public Drawable GetDrawable(int index) => _layers[index];
    }
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }
    public enum DataType { Null = 0, Reference = 1, Attribute = 2, String = 3, Float = 4, Dimension = 5, Fraction = 6, IntDec = 16, IntHex = 17, IntBoolean = 18, IntColorArgb8 = 28 }

    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespace_, string name);
        int GetAttributeIntValue(string namespace_, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue);
        int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue);
        float GetAttributeFloatValue(string namespace_, string attribute, float defaultValue);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public float ScaledDensity { get; set; } = 2.625f;
        public float Xdpi { get; set; } = 420;
        public float Ydpi { get; set; } = 420;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public class TypedValue : Java.Lang.Object
    {
        public DataType Type { get; set; }
        public int Data { get; set; }
        public int ResourceId { get; set; }
        public string String { get; set; }

        /// <summary>Packs a whole-number dimension: value in the upper bits, unit in the low 4.</summary>
        internal static int CreateComplexDimension(int value, ComplexUnitType unit) => (value << 8) | (int)unit;

        public static float ComplexToDimension(int data, DisplayMetrics metrics) => ApplyDimension((ComplexUnitType)(data & 0xf), data >> 8, metrics);
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            float f = ComplexToDimension(data, metrics);
            int res = (int)(f >= 0 ? f + 0.5f : f - 0.5f);
            return res != 0 ? res : (data >> 8) == 0 ? 0 : (f > 0 ? 1 : -1);
        }
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return 0;
            }
        }
    }

    /// <summary>Android's log, written to standard error.</summary>
    public static class Log
    {
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Info(tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Error(tag, string.Format(format, args));
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, NumberFlagSigned = 4096, NumberFlagDecimal = 8192, TextVariationPassword = 128, TextVariationVisiblePassword = 144, TextVariationUri = 16 }
    [Flags] public enum SpanTypes { ExclusiveExclusive = 33, InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveInclusive = 34 }
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public interface IEditable : Java.Lang.ICharSequence { }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string _text;
        public SpannableString(string text) { _text = text ?? ""; }
        public SpannableString(Java.Lang.ICharSequence text) : this(text?.ToString()) { }
        public char CharAt(int index) => _text[index];
        public int Length() => _text.Length;
        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(_text.Substring(start, end - start));
        public override string ToString() => _text;
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _text.GetEnumerator();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder(string text) : base(text) { }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;
        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
    }

    public static class Html
    {
        public static Java.Lang.ICharSequence FromHtml(string source) => new SpannableString(System.Text.RegularExpressions.Regex.Replace(source ?? "", "<[^>]+>", ""));
        public static Java.Lang.ICharSequence FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object { public ForegroundColorSpan(Android.Graphics.Color color) { } }
    public class StyleSpan : Java.Lang.Object { public StyleSpan(Android.Graphics.TypefaceStyle style) { } }
    public class RelativeSizeSpan : Java.Lang.Object { public RelativeSizeSpan(float proportion) { } }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { public static IMovementMethod Instance => new LinkMovementMethod(); }
}

namespace Android.Text.Format
{
    /// <summary>The device's date and time format settings: 24-hour clock, day-month-year order.</summary>
    public class DateFormat : Java.Lang.Object
    {
        public static bool Is24HourFormat(Context context) => true;
        public static char[] GetDateFormatOrder(Context context) => new[] { 'd', 'M', 'y' };
    }
}
