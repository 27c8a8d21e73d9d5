/*
 * Keeps a polygon or polyline annotation as a growable vertex array plus a live vertex count, and
 * keeps the annotation rectangle in step with the vertices. Vertices come from the constructor,
 * the Vertices setter or Serialize, or one at a time from HitTestCoordinates through SetVertex
 * while the shape is drawn by clicking. Editing flows from HitTestHandles, which stores the
 * grabbed vertex and its start point in shared fields, to ResizeBy, which moves that vertex from
 * the stored start. Moves, rotations, flips and scaling change the vertices directly and then
 * defer to the base class or recompute the bounds.
 */
namespace DravoTec.WebForms.Annotation {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DravoTec.WebForms.Internal;

    /// <summary>
    /// Represents a graphical shape on the 'Chart' that consists of straight line segments
    /// </summary>
    public sealed class AnnotationPolygon : AnnotationObject {
        /// <summary>
        /// Growth step for the vertex array; capacity is rounded up to a multiple of this, so 5
        /// vertices get 8 slots.
        /// </summary>
        private const int VertexBlockSize = 4;
        /// <summary>
        /// Hit result that HitTestHandles returns when the cursor is on a vertex handle.
        /// </summary>
        private const HitFlag VertexHit = (HitFlag)2630;

        /// <summary>
        /// numVertex counts the vertices in use and numVertexAllocated is the array capacity, which
        /// can be larger, so loops are bounded by numVertex rather than points.Length.
        /// </summary>
        private int numVertex, numVertexAllocated;
        /// <summary>
        /// Index of the vertex that ResizeBy edits; a negative value makes ResizeBy do nothing.
        /// </summary>
        private int vertexClicked;
        /// <summary>
        /// Position of that vertex when the edit began; ResizeBy restarts from it on each call, so
        /// dx and dy are totals from this point.
        /// </summary>
        private Point ptOld;
        /// <summary>
        /// Set by ResizeBy when it is called with no vertices and cleared when an image-map resize
        /// commits; while it is set, handles and hit tests are off and painting shows only the
        /// current segment.
        /// </summary>
        private bool fSizing;
        private bool closed;

        /// <summary>
        /// oldPoints holds the copy that ResizeToPoints takes before scaling, and RestoreBounds
        /// puts it back.
        /// </summary>
        private Point[] points, oldPoints;

        /// <summary>
        /// Creates an empty instance of this class
        /// </summary>
        public AnnotationPolygon() {
            // -1 means no vertex is picked.
            this.vertexClicked = -1;
            this.numVertex = 0;
            this.points = null;
            numVertexAllocated = 0;
            // New polygons start closed, which matches DefaultValue(true) on Closed.
            this.closed = true;
        }

        /// <param name="points">The list of vertices of this polygon</param>
        /// <summary>
        /// Creates a polygonal annotation with the specified vertices
        /// </summary>
        public AnnotationPolygon(Point[] points) : this() {
            // The setter copies the array, sets both counts and computes the bounds.
            Vertices = points;
        }

        /// <summary>
        /// Reports a hit only while the shape is highlighted and may be modified. It records the
        /// vertex under the cursor and its starting position for ResizeBy.
        /// </summary>
        internal override HitFlag HitTestHandles(Point location) {
            int i;
            Rectangle rectangle;

            if (!IsVisible) {
                return HitFlag.NoHit;
            }

            if (!Highlighted) {
                return HitFlag.NoHit;
            }

            if (this.fSizing) {
                return HitFlag.NoHit;
            }

            // Handles are tested only once the Dropped flag is set.
            if ((Flags & DragState.Dropped) == DragState.Dropped) {
                for (i = 0; i < this.numVertex; i++) {
                    // Each handle is a 4x4 square offset 2 pixels up and left. For example, vertex
                    // (10,20) covers x 8 to 11 and y 18 to 21. When squares overlap, the lowest
                    // index wins.
                    rectangle = new Rectangle(this.points[i].X - 2, this.points[i].Y - 2, 4, 4);
                    if (rectangle.Contains(location)) {
                        this.vertexClicked = i;
                        this.ptOld = this.points[i];
                        return VertexHit;
                    }
                }
            }

            return HitFlag.NoHit;
        }

        internal override void DrawSelectionHandles(DravoTec.WebForms.Internal.IGraphicsEx gr) {
            int i;
            Rectangle rectangle;

            if (this.fSizing) {
                return;
            }

            // These squares match the ones in HitTestHandles, so the drawn handle is the clickable
            // area.
            for (i = 0; i < this.numVertex; i++) {
                rectangle = new Rectangle(this.points[i].X - 2, this.points[i].Y - 2, 4, 4);
                gr.FillRectangle(Brushes.Black, rectangle);
            }
        }

