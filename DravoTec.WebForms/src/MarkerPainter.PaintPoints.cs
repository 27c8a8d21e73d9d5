/*
 * Paints the chart's data points one pass at a time, clipping each value and segment to the plot
 * area and advancing the current series and point between passes. PaintChart sets up a clip region
 * and repeats BeginLoop, CreateGDIObjects, PaintPoints and EndLoop until m_nValues reaches zero.
 * PaintPoints flags which edges the value falls outside, clips the segment from the previous
 * position, and hands each resulting vertex and then the point itself to the gallery's Paint. The
 * two flags that Paint returns tell EndLoop whether to step series-first or point-first.
 * ComputeClusterLayout moves the depth or side-by-side slot whenever the series changes.
 */
namespace DravoTec.WebForms
{
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Resources;
	using System.Xml.Xsl;
	using DravoTec.WebForms.Internal;
	using DravoTec.WebForms.Adornments;

	internal sealed partial class MarkerPainter : DravoTec.WebForms.Internal.PaintMarkBase
	{
		/// <summary>
		/// The previous series and point are saved first so that a connected gallery can draw from
		/// them on the next pass.
		/// </summary>
		public override void EndLoop(int cluster, int ser) {
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;
			if (cluster != 0) {
				bool bWrapped = false;
				int nPrevCluster = m_nCluster;
				bool bCheck;
				// Searches for the next series to paint, skipping hidden series when visibility is
				// tracked per series or panes are in use.
				while (true) {
					int prevSeries = m_currentSeries;
					bool bAdvanced = false;
					if (m_currentSeries != m_lastSeries) {
						bAdvanced = true;
						m_currentSeries += m_seriesSign;
					} else {
						m_currentSeries = m_firstSeries;
						// Past the last series the cursor wraps to the first series, and only if
						// points remain does it move to the next point and reset the cluster and
						// side slots to the edge the direction starts from: 0 for sign +1, the
						// last slot for sign -1.
						if (m_currentPoint != m_lastPoint) {
							bWrapped = true;
							ComputeClusterLayout(prevSeries);
							m_nCluster = (m_seriesSign > 0) ? 0 : (m_nDepth - 1);
							m_nSide = (m_seriesSign > 0) ? 0 : (m_nSideBySide - 1);
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries(m_currentSeries);
						}
					}
					SeriesAttributes attr = m_chart.GetSeriesAttributes2(m_currentSeries);
					bool seriesVisible = attr.Visible;
					Gallery gallery = attr.Gallery;
					if (!seriesVisible && (IsMulti(MultiFlag.Visible) || m_panes != null)) {
						continue;
					}
					if (bAdvanced) {
						ComputeClusterLayout(prevSeries);
					}
					// Without mixed galleries any series ends the search; with mixed galleries it
					// ends only on a series of the same gallery that stayed in the same cluster.
					if (!IsMulti(MultiFlag.Gallery)) {
						bCheck = true;
					} else if (m_attributesThis.gallery != gallery) {
						bCheck = false;
					} else {
						bCheck = (nPrevCluster == m_nCluster);
					}
					if (bCheck) {
						break;
					}
					// Already on the last point with no wrap means nothing remains, so the point
					// is reset and the search stops.
					if (!bWrapped && m_currentPoint == m_lastPoint) {
						m_currentPoint = m_firstPoint;
						break;
					}
				}
			}
			// Point-first order: walk along the series, then move to the first point of the next
			// visible series, stopping at the last series even if it is hidden.
			if (ser != 0) {
				if (m_currentPoint != m_lastPoint) {
					m_currentPoint += m_pointSign;
				} else if (m_currentSeries != m_lastSeries) {
					m_currentPoint = m_firstPoint;
					int startSeries = m_currentSeries;
					bool bVisible;
					do {
						m_currentSeries += m_seriesSign;
						bVisible = m_chart.IsSeriesVisible(m_currentSeries);
					} while (m_currentSeries != m_lastSeries && !bVisible && (IsMulti(MultiFlag.Visible) || m_panes != null));
					ComputeClusterLayout(startSeries);
				}
			}
			// Counts down the passes left in PaintChart's loop; the marker shape is restored in
			// case the gallery changed it for this point.
			--m_nValues;
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			m_gx.CurrentObject = null;
		}

