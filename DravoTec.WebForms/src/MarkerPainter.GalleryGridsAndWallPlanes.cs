/*
 * Sets up per-gallery drawing state for the marker painter and draws zero grid lines, wall edges
 * and shaded axis bands, either in 2D through m_gx or in 3D through m_engine3D. ApplyGalleryType
 * turns the gallery bits and stacking attributes into connection, marker and accumulation flags.
 * DrawFrontGrids and DrawGridLine turn an axis value into a pixel and, when it lies inside the
 * chart rectangle, pass it to DrawVerticalWall or DrawHorizontalWall, which repeat the line for
 * each pane rectangle. FillAxisRange clamps a value range to the axis and fills it with DrawWalls
 * or DrawWallPlanes.
 */
namespace DravoTec.WebForms
{
	using System.Drawing;

	using DravoTec.WebForms.Internal;

	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		private void ApplyGalleryType(GalleryProp Gallery)
		{
			m_dwTypeProp = Gallery;
			m_bConnected = ((m_dwTypeProp & GalleryProp.Connected) != 0);
			// A marker counts only for connected galleries; an unconnected gallery never gets
			// m_bHasMarker, even with the Marker bit set.
			m_bHasMarker = (m_bConnected ? ((m_dwTypeProp & GalleryProp.Marker) != 0) : false);
			m_nAccumulate = ((m_dwTypeProp & (GalleryProp.Stacked|GalleryProp.Percentage)) != 0) ? ACCUMFLAG.Accumulate : 0;
			// Stacked100 on either the series attributes, when present, or the general attributes
			// adds per-value and replace-percentage flags on top of any accumulation already
			// chosen.
			if((m_attributesThis != null && m_attributesThis.stacked == Stacked.Stacked100) || m_attributes.stacked == Stacked.Stacked100)
			{
				m_nAccumulate |= ACCUMFLAG.PerValue | ACCUMFLAG.ReplacePercentage;
			}
			if((m_dwTypeProp & GalleryProp.AcumSeries) != 0)
			{
				m_nAccumulate |= ACCUMFLAG.Accumulate | ACCUMFLAG.PerSeries;
			}
			if(m_attributesThis != null && m_attributesThis.stacked == Stacked.Normal)
			{
				// Cone and pyramid shapes with normal stacking also accumulate per value.
				if(m_attributesThis.barShape == BarShape.Cone || m_attributesThis.barShape == BarShape.Pyramid)
				{
					m_nAccumulate |= ACCUMFLAG.PerValue;
				}
			}
			// The highlight info is only updated when a highlight mode is active.
			if(m_modeHighlight != Internal.Highlight.HighlightModes.None)
			{
				m_highlightInfo.ConnectedMarkers = m_bHasMarker;
			}
		}

///////////////////////////////////////////////////////////////////////////////
		private void DrawFrontGrids(bool User, bool Asymmetric)
		{
			// User forces the line; otherwise Asymmetric inverts the test, drawing for axes
			// without GridFront instead of those with it.
			if(User || (Asymmetric ? (m_axisY.Style & AxisStyles.GridFront) == 0 : (m_axisY.Style & AxisStyles.GridFront) != 0))
			{
				if(m_axisY.ShowsBreakZero())
				{
					DrawGridLine(Asymmetric, 0.0, m_axisY, m_scaleInfo.m_bHorizontal, m_axisX.Line, true, HighlightState.Always);
				}
			}

			// The X axis zero line is only considered when X data is used, and its orientation is
			// the opposite of the Y axis line.
			if(m_scaleInfo.m_bUseXData)
			{
				if(User || (Asymmetric ? (m_axisX.Style & AxisStyles.GridFront) == 0 : (m_axisX.Style & AxisStyles.GridFront) != 0))
				{
					if(m_axisX.ShowsBreakZero())
					{
						DrawGridLine(Asymmetric, 0.0, m_axisX, !m_scaleInfo.m_bHorizontal, m_axisY.Line, true, HighlightState.Always);
					}
				}
			}
		}