        internal override void MoveBy(int px, int py, bool bImageMap, bool recalc) {
            Rectangle objectRect = ObjectRect;
            Rectangle committedRect = CommittedRect;
            // The offset is how far ObjectRect already sits from CommittedRect. If it is 4 pixels
            // right and px is 10, each vertex moves 6, which leaves the vertices px from the
            // committed position.
            int offsetX = objectRect.Left - committedRect.Left;
            int offsetY = objectRect.Top - committedRect.Top;

            if (this.points != null) {
                for (int i = 0; i < this.numVertex; i++) {
                    // dragging a polygon will move all its vertices.
                    this.points[i].X += px - offsetX;
                    this.points[i].Y += py - offsetY;
                }
            }

            // The base class then moves the rectangle itself.
            base.MoveBy(px, py, bImageMap, recalc);
        }

        internal override HitFlag HitTestCoordinates(int x, int y) {
            this.ptOld.X = x;
            this.ptOld.Y = y;

            // Appending at index numVertex adds one vertex at the click.
            this.SetVertex(this.numVertex, x, y);

            // On the first click a second vertex is added at the same point. Vertices 0 and 1 then
            // coincide, and vertex 1 is the one dragged.
            if (this.numVertex == 1) {
                this.SetVertex(this.numVertex, x, y);
            }

            // The newest vertex becomes the one that ResizeBy moves.
            this.vertexClicked = this.numVertex - 1;
            RecalcBounds();

            return HitFlag.Capture;
        }

        internal override void ResizeBy(int dx, int dy, bool bImageMap, HitFlag hitTest, bool recalc) {
            // Having no vertices puts the polygon into click-drawing mode.
            if (this.numVertex == 0) {
                this.fSizing = true;
            }

            if (this.vertexClicked < 0) {
                return;
            }

            // The vertex is reset to its start position so that repeated calls with growing
            // offsets do not add up.
            this.points[this.vertexClicked] = this.ptOld;

            // Each vertical size flag applies dy and each horizontal one applies dx, so a corner
            // flag moves the vertex on both axes.
            if ((hitTest & HitFlag.SizeUp) == HitFlag.SizeUp) {
                this.points[this.vertexClicked].Y += dy;
            }
            if ((hitTest & HitFlag.SizeDown) == HitFlag.SizeDown) {
                this.points[this.vertexClicked].Y += dy;
            }
            if ((hitTest & HitFlag.SizeLeft) == HitFlag.SizeLeft) {
                this.points[this.vertexClicked].X += dx;
            }
            if ((hitTest & HitFlag.SizeRight) == HitFlag.SizeRight) {
                this.points[this.vertexClicked].X += dx;
            }

            // With bImageMap set, the edit is committed. Ending drawing mode drops the last vertex
            // and trims the array to the count, so 5 vertices in 8 slots become 4 in 4.
            if (bImageMap) {
                if (this.fSizing) {
                    this.fSizing = false;
                    this.numVertex--;
                    this.numVertexAllocated = this.numVertex;
                    Point[] points = new Point[this.numVertexAllocated];
                    Array.Copy(this.points, 0, points, 0, this.numVertex);
                    this.points = points;
                }

                // The bounds must be recomputed from the vertices before CommitBounds stores them.
                this.UpdateBoundsFromVertices();
                CommitBounds(recalc);
            }
        }

        internal override void RotateBounds(bool bAngle, Point rotation) {
            // An empty point means the rotation centre is the rectangle centre, rounded up. For
            // example, Left 0 and Right 9 give (0+9+1)/2 = 5.
            if (rotation.IsEmpty) {
                Rectangle rect = ObjectRect;
                rotation.X = (rect.Left + rect.Right + 1) / 2;
                rotation.Y = (rect.Top + rect.Bottom + 1) / 2;
            }

            // For each vertex, rotate it around the rotation coordinates
            for (int i = 0; i < this.numVertex; i++) {
                // The original point is kept because X is overwritten before Y is computed from
                // it.
                Point point = this.points[i];

                // Quarter turn about the centre. With centre (0,0) and bAngle false, (10,0) goes
                // to (0,-10); with bAngle true it goes to (0,10).
                this.points[i].X = rotation.X + (bAngle?-1:1) * (point.Y - rotation.Y);
                this.points[i].Y = rotation.Y - (bAngle ? -1 : 1) * (point.X - rotation.X);
            }

            RefreshBounds();
        }

