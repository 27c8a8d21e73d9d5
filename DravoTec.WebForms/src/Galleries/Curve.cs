/*
 * Draws a series as a smooth curve, or for the CurveArea gallery as a curve filled down to the
 * zero line, in two passes that Paint drives one point at a time. The first pass stores each
 * visible point's pixel position in m_points and splits the run into connector groups at hidden
 * points and at colour changes. At the last point it pads both ends with neighbouring data, solves
 * the spline second derivatives when GDI+ curves are not used, and rewinds the current point. The
 * second pass draws each group through Draw, using either GDI+ tensioned curves or PlotCurve with
 * CalcYFromX, and then paints the marker.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>
	/// Curve gallery
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3754.18536", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Curve : IGalleryType, IPersistable, IRequiresAmbient
	{
		IAmbient	m_ctl;
		/// <summary>
		/// Position of the previous marker, kept so the drawing pass can pass the preceding point
		/// to Line.PaintPointMarker.
		/// </summary>
		int			m_prevX;
		int			m_prevY;
		/// <summary>
		/// During collection this is the next free index in m_points, starting at m_curvePoints.
		/// During drawing it only counts visible points.
		/// </summary>
		int			m_leftPoint;
		/// <summary>
		/// True from the last point of the collection pass until the last point of the drawing
		/// pass; it selects which pass Paint runs.
		/// </summary>
		bool		m_bReserved;
		/// <summary>
		/// Pixel positions of the collected points, with m_curvePoints slots reserved before the
		/// first point and after the last for neighbours outside the painted range.
		/// </summary>
		Point[]		m_points;
		/// <summary>
		/// m_mD, m_mDL and m_tangent are the diagonal, right-hand side and solution of the
		/// tridiagonal spline system solved in ComputeDerivatives.
		/// </summary>
		double[]	m_mD;
		double[]	m_mDL;
		double[]	m_tangent;
		/// <summary>
		/// Flat list of four ints per group: an end flag, the point number where the group starts,
		/// its start index in m_points, and its exclusive end index.
		/// </summary>
		ArrayList	m_connectors;
		int[]		m_connectorInts;
		/// <summary>
		/// Start of the group being collected, as an index in m_points (left) and as a point number
		/// (right).
		/// </summary>
		int			m_prevPointLeft;
		int			m_prevPointRight;
		/// <summary>
		/// Offset in m_connectorInts of the next group to draw; it advances by 4.
		/// </summary>
		int			m_n;
		/// <summary>
		/// True selects GDI+ curve drawing in Draw, false selects the computed spline in PlotCurve.
		/// It is false in 3D or when Native is off.
		/// </summary>
		bool		m_bCappedLeft;
		bool		m_bCappedRight;
		/// <summary>
		/// Number of padding slots at each end of m_points, and the index of the first collected
		/// point.
		/// </summary>
		int			m_curvePoints;
		/// <summary>
		/// Index in m_points of the last point collected, from which the right-hand padding is
		/// added.
		/// </summary>
		int			m_extraPoints;
		float		m_tension;
		bool		m_native;
		string		m_designString;

		/// <summary>
		/// Initialize class members
		/// </summary>
		public Curve()
		{
			m_curvePoints = 2;
			m_native = true;
			m_tension = 0.5f;
		}

		void IPersistable.Serialize(bool bLoading,IPersistBase ipb)
		{
			// Property names and defaults here must match the initial values set in the
			// constructor.
			ipb.Serialize("Native", ref m_native,true);
			ipb.Serialize("Tension", ref m_tension,0.5f);
		}

		#region IRequiresAmbient
		void IRequiresAmbient.SetAmbient(IAmbient ctl)
		{
			m_ctl = ctl;
		}
		#endregion

		[EldevexDescription("Curve.Native")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Native
		{
			get
			{
				return m_native;
			}
			set
			{
				m_native = value;
				// Setting either property repaints the plot area and requests serialization
				// through the ambient control, if one has been set.
				PushChart();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(0.5F)]
		[EldevexDescription("Curve.Tension")]
		public float Tension
		{
			get
			{
				return m_tension;
			}
			set
			{
				m_tension = value;
				PushChart();
			}
		}
		#region IGalleryType

		void IGalleryType.Reset()
		{
			ResetState();
		}

		/// <summary>
		/// Relies on AllocMemory having already created m_connectors, because Clear is called on it
		/// unconditionally.
		/// </summary>
		internal void ResetState()
		{
			m_leftPoint = m_curvePoints;
			m_bReserved = false;
			m_prevPointLeft = m_curvePoints;

			m_connectors.Clear();
			m_connectorInts = null;
			m_n = 0;
		}

		int IGalleryType.GetNumSeries( int nGallery )
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties( int nGallery )
		{
			// The plain Curve gallery is stroked with a pen and shows markers. Any other gallery
			// number, such as CurveArea, is flagged MustCluster and gets no Marker flag.
			if(nGallery == (int)DravoTec.WebForms.Gallery.Curve)
				return (GalleryProp.NeedPen 
					| GalleryProp.Connected 
					| GalleryProp.Marker 
					| GalleryProp.XY 
					| GalleryProp.Centered
					| GalleryProp.Axis
					| GalleryProp.NoClip);
			else
				return (GalleryProp.Connected 
					| GalleryProp.MustCluster
					| GalleryProp.XY
					| GalleryProp.Centered
					| GalleryProp.Axis
					| GalleryProp.NoClip);
		}

		object IGalleryType.GetAttr( int nGallery, GalleryAttribute nAttr, object data, PaintMarkBase pmb )
		{
			switch(nAttr)
			{
				case GalleryAttribute.Highlight:
					// Highlight attributes are taken from the Lines gallery, so a highlighted
					// curve is treated like a line.
					return Chart.GetPointAttributes( DravoTec.WebForms.Gallery.Lines, data );
				case GalleryAttribute.DesignString:
					// The design string is kept only for ToString to return.
					m_designString = data as string;
					return null;
			}
			return null;
		}
	
		void IGalleryType.Paint( int nGallery, PaintMarkBase pmb, out int nSkip, out int nFirstPosition )
		{
			int		x, y;
			bool	bAddPoint;
			bool	bConnect;

			nSkip = 0;
			nFirstPosition = 1;

			// Allocate memory and initialize flags
			if(pmb.m_bFirst)
			{
				AllocMemory( pmb );
				ResetState();
				m_prevPointRight = pmb.m_firstPoint;
			}

			x = pmb.m_p3DMarker.x;
			y = pmb.m_p3DMarker.y;

			// Second pass: the curve segments are drawn, then the markers
			if(m_bReserved)
			{
				// Each group stores the point number where it starts. The group is drawn when the
				// pass reaches the next point, so its segments are painted before that point's
				// marker. The group length is a multiple of four, so m_n+1 stays in range.
				if( m_n < m_connectorInts.Length && m_connectorInts[m_n+1] == pmb.m_currentPoint-pmb.m_pointSign )
				{
					memset( pmb, m_n, m_n+4 );
					m_n += 4;
				}

				bool bShow3d = pmb.IsFlag(AttributesFlags.Show3D);
				Line.PaintPointMarker( pmb, m_prevX, m_prevY, pmb.m_p3DMarker.x, pmb.m_p3DMarker.y, !bShow3d && pmb.m_attributesThis.gallery == DravoTec.WebForms.Gallery.Curve );

				// Hidden points were never stored, so only visible points are counted.
				if(pmb.m_dValue != double.MaxValue)
					m_leftPoint++;

				if(pmb.m_currentPoint == pmb.m_lastPoint)
					ResetState();

				m_prevX = x;
				m_prevY = y;
				return;
			}

			// First pass: collect the points
			if(pmb.m_dValue == double.MaxValue)
				return;

			bAddPoint = true;

			// When m_hiddenCount is nonzero, a hidden point closes the pending group and is not
			// stored. A visible point starts a new group at itself.
			if(pmb.m_hiddenCount != 0)
			{
				if(pmb.m_hidden)
				{
					bConnect = AddConnecting( pmb, true );
					bAddPoint = false;
				}
				else
					bConnect = true;

				if(bConnect)
				{
					m_prevPointRight = pmb.m_currentPoint;
					m_prevPointLeft = m_leftPoint;
				}
			}

			// A color change starts a new connector at the previous point
			if( (pmb.m_flags & (PaintMarkFlags.NewBrush | PaintMarkFlags.NewPen)) != 0
				&& m_leftPoint != m_curvePoints && bAddPoint && AddConnecting( pmb, false ) )
			{
				m_prevPointRight = pmb.m_currentPoint - pmb.m_pointSign;
				m_prevPointLeft = m_leftPoint - 1;
			}

			if(bAddPoint)
			{
				m_points[m_leftPoint].X = x;
				// Y is already a pixel value, m_xyValue, while X comes from the 3D marker
				// position.
				m_points[m_leftPoint].Y = pmb.m_xyValue;
				m_extraPoints = m_leftPoint;
				m_leftPoint++;
			}

			pmb.m_nValues++;

			if(pmb.m_currentPoint == pmb.m_lastPoint)
			{
				// Closes the final group so the run after the last break is also drawn.
				AddConnecting( pmb, true );

				m_bReserved = true;

				// Restart from the first point for the drawing pass
				m_leftPoint = m_curvePoints;
				// Places the current point one m_pointSign step before the first point. Together
				// with m_bReserved, the following calls repeat the series as the drawing pass.
				pmb.m_currentPoint = pmb.m_firstPoint - pmb.m_pointSign;
				pmb.m_bHitMarker = false;

				m_prevPointRight = pmb.m_firstPoint;
				AddPrevEnds( pmb );
			}

			m_n = 0;
		}
		#endregion

		///<summary>
		///Allocates memory.
		///</summary>
		void AllocMemory( PaintMarkBase pmb )
		{
			GraphicsExCaps	caps;			
			int				nMaxPoints;	// Maximum number of points in points array

			// Sized as the mark count plus m_curvePoints slots on each side. For example, 10 marks
			// give 14 entries, indices 2 to 11 holding data.
			nMaxPoints = pmb.m_scaleInfo.m_nNumMark;

			if(!pmb.IsFlag(AttributesFlags.Show3D))
			{
				caps = pmb.m_gx.Caps;
				// GDI+ curves are used only when the graphics object reports a start cap. An end
				// cap switches Draw from DrawCurve to a GraphicsPath.
				m_bCappedLeft = ( (int) caps & (int) GraphicsExCaps.StartCap) != 0;
				m_bCappedRight = ( (int) caps & (int) GraphicsExCaps.EndCap) != 0;
			}
			else
				m_bCappedLeft = false;

			if(!m_native)
				m_bCappedLeft = false;

			if(m_connectors == null)
				m_connectors = new ArrayList();

			nMaxPoints += m_curvePoints * 2;

			// Arrays are reused when the size is unchanged, so values from earlier paints stay
			// until they are overwritten.
			if(m_points != null && m_points.Length == nMaxPoints)
				return;
			
			m_points	= new Point[nMaxPoints];
			m_mD		= new double[nMaxPoints];
			m_mDL		= new double[nMaxPoints];
			m_tangent	= new double[nMaxPoints];
		}

		/// <summary>
		/// Draws nPoints segments of the curve starting at index
		/// </summary>
		/// <returns>False when the detection point was found</returns>
		bool Draw( PaintMarkBase pmb, int index, int nPoints, int nPoint )
		{
			// index is a position in m_points, nPoints a segment count, and nPoint the point
			// number of the first segment, used for hit detection.
			int length = m_points.Length;

			if(index >= length)
				return true;

			// Caps count so that index+count is still inside m_points. For example, with length 14
			// and index 10, at most 3 segments are drawn.
			int count = Math.Min(length - index - 1, nPoints);

			// When detecting, check segment by segment
			if( pmb.m_bDetecting && ((pmb.m_flags & PaintMarkFlags.UseXData) != 0 || !m_bCappedLeft) && count > 1 )
			{
				for(int i = 0; i < count; i++)
				{
					int nNext = nPoint + pmb.m_pointSign;

					if(!Draw( pmb, index, 1, nPoint ))
					{
						pmb.m_currentPoint = nNext;
						return false;
					}

					index++;
					nPoint = nNext;
				}

				return true;
			}

			if(!m_bCappedLeft)
			{
				for(int i = 0; i < count; i++, index++)
					PlotCurve(pmb, index, i, count, m_points[index].X, m_points[index].Y, m_points[index+1].X, m_points[index+1].Y);
			}
			else
			{
				try
				{
					// The area path runs along the curve, then down to m_xyZero, across, and back
					// up to the start point before it is filled and outlined.
					if(pmb.m_attributesThis.gallery == DravoTec.WebForms.Gallery.CurveArea)
					{
						Point[]			poly = new Point[4];
						GraphicsPath	gp = new GraphicsPath();

						if(count > 1 || count < m_points.Length)
							gp.AddCurve(m_points, index, count, m_tension);
						else
							gp.AddLine(m_points[index], m_points[index+count]);

						poly[0] = m_points[index+count];
						poly[1] = new Point(m_points[index+count].X, pmb.m_xyZero);
						poly[2] = new Point(m_points[index].X, pmb.m_xyZero);
						poly[3] = m_points[index];

						gp.AddLines(poly);

						pmb.m_gx.FillPath(pmb.m_brushFill, gp);
						pmb.m_gx.DrawPath(pmb.m_penBorder, gp);
						gp.Dispose();

						if(pmb.IsFlag(AttributesFlags.InternalBorder))
						{
							for(int i = index; i < index + count; i++)
								pmb.m_gx.DrawLine(pmb.m_penBorder, m_points[i].X, m_points[i].Y, m_points[i].X, pmb.m_xyZero);
						}
					}
					else if(!m_bCappedRight)
						pmb.m_gx.DrawCurve(pmb.m_penBorder, m_points, index, count, m_tension);
					else
					{
						GraphicsPath	gp = new GraphicsPath();

						gp.AddCurve(m_points, index, count, m_tension);

						pmb.m_gx.DrawPath(pmb.m_penBorder, gp);
						gp.Dispose();
					}
				}
				catch(OutOfMemoryException)
				{
				}
			}

			if( pmb.m_bDetecting && pmb.DetectCheck() )
			{
				// nLast is the point number at the far end of the run. For a positive m_pointSign
				// the hit is reported at nPoint, otherwise at nLast.
				int nLast = nPoint + nPoints * pmb.m_pointSign;

				if(pmb.m_pointSign > 0)
					pmb.m_currentPoint = nPoint;
				else
					pmb.m_currentPoint = nLast;

				if( (pmb.m_flags & PaintMarkFlags.UseXData) == 0 && count != 1 )
				{
					// Without X data, the point is estimated from the detected pixel's axis value
					// minus one, then clamped into the run's point range.
					pmb.m_currentPoint = (int)pmb.m_axisX.PixelToValue(pmb.m_xDetect)-1;

					if(nPoint > nLast)
						DrawingHelper.SwapInts(ref nPoint, ref nLast);

					pmb.m_currentPoint = Math.Max(pmb.m_currentPoint, nPoint);
					pmb.m_currentPoint = Math.Min(pmb.m_currentPoint, nLast);
				}

				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Adds up to m_curvePoints visible points beyond nPoint in the given direction
		/// </summary>
		/// <returns>Number of points added</returns>
		private int GetClippingmarker(PaintMarkBase pmb, int nPoint, int index, int nDirection)
		{
			int	i=0;

			// Hidden values are skipped without counting, so up to m_curvePoints visible
			// neighbours are found. The walk stops at either end of the series.
			while( i < m_curvePoints )
			{
				nPoint += nDirection * pmb.m_pointSign;

				if(nPoint < 0 || nPoint >= pmb.m_scaleInfo.m_pointCount)
					break;

				double dValue = pmb.m_scaleInfo.m_data.Y[pmb.m_currentSeries, nPoint];

				if(DataValues.IsHiddenValue(dValue))
					continue;

				index += nDirection;

				// Neighbours are converted to pixels here because Paint never visited them.
				m_points[index].Y = pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, dValue);
				m_points[index].X = pmb.GetMarkerPos(pmb.m_currentSeries, nPoint, out dValue);

				i++;
			}

			return i;
		}

		/// <summary>
		/// Adds the points beyond both ends of the series and prepares the curve
		/// </summary>
		void AddPrevEnds( PaintMarkBase pmb )
		{
			int		firstIndex = m_curvePoints;
			// Up to m_curvePoints neighbours before the first point fill the slots just below
			// index m_curvePoints. Slots still empty copy the lowest one filled. For example, with
			// one neighbour at index 1, index 0 repeats it; with none, indices 0 and 1 repeat
			// index 2.
			int		leftCount = GetClippingmarker(pmb, pmb.m_firstPoint, m_curvePoints, -1 );
			int		tempLeft = firstIndex - leftCount;
			Point	tempPoint = m_points[tempLeft];

			for(tempLeft--; tempLeft >= 0; tempLeft--)
				m_points[tempLeft] = tempPoint;

			// The right side works the same way, beyond m_extraPoints. The rest of the array
			// copies the last point filled.
			int rightCount = GetClippingmarker(pmb, pmb.m_lastPoint, m_extraPoints, 1 );
			int tempRight = m_extraPoints + rightCount;

			if(tempRight < m_points.Length)
			{
				tempPoint = m_points[tempRight];
				for(tempRight++; tempRight < m_points.Length; tempRight++)
					m_points[tempRight] = tempPoint;
			}

			if(!m_bCappedLeft)
				ComputeDerivatives(firstIndex - leftCount, m_extraPoints + rightCount);

			// Snapshot of the groups for the drawing pass, which reads them four at a time.
			m_connectorInts = (int[])m_connectors.ToArray(typeof(int));
		}

		/// <summary>
		/// Determines the difference in the X-axis between points i and i+1
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		private double XDifference(int Index)
		{
			return m_points[Index+1].X - m_points[Index].X;
		}

		/// <summary>
		/// Determines the second derivatives of points Left through Right (Stores them in m_tangent).
		/// </summary>
		private void ComputeDerivatives(int firstPoint, int lastPoint) // left and right points
		{
			int		i;
			double	ddx0;
			double	ddx1;

			for(i = firstPoint+1; i < lastPoint; i++)
			{
				m_mD[i]  = 2*(m_points[i+1].X-m_points[i-1].X);

				// Zero widths from repeated X pixels are replaced by 1 to avoid division by zero.
				if(m_mD[i] == 0)
					m_mD[i] = 1;
			}

			for(i = firstPoint+1; i < lastPoint; i++)
			{
				ddx1 = XDifference(i);
				if(ddx1 == 0)
					ddx1 = 1;

				ddx0 = XDifference(i-1);
				if(ddx0 == 0)
					ddx0 = 1;

				m_mDL[i]	= 6*((m_points[i+1].Y-m_points[i].Y)/ddx1-(m_points[i].Y-m_points[i-1].Y)/ddx0);
			}

			m_tangent[firstPoint] = 0;
			m_tangent[lastPoint] = 0;

			// Forward elimination of the tridiagonal system; the loop that follows performs back
			// substitution.
			for(i = firstPoint+1; i < lastPoint-1; i++)
			{
				m_mDL[i + 1] -= m_mDL[i]*XDifference(i)/m_mD[i];       
				m_mD[i + 1] -= XDifference(i)*XDifference(i)/m_mD[i];
			}

			for(i = lastPoint-1; i > firstPoint; --i)
				m_tangent[i]=(m_mDL[i]-XDifference(i)*m_tangent[i+1])/m_mD[i];
		}

		/// <summary>
		/// Plots the cubic spline between two points.
		/// </summary>
		private void PlotCurve(PaintMarkBase pmb, int index, int nSegment, int nSegments,
			int xStart, int yStart, int xEnd, int yEnd)
		{
			IGraphicsEx		graph		= pmb.m_gx;
			int	x;
			int	y = 0;

			// Multiplying by m_xSign makes these range tests work on reversed axes. A segment
			// lying wholly left or wholly right of the plot is skipped.
			if( xStart*pmb.m_scaleInfo.m_xSign < pmb.m_minXPix*pmb.m_scaleInfo.m_xSign
				&& xEnd*pmb.m_scaleInfo.m_xSign < pmb.m_minXPix*pmb.m_scaleInfo.m_xSign )
				return;
			if( xStart*pmb.m_scaleInfo.m_xSign > pmb.m_maxXPix*pmb.m_scaleInfo.m_xSign
				&& xEnd*pmb.m_scaleInfo.m_xSign > pmb.m_maxXPix*pmb.m_scaleInfo.m_xSign )
				return;

			bool bArea = pmb.m_attributesThis.gallery == DravoTec.WebForms.Gallery.CurveArea;

			if(pmb.IsFlag(AttributesFlags.Show3D))
			{
				IEngine3D	e3d		= pmb.m_engine3D;
				Point3D		ptVisible;
				int			zNear	= pmb.m_p3DMarker.z;
				int			zFar	= zNear;

				// The visibility test for a point toward negative z decides which side of the
				// marker depth gets the series width.
				if(e3d.IsVisible(0,0,-100,out ptVisible))
					zFar += pmb.m_zWidth;
				else
					zNear += pmb.m_zWidth;

				int		xSide = pmb.m_bDetecting ? xStart : xEnd;
				Face	sideFace;

				if(xStart <= xEnd)
					sideFace = pmb.m_bDetecting ? Face.Right : Face.Left;
				else
				{
					DrawingHelper.SwapInts(ref xStart, ref xEnd);
					DrawingHelper.SwapInts(ref yStart, ref yEnd);
					sideFace = pmb.m_bDetecting ? Face.Left : Face.Right;
				}

				// Only the last segment closes the side
				if(nSegment != nSegments - 1)
					sideFace = 0;

				Face faces;

				if(bArea)
					faces = Face.Front|Face.Back|Face.Top|Face.Bottom|Face.NoSideBorders;
				else
				{
					faces = Face.Top|Face.Bottom|Face.NoSideBorders;
					sideFace = 0;
				}

				Point3D	ptFrom = new Point3D();
				Point3D	ptTo = new Point3D();
				bool	bClipped = false;

				ptFrom.z = zNear;
				ptTo.z = zFar;
				y = yStart;
				x = xStart;

				// The 3D curve is drawn as straight strips 6 pixels wide. For example, a 20-pixel
				// segment gives strips ending at +6, +12, +18 and +20.
				while(x < xEnd)
				{
					ptFrom.x = x;
					ptFrom.y = y;
					x += 6;
					x = Math.Min(x, xEnd);
					ptTo.x = x;
					y = CalcYFromX(x, index);

					if(bArea)
					{
						y = Math.Min(y, pmb.m_minYPix);
						y = Math.Max(y, pmb.m_maxYPix);
						ptFrom.y = Math.Min(ptFrom.y, pmb.m_minYPix);
						ptFrom.y = Math.Max(ptFrom.y, pmb.m_maxYPix);
						ptTo.y = pmb.m_xyZero;

						Face areaFaces = faces;
						if(ptFrom.x == xSide || ptTo.x == xSide)
							areaFaces |= sideFace;

						e3d.Trapezoid(graph, ptFrom, ptTo, pmb.m_brushFill, pmb.m_penBorder, pmb.m_clippedFlags != 0 ? pmb.m_brushClipped : null, areaFaces, Flag3D.None, 0, y - ptFrom.y);
						continue;
					}

					ptTo.y = y;

					// While leaving or entering the Y range, the strip is cut where the line
					// crosses the bottom (m_minYPix) or the top (m_maxYPix). When bClipped, the
					// start moves to the crossing; otherwise the end does. If neither crossing
					// lies in the strip, it is skipped.
					if(bClipped || y > pmb.m_minYPix || y < pmb.m_maxYPix)
					{
						// A flat strip is skipped here, which also avoids dividing by zero below.
						if(y == ptFrom.y)
							continue;

						pmb.m_clippedFlags = Outside.Up;

						int xClip = (int)((double)((pmb.m_minYPix - ptFrom.y) * (x - ptFrom.x)) / (double)(y - ptFrom.y) + ptFrom.x);
						int yClip;

						if(xClip < ptFrom.x || xClip > x)
						{
							xClip = (int)((double)((pmb.m_maxYPix - ptFrom.y) * (x - ptFrom.x)) / (double)(y - ptFrom.y) + ptFrom.x);

							if(xClip < ptFrom.x || xClip > x)
							{
								bClipped = true;
								continue;
							}

							yClip = pmb.m_maxYPix;
						}
						else
							yClip = pmb.m_minYPix;

						if(bClipped)
						{
							ptFrom.x = xClip;
							ptFrom.y = yClip;
						}
						else
						{
							ptTo.x = xClip;
							ptTo.y = yClip;
						}

						bClipped = y > pmb.m_minYPix || y < pmb.m_maxYPix;
					}
					else
						bClipped = false;

					e3d.Trapezoid(graph, ptFrom, ptTo, pmb.m_brushFill, pmb.m_penBorder, null, faces, Flag3D.None, ptFrom.y - ptTo.y, ptTo.y - ptFrom.y);
				}

				// Index 2 equals m_curvePoints, the first collected point, so the area's first
				// segment always draws its left edge.
				if(bArea && (pmb.IsFlag(AttributesFlags.InternalBorder) || index == 2))
				{
					e3d.MoveTo3D(graph, xStart, pmb.m_xyZero, zNear);
					e3d.LineTo3D(graph, pmb.m_penBorder, xStart, yStart, zNear);
					e3d.LineTo3D(graph, pmb.m_penBorder, xStart, yStart, zFar);
				}

				return;
			}

			if(xStart > xEnd)
			{
				DrawingHelper.SwapInts(ref xStart, ref xEnd);
				DrawingHelper.SwapInts(ref yStart, ref yEnd);
			}

			xStart = Math.Max(pmb.m_minXPix, xStart);
			xEnd = Math.Min(pmb.m_maxXPix, xEnd);

			bool		bPrevClipped = true;
			bool		bThisClipped = true;
			int			xPrev = 0;
			int			yPrev = 0;
			SmoothFlags	smooth = graph.Smooth;

			// Smoothing is turned off while single-pixel steps are drawn and restored afterwards.
			graph.Smooth = SmoothFlags.None;

			for(x = xStart; x <= xEnd; x++) // for each pixel
			{
				if(x == xStart)
					y = yStart;
				else if(x == xEnd)
					y = yEnd;
				else
					y = CalcYFromX(x, index);

				// Pixel Y grows downward, so m_minYPix is the bottom limit and m_maxYPix the top.
				// Values outside are clamped and flagged.
				if(y > pmb.m_minYPix || y < pmb.m_maxYPix)
				{
					y = Math.Min(y, pmb.m_minYPix);
					y = Math.Max(y, pmb.m_maxYPix);
					bThisClipped = true;
					pmb.m_clippedFlags = Outside.Up;
				}
				else
					bThisClipped = false;

				if(x == xStart)
				{
					xPrev = x;
					yPrev = y;
				}

				// A line piece is drawn unless both ends are clamped, so runs along a clip edge
				// leave no line.
				if(!bPrevClipped || !bThisClipped)
				{
					graph.DrawLine(pmb.m_penBorder, xPrev, yPrev, x, y);
					xPrev = x;
					yPrev = y;
				}

				if(bArea)
					graph.FillRectangle(pmb.m_brushFill, x, y, 1, pmb.m_xyZero - y);

				bPrevClipped = bThisClipped;
			}

			graph.Smooth = smooth;

			if(bArea)
			{
				graph.DrawLine(pmb.m_penBorder, xStart, pmb.m_xyZero, xEnd, pmb.m_xyZero);

				if(pmb.m_currentPoint == pmb.m_firstPoint + 1)
					graph.DrawLine(pmb.m_penBorder, xStart, pmb.m_xyZero, xStart, yStart);

				// After the loop x is xEnd+1, so x-1 is the segment's last column and y its
				// clamped end value.
				if(pmb.m_currentPoint == pmb.m_lastPoint || pmb.IsFlag(AttributesFlags.InternalBorder))
					graph.DrawLine(pmb.m_penBorder, x - 1, pmb.m_xyZero, x - 1, y);
			}
		}

		/// <summary>
		/// Add the current group of points as a connector
		/// to the array
		/// </summary>
		/// <returns>True if the group holds more than one point</returns>
		bool AddConnecting( PaintMarkBase pmb, bool bEnd )
		{
			if( Math.Abs(m_leftPoint - m_prevPointLeft) <= 1 )
				return false;

			if( m_prevPointLeft != m_leftPoint )
			{
				// Records one group as four ints, in the order memset reads them back.
				m_connectors.Add(bEnd ? 1 : 0);
				m_connectors.Add(m_prevPointRight);
				m_connectors.Add(m_prevPointLeft);
				m_connectors.Add(m_leftPoint);
			}

			return true;
		}

		/// <summary>
		/// Draws the connectors between firstPoint and lastPoint
		/// </summary>
		void memset( PaintMarkBase pmb, int firstPoint, int lastPoint )
		{
			if( pmb.m_regionClip != null )
				pmb.m_gx.Clip = pmb.m_regionClip;

			// A range past the end of m_connectorInts is cut short; the loop reads whole groups of
			// four.
			lastPoint = Math.Min(m_connectorInts.Length,lastPoint);

			for( int mark = firstPoint; mark < lastPoint; )
			{
				int	nPoint,nStart,nEnd,nCount;

				mark++;
				nPoint = m_connectorInts[mark++];
				nStart = m_connectorInts[mark++];
				nEnd = m_connectorInts[mark++];
				// Segments are one fewer than points. For example, a start index of 2 and an end
				// of 6 hold 4 points and give 3 segments.
				nCount = Math.Abs(nEnd - nStart)-1;

				if(nCount < 1)
					continue;

				// Drawing stops at the first group that reports a detected hit.
				if(!Draw(pmb,nStart,nCount,nPoint))
					break;
			}

			if( pmb.m_regionClip != null )
				pmb.m_gx.Clip = pmb.m_regionFull;
		}

		/// <summary>
		/// Returns d³−d, the spline basis term that is zero at both d=0 and d=1.
		/// </summary>
		static double Cube(double d)
		{
			return d*d*d-d;
		}

		///<summary>
		///Calculates the Y pixel given an X-pixel.
		///</summary>
		int CalcYFromX(int x,int index)
		{
			double u = XDifference(index);

			if(u == 0)
				u = 1;

			// t runs from 0 at point index to 1 at index+1. At t=0 both Cube terms vanish and the
			// result is exactly m_points[index].Y. The correction is the standard term
			// h²/6·((t³−t)·M1 + ((1−t)³−(1−t))·M0).
			double t = (x - m_points[index].X) / u;
			double yLine = t * m_points[index+1].Y + (1- t) * m_points[index].Y;
			double yCurve = XDifference(index) * XDifference(index) * (Cube(t) * m_tangent[index+1] + Cube(1-t) * m_tangent[index])/ 6;

			return (int)(yLine + yCurve);
		}
		#region Push & Response
		void PushChart()
		{
			if(m_ctl != null)
				m_ctl.Repaint(RepaintFlags.PlotAreaOnly|RepaintFlags.Serialize);
		}
		#endregion Push & Response

		#region Conversion
		public override string ToString()
		{
			// A design string supplied through GetAttr takes precedence over the gallery name.
			if(m_designString != null)
				return m_designString;

			return "Curve";
		}
		#endregion
	}
}
