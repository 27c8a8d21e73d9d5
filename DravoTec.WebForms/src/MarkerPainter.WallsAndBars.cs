/*
 * Part of the marker painter that draws the chart's background: the outer margins and board, the
 * 3D walls and floor, Z-axis series labels, the real-time loop marker, a watermark footer, and the
 * fill brushes for markers. Most methods read the shared scale info (chart and control rectangles,
 * Z extents, scroll window) and draw through the shared graphics and 3D engine. DrawWalls walks
 * pane rectangles through the nested enumerator, so each non-empty pane gets its own wall.
 * DetectCheck and ResetDetect work as a pair around a drawing pass on the single-pixel detect
 * bitmap.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		/// <summary>
		/// Loaded lazily from the resources on the first footer draw and shared by every painter;
		/// if loading yields null, it is tried again on the next call.
		/// </summary>
		private static Image watermarkImage;

		/// <summary>
		/// Builds one quad at the wall depth (m_zWall) spanning x1..x2 and fills it once per pane
		/// rectangle. In 3D with a floor, it then paints a floor plane along the chart bottom from
		/// front (z 0) to back (m_zMax). Point order [0,1,2,3] runs x1,x2,x2,x1, so each polygon is
		/// a simple quad rather than a bow-tie.
		/// </summary>
		private void DrawWalls(Brush brush, int x1, int x2)
		{
			Point3D[] new3DPoints = new Point3D[4];
			Point3D[] dlhPoints = new Point3D[4];

			// new3DPoints[0,1,2,3] all share the same z-wall
			new3DPoints[0].z = new3DPoints[1].z = new3DPoints[2].z = new3DPoints[3].z = m_scaleInfo.m_zWall;
			// dlhPoints[0,1,2,3] share the bottom
			dlhPoints[0].y = dlhPoints[1].y = dlhPoints[2].y = dlhPoints[3].y = m_rcChart.Bottom;
			// [0,1] are at the front
			dlhPoints[0].z = dlhPoints[1].z = 0;
			// [2,3] are at the back
			dlhPoints[2].z = dlhPoints[3].z = m_scaleInfo.m_zMax;
			// [0,3] have x1
			dlhPoints[0].x = dlhPoints[3].x = new3DPoints[0].x = new3DPoints[3].x = x1;
			// [1,2] share x2
			dlhPoints[1].x = dlhPoints[2].x = new3DPoints[1].x = new3DPoints[2].x = x2;
			Pen pen = new Pen(brush);

			try 
			{
				// Horizontal charts pass no panes, so the enumerator yields the whole chart
				// rectangle once and a single wall is drawn.
				PaneCollection panes = m_scaleInfo.m_bHorizontal ? null : m_chart.Panes;
				foreach( Rectangle rc in new PaneBoundsEnumerator( panes, m_scaleInfo ) )
				{
					// Inset by one pixel at the top and bottom so the wall stays inside the pane
					// edges.
					new3DPoints[0].y = new3DPoints[1].y = rc.Top + 1;
					new3DPoints[2].y = new3DPoints[3].y = rc.Bottom - 1;
					m_engine3D.Polygon3D(m_gx, new3DPoints, 4, brush, pen);
				}
			}
			finally
			{
				pen.Dispose();
			}

			if ( IsFlag(AttributesFlags.Show3D) && m_scaleInfo.HasFloor )
				m_engine3D.Plane(m_gx, dlhPoints, 4, brush, null);
		}

		/// <summary>
		/// Enumerates the rectangles that walls are drawn in and is its own enumerator, so each
		/// instance can be iterated only once without Reset. With panes it yields each pane's inner
		/// bounds and skips panes whose Proportion is 0. Without panes it yields the chart
		/// rectangle once.
		/// </summary>
		private class PaneBoundsEnumerator : IEnumerator, IEnumerable
		{
			private PaneCollection m_panes;
			private int m_count;
			private Rectangle m_bounds;
			private ScaleInfoBase m_scaleInfo;
			private int m_index;
			private Pane m_pane;

			public PaneBoundsEnumerator(PaneCollection panes, ScaleInfoBase scaleInfo)
			{
				m_panes = panes;
				m_count = (panes == null ? 0 : panes.Count);
				m_bounds = (Rectangle)scaleInfo.m_rcChart;
				m_scaleInfo = scaleInfo;
				Reset();
			}
			public IEnumerator GetEnumerator()
			{
				return this;
			}
			object IEnumerator.Current
			{
				get
				{
					return m_bounds;
				}
			}
			/// <summary>
			/// Without panes the whole chart area is returned once.
			/// </summary>
			public bool MoveNext()
			{
				while ( (++m_index) < m_count )
				{
					if (m_count <= 0)
						return true;
					m_pane = m_panes[m_index];
					m_bounds = m_pane.GetInnerBounds(m_scaleInfo);
					if (m_pane.Proportion != 0)
						return true;
				}
				return false;
			}
			public void Reset()
			{
				// Starting at -2 when there are no panes lets MoveNext succeed exactly once: the
				// first call reaches -1, which is below a count of 0, and returns true with the
				// chart bounds. The second call reaches 0 and ends.
				m_index = (m_count == 0 ? -2 : -1);
			}
			public Pane CurrentPane
			{
				get
				{
					return m_pane;
				}
			}
			public int CurrentIndex
			{
				get
				{
					return m_index;
				}
			}
		}


		#region PUBLIC METHODS
		public override int GetReqSeries(int series)
		{
			return m_chart.GetSeriesAttributes2(series).RequiredSeries;
		}
		#endregion

		public void DrawMessage(Font font,string message)
		{
			Rectangle rcDummy = m_scaleInfo.m_rcControl;
			rcDummy.Inflate(-10,10);
			using (DrawText dt = new DrawText(
				ResolveColor(ElementColor.TextSoftLines, m_attributesThis.pointLabels.textColor),
				StringAlignment.Center,
				StringAlignment.Center,DrawTextStyles.WordBreak))
			{
				dt.DrawString( m_gx, font, message, ref rcDummy );
			}
		}

		public override Color BackColor
		{
			get
			{
				return (IsStyle(ChartStyles.Monochrome)) ? Color.White : ((IAmbientDisplay)m_chart).GetElementColor(ElementColor.Frame);
			}
		}

		public override Color InsideColor
		{
			get
			{
				return (IsStyle(ChartStyles.Monochrome)) ? Color.White : ((IAmbientDisplay)m_chart).GetElementColor(ElementColor.Border);
			}
		}

		/// <summary>
		/// Paints the area outside the plot. With a fully opaque inside color that differs from the
		/// back color, no adornment, 2D, and axes, it fills the four strips between the control and
		/// chart rectangles. Otherwise it hands the whole control rectangle to the adornment
		/// painter. A transparent back color skips both, but the 3D engine's background erase
		/// always runs last.
		/// </summary>
		public void DrawBar(PaintBar paintBar, IAdornment adornment, bool fillMargins, Point offset)
		{
			// margins are filled directly only when there is no adornment
			bool fillOnly = fillMargins
				&& !IsStyle(ChartStyles.OnlyChart)
				&& (m_dwTypeProp & GalleryProp.Axis) != 0
				&& !m_scaleInfo.m_rcChart.IsEmpty()
				&& (object)adornment == null;
			Color backg = BackColor;
			if (backg != Color.Transparent)
			{
				Rectangle rcBoard = m_scaleInfo.m_rcControl;
				Color ic = InsideColor;
				if (fillOnly && !IsFlag(AttributesFlags.Show3D) && ic.A == 255 && backg != ic)
				{
					using (Brush brExtArea = new SolidBrush(backg))
					{
						// top
						rcBoard.Height = m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top + 1;
						m_gx.FillRectangle(brExtArea, rcBoard);
						// bottom
						rcBoard.Y = m_scaleInfo.m_rcChart.bottom;
						rcBoard.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom;
						m_gx.FillRectangle(brExtArea, rcBoard);
						// right
						rcBoard.Y = m_scaleInfo.m_rcControl.top;
						rcBoard.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;
						rcBoard.X = m_scaleInfo.m_rcChart.right;
						rcBoard.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right;
						m_gx.FillRectangle(brExtArea, rcBoard);
						// left
						rcBoard.X = m_scaleInfo.m_rcControl.left;
						rcBoard.Width = m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left + 1;
						m_gx.FillRectangle(brExtArea, rcBoard);
					}
				}
				else
				{
					PaintInfo paintInfo = new PaintInfo();
					paintInfo.gx = m_gx;
					paintInfo.adornmentInfo.ptOffset = offset;
					paintInfo.adornmentInfo.host = m_chart;
					paintInfo.paintBar = paintBar;
					DrawingHelper.PaintAdornmentInfo( ref paintInfo, ref rcBoard, adornment, backg );
				}
			}
			m_engine3D.EraseBkgnd(m_gx, BackColor);
		}
		
		#region SHAPE PAINTING FUNCTIONS
		private bool HasVisibleLegend()
		{
			return m_chart.ShouldSerializeLegendBox() && m_chart.LegendBox.Visible;
		}

		/// <summary>
		/// Returns the series titles for Z-axis labels, or null when the chart is not clustered,
		/// has one depth slot or fewer, hides Z labels, or shows a legend that already names the
		/// series. Titles are only taken when the chart has a multi-mask, and an empty collection
		/// also yields null.
		/// </summary>
		internal ILabelCollection GetZLabels()
		{
			// whether Z Axis Labels should appear
			if ( !IsFlag( AttributesFlags.Cluster ) || m_scaleInfo.m_nDepth <= 1 ||
				IsStyle(ChartStyles.HideZLabels) || this.HasVisibleLegend() )
				return null;
			ILabelCollection labels = null;
			if ( m_chart.HasMultiMask() )
				labels = m_chart.Series;
			if ( labels == null || labels.Count == 0 )
				return null;
			return labels;
		}

		private void DrawAxisLabels()
		{
			// series titles used as Z labels
			ILabelCollection strArr = GetZLabels();
			if ( strArr == null )
				return;
			// wall width to draw labels inside
			int nWallWidth = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);

			// where to draw
			Point3D ptDir = new Point3D();
			// Labels sit one wall width outside the chart, on the right or the left depending on
			// the sign of the 3D X direction.
			ptDir.x = m_scaleInfo.m_x3DSig < 0 ? m_scaleInfo.m_rcChart.right + nWallWidth : m_scaleInfo.m_rcChart.left - nWallWidth;
			ptDir.y = m_scaleInfo.m_rcChart.bottom;
			ptDir.z = 0;

			bool corLabels = ((m_dwTypeProp & GalleryProp.ConnectedZAxis) != 0);
			// Each series gets an equal depth slot; for example m_zMax 300 and depth 3 gives 100.
			int nDistance = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;

			StringFormat format = new StringFormat();
			format.Alignment = (m_rotatedView && m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig) ?
				StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = (corLabels && m_engine3D.AngleX == 90) ?
				StringAlignment.Center : StringAlignment.Near;

			Font font = m_axisX.Font;
			Brush brush = new SolidBrush( ResolveColor(ElementColor.TextMajor, Color.Empty) );
			int nSeriesCount = m_scaleInfo.m_data.Series;

			for ( int i = 0; i < nSeriesCount; i++ )
			{
				if ( !m_chart.GetSeriesAttributes2(i).Visible )
					continue;
				string strTitle = strArr[i];
				if (corLabels)
				{
					// For connected Z axes, the position moves from the slot start by a share of
					// the slot that grows with the series index.
					ptDir.z = nDistance * i + DrawingHelper.MultiplyDivide( nDistance,i,nSeriesCount);
				}
				else
				{
					// Otherwise the label is centred in its slot: with a slot of 100, series 1
					// lands at z 150.
					ptDir.z = nDistance * i + nDistance/2;
				}
				// project the point to the 2D plane
				Point ptProj = m_engine3D.Project( ref ptDir);
				m_gx.DrawString(strTitle, font, brush, ptProj.X, ptProj.Y, format);
			}

			brush.Dispose();
			format.Dispose();
		}

		/// <summary>
		/// Draws a line at the most recently written point of a looping real-time chart. When the
		/// head is at 0, the marker goes on the last point; otherwise it goes on the point just
		/// before the head. It is skipped while printing and when that point is outside the visible
		/// scroll window. For example, with scroll position 10 and 20 visible marks, only indices
		/// 10 to 29 are drawn.
		/// </summary>
		private void DrawRealTimeMarkers()
		{
			// the mark is drawn at the head of a looping real-time chart
			if (m_scaleInfo.IsPrinting || m_chart.RealTime.Mode != RealTimeMode.Loop)
				return;
			int iCount;
			if (m_scaleInfo.m_data.RealTimeHeadPosition==0)
			{
				iCount = m_scaleInfo.m_pointCount-1;
			}
			else
			{
				iCount = m_scaleInfo.m_data.RealTimeHeadPosition-1;
			}
			if ( iCount < m_scaleInfo.m_nScrollPos || iCount-m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark )
				return;
			m_currentPoint = iCount;
			m_currentSeries = 0;
			m_xyIndex = GetMarkerPos( m_currentSeries, m_currentPoint, out m_dXValue );
			// When points are not centred in their slots, the line moves half a slot along the X
			// direction, to the slot edge after the point.
			if ((m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0)
				m_xyIndex += m_scaleInfo.m_xSign*m_scaleInfo.m_xyDist/2;
			Pen penMark = CreatePen(m_chart.RealTime.LoopMarker, ElementColor.SoftLines );
			if (m_scaleInfo.m_bHorizontal)
				DrawHorizontalWall(penMark, m_xyIndex, false);
			else
				DrawVerticalWall(penMark, m_xyIndex, false);
			penMark.Dispose();
		}

		/// <summary>
		/// Tiles the watermark image over the chart area at the given opacity. It then writes the
		/// assembly and runtime versions in the bottom-right corner of the control and a license
		/// line in the top-right. Text alpha is opacity times 255, so opacity is expected in 0..1.
		/// </summary>
		public static void DrawVersionFooter(IGraphicsEx gx, Chart chart,float opacity)
		{
			if ( watermarkImage==null )
				watermarkImage = (Image)Chart.GetResourceObject("Watermark.png",true);
			Image img = watermarkImage;
			if ( img==null )
				return;

			IAmbient ambient = (IAmbient)chart;
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			Rectangle rc = scaleInfo.m_rcChart;
			DrawingHelper.DrawImageLayout(gx, ref rc, img, DrawingHelper.ImageLayout.Tile, chart.PlotAreaColor, opacity);

			Version ver = DrawingHelper.GetAssemblyVersion();
			String strVersion = String.Format( ambient.Culture,"DravoTec {0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision );
			ver = Environment.Version;
			String strFramework = String.Format( ambient.Culture,"Framework {0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision );
			
			rc = scaleInfo.m_rcControl;
			using (DrawText dt = new DrawText(DrawingHelper.ColorFromArgb((int)(opacity*255), 0,0,0),StringAlignment.Far,StringAlignment.Far))
			{
				dt.DrawString( gx, ((IAmbientDisplay)ambient).AmbientFont, strFramework + " - " + strVersion, ref rc);
			}

			// License
			string licensed_to = ambient.GetStringFromTable("Serial");
			licensed_to = String.Format( ambient.Culture,licensed_to,chart.License.ComputeSerial());
			using (DrawText dt2 = new DrawText(DrawingHelper.ColorFromArgb((int)(opacity*255), 0,0,0),StringAlignment.Far,StringAlignment.Near))
			{
				dt2.DrawString( gx, ((IAmbientDisplay)ambient).AmbientFont, licensed_to, ref rc );
			}
		}
		
		#endregion

		/// <summary>
		/// Reports true when the pixel at (0,0) of the detect bitmap is no longer white, meaning
		/// the last drawing pass touched it. ResetDetect must whiten it before each pass.
		/// </summary>
		public override bool DetectCheck()
		{
			Color pixel = m_bitmapDetect.GetPixel( 0,0 );
			return pixel.R != 255 || pixel.G != 255 || pixel.B != 255;
		}

		public override void ResetDetect()
		{
			m_bitmapDetect.SetPixel( 0,0,Color.FromArgb( 255,255,255 ) );
		}
		/// <summary>
		/// A series image takes precedence over any hatch. A negative pattern uses the current
		/// series index instead, and the modulo wraps it into 0..52; series 60 gives style 7.
		/// </summary>
		private Brush CreateHatchBrush(Color foreColor, Color backColor)
		{
			// hatched or textured brushes
			if ( m_attributesThis.image!=null )
				return new TextureBrush( m_attributesThis.image );
				
			int nPattern = (int)m_attributesThis.pattern;
			if ( nPattern < 0 )
				nPattern = m_currentSeries;
			return new HatchBrush( (HatchStyle)(nPattern % 0x35),foreColor,backColor );
		}
		/// <summary>
		/// When adjustBounds is set, the rectangle grows by one pixel on each side. In an unrotated
		/// 3D view, it then moves to the projected origin of the current cluster and extends right
		/// and upward by about 35% of the Z width (40 gives 14), so the gradient also covers the
		/// marker's depth faces. The gradient runs vertically for vertical charts and horizontally
		/// for horizontal ones.
		/// </summary>
		private Brush CreateGradientBrush(Color color1, Color color2, Rectangle rc, bool adjustBounds)
		{
			// gradient brushes
			if (adjustBounds)
			{
				rc.Inflate(1,1);
				if (IsFlag( AttributesFlags.Show3D) && !m_rotatedView)
				{
					// determine origin
					Point3D origin = new Point3D();
					origin.x = 0;
					origin.y = 0;
					origin.z = m_nCluster * m_zDist;
					Point ptOrigin = m_engine3D.Project( ref origin );
					rc.Offset( ptOrigin.X, ptOrigin.Y );

					// offset by the depth
					int nZOffset = (int)(m_zWidth*0.35355);
					rc.Width += nZOffset;
					rc.Y -= nZOffset;
					rc.Height += nZOffset;
				}
			}

			// shades
			if (color2.IsEmpty)
				color2 = m_attributesThis.alternateColor;
			return new LinearGradientBrush( rc, color1, color2, (!m_scaleInfo.m_bHorizontal ) ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);
		}
	}
}
