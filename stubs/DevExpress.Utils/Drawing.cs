// Stand-in for DevExpress.Utils.Drawing and DevExpress.Utils.Paint (DevExpress 19.1): no registry
// serves DevExpress and Mono has none. Drawing goes straight to System.Drawing.
using System;
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    /// <summary>A Graphics with the helpers the editors' view infos measure text with.</summary>
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; private set; }

        internal SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth)
        {
            return Graphics.MeasureString(text ?? string.Empty, font, maxWidth, format ?? StringFormat.GenericDefault);
        }

        public void Dispose()
        {
            if (Graphics != null) Graphics.Dispose();
            Graphics = null;
        }
    }

    /// <summary>The bounds of an element to draw or measure.</summary>
    public class ObjectInfoArgs
    {
        public ObjectInfoArgs() { }
        public ObjectInfoArgs(GraphicsCache cache) { Cache = cache; }
        public GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
    }

    /// <summary>Draws an editor's border and tells how much room it takes.</summary>
    public class BorderPainter
    {
        public BorderPainter(int width) { Width = width; }
        public int Width { get; private set; }

        /// <summary>The outer bounds of a border whose inside is the given rectangle.</summary>
        public Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e)
        {
            Rectangle r = e.Bounds;
            r.Inflate(Width, Width);
            return r;
        }

        /// <summary>The inside of a border with the given outer bounds.</summary>
        internal Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
        {
            Rectangle r = e.Bounds;
            r.Inflate(-Width, -Width);
            return r;
        }
    }
}

namespace DevExpress.Utils.Paint
{
    /// <summary>Paint settings of the DevExpress controls; the stand-in always paints through GDI+.</summary>
    public static class XPaint
    {
        /// <summary>Asks for GDI API painting; accepted, the Windows Forms controls paint as they always do.</summary>
        public static void ForceAPIPaint() { }
    }
}
