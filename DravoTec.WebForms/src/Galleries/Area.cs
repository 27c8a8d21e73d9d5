/*
 * Paints an area chart one point per call by filling a 3D trapezoid from the previous visible
 * point to the current one, down to each point's base line. The interface Paint keeps the last
 * stored point in a cache slot between calls. It uses one slot per series when stacked or
 * multi-stacked, and a single shared slot otherwise. The cache is cleared on the first point, and
 * a hidden point marks the stored one as pending so that a closing edge is drawn later. The static
 * Paint helper draws each segment and splits it at the zero pixel when the Y axis breaks at zero.
 */
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	public sealed class Area : IGalleryType
	{	
		#region private classes
		 /// <summary>
		 /// Holds the last stored point of one series, carried between Paint calls.
		 /// </summary>
		 class CachedPoint {
			public int	X; 		// temp x coordinate
			public int	Y; 		// temp y coordinate
			public int	Z; 		// base coordinate
			public bool	Hidden; 	// point is hidden
			public bool	WasHidden; 	// old value of Hidden
			public double	Value; 	// value to be painted
			public bool	IsSet; 	// a point has been stored
			public bool	IsDirty; // stored point still pending
			public CachedPoint() {
			}
		}
		#endregion
		/// <summary>
		/// Reallocated whenever the slot count Paint needs changes, which discards every stored
		/// point.
		/// </summary>
		CachedPoint[]	ctrl = null;

		void IGalleryType.Reset()
		{
		}
	
		int IGalleryType.GetNumSeries(int sc)
		{
			return 1;
		}
		
		GalleryProp IGalleryType.GetProperties(int sc)
		{
			return GalleryProp.Connected|GalleryProp.MustCluster|GalleryProp.Stacked|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|GalleryProp.UseIniValues;
		}

		object IGalleryType.GetAttr(int series, GalleryAttribute g, object o, PaintMarkBase pm)
		{
			switch (g)
			{
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Lines,o); // Use lines
				default: 
					return null;
			}
		}
		
		/// <summary>
		/// Fills every slot, so Paint can read the chosen slot without a null check.
		/// </summary>
		private void AllocateCache(int count)
		{
			ctrl = new CachedPoint[count];
			for (int num = 0; num < count; num++)
			{
				ctrl[num] = new CachedPoint();
			}
		}

		void IGalleryType.Paint(int index, PaintMarkBase pm, out int pointStep, out int seriesStep)
		{
			CachedPoint c;
			Face face;
			Face startFace;
			Face endFace;
			Stacked stacked = pm.m_attributesThis.stacked;

			if (stacked != Stacked.No || pm.m_scaleInfo.m_multiStacked)
			{
				if (ctrl == null || ctrl.Length != pm.m_scaleInfo.m_seriesCount)
				{
					AllocateCache(pm.m_scaleInfo.m_seriesCount);
				}
				c = ctrl[pm.m_currentSeries];
			}
			else
			{
				if (ctrl == null || ctrl.Length != 1)
				{
					AllocateCache(1);
				}
				c = ctrl[0];
			}

			int x = pm.m_p3DMarker.x;
			int y = pm.m_p3DMarker.y;
			int zero = pm.m_xyZero;
			// With a negative point sign the points run the other way, so the start and end edges
			// swap sides.
			if (pm.m_pointSign > 0)
			{
				startFace = Face.Left | Face.LeftBorder;
				endFace = Face.Right | Face.RightBorder;
			}
			else
			{
				startFace = Face.Right | Face.RightBorder;
				endFace = Face.Left | Face.LeftBorder;
			}

			// The first point has no predecessor, so nothing is drawn and the slot's state starts
			// over.
			if (pm.m_currentPoint == pm.m_firstPoint)
			{
				pm.m_bPaint = false;
				c.IsSet = false;
				c.IsDirty = false;
				c.Hidden = false;
				c.WasHidden = false;
			}

			bool interpolate = pm.m_scaleInfo.m_data.InterpolateHidden;
			// When the previous point was hidden and hidden points are not interpolated, the
			// segment is skipped, which leaves a gap.
			if (c.Hidden && !interpolate)
			{
				pm.m_bPaint = false;
			}

			// Close the pending segment
			if (c.IsSet && (c.IsDirty || (pm.m_hidden && pm.m_currentPoint == pm.m_lastPoint)))
			{
				// The closing edge is drawn as a zero-width segment at the stored point.
				if ((!pm.m_hidden && !interpolate) || pm.m_currentPoint == pm.m_lastPoint)
				{
					Paint(pm, c.X, c.Y, c.X, c.Y, c.Z, c.Z, (Face)((int)endFace | (int)pm.m_attributesThis.borderEffect));
				}
			}

			// A segment needs a stored start point and a point that moved; in 3D it is drawn even
			// when the point has not moved.
			if (c.IsSet && pm.m_bPaint && (x != c.X || y != c.Y || pm.IsFlag(AttributesFlags.Show3D)))
			{
				face = (Face)(0x30000 | (int)pm.m_attributesThis.borderEffect);
				if (!pm.IsFlag(AttributesFlags.InternalBorder))
				{
					face |= Face.NoSideBorders;
				}
				else if (pm.m_dValue == double.MaxValue)
				{
					face |= Face.NoSideBorders | Face.LeftBorder;
				}
				else if (c.Value == double.MaxValue)
				{
					face |= Face.NoSideBorders;
					startFace &= (Face)~0x06000000;
				}

				// The start edge goes on the second point in drawing order, which is the first
				// segment, or on the first segment after a non-interpolated gap.
				if (pm.m_currentPoint == pm.m_firstPoint + pm.m_pointSign || (c.WasHidden && !interpolate))
				{
					face |= startFace;
				}
				if (pm.m_currentPoint == pm.m_lastPoint)
				{
					face |= endFace;
				}

				if (stacked == Stacked.No)
				{
					face |= Face.Top | Face.Bottom;
				}
				else if (!pm.m_bDetecting || pm.m_currentSeries == pm.m_lastSeries)
				{
					if (pm.m_currentSeries == pm.m_firstSeries)
					{
						face |= Face.Top | Face.Bottom;
					}
					else
					{
						face = (Face)((int)face | ((pm.m_dValue * pm.m_axisY.PixelsPerUnit >= 0.0) ? 0x100000 : 0x200000));
					}
				}
				Paint(pm, c.X, c.Y, x, y, c.Z, zero, face);
			}

			// A hidden point leaves the stored point in place and marks it pending, so the next
			// call can close the area at it.
			if (pm.m_hidden)
			{
				c.IsDirty = true;
			}
			else
			{
				c.X = x;
				c.Y = y;
				c.Z = zero;
				c.Value = pm.m_dValue;
				c.IsSet = true;
				c.IsDirty = false;
			}
			// The next call reads WasHidden to decide on the start edge.
			c.WasHidden = c.Hidden;
			c.Hidden = pm.m_hidden;

			if (stacked != Stacked.No || pm.m_scaleInfo.m_multiStacked)
			{
				pm.m_clippedFlags = Outside.None;
				pointStep = 1;
				seriesStep = 0;
				return;
			}
			pointStep = 0;
			seriesStep = 1;
		}

		private static void Paint(PaintMarkBase pm, int x1, int y1, int x2, int y2, int base1, int base2, Face face)
		{
			// The coordinates and bases are swapped as pairs so that x1 <= x2 and each y and base
			// stays with its own x.
			if (x1 > x2)
			{
				DrawingHelper.SwapInts(ref x1, ref x2);
				DrawingHelper.SwapInts(ref y1, ref y2);
				DrawingHelper.SwapInts(ref base1, ref base2);
			}
			Point3D from = default(Point3D);
			Point3D to = default(Point3D);
			from.z = pm.m_p3DMarker.z;
			to.z = pm.m_p3DMarker.z + pm.m_zWidth;

			Brush brushClipped = (pm.m_clippedFlags != Outside.None) ? pm.m_brushClipped : null;
			int zeroPix = pm.m_axisY.ValueToPixel(pm.m_scaleInfo, pm.m_fZero);

			// The check x2 != x1 keeps the slope computation below from dividing by zero.
			bool crossesZero = ((pm.m_axisY.Style & AxisStyles.BreakZero) != 0)
				&& (pm.m_minY <= 0.0)
				&& (pm.m_maxY >= 0.0)
				&& (x2 != x1)
				&& !pm.m_scaleInfo.m_data.YFrom.HasData
				&& ((y1 > zeroPix && y2 < zeroPix) || (y1 < zeroPix && y2 > zeroPix));

			if (crossesZero)
			{
				double slope;
				double offset;
				// The line used is the base line if it crosses zero, otherwise the top line. For
				// example, with x1=0, y1=80, x2=60, y2=20 and zeroPix=50, the slope is -1, the
				// offset is 80 and xCross is 30.
				if ((base1 > zeroPix && base2 < zeroPix) || (base1 < zeroPix && base2 > zeroPix))
				{
					slope = (double)(base2 - base1) / (double)(x2 - x1);
					offset = base1 - slope * x1;
				}
				else
				{
					slope = (double)(y2 - y1) / (double)(x2 - x1);
					offset = y1 - slope * x1;
				}
				int xCross = (int)((zeroPix - offset) / slope);

				// The first half runs from the left point to the crossing. Heights that would fall
				// on the wrong side of zero are clamped to 0.
				from.x = x1;
				from.y = y1;
				to.x = xCross;
				to.y = zeroPix;
				if (y1 >= zeroPix)
				{
					pm.m_engine3D.Trapezoid(pm.m_gx, from, to, pm.m_brushFill, pm.m_penBorder, brushClipped, face, Flag3D.None, base1 > zeroPix ? base1 - zeroPix : 0, zeroPix - y1);
				}
				else
				{
					pm.m_engine3D.Trapezoid(pm.m_gx, from, to, pm.m_brushFill, pm.m_penBorder, brushClipped, face, Flag3D.None, base1 - zeroPix, zeroPix - y1);
				}

				from.x = xCross;
				from.y = zeroPix;
				to.x = x2;
				to.y = y2;
				if (y2 <= zeroPix)
				{
					pm.m_engine3D.Trapezoid(pm.m_gx, from, to, pm.m_brushFill, pm.m_penBorder, brushClipped, face, Flag3D.None, zeroPix - y2, base2 - zeroPix);
				}
				else
				{
					pm.m_engine3D.Trapezoid(pm.m_gx, from, to, pm.m_brushFill, pm.m_penBorder, brushClipped, face, Flag3D.None, zeroPix - y2, base2 > zeroPix ? base2 - zeroPix : 0);
				}
			}
			else
			{
				// A segment that does not cross zero is drawn as one trapezoid with its heights
				// taken from the differences between its bases and its tops.
				from.x = x1;
				from.y = y1;
				to.x = x2;
				to.y = base2;
				pm.m_engine3D.Trapezoid(pm.m_gx, from, to, pm.m_brushFill, pm.m_penBorder, brushClipped, face, Flag3D.CubeExactBorder, base1 - base2, y2 - y1);
			}
			// Point markers are drawn after the fill, so they stay visible on top of it.
			Line.PaintPointMarker(pm, x1, y1, x2, y2, false);
		}

		public override string ToString()
		{
			return "Area";
		}
	} // class
} // namespace DravoTec.WebForms.Galleries
