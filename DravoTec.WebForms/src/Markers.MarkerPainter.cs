/*
 * Sets up per-series and per-point drawing state for a chart painter: the value baseline, depth
 * spacing, marker shape, point-label layout, label brushes and pens, and the fill, pen and
 * marker-font objects. SelectSeries applies a series' attributes and then lays out its depth and
 * label state. SelectPoint then builds the attributes for each point, and the multi-flags it
 * collects in aab tell ApplyPointLabels and CreateGDIObjects which cached objects must be rebuilt.
 * Painter-wide fields such as m_attributesThis, aab and aaf carry state from one call to the next,
 * so these methods depend on being called in that order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Resources;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		// PRIVATE METHODS
		private void LayoutDepthSeries()
		{
			// m_fZero is the baseline that values are measured from. With BreakZero it is the
			// range edge nearest zero when the range does not cross zero. For example, a range of
			// 5..20 gives 5 and a range of -20..-5 gives -5.
			if (m_bAxis)
			{
				m_axisY.GetRange(out m_minY, out m_maxY, true);
				m_axisX.GetRange(out m_minX, out m_maxX, true);

				double yMin = m_axisY.Min;
				double yMax = m_axisY.Max;
				if (yMin > yMax)
					DrawingHelper.SwapDoubles(ref yMin, ref yMax);

				if ((m_axisY.Style & AxisStyles.BreakZero) != 0)
				{
					if ((m_minY <= 0.0) && (m_maxY >= 0.0))
						m_fZero = 0.0;
					else if (m_maxY < 0.0)
						m_fZero = m_maxY;
					else
						m_fZero = m_minY;
				}
				else
				{
					m_fZero = m_minY;
				}
			}

			// Galleries without the Marker property never draw markers, whatever the series asks
			// for.
			if ((m_dwTypeProp & GalleryProp.Marker) == 0)
				m_attributesThis.markerShape = MarkerShape.None;
			else if (!IsMulti(MultiFlag.MarkerShape))
				m_attributesThis.markerShape = m_attributes.markerShape;

			if (IsMulti(MultiFlag.Gallery))
				m_bFirst = true;

			// Splits the depth evenly between the series. For example, a zMax of 100 with 4 series
			// gives a step of 25, and a volume of 80 gives a width of 20. A single series fills
			// the whole step.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;
			if (m_nDepth > 1)
				m_zWidth = m_zDist * m_attributesThis.volume/100;
			else
				m_zWidth = m_zDist;

			// Without per-point data, the labels can be set up once per series here. With
			// per-point data, SelectPoint sets them up for each point.
			if (!m_chart.ShouldSerializePoint())
				ApplyPointLabels(false);
		}

		/// <summary>
		/// Returns the series index actually used. A gallery can redirect the call to another
		/// series through a DynamicSeries attribute, so callers should continue with the returned
		/// value.
		/// </summary>
		public override int SelectSeries(int series)
		{
			ApplySeriesAttributes(series);
			if (m_currentPoint != -1)
			{
				Object obj = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, GalleryAttribute.DynamicSeries, 0, this);
				// The main gallery is asked only when this series uses a different gallery type
				// and index from the main one.
				if ((obj == null) && (m_attributesThis.galleryType != m_attributes.galleryType) && (m_attributesThis.galleryIndex != m_attributes.galleryIndex))
				{
					obj = m_attributes.galleryType.GetAttr(m_attributes.galleryIndex, GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
				}

				if ((obj != null) && ((int)obj != series))
				{
					series = (int)obj;
					ApplySeriesAttributes(series);
				}
			}
			LayoutDepthSeries();
			ComputeSeriesTotals();
			return series;
		}

		public override bool SelectPoint(int series, int point, bool bFlag)
		{
			MultiFlag dwMask = MultiFlag.None;
			// The mask of the attributes used for the previous point is taken before they are
			// replaced, so that their changes are also flagged in aab.
			if (m_attributesThis != m_currentAttributes)
				dwMask = m_attributesThis.multiMask;
			int dataPoint = m_scaleInfo.m_data.GetPointIndex(point);

			bool eachBar;
			// One-series galleries always colour each point as if it were its own series.
			if ((m_dwTypeProp & GalleryProp.OneSeries) != 0)
				eachBar = true;
			else
				eachBar = IsFlag(Internal.AttributesFlags.EachBar);

			// aaf means the previous point got attributes from the X axis, so this resets to the
			// series attributes before this point is built.
			if (aaf)
				m_attributesThis = m_currentAttributes;

			if (eachBar)
			{
				// A clone is taken so that per-point changes never alter the shared series
				// attributes held in m_currentAttributes.
				m_attributesThis = m_currentAttributes.Clone();
				ApplySeriesStyle(m_attributesThis, dataPoint);
			}

			bool rv = false;
			bool flag = false; // if true, m_attributesThis changed
			bool bHighlight = false; // if true, the point is dimmed or highlighted
			if (m_chart.ShouldSerializePoint())
			{
				// Cloning keeps the per-point values applied by the next line out of the shared
				// series attributes.
				if (!eachBar)
					m_attributesThis = m_currentAttributes.Clone();
				m_chart.Points.a(series, dataPoint, m_attributesThis);
				flag = true;
				if (m_modeHighlight != Internal.Highlight.HighlightModes.None)
					bHighlight = true;
				rv = true;
			}
			else
			{
				if (m_modeHighlight != Internal.Highlight.HighlightModes.None)
					bHighlight = ((m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) || eachBar;
				if (bHighlight)
				{
					if (!eachBar)
						m_attributesThis = m_currentAttributes.Clone();
					flag = true;
				}
			}

			m_attributesThis.pointIndex = dataPoint;
			aaf = false;
			// The X axis can return replacement attributes for this point. aaf records this, so
			// the next call starts again from the series attributes.
			if (aao)
			{
				Internal.AttributesBase axisAttr = m_axisX.ApplyAttributes(this.m_attributesThis);
				if (axisAttr != null)
				{
					aaf = true;
					m_attributesThis = axisAttr;
					flag = true;
				}
			}

			if (bHighlight)
				rv |= DimOrHighlight(series, point, bFlag);

			// Monochrome is applied after highlighting, so it overrides any colours set before it.
			ApplyMonochromeStyle(m_attributesThis);
			if (m_attributesThis != m_currentAttributes)
				aab |= dwMask | m_attributesThis.multiMask;

			if (flag)
				ApplyPointLabels(false);
			return rv;
		}

		/// <summary>
		/// bForce makes this run even while detecting and even when the labels are hidden.
		/// </summary>
		private void ApplyPointLabels(bool bForce)
		{
			if (m_bDetecting && !bForce)
				return;
			if (!bForce && !m_attributesThis.pointLabels.visible && ((m_dwTypeProp & GalleryProp.ForcePointLabel) == 0))
				return;

			// Font, alignment and offset are worked out again only the first time, or when a
			// label-related multi-flag is set in aab.
			if ((m_labelFont == null) || ((aab & (MultiFlag.PointLabelAlignment | MultiFlag.PointLabelAngle | MultiFlag.AxisY | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelFont)) != MultiFlag.None))
			{
				this.m_labelFont = m_attributesThis.pointLabels.font ?? ((IAmbientDisplay)m_chart).AmbientFont;
				this.m_labelsAlignment = m_attributesThis.pointLabels.alignment;
				this.m_labelsLineAlignment = m_attributesThis.pointLabels.lineAlignment;
				if (m_axisY.Inverted)
				{
					m_labelsAlignment = MirrorAlignment(m_labelsAlignment);
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
				}

				m_cyLabel = (int)(m_gx.GetFontHeight(m_labelFont));
				// Stacked charts mirror the line alignment once more and flip the sign of
				// m_cyLabel.
				if (m_attributes.stacked != Stacked.No)
				{
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_cyLabel = -m_cyLabel;
				}

				// Horizontal charts swap the two alignments and rotate the offset. For example, an
				// offset of (3,4) becomes (4,-3), where a vertical chart uses (3,-4).
				if (m_scaleInfo.m_bHorizontal)
				{
					System.Drawing.StringAlignment labelsAlignment = m_labelsAlignment;
					m_labelsAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_labelsLineAlignment = MirrorAlignment(labelsAlignment);
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.Y;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.X;
				}
				else
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.X;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.Y;
				}

				// These cached objects are dropped whenever the label settings above are
				// recomputed.
				if (m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}
				if (m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			Color backColor = m_attributesThis.pointLabels.backColor;
			if (((aag == null) && !backColor.IsEmpty) || ((aab & MultiFlag.PointLabelBackColor) != MultiFlag.None))
			{
				// A brush or pen shared through pointLabelInfo is left undisposed, and only the reference to
				// it is replaced.
				if ((aag != null) && (pointLabelInfo == null))
				{
					aag.Dispose();
					aag = null;
				}
				if (!backColor.IsEmpty)
					aag = new SolidBrush(backColor);
			}

			Color borderColor = m_attributesThis.pointLabels.borderColor;
			// Border width is a pen setting, so a change to it also rebuilds the pen.
			if (((aah == null) && !borderColor.IsEmpty) || ((aab & (MultiFlag.PointLabelBorderColor | MultiFlag.PointLabelBorderWidth)) != MultiFlag.None))
			{
				if ((aah != null) && (pointLabelInfo == null))
				{
					aah.Dispose();
					aah = null;
				}
				if (!borderColor.IsEmpty)
					aah = DrawingHelper.CreatePen(borderColor, (float)m_attributesThis.pointLabels.borderWidth);
			}
		}

		private void ApplySeriesStyle(AttributesBase attributes, int index)
		{
			// A pattern of -1 or an empty colour means the value is chosen per index. For example,
			// index 2 uses hatch style 2 and the chart's default colour for series 2, and the
			// alternate colour is derived from the chosen colour.
			attributes.pattern = (m_attributes.pattern == (HatchStyle)(-1)) ? (HatchStyle)index : m_attributes.pattern;
			attributes.color = (m_attributes.color == Color.Empty) ? m_chart.GetDefaultSeriesColor(index) : m_attributes.color;
			attributes.alternateColor = (m_attributes.alternateColor == Color.Empty) ? DrawingHelper.GetBorderColor(BorderEffect.Opposite, attributes.color) : m_attributes.alternateColor;
			// The flags go into both the painter mask and the attributes' own mask, so later
			// rebuild checks see the change.
			m_dwMultiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;
			attributes.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;
		}

		public void ApplyMonochromeStyle(AttributesBase attributes)
		{
			if (IsStyle(ChartStyles.Monochrome)) 
			{
				attributes.alternateColor = System.Drawing.Color.White;
				attributes.color = System.Drawing.Color.Black;
				attributes.pointLabels.textColor = System.Drawing.Color.Black;
				attributes.fillMode = FillMode.Monochrome;
			}
		}

		public override void CreateGDIObjects(bool changedOnly)
		{
			if (m_bDetecting)
				return;

			// Highlight flags are cleared on every call that does not return early.
			m_flags &= ~(PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker);
			const MultiFlag maskObjects = MultiFlag.Picture | MultiFlag.FillMode | MultiFlag.Color | MultiFlag.BkColor | MultiFlag.Pattern;
			const MultiFlag maskPens = MultiFlag.BorderWidth | MultiFlag.BorderStyle | MultiFlag.BorderColor | MultiFlag.BorderEffect | MultiFlag.Color | MultiFlag.LineCap;
			const MultiFlag maskFonts = MultiFlag.MarkerSize | MultiFlag.MarkerFont;

			// When changedOnly is false, everything is rebuilt. Otherwise only the groups whose
			// flags appear in aab are rebuilt.
			if (!changedOnly || ((aab & maskObjects) != MultiFlag.None))
			{
				// The fill is sized to the Y axis pane when pane info exists, and to the whole
				// chart rectangle otherwise.
				Rectangle r = (m_scaleInfo.m_paneInfo != null) ? m_scaleInfo.m_paneInfo[m_axisY.Pane.Index].bounds : m_rcChart;
				UpdateFillBrush(ref r, true);
			}
			if (!changedOnly || ((aab & maskPens) != MultiFlag.None))
			{
				UpdatePens();
			}
			bool bFonts = (aab & maskFonts) != MultiFlag.None;
			if (!changedOnly || (((m_dwTypeProp & GalleryProp.Marker) != 0) && (bFonts || (m_markerFont == null))))
				UpdateMarkerFont();
		}

		public void UpdateMarkerFont()
		{
			string name;
			FontStyle fontStyle;
			int fontSize;
			// Only negative marker shapes are drawn with a font, so any other shape leaves the
			// font unchanged.
			if ((int) m_attributesThis.markerShape >= 0)
				return;

			name = m_attributesThis.markerFont.Name;
			fontStyle = m_attributesThis.markerFont.Style;
			// For example, a marker size of 4 gives a font size of 9. The old font is disposed
			// before it is replaced.
			fontSize = m_attributesThis.markerSize * 2 + 1;
			if (m_markerFont != null)
				m_markerFont.Dispose();
			m_markerFont = new Font(name, fontSize, fontStyle);
		}
	}
}