		private void ComputeClusterLayout(int series) {
			// Counts down the series in the current group and does nothing until it reaches zero;
			// with RequiredSeries 2 the first call returns early and the second one recomputes the
			// layout.
			if (--m_nThisCluster != 0) {
				return;
			}

			SeriesAttributes prevAttr = m_chart.GetSeriesAttributes2(series);
			Gallery prevGallery = prevAttr.Gallery;
			GalleryProp prevProp = prevAttr.TypeProp;
			SeriesAttributes currentAttr = m_chart.GetSeriesAttributes2(m_currentSeries);
			Gallery currentGallery = currentAttr.Gallery;
			GalleryProp currentProp = currentAttr.TypeProp;

			bool bNewCluster;
			if (!m_scaleInfo.m_multiStacked) {
				bNewCluster = m_attributesThis.stacked == Stacked.No;
			} else {
				bool currentStacked = m_chart.GetSeriesAttributes2(m_currentSeries).Stacked && (currentProp & GalleryProp.Stacked) != 0;
				// Going forward, the current series must be stacked onto a previous series of the
				// same gallery that can stack; going backward the roles of the two series swap.
				if (m_seriesSign >= 0) {
					bNewCluster = !currentStacked || (prevProp & GalleryProp.Stacked) == 0 || prevGallery != currentGallery;
				} else {
					bool prevStacked = m_chart.GetSeriesAttributes2(series).Stacked && (prevProp & GalleryProp.Stacked) != 0;
					bNewCluster = !prevStacked || (currentProp & GalleryProp.Stacked) == 0 || prevGallery != currentGallery;
				}
			}

			if (bNewCluster) {
				// A new cluster restarts the stacking accumulators.
				m_dAcumMin = m_dAcumMax = 0;
			}
			// The group counter is reloaded even when the cluster does not change.
			m_nThisCluster = currentAttr.RequiredSeries;
			if (!bNewCluster) {
				return;
			}

			if (IsFlag(AttributesFlags.Cluster)) {
				// With depth 3 and sign +1, cluster 2 steps to 3 and wraps to 0.
				m_nCluster += m_seriesSign;
				bool bWrap = (m_seriesSign > 0 && m_nCluster >= m_nDepth) || (m_seriesSign < 0 && m_nCluster < 0);
				if (bWrap) {
					m_nCluster = (m_seriesSign > 0) ? 0 : (m_nDepth - 1);
				}
			} else if (!IsMulti(MultiFlag.Gallery) || (prevProp & GalleryProp.SideBySide) != 0) {
				m_nSide += m_seriesSign;
				bool bWrap = (m_seriesSign > 0 && m_nSide >= m_nSideBySide) || (m_seriesSign < 0 && m_nSide < 0);
				if (bWrap) {
					m_nSide = (m_seriesSign > 0) ? 0 : (m_nSideBySide - 1);
				}
			}
		}

		public void PaintChart() {
			bool bSelectOnly;
			int serie = 0;
			int point = 1;

			m_bDetecting = false;
	
			m_regionFull = m_gx.Clip;
			SetClipRegion(new Rectangle(m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height));

			// When no highlight mode is set, only selection objects are created.
			bSelectOnly = m_modeHighlight == Internal.Highlight.HighlightModes.None;

			while (m_nValues != 0) {
				BeginLoop();
				CreateGDIObjects(bSelectOnly);
				PaintPoints(out serie, out point);
				EndLoop(serie, point);
			}

			if (ChartLayer != null) {
				ChartLayer.a(m_gx, m_bConnected);
			}

			// Restores the clip saved before painting and releases both regions, so SetClipRegion
			// must have run.
			m_gx.Clip = m_regionFull;
			if (m_regionFull != null) {
				m_regionFull.Dispose();
			}

			m_regionClip.Dispose();
			m_regionClip = null;
			m_regionFull = null;
			m_gx.CurrentObject = null;
		}

