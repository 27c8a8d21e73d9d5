using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// Represents an annotation that draws an arrow.
    /// </summary>
    [
        Description("Represents an annotation that draws an arrow."),
        Serializable
    ]
    public sealed class AnnotationArrow : AnnotationObject
    {
        SerializableArrowCap _startCap;
        SerializableArrowCap _endCap;

        /// <summary>
        /// Creates a new instance of the <see cref="AnnotationArrow"/> class.
        /// </summary>
        public AnnotationArrow ()
            : base ()
        {
            _startCap = null;
            // By default there is no start cap and a filled 5 by 5 arrowhead at the end, so a new
            // arrow points from its first corner to its second.
            _endCap = new SerializableArrowCap (new AdjustableArrowCap (5,5, true));
        }


        /// <summary>
        /// Gets or sets the arrow cap that this <see cref="AnnotationArrow"/> object uses to draw an arrow at the start of the line.
        /// </summary>
        public AdjustableArrowCap StartCap
        {
            get { return _startCap == null ? null : _startCap.arrowCap; }
            // A null value removes the cap. Any other value is wrapped so that it can be saved
            // with the chart.
            set { _startCap = value == null ? null : new SerializableArrowCap(value); }
        }
        /// <summary>
        /// Gets or sets the arrow cap that this <see cref="AnnotationArrow"/> object uses to draw an arrow at the end of the line.
        /// </summary>
        public AdjustableArrowCap EndCap
        {
            get { return _endCap == null ? null : _endCap.arrowCap; }
            set { _endCap = value == null ? null : new SerializableArrowCap (value); }
        }

        /// <summary>
        /// The entry point for paint operations on the annotation. This method is called by the framework after the coordinates are properly calculated.
        /// </summary>
        /// <param name="gx">The target graphics to draw right on.</param>
        /// <param name="hitTest">A value indicating whether this call is for hit-testing the annotation. The interactive system calls this method with this parameter set to false to paint true graphics, and passes true for hit-testing.</param>
        /// <param name="r">Bounds of the annotation to draw, in client coordinates.</param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // A null cap leaves the pen's existing cap setting untouched.
            if (_startCap != null)
                OutlinePen.CustomStartCap = _startCap.arrowCap;
            if (_endCap != null)
                OutlinePen.CustomEndCap = _endCap.arrowCap;
            // The line runs from the top-left to the bottom-right of r. A rectangle dragged in a
            // negative direction reverses the arrow.
            gx.DrawLine (OutlinePen, r.Left, r.Top, r.Right, r.Bottom);
        }

        internal override void DrawDragOutline(IGraphicsEx gx)
        {
            // Reversible lines are drawn in screen coordinates. The segment is clipped to the
            // window's client area so the outline does not spill onto other windows.
            Control window = Container.Window as Control;
            Color backColor = window.BackColor;
            Rectangle clip = window.RectangleToScreen(window.ClientRectangle);
            Rectangle rect = this.ObjectRect;
            Point start = window.PointToScreen(new Point(rect.Left, rect.Top));
            Point end = window.PointToScreen(new Point(rect.Right, rect.Bottom));
            if (DravoTec.WebForms.Annotation.RectangleGeometry.ClipSegment(ref start, ref end, ref clip))
                ControlPaint.DrawReversibleLine (start, end, backColor);
        }
        internal override HitFlag HitTestHandles(Point pt)
        {
            // Handles can be grabbed only on a visible, highlighted arrow that may be modified.
            // In any other state this always returns NoHit.
            if (IsVisible && Highlighted && (this.Flags & DragState.Dropped) == DragState.Dropped)
            {
                // Each handle is a 6 by 6 square centred on an end point. For example, a start at
                // (10, 20) gives a square from (7, 17) to (13, 23).
                Rectangle handle = Rectangle.Empty;
                Rectangle rect = ObjectRect;
                handle.Y = rect.Top - 3;
                handle.X = rect.Left - 3;
                handle.Width = 6;
                handle.Height = 6;
                if (handle.Contains(pt))
                {
                    // The start handle is tested first, so it wins when both squares overlap on a
                    // very short arrow.
                    return HitFlag.GrabStart | HitFlag.ResizeFromBorderNW | HitFlag.HitflagDependsOnLeftDown;
                }
                handle.Y = rect.Bottom - 3;
                handle.X = rect.Right - 3;
                handle.Width = 6;
                handle.Height = 6;
                if (handle.Contains(pt))
                {
                    return HitFlag.GrabEnd | HitFlag.ResizeFromBorderNE | HitFlag.HitflagDependsOnLeftDown;
                }
            }
            return HitFlag.NoHit;
        }

        internal override void DrawSelectionHandles(IGraphicsEx gx)
        {
            // These squares match the hit areas in HitTestHandles, so what the user sees is what
            // can be grabbed.
            Rectangle ds = Rectangle.Empty;
            Rectangle r = ObjectRect;
            ds.Y = r.Top - 3;
            ds.X = r.Left - 3;
            ds.Width = 6;
            ds.Height = 6;
            gx.FillRectangle (Brushes.Black, ds);

            ds.Y = r.Bottom - 3;
            ds.X = r.Right - 3;
            ds.Width = 6;
            ds.Height = 6;
            gx.FillRectangle (Brushes.Black, ds);
        }

        internal override Rectangle Bounds
        {
            get
            {
                // The base bounds are grown by each cap's size so the area covers arrowheads that
                // stick out past the line's end points. Cap sizes are truncated to whole pixels.
                Rectangle cs = base.Bounds;
                if (_startCap != null)
                    cs.Inflate((int) _startCap.arrowCap.Width, (int) _startCap.arrowCap.Height);
                if (_endCap != null)
                    cs.Inflate((int) _endCap.arrowCap.Width, (int) _endCap.arrowCap.Height);
                return cs;
            }
        }

        /// <summary>
        /// Serializes/deserializes this object instance.
        /// </summary>
        /// <param name="saving">a value indicating the direction of serialization, saving or not.</param>
        /// <param name="pers">The source or target object where data will go or come from.</param>
        protected override void Serialize (bool saving, IPersistBase pers)
        {
            base.Serialize (saving, pers);

            // AllowNull lets an arrow without a cap round-trip as null. Both caps are read or
            // written after the base data, in a fixed order.
            _startCap = (SerializableArrowCap) pers.Serialize ("StartCap", _startCap, null, ObjFlags.AllowNull);
            _endCap = (SerializableArrowCap) pers.Serialize ("EndCap", _endCap, null, ObjFlags.AllowNull);
        }
    }
}
