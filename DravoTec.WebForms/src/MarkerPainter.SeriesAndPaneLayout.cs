/*
 * Lays out and paints the chart's series, either as one pane holding all series or as a grid with
 * one pane per series and its label above it. DrawSeriesLabels sizes the grid with
 * ComputePaneColumns, places each pane with LayoutPanes, and brackets each PaintGallery call with
 * Initialize3DEngine and Restore3DEngine. ComputeStackedValue keeps the running stack totals
 * m_dAcumMax and m_dAcumMin, which ComputeSeriesTotals and ApplyPaneInfo reset. The
 * percentage-label and selection methods share m_currentSeries, m_currentPoint and
 * m_gx.CurrentObject with the painting code.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		/// <summary>
		/// Works out the current point's base (m_iniValue) and top (m_dValue). For example, with
		/// m_dAcumMax 3 and value 2, the base is 3 and the top is 5. On an empty stack the base
		/// starts at m_fZero, and it is clamped to the m_minY..m_maxY range that LayoutPanes read.
		/// </summary>
		private void ComputeStackedValue()
		{
			double val = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			if(m_scaleInfo.m_data.YFrom.HasData && (m_dwTypeProp & GalleryProp.UseIniValues) != 0)
				m_iniValue = m_scaleInfo.m_data.YFrom[m_currentSeries, m_currentPoint];
			else if(val >= 0)
			{
				m_iniValue = m_dAcumMax;
				if(m_dAcumMax == 0)
					m_iniValue += m_fZero;
			}
			else
			{
				m_iniValue = m_dAcumMin;
				if(m_dAcumMin == 0)
					m_iniValue = m_fZero - m_iniValue;
			}
			if(m_iniValue > m_maxY)
				m_iniValue = m_maxY;
			else if(m_iniValue < m_minY)
				m_iniValue = m_minY;
			if((m_flags & PaintMarkFlags.UseXData) != 0)
				m_dXValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
			// Without accumulation the raw value is used and the stack totals stay as they are.
			if(m_nAccumulate == 0)
			{
				m_dValue = val;
				return;
			}
			m_dMarkerValue = DataValues.ZeroIfHidden(val);
			if((m_dwTypeProp & GalleryProp.Percentage) != 0)
				m_dMarkerValue = Math.Abs(m_dMarkerValue);
			// Turns the value into a share of m_dTotalValue, so 25 of 200 gives 0.125. A zero
			// total leaves the value unscaled.
			if((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0)
			{
				if(m_dTotalValue != 0)
					m_dMarkerValue /= m_dTotalValue;
			}
			// Negative values stack down from m_dAcumMin and all others stack up from m_dAcumMax,
			// so the two sides never offset each other.
			if(m_dMarkerValue < 0)
			{
				m_dAcumMin += m_dMarkerValue;
				m_dValue = m_dAcumMin;
			}
			else
			{
				m_dAcumMax += m_dMarkerValue;
				m_dValue = m_dAcumMax;
			}
		}
		/// <summary>
		/// Decides whether X data is used. For a gallery type that cannot draw 3D while 3D is on,
		/// it keeps the current engine in zx, puts in a disabled renderer and clears Show3D. zx is
		/// cleared first so that Restore3DEngine does nothing when no swap took place.
		/// </summary>
		void Initialize3DEngine(){
			zx = null;
			if(m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & GalleryProp.XY) != 0)
				m_flags |= PaintMarkFlags.UseXData;
			else
				m_flags &= ~PaintMarkFlags.UseXData;
			if((m_dwTypeProp & GalleryProp.No3D) != 0 && IsFlag(AttributesFlags.Show3D))
			{
				zx = m_engine3D;
				m_engine3D = Renderer3D.CreateDisabled();
				m_attributesThis.flags &= ~AttributesFlags.Show3D;
			}
		}
		/// <summary>
		/// Undoes Initialize3DEngine and must follow each of its calls, or the disabled engine and
		/// cleared Show3D would stay in place for later drawing.
		/// </summary>
		private void Restore3DEngine()
		{
			if(zx != null)
			{
				m_attributesThis.flags |= AttributesFlags.Show3D;
				m_engine3D = zx;
			}
		}

		public void DrawSeriesLabels()
		{
			if(m_scaleInfo.m_visibleSeriesCount == 0)
				return;
			ILabelCollection seriesLabels = null;
			if(m_chart.ShouldSerializeSeries())
				seriesLabels = m_chart.Series;
			Color labelColor;
			if(IsStyle(ChartStyles.Monochrome))
				labelColor = Color.Black;
			else
				labelColor = ResolveColor(ElementColor.Label, Color.Empty);
			DrawText text = new DrawText(labelColor, StringAlignment.Center, StringAlignment.Center);
			// With more than one visible series and a one-series or multi gallery, each series
			// gets its own grid pane. Otherwise every series is painted together over the whole
			// chart area.
			if(m_scaleInfo.m_visibleSeriesCount > 1 &&
				((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery)))
			{
				int nColumns = ComputePaneColumns();
				int currentPane = 0;
				// Steps by the number of series the gallery needs. currentPane only advances for
				// series that are not hidden, so the panes stay packed with no gaps.
				for(m_currentSeries = m_scaleInfo.m_firstSeries; m_currentSeries <= m_scaleInfo.m_lastSeries; m_currentSeries += m_attributesThis.GetReqSeries())
				{
					m_firstSeries = m_lastSeries = m_currentSeries;
					SelectSeries(m_currentSeries);
					if(IsFlag(AttributesFlags.HideSeries))
						continue;
					int cols, rows;
					int nRowHeight = LayoutPanes(nColumns, currentPane, (int)m_attributesThis.volume);
					Initialize3DEngine();
					PaintGallery(out cols, out rows);
					Restore3DEngine();
					if(seriesLabels != null && seriesLabels.Count != 0)
					{
						string label = seriesLabels[m_currentSeries];
						// The label goes in the strip above the pane's chart rectangle, whose
						// height is the vertical margin that LayoutPanes returned.
						Rectangle rcLabel = new Rectangle(m_rcChart.X, m_rcChart.Y - nRowHeight, m_rcChart.Width, nRowHeight);
						text.DrawString(m_gx, m_labelFont, label, ref rcLabel);
					}
					currentPane++;
				}
			}
			else
			{
				int cols, rows;
				m_firstSeries = m_currentSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				LayoutPanes(1, -1, 100);
				SelectSeries(m_currentSeries);
				Initialize3DEngine();
				PaintGallery(out cols, out rows);
				Restore3DEngine();
			}
			m_gx.CurrentObject = null;
			text.Dispose();
		}

		/// <summary>
		/// Picks a column count that fits the chart's aspect ratio, then drops columns as long as
		/// the row count stays the same. For example, 400×200 with 5 panes gives ceil(sqrt(10)) = 4
		/// columns and 2 rows. Since 2×3 ≥ 5 it drops to 3, and since 2×2 &lt; 5 it stops at 3.
		/// </summary>
		private int ComputePaneColumns()
		{
			double ratio = (double)m_scaleInfo.m_rcChart.Width/(double)m_scaleInfo.m_rcChart.Height;
			int nPanes = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			int cols = (int)Math.Ceiling(Math.Sqrt(nPanes*ratio));
			int rows = (nPanes+cols-1)/cols;
			while(rows*(cols-1) >= nPanes)
				--cols;
			return cols;
		}

		/// <summary>
		/// Sets m_rcChart and the 3D view for one pane and returns the vertical margin. A negative
		/// paneIndex means the whole chart area with no margin. Otherwise the pane fills one grid
		/// cell, shrunk on each side by an amount that grows as percent falls below 100.
		/// </summary>
		private int LayoutPanes(int columns, int paneIndex, int percent)
		{
			int nPanes = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			int marginY;
			RECT rcView;
			if(paneIndex < 0)
			{
				rcView = m_scaleInfo.m_rcControl;
				m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
				marginY = 0;
			}
			else
			{
				int rows = (nPanes + columns - 1)/columns;
				// Clamps an out-of-range index into the last cell, so no pane is placed outside
				// the chart.
				if(paneIndex >= columns*rows)
					paneIndex = columns*rows - 1;
				int width = m_scaleInfo.m_rcChart.Width;
				int height = m_scaleInfo.m_rcChart.Height;
				int col = paneIndex % columns;
				int row = paneIndex / columns;
				int marginX = DrawingHelper.MultiplyDivide(width, 100 - percent, 200*columns);
				marginY = DrawingHelper.MultiplyDivide(height, 100 - percent, 200*rows);
				rcView = new RECT(m_scaleInfo.m_rcChart.left + DrawingHelper.MultiplyDivide(width, col, columns),
					m_scaleInfo.m_rcChart.top + DrawingHelper.MultiplyDivide(height, row, rows),
					m_scaleInfo.m_rcChart.left + DrawingHelper.MultiplyDivide(width, col + 1, columns),
					m_scaleInfo.m_rcChart.top + DrawingHelper.MultiplyDivide(height, row + 1, rows));
				m_rcChart = (Rectangle)rcView;
				m_rcChart.Inflate(-marginX, -marginY);
			}
			m_scaleInfo.m_zDesp = 0;
			if(IsFlag(AttributesFlags.Show3D))
			{
				// Depth comes from m_nDepthVal as a percentage of the pane width. When the view is
				// not rotated, part of that depth goes into the m_zDesp offset instead.
				m_scaleInfo.m_zMax = DrawingHelper.PassThroughInt(DrawingHelper.MultiplyDivide(m_rcChart.Width, m_nDepthVal, 100));
				if(!m_engine3D.Rotated)
				{
					m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax/1.35355);
					m_scaleInfo.m_zDesp = (int)(m_scaleInfo.m_zMax*0.35355);
				}
				RECT rcChart = new RECT(m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
				m_engine3D.SelectView(ref rcView, ref rcChart, 0, m_scaleInfo.m_zMax);
			}
			else
				m_scaleInfo.m_zMax = 0;
			// Reloads the Y range for the new layout. ComputeStackedValue clamps its base to this
			// range.
			m_axisY.GetRange(out m_minY, out m_maxY, true);
			return marginY;
		}

		/// <summary>
		/// Prepares the shared state for percentage labels and measures a sample label for 1.0 with
		/// no point name. If labels are hidden it stops before measuring. When no legend is shown,
		/// the widest X-axis label or shared X value is added to the width, because
		/// FormatPercentLabel then puts that name in front.
		/// </summary>
		public override void InitPercentageLabel(out PercLabelInfo percLabelInfo)
		{
			percLabelInfo = new PercLabelInfo();
			percLabelInfo.m_sb = new StringBuilder(128);
			percLabelInfo.m_sFormat = "f" + m_axisY.GetActiveValueFormat().Decimals;
			percLabelInfo.m_pLabel = m_axisX.GetLabels();
			percLabelInfo.m_nLabelCount = percLabelInfo.m_pLabel.Count;
			ApplyPointLabels(true);
			if(!m_attributesThis.pointLabels.visible)
				return;
			SizeF size = m_gx.MeasureString(FormatPercentLabel(percLabelInfo, 1.0, -1), m_labelFont);
			percLabelInfo.m_szSizeLabel = size.ToSize();
			if(HasVisibleLegend())
				return;
			Size sizeExt = Size.Empty;
			if(percLabelInfo.m_nLabelCount != 0)
			{
				bool bVertical;
				sizeExt = percLabelInfo.m_pLabel.GetTextExtent(m_gx, m_labelFont, false, out bVertical);
			}
			else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
				sizeExt = m_axisX.MeasureLabels(m_gx, m_labelFont, true);
			percLabelInfo.m_szSizeLabel.Width += sizeExt.Width;
		}

		/// <summary>
		/// A custom point-label format replaces all of this. Otherwise the result is the point's
		/// axis label or shared X value, then the percent, for example "Q1: 25.6%" for 0.256 with
		/// "f1". The StringBuilder is shared, so each call clears it.
		/// </summary>
		private string FormatPercentLabel(PercLabelInfo percLabelInfo, double dPercent, int nPoint)
		{
			if(m_attributesThis.pointLabels.format != null)
				return m_chart.FormatInfoString(m_attributesThis.pointLabels.format, HitType.PointLabel, m_currentSeries, m_currentPoint, 0, null);
			StringBuilder sb = percLabelInfo.m_sb;
			sb.Length = 0;
			if(nPoint >= 0 && !HasVisibleLegend())
			{
				if(percLabelInfo.m_nLabelCount != 0)
					sb.Append(percLabelInfo.m_pLabel[nPoint]);
				else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
					sb.Append(m_axisX.GetActiveValueFormat().FormatNumber(m_scaleInfo.m_data.X[nPoint]));
			}
			if(m_attributesThis.pointLabels.visible)
			{
				if(sb.Length != 0)
					sb.Append(": ");
				dPercent *= 100;
				sb.Append(dPercent.ToString(percLabelInfo.m_sFormat, m_culture));
				sb.Append("%");
			}
			return sb.ToString();
		}

		public override string GetPercentageLabel(PercLabelInfo percLabelInfo, double dPercent)
		{
			return FormatPercentLabel(percLabelInfo, dPercent, m_currentPoint);
		}

		#region acumMethods
		/// <summary>
		/// Only per-series accumulation starts a new stack and loads this series' totals. Otherwise
		/// the totals carry on across series.
		/// </summary>
		private void ComputeSeriesTotals()
		{
			if((m_nAccumulate & ACCUMFLAG.PerSeries) != 0)
			{
				m_dAcumMax = m_dAcumMin = 0;
				m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN);
			}
		}
		#endregion

		private void ApplySeriesAttributes(int nSeries)
		{
			// The old multiMask is kept before the attributes are replaced, so that aab combines
			// the masks of both the previous and the current attributes.
			MultiFlag multiMask = m_currentAttributes.multiMask;
			bool bNotEachBar = !IsFlag(AttributesFlags.EachBar);
			if(m_chart.ShouldSerializeSeries())
			{
				// When series are serialized the shared defaults are cloned, so that styling one
				// series does not change the others.
				m_currentAttributes = m_attributes.Clone();
				if(bNotEachBar)
				{
					SeriesAttributesCollection series = m_chart.Series;
					int nStyleIndex = nSeries;
					if(series.Count > 0)
						nStyleIndex = m_chart.GetSeriesAttributes2(nSeries).OriginalPosition;
					ApplySeriesStyle(m_currentAttributes, nStyleIndex);
				}
				m_chart.Series.a(nSeries, m_currentAttributes);
				m_currentAttributes.markerSize = (short)m_scaleInfo.LogicalToPhysical(m_currentAttributes.markerSize);
				// Gallery types that cannot stack have their stacking turned off here.
				if((m_currentAttributes.typeProp & GalleryProp.Stacked) == 0)
					m_currentAttributes.stacked = Stacked.No;
			}
			else
			{
				// Otherwise m_currentAttributes is changed in place and only cloned when
				// highlighting, which then dims or highlights it.
				if((m_flags & PaintMarkFlags.HighlightSeries) != 0)
					m_currentAttributes = m_attributes.Clone();
				if(bNotEachBar)
					ApplySeriesStyle(m_currentAttributes, nSeries);
			}
			ApplyMonochromeStyle(m_currentAttributes);
			m_attributesThis = m_currentAttributes;
			m_attributesThis.seriesIndex = nSeries;
			if((m_flags & PaintMarkFlags.HighlightSeries) != 0)
				DimOrHighlight(nSeries, -2, false);
			ApplyGalleryType(m_attributesThis.typeProp);
			m_axisX = m_attributesThis.axisX;
			m_axisY = m_attributesThis.axisY;
			aab = multiMask | m_currentAttributes.multiMask;
			m_currentSeriesAttributes = nSeries;
		}

		/// <summary>
		/// Saves the current side and cluster position into this pane's state. If the Y axis
		/// belongs to another pane, it loads that pane's state, resets the stacks, sets its pixel
		/// range and clips to its bounds. Depth and side-by-side counts are kept at least 1.
		/// </summary>
		private void ApplyPaneInfo(int nPane)
		{
			if(m_paneStates == null)
				return;
			m_paneStates[nPane].sideBySide = m_nSide;
			m_paneStates[nPane].depth = m_nCluster;
			int axisPane = m_axisY.Pane.Index;
			if(axisPane == nPane)
				return;
			m_dAcumMax = m_dAcumMin = 0;
			m_nDepth = Math.Max(m_scaleInfo.m_paneInfo[axisPane].depth, 1);
			m_nSideBySide = Math.Max(m_scaleInfo.m_paneInfo[axisPane].sideBySide, 1);
			m_nSide = m_paneStates[axisPane].sideBySide;
			m_nCluster = m_paneStates[axisPane].depth;
			m_minYPix = m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign * m_panes[axisPane].OffsetFromMin;
			m_maxYPix = m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign * m_panes[axisPane].OffsetFromMax;
			m_rcThisPane = m_scaleInfo.m_paneInfo[axisPane].bounds;
			SetClipRegion(m_rcThisPane);
		}

		public override void SelectSeriesPointUIObject(int nSeries, int nPoint)
		{
			SelectSeriesPointUIObject(nSeries, nPoint, false);
		}
		/// <summary>
		/// Sets the object that later drawing is tied to, unless markers are left out of the image
		/// map.
		/// </summary>
		public override void SelectSeriesPointUIObject(int nSeries, int nPoint, bool inBetween)
		{
			if (m_chart.ImageSettings.ExcludeMarkersFromMap)
				return;
			SeriesPointIndex spi = new SeriesPointIndex(nSeries, nPoint);
			spi.inBetween = inBetween;
			m_gx.CurrentObject = spi;
		}
		/// <summary>
		/// Uses the series object when there is one. Otherwise it falls back to a series-only
		/// index, with -1 as the point.
		/// </summary>
		public override void SelectSeriesUIObject(int nSeries)
		{
			object o = null;
			if(m_chart.ShouldSerializeSeries())
				o = m_chart.Series.a(nSeries);
			if(o == null)
				SelectSeriesPointUIObject(nSeries, -1);
			else
				m_gx.CurrentObject = o;
		}
		public override void SelectPointUIObject(int nPoint)
		{
			object o = null;
			// Maps the point number to the index used by the data before looking up a point
			// object.
			nPoint = m_scaleInfo.m_data.GetPointIndex(nPoint);
			if(m_chart.ShouldSerializePoint())
				o = m_chart.Points.a(-1, nPoint);
			if(o == null)
				SelectSeriesPointUIObject(-1, nPoint);
			else
				m_gx.CurrentObject = o;
		}
	}
}