		private void SetClipRegion(Rectangle rectangle) {
			// Grows the rectangle right and upward by the 3D depth offset: (10,20,100,50) with
			// offset 8 becomes (10,12,108,58).
			rectangle.Width += m_scaleInfo.m_zDesp;
			rectangle.Height += m_scaleInfo.m_zDesp;
			rectangle.Y -= m_scaleInfo.m_zDesp;

			if (m_regionClip != null) {
				m_regionClip.Dispose();
			}
			m_regionClip = new Region(rectangle);
		}

		public void PaintPoints(out int cluster, out int ser) {
			DravoTec.WebForms.Internal.Outside outsideFlag = DravoTec.WebForms.Internal.Outside.None;
			int drawPoints = 0;
			System.Drawing.Point[] polygon = new System.Drawing.Point[3];
			// A connected gallery's segment ends at the previous point, so that point's object is
			// selected.
			if (m_bConnected) {
				SelectSeriesPointUIObject(m_currentSeries, m_previousPoint, true);
			} else {
				SelectSeriesPointUIObject(m_currentSeries, m_currentPoint, m_bConnected);
			}

			if (!m_hidden) {
				// For percentage stacking a small tolerance keeps a rounding excess at the limits
				// from counting as outside.
				double epsilon = ((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0) ? 0.0001 : 0;

				if (m_dValue + epsilon < m_minY) {
					// A negative pixels-per-unit value means the axis is inverted, which swaps the
					// edge that is reported.
					outsideFlag |= (m_axisY.PixelsPerUnit < 0) ? Outside.Bottom : Outside.Up;
				}
				if (m_dValue > m_maxY + epsilon) {
					outsideFlag |= (m_axisY.PixelsPerUnit < 0) ? Outside.Up : Outside.Bottom;
				}
				if (m_scaleInfo.m_bUseXData) {
					double xValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
					if (xValue < m_minX) {
						outsideFlag |= (m_axisX.PixelsPerUnit < 0) ? Outside.Right : Outside.Left;
					}
					if (xValue > m_maxX) {
						outsideFlag |= (m_axisX.PixelsPerUnit < 0) ? Outside.Left : Outside.Right;
					}
				}

				if ((m_dwTypeProp & GalleryProp.NoClip) == 0) {
					RECT clip = new RECT(m_minXPix, m_minYPix, m_maxXPix, m_maxYPix);
					RECT plot = new RECT(m_xyLastIndex, m_xyLastValue, m_xyIndex, m_xyValue);
					// The segment is clipped as a continuation only for connected, unstacked data
					// past the first point whose previous point was shown and whose gallery does
					// not clip straight.
					bool iss = m_bConnected && m_currentPoint != m_firstPoint && m_attributesThis.stacked == Stacked.No && !m_scaleInfo.m_multiStacked && (m_dwTypeProp & GalleryProp.ClipStraight) == 0 && !m_hiddenLast;
					ClipSegmentToRect(ref clip, ref plot, (int)m_scaleInfo.m_xSign, (int)m_scaleInfo.m_ySign, iss, m_scaleInfo.m_bUseXData, outsideFlag, m_clippedFlags, ref polygon, ref drawPoints);
				}
			}

			// Keeps the unclipped position so it can be restored after painting and used as the
			// next segment's start.
			m_xyLastValue = m_xyValue;
			m_xyLastIndex = m_xyIndex;
			m_clippedFlagsLast = m_clippedFlags;
			int indexPoint = m_firstPoint;
			int segmentCluster;
			int segmentSer;
			// Extra clipped vertices are painted as intermediate points: m_dValue is set to
			// MaxValue, m_lastPoint moves one past the end so the gallery does not treat the
			// vertex as the last point, and m_firstPoint then moves one before the start so the
			// second vertex is not treated as the first; both are restored afterwards.
			if (drawPoints > 1) {
				double actualValue = m_dValue;
				m_dValue = double.MaxValue;
				int lastPoint = m_lastPoint;
				m_lastPoint = m_lastPoint > m_firstPoint ? m_lastPoint + 1 : m_lastPoint - 1;
				bool resVisible = m_bPaint;
				// Painting is turned off while the point is clipped horizontally.
				m_bPaint = m_bPaint && (m_clippedFlags & Outside.Horizontal) == 0;
				m_xyIndex = polygon[0].X;
				m_xyValue = polygon[0].Y;
				GetPointPos();
				PaintGallery(out segmentCluster, out segmentSer);
				m_firstPoint = m_lastPoint > m_firstPoint ? m_firstPoint - 1 : m_firstPoint + 1;
				m_bPaint = resVisible;
				m_clippedFlagsLast = DravoTec.WebForms.Internal.Outside.Up;
				m_hiddenLast = m_hidden;
				if (drawPoints > 2) {
					m_clippedFlags = DravoTec.WebForms.Internal.Outside.None;
					m_xyIndex = polygon[1].X;
					m_xyValue = polygon[1].Y;
					GetPointPos();
					PaintGallery(out segmentCluster, out segmentSer);
				}
				m_dValue = actualValue;
				m_lastPoint = lastPoint;
			}
			// With no vertex, an out-of-range point is not painted unless the gallery does not
			// clip.
			if (drawPoints == 0) {
				if (outsideFlag != DravoTec.WebForms.Internal.Outside.None && (m_dwTypeProp & GalleryProp.NoClip) == 0) {
					m_bPaint = false;
				}
			} else {
				m_xyIndex = polygon[drawPoints - 1].X;
				m_xyValue = polygon[drawPoints - 1].Y;
			}
			m_clippedFlags = outsideFlag;

			bool paintMarker = IsStyle(ChartStyles.PaintMarker) && !m_bDetecting && !m_hidden;
			GetPointPos();
			if (paintMarker) {
				System.Drawing.Point prePoint = m_engine3D.Project(ref m_p3DMarker);
				PaintMarkerEventArgs evnt = new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, prePoint);
				m_chart.OnPrePaintMarker(evnt);
				// A handler that marks the event handled stops the gallery from painting this
				// point.
				if (evnt.Handled) {
					m_bPaint = false;
				}
			}

			PaintGallery(out cluster, out ser);
			// Restores the first point and the unclipped position changed by the clipping above.
			m_firstPoint = indexPoint;
			m_hiddenLast = m_hidden;
			m_xyIndex = m_xyLastIndex;
			m_xyValue = m_xyLastValue;
			System.Drawing.Point point = m_engine3D.Project(ref m_p3DMarker);

			// Labels are drawn here only for unconnected, visible, painted points.
			if (!m_bConnected && !m_hidden && m_bPaint) {
				PaintCurrentPointLabel(point, false);
			}
			if (paintMarker) {
				m_chart.OnPaintMarker(new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, point));
			}
		}

		private void PaintGallery(out int cluster, out int ser) {
			m_attributesThis.galleryType.Paint(m_attributesThis.galleryIndex, this, out cluster, out ser);
			// m_bFirst is cleared after the gallery's first Paint call.
			m_bFirst = false;
		}

		/// <summary>
		/// Swaps Near and Far; Center and any other value come back unchanged.
		/// </summary>
		private static System.Drawing.StringAlignment MirrorAlignment(System.Drawing.StringAlignment alignment) {
			if (alignment == System.Drawing.StringAlignment.Center) {
				return alignment;
			}
			if (alignment == System.Drawing.StringAlignment.Near) {
				return System.Drawing.StringAlignment.Far;
			}
			if (alignment == System.Drawing.StringAlignment.Far) {
				return System.Drawing.StringAlignment.Near;
			}
			return alignment;
		}
	}
}