		/// <summary>
		/// Returns the pixel of dValue, or -1 when it falls outside the chart rectangle in that
		/// direction; with bDraw false it only reports the position.
		/// </summary>
		public int DrawGridLine(bool Asymmetric, double dValue, Axis Axis, bool bHorz, Line ln, bool bDraw, HighlightState state)
		{
			using(Pen penGrid = CreatePenWithDimming(ln, state))
			{
			int nCoord = Axis.ValueToPixel(dValue);
			
			// bHorz compares the pixel with the left and right bounds and draws a vertical line;
			// otherwise top and bottom bounds and a horizontal line.
			if(bHorz)
			{
				// Limits check on grid pixel coords
				if(nCoord >= m_scaleInfo.m_rcChart.left && nCoord <= m_scaleInfo.m_rcChart.right)
				{
					if(bDraw)
					{
						DrawVerticalWall(penGrid, nCoord, Asymmetric);
					}
				}
				else
				{
					nCoord = -1;
				}
			}
			else
			{
				if(nCoord >= m_scaleInfo.m_rcChart.top && nCoord <= m_scaleInfo.m_rcChart.bottom)
				{
					if(bDraw)
					{
						DrawHorizontalWall(penGrid, nCoord, Asymmetric);
					}
				}
				else
				{
					nCoord = -1;
				}
			}

			return nCoord;
			} // using
		}

///////////////////////////////////////////////////////////////////////////////
		public void DrawHorizontalWall(Pen dwPen, int nCoord, bool bFront)
		{
			// A negative m_x3DSig moves the side edge to the opposite side from bFront.
			bool bRight = (m_scaleInfo.m_x3DSig >= 0) ? bFront : !bFront;

			foreach(Rectangle rc in new PaneBoundsEnumerator(m_scaleInfo.m_bHorizontal ? m_chart.Panes : null, m_scaleInfo))
			{
				if(IsFlag(AttributesFlags.Show3D))
				{
					// 3D environment
					int z = bFront ? m_scaleInfo.m_zWall : ((m_scaleInfo.m_zWall != 0) ? 0 : m_scaleInfo.m_zMax);
					// Front lines sit at wall depth; back lines use depth 0, or m_zMax when the
					// wall itself is at 0.
					m_engine3D.DrawLine(m_gx, dwPen, rc.Left, nCoord, z, rc.Right-1, nCoord, z);

					// Wall at limits of the floor
					int x = bRight ? rc.Right-1 : rc.Left;
					// This edge runs through the full depth, 0 to m_zMax, at one side of the pane.
					m_engine3D.DrawLine(m_gx, dwPen, x, nCoord, 0, x, nCoord, m_scaleInfo.m_zMax);
				}
				else
				{
					// 2D environment
					m_gx.DrawLine(dwPen, rc.Left, nCoord, rc.Right, nCoord);
				}
			}
		}

///////////////////////////////////////////////////////////////////////////////
		public void DrawVerticalWall(Pen dwPen, int nCoord, bool bFront)
		{
			foreach(Rectangle rc in new PaneBoundsEnumerator(m_scaleInfo.m_bHorizontal ? null : m_chart.Panes, m_scaleInfo))
			{
				if(IsFlag(AttributesFlags.Show3D))
				{
					// 3D environment
					int z = bFront ? m_scaleInfo.m_zWall : ((m_scaleInfo.m_zWall != 0) ? 0 : m_scaleInfo.m_zMax);
					m_engine3D.DrawLine(m_gx, dwPen, nCoord, rc.Bottom, z, nCoord, rc.Top, z);

					// Wall at limits of the floor
					bool bBottom = m_scaleInfo.HasFloor ? bFront : !bFront;
					int y = bBottom ? rc.Bottom : rc.Top;
					m_engine3D.DrawLine(m_gx, dwPen, nCoord, y, 0, nCoord, y, m_scaleInfo.m_zMax);
				}
				else
				{
					// 2D environment
					m_gx.DrawLine(dwPen, nCoord, rc.Top, nCoord, rc.Bottom);
				}
			}
		}

		public void FillAxisRange(Brush dwBand, Color dwColor, double dFirst , double dErrorMargin, Axis Axis)
		{
			double dAxisMin, dAxisMax;

			Axis.GetRange(out dAxisMin, out dAxisMax, true);

			// After clamping to the axis range, a range fully outside it collapses, e.g. range
			// 0..10 with 12 and 15 both become 10 and nothing is filled.
			dFirst = DrawingHelper.ClampValue(dFirst, dAxisMin, dAxisMax);
			dErrorMargin = DrawingHelper.ClampValue(dErrorMargin, dAxisMin, dAxisMax);

			if(dFirst != dErrorMargin)
			{
				m_engine3D.SelectColor(m_gx, dwBand, dwColor, BorderEffect.None);

				int nFirst = Axis.ValueToPixel(dErrorMargin);
				// The band runs from dErrorMargin's pixel up to one pixel before dFirst's.
				int nLast = Axis.ValueToPixel(dFirst) - 1;

				if(Axis.IsHorizontal(m_scaleInfo))
				{
					DrawWalls( dwBand, nFirst, nLast);
				}
				else
				{
					DrawWallPlanes( dwBand, nFirst, nLast );
				}
			}
		}

		private void DrawWallPlanes( Brush dwBand, int nFirstY, int nLastY )
		{
			Point3D[] ppt3d = new Point3D[4];
			Point3D[] ppt3dT = new Point3D[4];

			// Line limits
			ppt3d[0].z = ppt3d[1].z = ppt3d[2].z = ppt3d[3].z = m_scaleInfo.m_zWall;
			// ppt3dT is a side plane at x = m_xWall spanning depth 0 to m_zMax; ppt3d is the face
			// at wall depth.
			ppt3dT[0].x = ppt3dT[1].x = ppt3dT[2].x = ppt3dT[3].x = m_scaleInfo.m_xWall;
			ppt3dT[1].z = ppt3dT[2].z = 0;
			ppt3dT[0].z = ppt3dT[3].z = m_scaleInfo.m_zMax;

			ppt3dT[0].y = ppt3dT[1].y = ppt3d[0].y = ppt3d[1].y = nFirstY;
			ppt3dT[2].y = ppt3dT[3].y = ppt3d[2].y = ppt3d[3].y = nLastY;

			using(Pen penOutline = new Pen(dwBand))
			{
				foreach (Rectangle rect in new PaneBoundsEnumerator(m_scaleInfo.m_bHorizontal ? m_chart.Panes : null, m_scaleInfo))
				{
					// Limits of the struct
					ppt3d[0].x = ppt3d[3].x = rect.Left + 1;
					// Each pane's face is inset one pixel on the left and right.
					ppt3d[1].x = ppt3d[2].x = rect.Right - 1;
					m_engine3D.Polygon3D( m_gx, ppt3d, 4, dwBand, penOutline);
				}
			}

			// The side plane is only drawn in 3D.
			if(IsFlag(AttributesFlags.Show3D))
			{
				m_engine3D.Plane(m_gx, ppt3dT, 4, dwBand, null);
			}
		}
	}
}