        internal override void FlipBounds(bool X, int mirrorPos) {
            base.FlipBounds(X, mirrorPos);
            Point p = Point.Empty;

            // A non-negative mirrorPos is used as the mirror line on both axes; otherwise the
            // rectangle centre is used.
            if (mirrorPos >= 0) {
                p.X = mirrorPos;
                p.Y = mirrorPos;
            }
            else {
                Rectangle rect = ObjectRect;
                p.X = rect.Left + rect.Width / 2;
                p.Y = rect.Top + rect.Height / 2;
            }

            for (int i = 0; i < this.numVertex; i++) {
                if (X) {
                    this.points[i].Y = p.Y - (this.points[i].Y - p.Y);
                }
                else {
                    this.points[i].X = p.X - (this.points[i].X - p.X);
                }
            }
        }

        /// <include file='DravoTecDocs.xml' path='
        /// DravoTec/Type[@name="AnnotationPolygon"]/Codes/Code[@lang="CS"]/*' />
        /// <include file='DravoTecDocs.xml' path='
        /// DravoTec/Type[@name="AnnotationPolygon"]/Codes/Code[@lang="VB"]/*' />
        protected override void IntPaint(DravoTec.WebForms.Internal.IGraphicsEx gx, bool hitTest, Rectangle r) {
            int l, count;
            Pen p = OutlinePen;

            // Fewer than two vertices draw nothing.
            if (this.numVertex <= 1) {
                return;
            }

            // In drawing mode only the segment from the previous vertex to the dragged vertex is
            // drawn.
            if (this.fSizing) {
                gx.DrawLine(p
                    , this.points[this.vertexClicked - 1].X, this.points[this.vertexClicked - 1].Y
                    , this.points[vertexClicked].X, this.points[vertexClicked].Y);
                return;
            }

            // A closed polygon with three or more vertices is filled and outlined; otherwise
            // numVertex-1 open segments are drawn.
            if (this.closed && this.numVertex > 2) {
                gx.FillPolygon(FillBrush, this.points);
                gx.DrawPolygon(p, this.points);
            }
            else {
                count = this.numVertex - 1;
                for (l = 0; l < count; l++) {
                    gx.DrawLine(p, this.points[l].X, this.points[l].Y, this.points[l + 1].X, this.points[l + 1].Y);
                }
            }
        }

        internal override void DrawDragOutline(DravoTec.WebForms.Internal.IGraphicsEx gr) {
            int count;
            int l;

            Color clr;

            Point start;
            Point end;

            Rectangle rt;

            // count is the number of segments in the open path.
            count = this.numVertex - 1;

            // get the size of our control in screen coordinates
            Control cCtrl = (Control)Container.Window;
            // The control's client area in screen coordinates is the clip rectangle for each
            // segment.
            rt = cCtrl.RectangleToScreen(cCtrl.ClientRectangle);

            // get the reversible color of our control
            clr = cCtrl.BackColor;

            for (l = 0; l < count; l++) {
                start = cCtrl.PointToScreen(this.points[l]);
                end = cCtrl.PointToScreen(this.points[l + 1]);
                // A segment is drawn only when ClipSegment returns true, and then with the
                // endpoints it passed back by ref.
                if (RectangleGeometry.ClipSegment(ref start, ref end, ref rt)) {
                    ControlPaint.DrawReversibleLine(start, end, clr);
                }
            }

            // The closing edge from the last vertex to the first is skipped in drawing mode.
            if (this.closed && this.numVertex > 2 && !this.fSizing) {
                start = cCtrl.PointToScreen(this.points[count]);
                end = cCtrl.PointToScreen(this.points[0]);
                if (RectangleGeometry.ClipSegment(ref start, ref end, ref rt)) {
                    ControlPaint.DrawReversibleLine(start, end, clr);
                }
            }
        }

        internal override bool ResizeToPoints(Point from, Point to) {
            // The rectangle is captured before the base call so the shift it causes can be
            // measured.
            Rectangle curPos = ObjectRect;

            bool didPaint = base.ResizeToPoints(from, to);

            if (this.points != null) {
                if (didPaint) {
                    // copy the current polygon into the old polygon points
                    this.oldPoints = new Point[this.points.Length];
                    this.points.CopyTo(this.oldPoints, 0);

                    // scale the points
                    for (int i = 0; i < this.numVertex; i++) {
                        // Each axis is scaled by from/to with integer division, so from.X 1 and
                        // to.X 2 turn x 100 into 50. to.X and to.Y must not be zero.
                        this.points[i].X = this.points[i].X * from.X / to.X;
                        this.points[i].Y = this.points[i].Y * from.Y / to.Y;
                    }
                }
                else if (AttachState != 0) {
                    // move the points relative to the new position
                    for (int i = 0; i < this.numVertex; i++) {
                        // When the shape is attached and not repainted, each vertex shifts by the
                        // distance the base moved ObjectRect.
                        this.points[i].X = this.points[i].X - curPos.X + ObjectRect.X;
                        this.points[i].Y = this.points[i].Y - curPos.Y + ObjectRect.Y;
                    }
                }
            }

            return didPaint;
        }

