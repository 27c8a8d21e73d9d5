using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// Represents an annotation that draws an ellipse filling its bounds.
    /// </summary>
    public sealed class AnnotationCircle : AnnotationObject
    {
        /// <summary>
        /// The entry point for paint operations on the annotation. This method is called by the framework after the coordinates are properly calculated.
        /// </summary>
        /// <param name="gx">The target graphics to draw right on.</param>
        /// <param name="hitTest">A value indicating whether this call is for hit-testing the annotation.</param>
        /// <param name="r">Bounds of the annotation to draw, in client coordinates.</param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // An empty drag rectangle has no ellipse to draw.
            if (RectangleGeometry.IsDegenerate (r))
                return;

            Rectangle rect = this.NormalizeRect (r);
            if (BackColor != Color.Transparent)
                gx.FillEllipse (FillBrush, rect.X, rect.Y, rect.Width, rect.Height);
            gx.DrawEllipse (OutlinePen, rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
