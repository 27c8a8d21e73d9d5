/*
 * Lays out a chart's plot area for painting: margins, the plot rectangle, 3D depth and walls,
 * pixel spacing per point, and the order in which series and points are drawn. Refresh prepares
 * the data: it commits it, renumbers series, loads personalization and recalculates a pending
 * scale. PaintScale then runs ResizeScale whenever the Scale pending-update flag is set. Each
 * ResizeScale pass builds a temporary MarkerPainter and calls the helpers in a fixed order: view
 * signs, chart rectangle (with margins when pending), depth, X point spacing, walls, axis and pane
 * layout, pixel limits and series order. The steps share the inherited fields and the
 * m_pendingUpdates flags, which each step clears once its work is done.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms {
/// <summary>
/// Fills the fields inherited from ScaleInfoBase (m_rcChart, m_xyDist, m_nDepth, the sign fields
/// and so on) from the owning chart's settings.
/// </summary>
internal sealed class ChartScaleInfo : DravoTec.WebForms.Internal.ScaleInfoBase {
	// The chart this scale belongs to, and the margins around its plot area in logical units.
	private Chart ace;
	/// <summary>
	/// Only CalculateMargins writes these, one side at a time and only for sides whose margin flag
	/// was pending; CalculateChartRect converts them to physical units to inset the plot rectangle.
	/// </summary>
	private Internal.RECT acf;
	
	/// <summary>
	/// Every margin flag starts pending, along with Scale and Legend, so the first PaintScale
	/// measures margins and builds the whole scale; the 3D renderer takes the chart's View3D
	/// settings.
	/// </summary>
	internal ChartScaleInfo(Chart chart) {
		ace = chart;
		m_nLogX = m_nLogY = 0;
		m_nScrollPos = m_xyDist = m_zMax = m_nRemainder = 0;
		m_pendingUpdates = Internal.RepaintFlags.MarginLeft | Internal.RepaintFlags.MarginTop | Internal.RepaintFlags.MarginRight |
			Internal.RepaintFlags.MarginBottom | Internal.RepaintFlags.Scale | Internal.RepaintFlags.Legend;
		m_engine3D = new Renderer3D(ace.View3D);
	}

	/// <summary>
	/// ResizeScale clears the Scale flag before doing any work, so the second test runs another
	/// resize only if something during the first pass set the flag again.
	/// </summary>
	internal void PaintScale(Internal.IGraphicsEx gInput, bool bMark, ref Rectangle rcInput) {
		if (( m_pendingUpdates & Internal.RepaintFlags.Scale ) != 0)
			this.ResizeScale(gInput, ref rcInput, bMark);
		if (( m_pendingUpdates & Internal.RepaintFlags.Scale ) != 0)
			this.ResizeScale(gInput, ref rcInput, bMark);
	}

	/// <summary>
	/// Returns false on every path; its results are left in the inherited fields. rcInput is passed
	/// on by ref, so a gallery extension's ScaleResize can change it before the loop runs again.
	/// </summary>
	private bool ResizeScale(Internal.IGraphicsEx g, ref Rectangle rcInput, bool bMark) {
		bool bHasGDI = false;
		PaneCollection collectionPanes = null;
		GlobalAttributes allSeries;
		MarkerPainter tempcalc;
		double zDepthOneFactor, z03DSmall;
		int nWidth, nHeight, nPointWidth, nSmall, nMaxDepth;
		bool bAutoScroll;
		// Clearing the flag up front means that a request raised during this pass leaves it set,
		// and PaintScale then runs another pass.
		m_pendingUpdates &= ~Internal.RepaintFlags.Scale;
		allSeries = ace.AllSeries;
		// Takes a snapshot of the chart and data settings into base fields for the rest of the
		// pass.
		m_dwTypeProp = allSeries.TypeProp;
		m_attributesFlags = allSeries.Attributes.flags;
		m_bUseXData = UseXData;
		m_chartAllowChanges = ace.AllowChanges;
		m_wallWidth = ace.View3D.BoxThickness;
		m_seriesCount = m_data.Series;
		m_pointCount = m_data.Points;
		// Attributes must be refreshed first, because the painter created below reads the Show3D
		// and Cluster flags from them.
		UpdateAttributes();
		InitializeCommands();
		m_flags &= ~Internal.ScaleFlags.CalcTipHint;
		RecalcExtensions(g, ref rcInput, bMark);
		// Pane info exists only for galleries with axes whose panes are serialized; the array has
		// one entry per pane.
		if (( m_dwTypeProp & Internal.GalleryProp.Axis ) != 0 && ace.ShouldSerializePanes())
			collectionPanes = ace.Panes;
		if (collectionPanes == null)
			m_paneInfo = null;
		else
			m_paneInfo = new Internal.PaneScaleInfo[collectionPanes.Count];
		// The loop repeats only when a gallery extension's ScaleResize returns true; every other
		// path breaks out of it or returns.
		while (true) {
			if (bMark) {
				m_flags |= Internal.ScaleFlags.Print;
			} else {
				m_flags &= ~Internal.ScaleFlags.Print;
			}
			// set control, chart, and wall rect
			m_rcControl = new Internal.RECT(rcInput.Left, rcInput.Top, rcInput.Right, rcInput.Bottom);
			bHasGDI = false;
			// These are reset on each pass because later steps narrow them (autoscroll, hidden
			// series, one-series galleries).
			m_nNumMark = m_pointCount;
			m_visibleSeriesCount = m_seriesCount;
			// A fresh painter each pass supplies the rotated-view state, the 3D depth percentage
			// and the attribute and style queries; it is released on every exit path.
			tempcalc = new MarkerPainter(ace, false, false);
			tempcalc.m_gx = g;
			tempcalc.InitializeScale(false);
			m_rotatedView = tempcalc.m_rotatedView;
			// Order matters. CalculateMargins reads m_x3DSig, so the signs come before the chart
			// rectangle. CalculateDepth sets m_bHorizontal and m_nDepth, which are used further
			// on.
			this.CalculateViewSigns(tempcalc);
			this.CalculateChartRect(tempcalc);
			// Reallocated so the per-pane counts that CalculateDepth adds up do not carry over
			// from an earlier pass.
			if (m_paneInfo != null)
				m_paneInfo = new Internal.PaneScaleInfo[m_paneInfo.Length];
			CalculateDepth(tempcalc);
			// With no Y data, or a gallery without axes, only the axis ranges, a plain per-point
			// distance and the 3D renderer size are set. For example, a width of 600 with 12
			// points gives 50. Scrolling, walls and series order are skipped.
			if (!m_data.Y.HasData || ( m_dwTypeProp & Internal.GalleryProp.Axis ) == 0) {
				ace.AxisX.UpdateScaleRange(this);
				ace.AxisX.Recalculate(this, 0, true);
				ace.AxisY.UpdateScaleRange(this);
				ace.AxisY.Recalculate(this, 0, true);
				if (m_pointCount != 0)
					m_xyDist = DrawingHelper.PassThroughInt(m_rcChart.Width / m_pointCount);
				m_engine3D.Resize(ref m_rcControl, 0, DrawingHelper.MultiplyDivide(m_rcChart.Width, tempcalc.m_nDepthVal, 100), m_nDepth);
				tempcalc.ReleaseResources();
				return false;
			}
			// A one-series gallery counts as a single visible series.
			if (( m_dwTypeProp & Internal.GalleryProp.OneSeries ) != 0) {
				m_visibleSeriesCount = 1;
			}
			z03DSmall = 0d;
			zDepthOneFactor = 1d;
			// zDepthOneFactor is the depth percentage as a fraction. With one depth row it is
			// divided by the side-by-side count times 100/(volume+1): depth 50, two slots and
			// volume 19 give 0.5/(2*5) = 0.05. The extra offset z03DSmall applies only when the
			// view is not rotated.
			if (tempcalc.IsFlag(Internal.AttributesFlags.Show3D)) {
				zDepthOneFactor = tempcalc.m_nDepthVal / 100d;
				if (m_nDepth == 1)
					zDepthOneFactor /= m_nSideBySide * (100d / (allSeries.Attributes.volume + 1));
				if (!tempcalc.m_rotatedView)
					z03DSmall = zDepthOneFactor * (0.35355 * m_nDepth);
			}
			nWidth = m_rcChart.Width;
			nHeight = m_rcChart.Height;
			// The swap makes nWidth always measure along the X axis, including on horizontal
			// charts.
			if (m_bHorizontal)
				DrawingHelper.SwapInts(ref nWidth, ref nHeight);
			// Compute X Axis parameters
			bAutoScroll = ace.AxisX.AutoScroll;
			// m_nNumMark is the number of visible points. With autoscroll it is the width divided
			// by the pixels per unit, less the 3D offset: 600/30 - 0.5 gives 19. It is then
			// clamped to at least 1 and at most m_pointCount, so the upper bound wins when there
			// are no points.
			if (ace.AxisX.CalculateScrollFromMinMax && !m_bUseXData) {
				double scrollMin, scrollMax;
				ace.AxisX.GetScrollView(out scrollMin, out scrollMax);
				m_nNumMark = System.Math.Abs((int)(scrollMax - scrollMin));
			} else if (bAutoScroll && !m_bUseXData) {
				double offset = LogicalToPhysical(ace.AxisX.PixelsPerUnit);
				m_nNumMark = (int)(nWidth / offset - z03DSmall);
			}
			m_nNumMark = System.Math.Max(m_nNumMark, 1);
			m_nNumMark = System.Math.Min(m_nNumMark, m_pointCount);
			// XY data uses a fixed width of 40 logical units per point; otherwise the width is
			// shared among the marks plus the 3D fraction, so 600 over 20 marks with no 3D gives
			// 30.
			if (m_bUseXData)
				nPointWidth = LogicalToPhysical(40);
			else
				nPointWidth = (int)(nWidth / (m_nNumMark + z03DSmall));
			// nSmall is the 3D offset in pixels, capped near 90% of the height. With height 400
			// (cap 360), 10 marks and z03DSmall 0.5: nAdjusted = 360*10.5/0.5 = 7560, point width
			// 720, nSmall 360.
			nSmall = (int)(nPointWidth * z03DSmall);
			nMaxDepth = 9 * nHeight / 10;
			if (nSmall != 0 && nSmall > nMaxDepth) {
				int nAdjusted = (int)(nMaxDepth * (m_nNumMark + z03DSmall) / z03DSmall);
				nPointWidth = (int)(nAdjusted / (m_nNumMark + z03DSmall));
				nSmall = (int)(nPointWidth * z03DSmall);
			}
			// The depth offset is taken off the top and right edges of the plot rectangle and kept
			// in m_zDesp, and the working sizes shrink to match.
			m_rcChart.top += nSmall;
			m_rcChart.right -= nSmall;
			m_zDesp = nSmall;
			nHeight -= nSmall;
			nWidth -= nSmall;
			// The point width goes into CalculateWalls' nSmall parameter.
			this.CalculateWalls(tempcalc, zDepthOneFactor, nPointWidth);
			// When the caller gave no drawing surface, one is created from the chart so that axis
			// and pane layout can measure text; disposing it after the loop depends on bHasGDI.
			if (g == null) {
				bHasGDI = true;
				g = DrawingHelper.CreateGraphicsEx(ace);
				tempcalc.m_gx = g;
			}
			// Compute data transpose variables
			tempcalc.Resize3D();
			ace.AxesX.ArrangeAxes(this, g, nWidth - 1, nHeight - 1);
			ace.Panes.LayoutPanes(this, g, nWidth - 1, nHeight - 1);
			this.UpdatePaneBounds();
			// With autoscroll the mark count is read again from the X axis range after
			// ArrangeAxes, which replaces the earlier estimate.
			if (!m_bUseXData && bAutoScroll) {
				double lo, hi;
				ace.AxisX.GetRange(out lo, out hi, true);
				m_nNumMark = System.Math.Abs((int)(hi - lo));
			}
			// Whole pixels per mark, plus the leftover: a width of 605 over 20 marks gives 30 with
			// a remainder of 5. The zero check guards the division.
			if (m_nNumMark != 0) {
				m_xyDist = DrawingHelper.PassThroughInt(nWidth / m_nNumMark);
				m_nRemainder = (short)(nWidth % m_nNumMark);
			}
			// Under fast scroll this replaces both m_xyDist and m_nRemainder, and it receives the
			// width as its nH parameter.
			this.CalculatePointSpacing(nWidth);
			this.CalculatePixelLimits();
			if (nHeight > 0 && nWidth > 0) {
				this.CalculateSeriesOrder(tempcalc, m_firstSeries, m_lastSeries);
				// If the extension asks for a resize, the painter is released and the whole layout
				// is computed again from rcInput.
				if (allSeries.GalleryTypeEx != null) {
					if (allSeries.GalleryTypeEx.ScaleResize(allSeries.GalleryIndex, g, ref rcInput, bMark)) {
						tempcalc.ReleaseResources();
						continue;
					}
				}
			}
			break;
		}
		if (bHasGDI)
			((IDisposable)g).Dispose();
		tempcalc.ReleaseResources();
		return false;
	}

	/// <summary>
	/// Order matters: CommitData sets m_data and the series count that RemapSeries uses to size its
	/// array, and the scale recalculation runs last.
	/// </summary>
	internal void Refresh() {
		CommitData();
		RemapSeries();
		LoadPersonalizedScale();
		RecalculateIfInvalid();
	}

	/// <summary>
	/// Counts depth rows (m_nDepth) and side-by-side slots (m_nSideBySide), finds the first and
	/// last visible series, and checks series grouping while the Gallery flag is pending. Mixed,
	/// stacked, partly hidden or paned charts walk the series groups one by one; other charts use a
	/// single formula.
	/// </summary>
	private void CalculateDepth(MarkerPainter tempcalc) {
		GlobalAttributes allSeries = ace.AllSeries;
		int firstVisible, lastVisible;
		bool bValid;
		m_multiStacked = tempcalc.IsMulti(Internal.MultiFlag.Stacked);
		m_bHorizontal = allSeries.ComputeHorizontal();
		firstVisible = 0;
		lastVisible = m_seriesCount - 1;
		bValid = true;
		if (m_multiStacked || tempcalc.IsMulti(Internal.MultiFlag.Gallery | Internal.MultiFlag.Visible) || m_paneInfo != null) {
			int nDepth = 0, nSideBySide = 0;
			Gallery gPrev = Gallery.None;
			// A chart with mixed galleries whose attributes stack also counts as multi-stacked.
			m_multiStacked = m_multiStacked ||
				( tempcalc.IsMulti(Internal.MultiFlag.Gallery) && tempcalc.m_attributesThis.stacked != Stacked.No );
			firstVisible = -1;
			int requiredSeries = 0;
			// The loop steps by each group's RequiredSeries, because a group takes up that many
			// consecutive series.
			for (int si = 0; si < m_seriesCount; si += requiredSeries) {
				SeriesAttributes ap = ace.GetSeriesAttributes2(si);
				Gallery galleryCurrent = ap.Gallery;
				Internal.GalleryProp typeProp = ap.TypeProp;
				requiredSeries = ap.RequiredSeries;
				// A group must fit in the series count, and all its members must share its
				// gallery. For example, 5 series with a group of 2 starting at 4 gives an end of
				// 6, which is invalid. Only the first break leaves the outer loop.
				if (( m_pendingUpdates & Internal.RepaintFlags.Gallery ) != 0) {
					int nEnd = si + requiredSeries;
					if (nEnd > m_seriesCount) {
						bValid = false;
						break;
					}
					for (int sj = si + 1; sj < nEnd; sj++) {
						if (ace.GetSeriesAttributes2(sj).Gallery != galleryCurrent) {
							bValid = false;
							break;
						}
					}
				}
				// Hidden groups reduce the visible count and add nothing to depth or to the
				// visible range.
				if (!ap.Visible) {
					m_visibleSeriesCount -= requiredSeries;
					continue;
				}
				if (firstVisible == -1)
					firstVisible = si;
				lastVisible = si + requiredSeries - 1;
				bool bStacked = ap.Stacked && ( typeProp & Internal.GalleryProp.Stacked ) != 0;
				// A new row or slot starts unless this group stacks onto an earlier group of the
				// same gallery. For example, three stacked bars of one gallery add one slot, since
				// only the first one differs from gPrev (None).
				if (!bStacked || galleryCurrent != gPrev) {
					if (tempcalc.IsFlag(Internal.AttributesFlags.Cluster))
						nDepth++;
					if (tempcalc.IsStyle(ChartStyles.SideBySide) ||
						( !tempcalc.IsFlag(Internal.AttributesFlags.Cluster) && ( typeProp & Internal.GalleryProp.SideBySide ) != 0 ))
						nSideBySide++;
				}
				gPrev = galleryCurrent;
				// With panes, the counts go to the pane of the series' Y axis and then reset, so
				// each pane holds only its own.
				if (m_paneInfo != null) {
					int paneIndex = ap.AxisY.Pane.Index;
					m_paneInfo[paneIndex].seriesCount++;
					m_paneInfo[paneIndex].depth += nDepth;
					m_paneInfo[paneIndex].sideBySide += nSideBySide;
					nDepth = 0;
					nSideBySide = 0;
				}
			}
			// A group that ran past the end would otherwise leave lastVisible out of range.
			lastVisible = System.Math.Min(lastVisible, m_seriesCount - 1);
			if (m_paneInfo == null) {
				m_nDepth = System.Math.Max(nDepth, 1);
				m_nSideBySide = System.Math.Max(nSideBySide, 1);
			} else {
				// Each pane's depth is at least 1, and the overall depth and slot counts are the
				// largest across panes, each at least 1.
				m_nSideBySide = m_nDepth = 1;
				for (int iPane = 0; iPane < m_paneInfo.Length; iPane++) {
					m_paneInfo[iPane].depth = System.Math.Max(m_paneInfo[iPane].depth, 1);
					m_nDepth = System.Math.Max(m_nDepth, m_paneInfo[iPane].depth);
					m_nSideBySide = System.Math.Max(m_nSideBySide, m_paneInfo[iPane].sideBySide);
				}
			}
		} else {
			int requiredSeries = allSeries.RequiredSeries;
			if (( m_pendingUpdates & Internal.RepaintFlags.Gallery ) != 0) {
				if (requiredSeries > m_seriesCount || m_seriesCount % requiredSeries != 0)
					bValid = false;
			}
			// Clusters are the series count divided by RequiredSeries, rounded up: 7 series in
			// groups of 2 give 4, and 7 % 2 marks the gallery invalid while the Gallery flag is
			// pending. Clusters become depth rows when clustered and unstacked, and side-by-side
			// slots when the gallery is side-by-side and unstacked.
			int numClusters = (m_seriesCount + requiredSeries - 1) / requiredSeries;
			if (tempcalc.IsFlag(Internal.AttributesFlags.Cluster) && tempcalc.m_attributesThis.stacked == Stacked.No) {
				m_nDepth = numClusters;
				m_nSideBySide = 1;
			} else {
				m_nDepth = 1;
				if (tempcalc.m_attributesThis.stacked == Stacked.No && ( m_dwTypeProp & Internal.GalleryProp.SideBySide ) != 0)
					m_nSideBySide = numClusters;
				else
					m_nSideBySide = 1;
			}
		}
		// These are provisional, because CalculateSeriesOrder may swap them. In the group walk,
		// firstVisible stays -1 if no series is visible.
		m_firstSeries = firstVisible;
		m_lastSeries = lastVisible;
		// With no points the Gallery flag stays pending, and no invalid mark is set.
		if (m_pointCount == 0)
			return;
		if (bValid) {
			m_pendingUpdates &= ~Internal.RepaintFlags.Gallery;
		} else {
			tempcalc.ReleaseResources();
			// InvalidGallery is set, and the Gallery flag is not cleared.
			m_flags |= Internal.ScaleFlags.InvalidGallery;
		}
	}

	/// <summary>
	/// Runs after LayoutPanes so each entry holds the new inner bounds of the pane at the same
	/// index.
	/// </summary>
	private void UpdatePaneBounds() {
		if (m_paneInfo != null) {
			for (int iPane = 0; iPane < m_paneInfo.Length; iPane++) {
				m_paneInfo[iPane].bounds = ace.Panes[iPane].GetInnerBounds(this);
			}
		}
	}

	/// <summary>
	/// The z sign is -1 only for a rotated view with a Y angle strictly between 90 and 270 (180
	/// gives -1, 90 gives +1). The x 3D sign is +1 only when rotated with a Y angle above 180. The
	/// Floor flag is tested outside the 3D branch, so it depends only on rotation and an X angle
	/// above 180.
	/// </summary>
	private void CalculateViewSigns(MarkerPainter tempcalc) {
		if (tempcalc.IsFlag(Internal.AttributesFlags.Show3D)) {
			int angleY = m_engine3D.AngleY;
			if (tempcalc.m_rotatedView && angleY > 90 && angleY < 270) {
				m_zSig = -1;
			} else {
				m_zSig = 1;
			}
			if (tempcalc.m_rotatedView && angleY > 180) {
				m_x3DSig = 1;
			} else {
				m_x3DSig = -1;
			}
		} else {
			m_zSig = 1;
			m_x3DSig = -1;
		}
		int angleX = m_engine3D.AngleX;
		if (tempcalc.m_rotatedView && angleX > 180) {
			m_flags &= ~Internal.ScaleFlags.Floor;
		} else {
			m_flags |= Internal.ScaleFlags.Floor;
		}
	}

	/// <summary>
	/// m_zMax is point width times depth factor times depth rows: 30*0.5*2 gives 30. The z wall
	/// sits at m_zMax (at least 1) or at 0, depending on the z sign; the x wall sits on the right
	/// edge or the left edge, depending on the x 3D sign.
	/// </summary>
	private void CalculateWalls(MarkerPainter tempcalc, double vz, int nSmall) {
		if (tempcalc.IsFlag(Internal.AttributesFlags.Show3D)) {
			m_zMax = DrawingHelper.PassThroughInt((int)(nSmall * vz * m_nDepth));
			m_zWall = m_zSig >= 0 ? DrawingHelper.PassThroughInt(System.Math.Max(m_zMax, 1)) : 0;
			m_xWall = m_x3DSig >= 0 ? DrawingHelper.PassThroughInt(m_rcChart.right) : DrawingHelper.PassThroughInt(m_rcChart.left);
		} else {
			m_zMax = 0;
			m_zWall = 1;
			m_xWall = DrawingHelper.PassThroughInt(m_rcChart.left);
		}
	}

	/// <summary>
	/// On vertical charts Y values grow from the bottom to the top (sign -1) and X from left to
	/// right. On horizontal charts Y grows from left to right and X from the bottom to the top.
	/// </summary>
	private void CalculatePixelLimits() {
		if (m_bHorizontal) {
			m_ySign = 1;
			m_xSign = -1;
			m_minYPix = DrawingHelper.PassThroughInt(m_rcChart.left);
			m_maxYPix = DrawingHelper.PassThroughInt(m_rcChart.right);
			m_minXPix = DrawingHelper.PassThroughInt(m_rcChart.bottom);
			m_maxXPix = DrawingHelper.PassThroughInt(m_rcChart.top);
		} else {
			m_ySign = -1;
			m_xSign = 1;
			m_minYPix = DrawingHelper.PassThroughInt(m_rcChart.bottom);
			m_maxYPix = DrawingHelper.PassThroughInt(m_rcChart.top);
			m_minXPix = DrawingHelper.PassThroughInt(m_rcChart.left);
			m_maxXPix = DrawingHelper.PassThroughInt(m_rcChart.right);
		}
	}

	/// <summary>
	/// Even spacing follows the fast-scroll setting. Then the plot rectangle is trimmed to an exact
	/// multiple of the point distance: a width of 605 with 20 marks gives 604/20 = 30, so the far
	/// edge moves to 600 from the start edge. Which edge moves depends on X axis inversion.
	/// </summary>
	private void CalculatePointSpacing(int nH) {
		if (ace.RealTime.FastScroll) {
			m_flags |= Internal.ScaleFlags.EvenSpacing;
		} else {
			m_flags &= ~Internal.ScaleFlags.EvenSpacing;
		}
		if (( m_flags & Internal.ScaleFlags.EvenSpacing ) == 0 || m_nNumMark == 0)
			return;
		m_xyDist = DrawingHelper.PassThroughInt((nH - 1) / m_nNumMark);
		ace.AxisX.RoundStep();
		if (m_bHorizontal) {
			if (ace.AxisX.Inverted) {
				m_rcChart.top = m_rcChart.bottom - m_nNumMark * m_xyDist;
			} else {
				m_rcChart.bottom = m_rcChart.top + m_nNumMark * m_xyDist;
			}
		} else {
			if (ace.AxisX.Inverted) {
				m_rcChart.left = m_rcChart.right - m_nNumMark * m_xyDist;
			} else {
				m_rcChart.right = m_rcChart.left + m_nNumMark * m_xyDist;
			}
		}
		m_nRemainder = 0;
	}

	/// <summary>
	/// Caches both the raw and the processed data in base fields; CommitData and every later step
	/// read m_data.
	/// </summary>
	internal DravoTec.WebForms.Internal.IDataEx GetDataSource() {
		Internal.IDualData dualData = ace;
		Internal.IDataEx dataRaw = dualData.RawData;
		m_dataRaw = dataRaw;
		m_data = dualData.Data;
		return dataRaw;
	}

	/// <summary>
	/// Margins are measured only when some margin flag is pending, and z wall and z depth get
	/// starting values first. The Print flag is cleared during the measuring, so CalculateMargins
	/// can use the painter's surface; it is restored afterwards.
	/// </summary>
	private void CalculateChartRect(MarkerPainter tempcalc) {
		int angleY = m_engine3D.AngleY;
		if (( m_pendingUpdates & ( Internal.RepaintFlags.MarginLeft | Internal.RepaintFlags.MarginTop |
			Internal.RepaintFlags.MarginRight | Internal.RepaintFlags.MarginBottom ) ) != 0) {
			if (tempcalc.IsFlag(Internal.AttributesFlags.Show3D)) {
				m_zMax = 1;
				if (tempcalc.m_rotatedView && angleY > 90 && angleY < 270) {
					m_zWall = 0;
				} else {
					m_zWall = 1;
				}
			} else {
				m_zWall = 1;
				m_zMax = 0;
			}
			bool bPrinting = IsPrinting;
			m_flags &= ~Internal.ScaleFlags.Print;
			this.CalculateMargins(tempcalc);
			if (bPrinting) {
				m_flags |= Internal.ScaleFlags.Print;
			}
		}
		// Calculate internal rectangles
		m_rcChart.left = m_rcControl.left + LogicalToPhysical(acf.left);
		m_rcChart.top = m_rcControl.top + LogicalToPhysical(acf.top);
		m_rcChart.right = m_rcControl.right - LogicalToPhysical(acf.right);
		m_rcChart.bottom = m_rcControl.bottom - LogicalToPhysical(acf.bottom);
	}

	/// <summary>
	/// Commands are initialized late, then a repaint is requested with the ExecCommands flag.
	/// </summary>
	private void InitializeCommands() {
		if (ace.ShouldSerializeCommands()) {
			((Internal.ICommandCollection)ace.Commands).DelayedInit(true);
			ace.RepaintIfReady(Internal.RepaintFlags.ExecCommands);
		}
	}

	/// <summary>
	/// If no data reload is pending, pending changes are committed and their result is returned.
	/// Otherwise the chart reloads from its data source settings, and the method reports true.
	/// Either way the counts are refreshed from m_data.
	/// </summary>
	private bool CommitData() {
		bool bRandomized = false;
		Internal.IDataEx data;
		data = GetDataSource();
		if (( m_pendingUpdates & Internal.RepaintFlags.Data ) == 0) {
			data.RandomIfNeeded(DravoTec.WebForms.Internal.RandomFlags.None);
			bRandomized = data.CommitChanges();
		} else {
			m_pendingUpdates &= ~Internal.RepaintFlags.Data;
			ace.DataSourceSettings.UpdateChart();
			bRandomized = true;
		}
		ace.Series.a(m_data);
		m_seriesCount = m_data.Series;
		m_pointCount = m_data.Points;
		return bRandomized;
	}

	/// <summary>
	/// Loads at most once for each instance, through the AutoLoaded flag, and never in design mode.
	/// PersLoading is set only while Load runs.
	/// </summary>
	internal bool LoadPersonalizedScale() {
		if (!ace.Personalize.AutoLoad || ( m_flags & Internal.ScaleFlags.AutoLoaded ) != 0 || ace.IsDesignMode)
			return false;
		ace.Personalize.SetAsDefault();
		m_flags |= Internal.ScaleFlags.AutoLoaded | Internal.ScaleFlags.PersLoading;
		ace.Personalize.Load();
		m_flags &= ~Internal.ScaleFlags.PersLoading;
		return true;
	}

	/// <summary>
	/// IgnoreInvalDraw is set only during the extension call and is cleared on both return paths.
	/// </summary>
	private bool RecalcExtensions(Internal.IGraphicsEx g, ref Rectangle rcInput, bool bMark) {
		if (ace.ShouldSerializeExtensions()) {
			m_flags |= Internal.ScaleFlags.IgnoreInvalDraw;
			if (ace.Extensions.InvokeExtensionMethod(Internal.ExtensionKind.Paint, Internal.IPaintXMethod.PaintRecalc, new object[] { g, rcInput, bMark })) {
				m_flags &= ~Internal.ScaleFlags.IgnoreInvalDraw;
				return true;
			}
			m_flags &= ~Internal.ScaleFlags.IgnoreInvalDraw;
		}
		return false;
	}

	/// <summary>
	/// Uses up the Invalidate flag so the data recalculates its scale once per request.
	/// </summary>
	private bool RecalculateIfInvalid() {
		if (( m_pendingUpdates & Internal.RepaintFlags.Invalidate ) != 0) {
			m_pendingUpdates &= ~Internal.RepaintFlags.Invalidate;
			((Internal.IDataEx)m_data).RecalculateScale();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies the View3D Enabled and Cluster settings into the shared attribute flags, and
	/// refreshes the m_attributesFlags snapshot.
	/// </summary>
	private void UpdateAttributes() {
		if (( m_pendingUpdates & Internal.RepaintFlags.Attributes ) != 0) {
			Internal.AttributesBase attributesBase = ace.AllSeries.Attributes;
			attributesBase.SetFlag(Internal.AttributesFlags.Show3D, ace.View3D.Enabled);
			attributesBase.SetFlag(Internal.AttributesFlags.Cluster, ace.View3D.Cluster);
			m_attributesFlags = attributesBase.flags;
			m_pendingUpdates &= ~Internal.RepaintFlags.Attributes;
		}
	}

	/// <summary>
	/// Renumbers series 0, 1, 2, … in collection order and records each one's old index. For
	/// example, indexes 2, 0, 1 become 0, 1, 2 with prevOrder {2,0,1}, and the data is reordered.
	/// prevOrder is sized from m_seriesCount, so the collection must not be longer than that.
	/// </summary>
	private void RemapSeries() {
		int[] prevOrder;
		int order;
		bool bAllSame, bOriginalOrder;
		int index;
		if (( m_pendingUpdates & Internal.RepaintFlags.Remap ) == 0) {
			return;
		}
		m_pendingUpdates &= ~Internal.RepaintFlags.Remap;

		prevOrder = new int[m_seriesCount];
		order = 0;
		bAllSame = bOriginalOrder = true;
		foreach (SeriesAttributes pap in ace.Series) {
			index = pap.Series;
			if (index != order) {
				pap.Series = order;
				bAllSame = false;
			}
			prevOrder[order++] = index;
			if (index != pap.OriginalPosition) {
				bOriginalOrder = false;
			}
		}
		// The SeriesOrder flag is set when any series moved, and cleared only when none moved and
		// every index matches its original position.
		if (!bAllSame) {
			ace.AllSeries.Attributes.multiMask |= Internal.MultiFlag.SeriesOrder;
			((Internal.IDataEx)m_data).ReorderSeries(prevOrder);
			return;
		}
		if (bOriginalOrder) {
			ace.AllSeries.Attributes.multiMask &= ~Internal.MultiFlag.SeriesOrder;
		}
	}

	/// <summary>
	/// X values drive the layout only when data-driven mode is not forced, X data exists and the
	/// gallery has the XY property.
	/// </summary>
	public override bool UseXData { get {
		if (( ace.ExtraStyle & ChartStyles.ForceDataDriven ) != 0)
			return false;
		if (!m_data.X.HasData)
			return false;
		return ( ace.AllSeries.TypeProp & Internal.GalleryProp.XY ) != 0;
	} }

	public override Rectangle[] GetMarginsArray() {
		return DrawingHelper.GetBorderRectangles(ref m_rcControl, ref m_rcChart, ace.NagMessageHeight);
	}

	public override void GetSeriesRange(int SI, out int iBegin, out int iEnd) {
		ace.MapSeriesIndex(SI, out iBegin, out iEnd);
	}

	/// <summary>
	/// Measures the space needed round the plot area; rectTests holds sizes per edge (X left, Y
	/// top, Width right, Height bottom). For each pending side, the margin is the explicit
	/// PlotAreaMargin if non-zero. Otherwise it is the frame gap plus the measured size, or a
	/// default when the gap is 0. It is never less than the measured size. For example, gap 10 and
	/// measured 40 give 50; gap 0 with default 35 and measured 40 gives 40.
	/// </summary>
	private void CalculateMargins(MarkerPainter tempcalc) {
		Internal.IGraphicsEx g;
		bool bCreate;
		Internal.RepaintFlags updated;
		Rectangle rectTests;
		int nOffs3D;
		bool bXStrings;
		Internal.ILabelCollection pAxisStrings;
		Internal.RECT rectMargins, rectAutuMargins;
		bool bRotatedView;
		int nMax, nTemp;
		// A null painter comes from GetScaleSizes, which measures outside a paint pass.
		if (tempcalc == null) {
			tempcalc = new MarkerPainter(ace, false, false);
		}
		g = tempcalc.m_gx;
		bCreate = false;
		// A surface is created when the painter has none, or when printing, and it is disposed at
		// the end.
		if (g == null || ( m_flags & Internal.ScaleFlags.Print ) != 0) {
			g = DrawingHelper.CreateGraphicsEx(ace);
			bCreate = true;
		}
		// Keeps the pending sides before clearing them, so that only those sides are recomputed.
		updated = m_pendingUpdates;
		m_pendingUpdates &= ~( Internal.RepaintFlags.MarginLeft | Internal.RepaintFlags.MarginTop | Internal.RepaintFlags.MarginRight |
			Internal.RepaintFlags.MarginBottom );
		rectTests = new Rectangle(0, 0, 0, 0);
		bXStrings = ( ace.AllSeries.TypeProp & Internal.GalleryProp.Axis ) != 0;
		if (bXStrings) {
			// add the space for the gallery first
			ace.Panes.PaintPanes(this, g, updated, ref rectTests);
			ace.AxesX.Arrange(this, g, updated, ref rectTests);
			// In 3D the wall thickness is added on the right or the left, depending on the x 3D
			// sign, and at the bottom when there is a floor. Scrollbars raise it to at least 10.
			// Unrotated views also add a wall fraction to the top and the right.
			if (tempcalc.IsFlag(Internal.AttributesFlags.Show3D)) {
				nOffs3D = LogicalToPhysical(this.m_wallWidth);
				int nSizeXMin = nOffs3D;
				if (IsStyle(ChartStyles.ScrollBars)) {
					nSizeXMin = Math.Max(nOffs3D, 10);
				}
				if (m_x3DSig >= 0) {
					rectTests.Width += ace.AxisY.AutoScroll ? nSizeXMin : nOffs3D;
				} else {
					rectTests.X += ace.AxisY.AutoScroll ? nSizeXMin : nOffs3D;
				}
				if (HasFloor) {
					rectTests.Height += ace.AxisX.AutoScroll ? nSizeXMin : nOffs3D;
				}
				if (!tempcalc.m_rotatedView) {
					int nWalls = (int)(nOffs3D * 0.35355);
					rectTests.Y += nWalls;
					rectTests.Width += nWalls;
				}
				pAxisStrings = tempcalc.GetZLabels();
				if (pAxisStrings != null) {
					System.Drawing.Size sizeAxis = pAxisStrings.GetTextExtent(g, ace.AxisX.Font, false, out bRotatedView);
					// Label widths are converted to physical units only when not rotated.
					if (!bRotatedView) {
						sizeAxis.Width = LogicalToPhysical(sizeAxis.Width);
					}
					rectTests.Width += sizeAxis.Width;
				}
			}
		}
		// add the space used by the title items
		if (ace.ShouldSerializeTitles()) {
			ace.Titles.MeasureTitles(g, updated, ref rectTests);
		}
		// Manual margins and overflow margins
		rectMargins = ace.Frame.Gaps;
		if (bXStrings) {
			rectAutuMargins = new Internal.RECT(35, 30, 30, 30);
		} else {
			rectAutuMargins = new Internal.RECT(30, 30, 30, 30);
		}
		if ((updated & Internal.RepaintFlags.MarginLeft) != 0) {
			nMax = ace.PlotAreaMargin.Left;
			if (nMax == 0) {
				nMax = rectMargins.left;
				if (nMax == 0)
					nMax = rectAutuMargins.left;
				else nMax += rectTests.X;
			}
			acf.left = System.Math.Max(nMax, rectTests.X);
		}
		if ((updated & Internal.RepaintFlags.MarginTop) != 0) {
			nMax = ace.PlotAreaMargin.Top;
			if (nMax == 0) {
				nMax = rectMargins.top;
				if (nMax == 0)
					nMax = rectAutuMargins.top;
				else nMax += rectTests.Y;
			}
			acf.top = System.Math.Max(nMax, rectTests.Y);
		}
		if ((updated & Internal.RepaintFlags.MarginRight) != 0) {
			nMax = ace.PlotAreaMargin.Right;
			if (nMax == 0) {
				nMax = rectMargins.right;
				if (nMax == 0)
					nMax = rectAutuMargins.right;
				else nMax += rectTests.Width;
			}
			acf.right = System.Math.Max(nMax, rectTests.Width);
		}
		if ((updated & Internal.RepaintFlags.MarginBottom) != 0) {
			// The message height is added to the bottom edge's measured space.
			rectTests.Height += ace.NagMessageHeight;
			nTemp = ace.PlotAreaMargin.Bottom;
			if (nTemp == 0) {
				nTemp = rectMargins.bottom;
				if (nTemp == 0)
					nTemp = rectAutuMargins.bottom;
				else nTemp += rectTests.Height;
			}
			acf.bottom = System.Math.Max(nTemp, rectTests.Height);
		}
		if (bCreate) {
			((IDisposable)g).Dispose();
		}
	}

	/// <summary>
	/// Returns the margins in logical units, measuring them first if any side is pending.
	/// </summary>
	internal void GetScaleSizes(ref Size leftTop, ref Size rightBottom) {
		if (( m_pendingUpdates & ( Internal.RepaintFlags.MarginLeft | Internal.RepaintFlags.MarginTop | Internal.RepaintFlags.MarginRight |
				Internal.RepaintFlags.MarginBottom) ) != 0) {
			this.CalculateMargins(null);
		}
		leftTop.Width = acf.left;
		leftTop.Height = acf.top;
		rightBottom.Width = acf.right;
		rightBottom.Height = acf.bottom;
	}

	/// <summary>
	/// Sets the drawing direction. In rotated views, points run backward when the renderer reports
	/// -100 on X (or Y when horizontal) as visible, and series are reversed with several depth rows
	/// when +100 on Z is not. Unrotated views reverse series for several rows, or for flat
	/// unstacked charts that are not multi-stacked. X inversion flips points only after the series
	/// choice.
	/// </summary>
	private void CalculateSeriesOrder(MarkerPainter tempcalc, int iFirst, int iLast) {
		Internal.Point3D pt;
		m_seriesSign = m_pointSign = 1;
		if (tempcalc.m_rotatedView) {
			if (!m_bHorizontal) {
				if (m_engine3D.IsVisible(-100, 0, 0, out pt)) {
					m_pointSign = -1;
				}
			} else {
				if (m_engine3D.IsVisible(0, -100, 0, out pt)) {
					m_pointSign = -1;
				}
			}
			if (m_nDepth > 1) {
				if (!m_engine3D.IsVisible(0, 0, 100, out pt)) {
					m_seriesSign = -1;
				}
			} else if (m_nDepth == 1 && m_nSideBySide > 1) {
				m_seriesSign = m_pointSign;
			}
		} else if (m_nDepth > 1 ||
			( !tempcalc.IsFlag(Internal.AttributesFlags.Show3D) && tempcalc.m_attributesThis.stacked == Stacked.No && !m_multiStacked )) {
			m_seriesSign = -1;
		}
		if (m_seriesSign < 0) {
			m_firstSeries = iLast;
			m_lastSeries = iFirst;
		} else {
			m_firstSeries = iFirst;
			m_lastSeries = iLast;
		}
		if (ace.AxisX.Inverted) {
			m_pointSign = (short)(-m_pointSign);
		}
		if (m_pointSign >= 0) {
			m_firstPoint = 0;
			m_lastPoint = m_nNumMark - 1;
		} else {
			m_firstPoint = m_nNumMark - 1;
			m_lastPoint = 0;
		}
	}

	/// <summary>
	/// A repeated position is ignored, and XY data stores 0. The grid gets the position without its
	/// sign, when it follows the chart size; the legend repaints when the X axis shows in it.
	/// </summary>
	public override void ScrollDataTo(int nScroll) {
		if (nScroll == m_nScrollPos)
			return;
		m_nScrollPos = m_bUseXData ? 0 : nScroll;
		if (nScroll < 0) {
			nScroll = -nScroll;
		}
		if (ace.ShouldSerializeDataGrid()) {
			if (ace.DataGrid.UseChartSize) {
				ace.DataGrid.ScrollPosition = nScroll;
			}
		}
		if (ace.ShouldSerializeLegendBox()) {
			if (( (Internal.ILegendItemCollection) ace.AxisX).ShowInLegend)
				ace.LegendBox.Repaint();
		}
	}

}

}