        internal override void RestoreBounds() {
            // After a scaling, the base restores the rectangle and the backup array replaces the
            // vertices.
            if (this.oldPoints != null) {
                base.RestoreBounds();

                // copy back
                this.points = this.oldPoints;
            }
            else {
                Rectangle savedRect = SavedRect;
                Rectangle displayRect = DisplayRect;
                // Otherwise the polygon moves back by the gap between SavedRect and DisplayRect,
                // committing through MoveBy.
                this.MoveBy(savedRect.X - displayRect.X, savedRect.Y - displayRect.Y, true, false);
            }

            // The backup is cleared so that a later restore does not reuse it.
            this.oldPoints = null;
        }

        internal void SetVertex(int index, int x, int y) {
            // An index at or past the count raises the count to index+1, and any skipped slots
            // stay at (0,0).
            if (index >= this.numVertex) {
                this.numVertex = index + 1;

                //	Set up memory to store the clicked points
                if (this.numVertex > this.numVertexAllocated) {
                    Point[] points = null;
                    int oldVertexAlloc = this.numVertexAllocated;

                    // Rounds up to a whole block: 5 vertices give (5+3)/4*4 = 8.
                    this.numVertexAllocated = (this.numVertex + VertexBlockSize - 1) / VertexBlockSize * VertexBlockSize;
                    if (this.points != null) {
                        points = new Point[this.numVertexAllocated];
                        Array.Copy(this.points, 0, points, 0, oldVertexAlloc);
                        this.points = points;
                    }
                    else {
                        this.points = new Point[this.numVertexAllocated];
                    }
                }
            }

            if (this.points != null) {
                this.points[index].X = x;
                this.points[index].Y = y;
            }
        }

        private void UpdateBoundsFromVertices() {
            int x1, x2, y1, y2;
            int n;

            // Needs at least one vertex, because points[0] is read unconditionally.
            x1 = x2 = this.points[0].X;
            y1 = y2 = this.points[0].Y;

            for (n = 1; n < this.numVertex; n++) {
                x1 = Math.Min(x1, this.points[n].X);
                x2 = Math.Max(x2, this.points[n].X);

                y1 = Math.Min(y1, this.points[n].Y);
                y2 = Math.Max(y2, this.points[n].Y);
            }

            // The extremes become the edges, so vertices (0,0) and (10,5) give width 10 and height
            // 5.
            ObjectRect = Rectangle.FromLTRB(x1, y1, x2, y2);
        }

        /// <summary>
        /// Gets the number of vertices of this polygon
        /// </summary>
        [Browsable(false),
        DefaultValue(0)]
        public int NumVertex {
            get {
                return numVertex;
            }
        }

        /// <summary>
        /// Gets and sets the current vertices array of this polygon
        /// </summary>
        public System.Collections.ICollection Vertices {
            get {
                // Returns the backing array itself, which can be longer than NumVertex after
                // growth in blocks.
                return this.points;
            }
            set {
                // Copies into an exact-length array, so the count equals the capacity.
                this.points = new Point[value.Count];
                value.CopyTo(this.points, 0);

                numVertexAllocated = numVertex = this.points.Length;

                RecalcBounds();
            }
        }

        /// <summary>
        /// Recalculate the location and size of the annotation
        /// </summary>
        public void RecalcBounds() {
            // ObjectRect must be set from the vertices before RefreshBounds uses it.
            this.UpdateBoundsFromVertices();
            RefreshBounds();
        }

        /// <summary>
        /// Gets and sets whether the polygon is closed
        /// </summary>
        [Browsable(false),
        DefaultValue(true),
        Category("Behavior"),
        Description("Whether the polygon is closed")]
        public bool Closed {
            get {
                return this.closed;
            }
            set {
                this.closed = value;
            }
        }

        protected override void Serialize(bool saving, DravoTec.WebForms.Internal.IPersistBase pers) {
            // Closed is read or written with true as its default.
            pers.Serialize("Closed", ref this.closed, true);

            if (!saving) {
                // When loading, an empty array is passed in as the starting value.
                this.points = new Point[0];
            }

            this.points = (Point[])pers.Serialize("Vertices"
                , this.points, null, DravoTec.WebForms.Internal.ObjFlags.Point);

            if (!saving) {
                // After loading, both counts come from the loaded array length.
                numVertexAllocated = this.numVertex = this.points.Length;
            }

            // Base data follows the polygon data, and the same sequence runs for saving and
            // loading.
            base.Serialize(saving, pers);
        }
    }
}
