using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// Represents an annotation that draws a quarter arc.
    /// </summary>
    public sealed class AnnotationArc : AnnotationObject
    {
        /// <summary>
        /// The entry point for paint operations on the annotation. This method is called by the framework after the coordinates are properly calculated.
        /// </summary>
        /// <param name="gx">The target graphics to draw right on.</param>
        /// <param name="hitTest">A value indicating whether this call is for hit-testing the annotation. The interactive system calls this method with this parameter set to false to paint true graphics, and passes true for hit-testing.</param>
        /// <param name="r">Bounds of the annotation to draw, in client coordinates.</param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // GDI+ angles run clockwise from the positive x axis. An arc starting at 90 with a
            // 90-degree sweep is the lower-left quarter of the ellipse.
            double startAngle = 90;
            // An empty drag rectangle has no arc to draw.
            if (RectangleGeometry.IsDegenerate (r))
                return;

            Rectangle arc = this.NormalizeRect (r);
            int width = arc.Width;
            int height = arc.Height;
            // The ellipse is twice the size of the bounds, so one quarter of it fills them
            // exactly. For example, 40 by 20 bounds give an 80 by 40 ellipse.
            arc.Width = 2 * width;
            arc.Height = 2 * height;

            // The sign of r's width and height records the drag direction. The ellipse is shifted
            // and the start quadrant chosen so the arc bows toward the corner the drag came from.
            if (r.Width < 0)
            {
                arc.X -= width;
                if (r.Height < 0)
                {
                    startAngle = 270;
                }
                else
                {
                    arc.Y -= height;
                    startAngle = 0;
                }
            }
            else
            {
                if (r.Height < 0)
                    startAngle = 180;
                else
                    arc.Y -= height;
            }

            // The pie is filled only for a non-transparent back colour. The outline is drawn
            // afterwards so the fill does not cover it.
            if (BackColor != Color.Transparent)
                gx.FillPie (FillBrush, arc, startAngle, 90);
            gx.DrawArc (OutlinePen, arc.X, arc.Y, arc.Width, arc.Height, startAngle, 90);
        }
    }
}
