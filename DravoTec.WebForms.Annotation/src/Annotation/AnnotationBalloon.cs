/*
 * Draws a speech-balloon annotation: a rounded rectangle with a drop shadow, plus either a
 * triangular tail cut into one corner or, when UseArrow is set, a separate arrow line ending in an
 * arrowhead cap. The tail corner and the arrow's far end are recomputed by CalcArrow after every
 * committed change to the bounds (commit, move, resize, flip, set, load). Preview edits skip that
 * step. ResizeToPoints keeps copies of radius, shadow and arrow so that RestoreBounds can undo a
 * scaling. TextRect and SizeToFit use the same 1/TailFactor share of the size for the tail, so
 * text fitting and painting agree.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
	public sealed class AnnotationBalloon : AnnotationText
	{
		/// <summary>
		/// One rounded corner of the outline; a zero width or height (corner radius 0) adds a
		/// single-point line instead of an arc, so the corner becomes a sharp vertex and the path
		/// stays connected.
		/// </summary>
		private struct ArcSegment
		{
			private Rectangle r;
			private int startAngle;
			private int sweepAngle;

			public ArcSegment(int x, int y, int w, int h, int s, int a)
			{
				r = new Rectangle(x, y, w, h);
				startAngle = s;
				sweepAngle = a;
			}

			public void AddToPath(GraphicsPath p)
			{
				if (r.Height != 0 && r.Width != 0)
				{
					p.AddArc(r, startAngle, sweepAngle);
				}
				else
				{
					p.AddLine(r.Location, r.Location);
				}
			}
		};

		private int cornerRadius;
		private int shadow;
		private int arrowFactor;
		private int oldCornerRadius;
		private int oldShadow;
		private SerializableArrowCap arrowCap;
		/// <summary>
		/// X,Y hold the arrowhead tip; Width and Height are derived by CalcArrow so that
		/// Right,Bottom is the end of the line near the balloon body.
		/// </summary>
		private Rectangle arrow;
		/// <summary>
		/// oldCornerRadius, oldShadow and oldArrow are snapshots taken by ResizeToPoints and
		/// written back by RestoreBounds.
		/// </summary>
		private Rectangle oldArrow;
		private BalloonTailCorner tc;
		private bool useArrow;

		public AnnotationBalloon()
		{
			arrowFactor = 12;
			cornerRadius = 5;
			shadow = 3;
			arrow.X = 0;
			arrow.Y = 0;
			tc = BalloonTailCorner.TopLeft;
			arrowCap = new SerializableArrowCap(new AdjustableArrowCap(5.0f/*Width*/, 5.0f/*Height*/, true/*Filled*/));
			// useArrow is still false here, so this call returns at once.
			CalcArrow();

			useArrow = false;
		}

		#region properties
		public int TailFactor
		{
			get { return arrowFactor; }
			set { arrowFactor = value; }
		}

		public int CornerRadius
		{
			get { return cornerRadius; }
			set { cornerRadius = value; }
		}

		public int Shadow
		{
			get { return shadow; }
			set { shadow = value; }
		}

		public int ArrowX
		{
			get { return arrow.X; }
			set { arrow.X = value; }
		}

		public int ArrowY
		{
			get { return arrow.Y; }
			set { arrow.Y = value; }
		}

		public BalloonTailCorner TailCorner
		{
			get { return tc; }
			set { tc = value; }
		}
		public AdjustableArrowCap ArrowCap
		{
			get { return arrowCap.arrowCap; }
			set { arrowCap = new SerializableArrowCap(value); }
		}

		public bool UseArrow
		{
			get { return useArrow; }
			set { useArrow = value; }
		}
		#endregion

		protected override Rectangle TextRect
		{
			get
			{
				Rectangle r = ObjectRect;
				// Removes border and shadow first, then takes the tail share from the body, then
				// the rounded corners. With width 120 and TailFactor 12 the tail takes 10, leaving
				// 110.
				RectangleGeometry.InflateOutward(ref r, -BorderLine.Width, -BorderLine.Width);
				RectangleGeometry.InflateOutward(ref r, -shadow, -shadow);
				r = NormalizeRect(r);

				if (!useArrow)
				{
					int hLength = r.Width / arrowFactor, vLength = r.Height / arrowFactor;
					int xAdjust = 0, yAdjust = 0;
					r.Width -= hLength;
					r.Height -= vLength;

					// The body moves right or down only when the tail sits on the left or top.
					// BottomRight needs no shift because shrinking the size already frees that
					// corner.
					switch (tc)
					{
						case BalloonTailCorner.TopLeft:
							xAdjust = hLength;
							yAdjust = vLength;
							break;
						case BalloonTailCorner.TopRight:
							yAdjust = vLength;
							break;

						case BalloonTailCorner.BottomLeft:
							xAdjust = hLength;
							break;
					}

					r.X += xAdjust;
					r.Y += yAdjust;
				}
				RectangleGeometry.InflateOutward(ref r, -(cornerRadius - 1), -(cornerRadius - 1));
				return r;
			}
		}

		protected override void CommitBounds(bool fromAttach)
		{
			base.CommitBounds (fromAttach);
			CalcArrow ();
		}

		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			if (useArrow)
			{
				if (arrowCap != null)
					OutlinePen.CustomEndCap = arrowCap.arrowCap;
				// The line runs from the balloon end (Right,Bottom) to the tip (X,Y), so the end
				// cap is drawn at the tip. The end cap is then reset so the outline drawn next
				// with the same pen carries no arrowhead.
				gx.DrawLine(OutlinePen, arrow.Right, arrow.Bottom, arrow.Left, arrow.Top);
				OutlinePen.EndCap = LineCap.NoAnchor;
			}
			RectangleGeometry.InflateOutward(ref r, -shadow, -shadow);
			r = NormalizeRect(r);
			// Hit testing draws neither shadow nor text. The shadow is a half-transparent black
			// copy of the outline, offset by shadow pixels right and down, and is painted before
			// the body so the body covers it.
			if (!hitTest && shadow > 0 && BackColor != Color.Transparent)
			{
				//получим серый цвет
				Color gray = Color.FromArgb(128, 0, 0, 0);
				//создадим кисть
				Brush ShadowBrush = new SolidBrush(gray);
				PaintBackground(gx, ShadowBrush, null, new Rectangle(r.X + shadow, r.Y + shadow, r.Width, r.Height), cornerRadius, cornerRadius);
				ShadowBrush.Dispose();
			}
			PaintBackground(gx, FillBrush, OutlinePen, r, cornerRadius, cornerRadius);
			if (!hitTest && textContent != null)
				DrawContent(gx);
		}
		protected override void SizeToFit(Graphics g)
		{
			base.SizeToFit(g);

			Rectangle r = ObjectRect;
			RectangleGeometry.InflateOutward(ref r, cornerRadius, cornerRadius);
			RectangleGeometry.InflateOutward(ref r, shadow, shadow);
			if (!useArrow)
			{
				// Grows the size so that, after TextRect removes 1/arrowFactor, the text still
				// fits. Width 110 with factor 12 gives ceil(110*12/11) = 120, and 120/12 = 10 is
				// taken back.
				r.Width = (int)Math.Ceiling(r.Width * ((double)arrowFactor / (double)(arrowFactor - 1)));
				r.Height = (int)Math.Ceiling(r.Height * ((double)arrowFactor / (double)(arrowFactor - 1)));
			}
			ObjectRect = r;
			CommitBounds(false);
		}

		internal override void Invalidate()
		{
			base.Invalidate();
			if (!useArrow || Container == null)
				return;
			// The arrow may reach outside the base bounds, so its rectangle is invalidated as
			// well.
			Container.Invalidate(arrow);
		}

		internal override bool ResizeToPoints(Point newScale, Point oldScale)
		{
			// The snapshot comes before the base call, so RestoreBounds can undo it even when
			// scaling is refused.
			oldCornerRadius = cornerRadius;
			oldShadow = shadow;
			oldArrow = arrow;

			if (base.ResizeToPoints(newScale, oldScale))
			{
				// Radius and shadow scale by the vertical ratio only, with integer truncation:
				// radius 5 at 3/2 becomes 7.
				cornerRadius = cornerRadius * newScale.Y / oldScale.Y;
				shadow = shadow * newScale.Y / oldScale.Y;
				// Only the tip is scaled; Width shrinks by the same dx, so Right stays put. For
				// example, X=100 at 2/1 becomes 200, dx=100, and Right does not change.
				int newX = arrow.X * newScale.X / oldScale.X;
				int dx = newX - arrow.X;
				arrow.X = newX;
				arrow.Width -= dx;
				int newY = arrow.Y * newScale.Y / oldScale.Y;
				int dy = newY - arrow.Y;
				arrow.Y = newY;
				arrow.Height -= dy;

				return true;
			}
			return false;
		}

		internal override void RestoreBounds()
		{
			cornerRadius = oldCornerRadius;
			shadow = oldShadow;
			arrow = oldArrow;
			base.RestoreBounds();
		}

		internal override void MoveBy(int dx, int dy, bool preview, bool redraw)
		{
			base.MoveBy(dx, dy, preview, redraw);
			if (!preview)
				CalcArrow();
		}

		internal override void MoveBy(int dx, int dy)
		{
			base.MoveBy(dx, dy);
			// Offsetting moves tip and far end together, so the arrow keeps its shape without a
			// CalcArrow.
			arrow.Offset(dx, dy);
		}

		internal override void ResizeBy(int dx, int dy, bool creating, HitFlag hitFlag, bool constrain)
		{
			base.ResizeBy(dx, dy, creating, hitFlag, constrain);

			if (!creating)
			{
				CalcArrow();
			}
			else if (!useArrow)
			{
				// While the balloon is being drawn, the tail goes to the corner the drag started
				// from. The corner is read from the signs of the un-normalized width and height.
				if (ObjectRect.Width >= 0)
				{
					if (ObjectRect.Height >= 0)
						tc = BalloonTailCorner.TopLeft;
					else
						tc = BalloonTailCorner.BottomLeft;
				}
				else if (ObjectRect.Height >= 0)
					tc = BalloonTailCorner.TopRight;
				else
					tc = BalloonTailCorner.BottomRight;
			}
		}

		internal override void RotateBounds(bool clockwise, Point center)
		{
			base.RotateBounds (clockwise, center);
			// Cycles the corner through the enum's numeric values modulo 4; +4-1 keeps the
			// counter-clockwise value non-negative.
			if (clockwise)
				tc = (BalloonTailCorner)(((int)tc + 1) % 4);
			else
				tc = (BalloonTailCorner)(((int)tc + 4 - 1) % 4);
		}

		internal override void FlipBounds(bool vertical, int axis)
		{
			base.FlipBounds (vertical, axis);
			switch (tc)
			{
				case BalloonTailCorner.TopLeft:
					tc = vertical ? BalloonTailCorner.BottomLeft : BalloonTailCorner.TopRight;
					break;
				case BalloonTailCorner.BottomLeft:
					tc = vertical ? BalloonTailCorner.TopLeft : BalloonTailCorner.BottomRight;
					break;
				case BalloonTailCorner.TopRight:
					tc = vertical ? BalloonTailCorner.BottomRight : BalloonTailCorner.TopLeft;
					break;
				case BalloonTailCorner.BottomRight:
					tc = vertical ? BalloonTailCorner.TopRight : BalloonTailCorner.BottomLeft;
					break;
			}

			CalcArrow();
		}

		internal override void SetBounds(Rectangle rect, bool temporary)
		{
			base.SetBounds(rect, temporary);
			if (!temporary)
				CalcArrow();
		}

		internal override Rectangle Bounds
		{
			get
			{
				Rectangle b = base.Bounds;
				if (useArrow)
				{
					// Includes the arrow and grows by the cap size so the arrowhead falls inside
					// the bounds.
					b = Rectangle.Union(b, NormalizeRect(arrow));
					if (arrowCap != null)
					{
						//Stretches the specified rectangle by the specified amount in all directions.
						b.Inflate((int)arrowCap.arrowCap.Width, (int)arrowCap.arrowCap.Height);
					}
				}
				return b;
			}
		}
		#region private
		private void CalcArrow()
		{
			if (!useArrow)
			{
				return;
			}

			Rectangle r = ObjectRect;
			// Signs follow the rectangle's orientation, so the offset points into the body even
			// when width or height is negative.
			int hOffset = cornerRadius * ((r.Width < 0) ? -1 : 1);
			int vOffset = cornerRadius * ((r.Height < 0) ? -1 : 1);

			switch (tc)
			{
				// Example: r=(0,0,100,50), radius 5, tip (-40,-30) gives Width 135 and Height 35,
				// so the line starts at (95,5).
				case BalloonTailCorner.TopLeft:
					arrow.Width = r.Right - arrow.X - hOffset;
					arrow.Height = r.Top - arrow.Y + vOffset;
					break;
				case BalloonTailCorner.TopRight:
					arrow.Width = r.Left - arrow.X + hOffset;
					arrow.Height = r.Top - arrow.Y + vOffset;
					break;
				case BalloonTailCorner.BottomRight:
					arrow.Width = r.Left - arrow.X + hOffset;
					arrow.Height = r.Bottom - arrow.Y - vOffset;
					break;
				case BalloonTailCorner.BottomLeft:
				default:
					arrow.Width = r.Right - arrow.X - hOffset;
					arrow.Height = r.Bottom - arrow.Y - vOffset;
					break;
			}
		}

		private void PaintBackground(IGraphicsEx gx, Brush brush, Pen pen, Rectangle rect, int rx, int ry)
		{
			GraphicsPath p = new GraphicsPath();
			p.StartFigure();

			if (!useArrow)
			{
				Point[] points = CalcPointsOfTriangle(ref rect);
				for (int i = 1; i < points.Length; i++)
				{
					p.AddLine(points[i - 1], points[i]);
				}
			}

			// Arc indices 0 to 3 are top-left, top-right, bottom-right, bottom-left. Without an
			// arrow, the loop starts after index (int)tc and adds the other three, leaving the
			// corner whose index equals tc's value to the triangle. With an arrow it starts at 1
			// and wraps round to 0, adding all four.
			ArcSegment[] arcs = new ArcSegment[4]
			{
				new ArcSegment(rect.Left, rect.Top, rx * 2, ry * 2, 180, 90),
				new ArcSegment(rect.Right - rx * 2, rect.Top, rx * 2, ry * 2, 270, 90),
				new ArcSegment(rect.Right - rx * 2, rect.Bottom - ry * 2, rx * 2, ry * 2, 0, 90),
				new ArcSegment(rect.Left, rect.Bottom - ry * 2, rx * 2, ry * 2, 90, 90)
			};

			int arcCount = useArrow ? 4 : 3;
			int currentArc = useArrow ? 0 : (int)(tc);
			for (int i = 0; i < arcCount; i++)
			{
				currentArc = (currentArc + 1) % 4;
				arcs[currentArc].AddToPath(p);
			}

			// Closing joins the last arc back to the triangle's first point, or to the first arc.
			p.CloseFigure();

			if (brush != null)
				gx.FillPath(brush, p);
			if (pen != null)
				gx.DrawPath(pen, p);
			p.Dispose();
		}

		private Point[] CalcPointsOfTriangle(ref Rectangle rect)
		{
			int hOffset = cornerRadius * ((rect.Width < 0) ? -1 : 1);
			int vOffset = cornerRadius * ((rect.Height < 0) ? -1 : 1);
			// Uses the rectangle IntPaint has already normalized, so these lengths are not
			// negative there.
			int hLength = (rect.Right - rect.Left) / arrowFactor, vLength = (rect.Bottom - rect.Top) / arrowFactor;

			Point[] ret = new Point[3];

			switch (tc)
			{
				case BalloonTailCorner.TopLeft:
					// ret[1] is the tail tip at the original corner; rect is then shrunk on the
					// tail side. ret[0] and ret[2] sit one radius along the new edges. With rect
					// (0,0,120,60), factor 12 and radius 5: tip (0,0), rect (10,5,110,55), points
					// (10,10) and (15,5).
					ret[1].X = rect.Left;
					ret[1].Y = rect.Top;
					rect.X += hLength;
					rect.Width -= hLength;
					rect.Y += vLength;
					rect.Height -= vLength;
					ret[0].X = rect.Left;
					ret[0].Y = rect.Top + vOffset;
					ret[2].X = rect.Left + hOffset;
					ret[2].Y = rect.Top;
					break;
				case BalloonTailCorner.TopRight:
					ret[1].X = rect.Right;
					ret[1].Y = rect.Top;
					rect.Width -= hLength;
					rect.Y += vLength;
					rect.Height -= vLength;
					ret[2].X = rect.Right;
					ret[2].Y = rect.Top + vOffset;
					ret[0].X = rect.Right - hOffset;
					ret[0].Y = rect.Top;
					break;
				case BalloonTailCorner.BottomLeft:
					ret[1].X = rect.Left;
					ret[1].Y = rect.Bottom;
					rect.X += hLength;
					rect.Width -= hLength;
					rect.Height -= vLength;
					ret[2].X = rect.Left;
					ret[2].Y = rect.Bottom - vOffset;
					ret[0].X = rect.Left + hOffset;
					ret[0].Y = rect.Bottom;
					break;
				case BalloonTailCorner.BottomRight:
				default:
					ret[1].X = rect.Right;
					ret[1].Y = rect.Bottom;
					rect.Width -= hLength;
					rect.Height -= vLength;
					ret[0].X = rect.Right;
					ret[0].Y = rect.Bottom - vOffset;
					ret[2].X = rect.Right - hOffset;
					ret[2].Y = rect.Bottom;
					break;
			}
			return ret;
		}

		protected override void Serialize(bool saving, IPersistBase pers)
		{
			// The arrow's X and Y travel through locals because only they are stored; Width and
			// Height are rebuilt on load.
			int arrowX = 0, arrowY = 0;

			base.Serialize(saving, pers);
			pers.Serialize("TailFactor", ref arrowFactor, 12);
			pers.Serialize("CornerRadius", ref cornerRadius, 5);
			pers.Serialize("Shadow", ref shadow, 3);
			pers.Serialize("UseArrow", ref useArrow, false);
			// useArrow, tc and cornerRadius are read before CalcArrow runs below, which depends on
			// them.
			tc = (BalloonTailCorner)pers.Serialize("TailCorner", tc, BalloonTailCorner.TopLeft);

			if (saving)
			{
				arrowX = arrow.X;
				arrowY = arrow.Y;
			}

			pers.Serialize("ArrowX", ref arrowX, 0);
			pers.Serialize("ArrowY", ref arrowY, 0);

			if (!saving)
			{
				this.arrow.X = arrowX;
				this.arrow.Y = arrowY;

				CalcArrow();
			}

			// The cap is stored last, with null as its default.
			arrowCap = (SerializableArrowCap)pers.Serialize("ArrowCap", arrowCap, null, default(ObjFlags));
		}
		#endregion
	}
}
