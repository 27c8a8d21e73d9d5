using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// Represents an annotation that draws a rectangle.
    /// </summary>
    public sealed class AnnotationRectangle : AnnotationObject
    {
        /// <summary>
        /// The entry point for paint operations on the annotation. This method is called by the framework after the coordinates are properly calculated.
        /// </summary>
        /// <param name="gx">The target graphics to draw right on.</param>
        /// <param name="hitTest">A value indicating whether this call is for hit-testing the annotation.</param>
        /// <param name="r">Bounds of the annotation to draw, in client coordinates.</param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            Rectangle rect = this.NormalizeRect (r);
            // As for the arc, the inside is filled only for a non-transparent back colour, and the
            // outline goes on top of the fill.
            if (BackColor != Color.Transparent)
                gx.FillRectangle (FillBrush, rect);
            gx.DrawRectangle (OutlinePen, rect);
        }
    }
}
