/*
 * Prepares and drives one painting or hit-detection pass over chart markers, and controls how
 * highlighted and dimmed marks look. InitializeScale runs first: it clones the attributes, sets
 * the series and point ranges and their walk direction, and resets the per-pass state. BeginLoop
 * then runs for each current series and point. It selects that mark's attributes, decides whether
 * a marker is drawn, and computes the mark's pixel position, width and depth. ReleaseResources
 * ends the pass: it disposes the GDI objects, calls EndPaint on the 3D engine whose BeginPaint
 * call InitializeScale made, and draws the point labels gathered during the pass. DimmedColor
 * creates a one-pixel bitmap on first use and reuses it until ReleaseResources disposes it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
internal sealed partial class MarkerPainter: PaintMarkBase
{
    /// <summary>
    /// Returns true when the pass has values to paint. When bAxis is false, the full range from
    /// m_scaleInfo is used and the jump to InitLoop skips the scroll, inversion, detection and
    /// cluster setup.
    /// </summary>
    public bool InitializeScale( bool bAxis)
    {
        int visibleMarks;
        AttributesBase attrib;

        if ( m_engine3D != null) {
            m_engine3D.BeginPaint();
        }
        // The clone is shared by m_currentAttributes and m_attributesThis, so per-mark changes
        // from highlighting or marker stepping never touch m_attributes.
        m_currentAttributes = m_attributesThis = attrib = m_attributes.Clone();
        // dwMask is combined with |= and is never cleared here, so the Color bit stays set across
        // passes; BeginLoop copies dwMask into m_dwMultiMask.
        if ( m_modeHighlight != HighlightModes.None) {
            dwMask |= MultiFlag.Color;
        }
        ApplyGalleryType( m_attributes.typeProp);
        m_bAxis = bAxis;

        m_rcThisPane = m_rcChart = m_scaleInfo.m_rcChart;
        m_bFirst = true;

        m_previousPoint = m_previousSeries = -1;

        if ( ! bAxis) {
            m_firstSeries = m_scaleInfo.m_firstSeries;
            m_lastSeries = m_scaleInfo.m_lastSeries;
            m_firstPoint = 0;
            m_lastPoint = m_scaleInfo.m_nNumMark - 1;
            m_pointSign = 1;
            m_seriesSign = 1;
            visibleMarks = m_scaleInfo.m_nNumMark;
            goto InitLoop;
        }
        // With no marks or no visible series, the axis pass ends here before the loop state is
        // set.
        if( m_scaleInfo.m_nNumMark == 0 || m_scaleInfo.m_visibleSeriesCount == 0) {
            return false;
        }
        // Caps the mark count at the points left after scrolling. For example, with 10 marks, 25
        // points and scroll 20 on a normal axis, visibleMarks is min(10, 25 - 20) = 5.
        visibleMarks = Math.Min( m_scaleInfo.m_nNumMark, m_chart.AxisX.Inverted ? m_scaleInfo.m_pointCount + m_scaleInfo.m_nScrollPos : m_scaleInfo.m_pointCount - m_scaleInfo.m_nScrollPos);

        m_firstSeries = m_scaleInfo.m_firstSeries;
        m_lastSeries = m_scaleInfo.m_lastSeries;
        m_firstPoint = Math.Min( m_scaleInfo.m_firstPoint, visibleMarks - 1) + m_scaleInfo.m_nScrollPos;
        m_lastPoint = Math.Min( m_scaleInfo.m_lastPoint, visibleMarks - 1) + m_scaleInfo.m_nScrollPos;

        // An inverted X axis moves the window toward the end of the data; with 25 points and 5
        // visible marks, both bounds shift by 20.
        if ( m_chart.AxisX.Inverted) {
            m_firstPoint += m_scaleInfo.m_pointCount - visibleMarks;
            m_lastPoint += m_scaleInfo.m_pointCount - visibleMarks;
        }
        m_pointSign = m_scaleInfo.m_pointSign;
        m_seriesSign = m_scaleInfo.m_seriesSign;
        // Detection walks the points in reverse order. The series order is reversed as well only
        // when the series are neither stacked nor multi-stacked.
        if( m_bDetecting) {
            DrawingHelper.SwapInts( ref m_firstPoint, ref m_lastPoint);
            m_pointSign = - m_pointSign;
            if ( m_attributesThis.stacked == Stacked.No && ! m_scaleInfo.m_multiStacked) {
                m_seriesSign = - m_seriesSign;
                DrawingHelper.SwapInts( ref m_firstSeries, ref m_lastSeries);
            }
        }

        // The starting cluster and side-by-side slot match the walk direction: 0 going forward,
        // the last index going backward (2 when m_nDepth is 3).
        m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
        m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
        m_nThisCluster = GetReqSeries( m_firstSeries);

        // Each pane's depth and side counters start at the same end as the walk.
        if( m_paneStates != null) {
            for( int i = 0; i < m_paneStates.Length; i++) {
                m_paneStates[i].depth = m_seriesSign > 0 ? 0 : m_scaleInfo.m_paneInfo[i].depth - 1;
                m_paneStates[i].sideBySide = m_seriesSign > 0 ? 0 : m_scaleInfo.m_paneInfo[i].sideBySide - 1;
            }
        }

    InitLoop:
        m_currentSeries = m_firstSeries;
        m_currentPoint = m_firstPoint;

        m_xyIndex = m_xyValue = -1;
        // A new gray brush is created on each initialization, and ReleaseResources disposes it.
        m_brushClipped = new SolidBrush( Color.Gray);

        // The number of values visited, for example 5 marks × 3 visible series = 15; zero makes
        // the method return false.
        m_nValues = visibleMarks * m_scaleInfo.m_visibleSeriesCount;

        m_minYPix = m_scaleInfo.m_minYPix;
        m_maxYPix = m_scaleInfo.m_maxYPix;
        m_minXPix = m_scaleInfo.m_minXPix;
        m_maxXPix = m_scaleInfo.m_maxXPix;

        // The label organizer is kept only when it is enabled and is reset for this pass.
        // ReleaseResources draws and disposes it.
        if ( m_chart.AllSeries.PointLabels.Visible) {
            pointLabelInfo = m_chart.AllSeries.PointLabelOrganizer;
            if ( ! pointLabelInfo.Enabled) {
                pointLabelInfo = null;
            }
            else {
                pointLabelInfo.Reset();
            }
        }

        // Clears the remembered last line, colors and hatch so nothing from an earlier pass
        // carries over.
        m_lastLineInfo = default(LineInfo);
        m_lastColor = Color.Empty;
        m_lastAlternateColor = Color.Empty;
        m_lastHatch = HatchStyle.Horizontal;
        return m_nValues > 0;
    }

    /// <summary>
    /// The clipped brush, detection bitmap, utility graphics and cached fill and line are disposed
    /// in every case. The fill brush, font, pens and label objects are disposed only outside
    /// detection, so a detection pass keeps them.
    /// </summary>
    public void ReleaseResources()
    {
        if( m_brushClipped != null) {
            m_brushClipped.Dispose();
            m_brushClipped = null;
        }
        if ( ! m_bDetecting) {
            if( m_brushFill != null) {
                m_brushFill.Dispose();
                m_brushFill = null;
            }
            if( m_markerFont != null) {
                m_markerFont.Dispose();
                m_markerFont = null;
            }
            if( m_penBorder != null) {
                m_penBorder.Dispose();
                m_penBorder = null;
            }
            if( m_penMarker != null) {
                m_penMarker.Dispose();
                m_penMarker = null;
            }
            if( m_udtLabels != null) {
                m_udtLabels.Dispose();
                m_udtLabels = null;
            }
            if( m_udtLabelsInvert != null) {
                m_udtLabelsInvert.Dispose();
                m_udtLabelsInvert = null;
            }
        }
        if( m_bitmapDetect != null) {
            m_bitmapDetect.Dispose();
            m_bitmapDetect = null;
        }
        if( m_gxUtil != null) {
            m_gxUtil.Dispose();
            m_gxUtil = null;
        }
        // Matches the BeginPaint call in InitializeScale.
        if ( m_engine3D != null) {
            m_engine3D.EndPaint();
        }
        if( m_cachedFill != null) {
            m_cachedFill.Dispose();
            m_cachedFill = null;
        }
        if( m_cachedLine != null) {
            m_cachedLine.Dispose();
            m_cachedLine = null;
        }
        // Labels gathered during the pass are drawn on m_gx before they are disposed.
        if (pointLabelInfo != null) {
            pointLabelInfo.DrawLabels(m_gx, false);
            pointLabelInfo.DisposeLabels();
            pointLabelInfo = null;
        }
    }

    public bool IsHighlightActive
    {
        get
        {
            return m_modeHighlight != HighlightModes.None;
        }
    }

    /// <summary>
    /// Records the state first. Highlighted hands the attributes to the highlight manager unless
    /// NoHighlightAttr is set. Otherwise colors change only when Dimmed mode is on and the state is
    /// Dimmed; every other state leaves the attributes as they are.
    /// </summary>
    public override void ApplyHighlight(HighlightState highlightState)
    {
        m_highlightState = highlightState;
        if ( highlightState == HighlightState.Highlighted) {
            if( ( m_flags & PaintMarkFlags.NoHighlightAttr) != 0) {
                return;
            }
            m_highlightManager.ApplyHighlight( m_attributesThis);
            return;
        }
        if( ( m_modeHighlight & HighlightModes.Dimmed) == 0) {
            return;
        }
        if ( highlightState != HighlightState.Dimmed) {
            return;
        }
        m_attributesThis.color = DimmedColor( m_attributesThis.color);
        m_attributesThis.alternateColor = DimmedColor( m_attributesThis.alternateColor);
        m_attributesThis.pointLabels.textColor = DimmedColor( m_attributesThis.pointLabels.textColor);
        m_attributesThis.pointLabels.backColor = DimmedColor( m_attributesThis.pointLabels.backColor);
        m_attributesThis.pointLabels.borderColor = DimmedColor( m_attributesThis.pointLabels.borderColor);
        // The five dimmed colors get their bits set in the clone's multiMask.
        m_attributesThis.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | 
            MultiFlag.PointLabelTextColor | MultiFlag.PointLabelBackColor | MultiFlag.PointLabelBorderColor;
    }

    /// <summary>
    /// Returns true for every state other than Normal, including Never.
    /// </summary>
    public override bool DimOrHighlight( int series, int point, bool inBetween)
    {
        HighlightState state = GetHighlightState( series, point, inBetween);
        ApplyHighlight( state);
        return state != HighlightState.Normal;
    }

    /// <summary>
    /// Negative series values act as sentinels: -3 forces Normal, -2 forces Highlighted, and -1
    /// means a point across all series. A negative point means a whole series. m_highlightInfo is
    /// reused in place, so fields a given type does not set keep their earlier values; series 2
    /// with point -1 queries the Series type with Series = 2.
    /// </summary>
    private HighlightState GetHighlightState( int series, int point, bool inBetween)
    {
        HighlightType type;
        if ( series == -3) {
            return HighlightState.Normal;
        }
        else if ( series == -2) {
            return HighlightState.Highlighted;
        }
        else if ( series == -1) {
            type = HighlightType.Point;
            m_highlightInfo.Point = point;
        }
        else if ( point < 0) {
            type = HighlightType.Series;
            m_highlightInfo.Series = series;
        }
        else {
            type = HighlightType.SeriesPoint;
            m_highlightInfo.Series = series;
            m_highlightInfo.Point = point;
            m_highlightInfo.InBetween = inBetween;
        }
        return m_highlightManager.GetState( type, m_highlightInfo);
    }

    /// <summary>
    /// Dims the color only under Dimmed mode, and only for the Dimmed and Never states.
    /// </summary>
    public Color ApplyHighlightColor( Color color, HighlightState highlightState)
    {
        if ( ( m_modeHighlight & HighlightModes.Dimmed) == 0) {
            return color;
        }
        else if ( highlightState == HighlightState.Dimmed || highlightState == HighlightState.Never) {
            color = DimmedColor( color);
        }
        return color;
    }

    /// <summary>
    /// Empty colors pass through unchanged. The alpha is 96 for OneSeries galleries and 32
    /// otherwise. Galleries without NoTransparency get the translucent color back. The others get
    /// an opaque color, found by painting the translucent color over white and reading the pixel
    /// back; alpha 32 over white turns pure red into about (255, 223, 223).
    /// </summary>
    public override Color DimmedColor( Color color)
    {
        Color pixel;
        int trasp;
        Brush br;

        if( color.IsEmpty) {
            return color;
        }
        GalleryProp gp = m_attributes.typeProp;
        if( ( gp & GalleryProp.OneSeries) != 0) {
            trasp = 96;
        }
        else {
            trasp = 32;
        }
        color = DrawingHelper.ColorWithAlpha( trasp, color);
        if( ( gp & GalleryProp.NoTransparency) == 0) {
            return color;
        }

        // Created on first need and reused by later calls until ReleaseResources disposes it.
        if( m_bitmapDetect == null) {
            m_bitmapDetect = new Bitmap( 1, 1);
            Graphics gx = Graphics.FromImage( m_bitmapDetect);
            m_gxUtil = new GraphicsEx( gx);
        }

        // The pixel is reset to white on each call so that blends never stack on an earlier
        // result. The 4×4 fill more than covers the 1×1 bitmap.
        m_bitmapDetect.SetPixel( 0, 0, Color.White);
        br = new SolidBrush( color);
        m_gxUtil.FillRectangle( br, 0, 0, 4, 4);
        br.Dispose();
        pixel = m_bitmapDetect.GetPixel( 0, 0);
        return pixel;
    }

    public override AttributesBase AttributesGlobal
    {
        get
        {
            return m_attributes;
        }
    }

    public override void BeginLoop()
    {
        int series, pane, point, step;
        bool adjust;

        m_dwMultiMask = dwMask;
        m_dwPointMask = 0;
        series = m_currentSeries;
        // A new series resets the clip and hidden-point tracking, then selects that series'
        // attributes and pane layout.
        if( m_currentSeries != m_previousSeries) {
            m_clippedFlags = m_clippedFlagsLast = 0;
            m_hiddenCount = 0;
            pane = m_axisY.Pane.Index;
            series = SelectSeries( m_currentSeries);
            ApplyPaneInfo( pane);
        }

        // A connected series walking forward selects the previous point's attributes, while other
        // walks select the current point. At the first point of a connected series, a point is
        // selected only when highlight mode On is set.
        if ( m_bConnected && m_currentPoint == m_firstPoint) {
            if ( ( m_modeHighlight & HighlightModes.On) != 0) {
                SelectPoint( series, m_currentPoint, true);
            }
        }
        else {
            SelectPoint( series, m_bConnected && m_pointSign > 0 ? m_currentPoint - 1 : m_currentPoint, true);
        }

        m_nOriginalMarkerShape = m_attributesThis.markerShape;
        point = m_currentPoint;
        // The marker step thins out markers, and a negative step shifts their phase. With step 3,
        // unconnected series show markers at points 2, 5, 8 and connected series at 0, 3, 6. With
        // step -3, these become 0, 3, 6 and 1, 4, 7. A step of 0 or 1 shows every point. The
        // original shape is saved first.
        if ( m_attributesThis.markerStep < 0) {
            step = -m_attributesThis.markerStep;
            point += step - 1;
        }
        else {
            step = Math.Max( m_attributesThis.markerStep, (short) 1);
        }
        if ( m_bConnected) {
            if ( m_clippedFlags != 0 || point % step != 0) {
                // Connected series also hide the marker while any clip flag is set.
                m_attributesThis.markerShape = MarkerShape.None;
            }
        }
        else if ( ( point + 1) % step != 0) {
            m_attributesThis.markerShape = MarkerShape.None;
        }
        m_bPaint = true;

        // A pass that is not along the axis only needs the stacked value.
        if ( ! m_bAxis) {
            ComputeStackedValue();
            return;
        }
        m_xyDist = m_scaleInfo.m_xyDist;
        // Widens the spacing by one pixel when truncation would leave a gap. With 10.5 pixels per
        // unit, point 1 and spacing 10, the sum 10 + 10 = 20 differs from (int)(21 + 0.5) = 21, so
        // the spacing becomes 11.
        if ( m_roundPixels) {
            adjust = m_scaleInfo.m_nRemainder != 0 && (int) ( m_currentPoint * m_chart.AxisX.PixelsPerUnit) + m_xyDist != (int) ( ( m_currentPoint + 1) * m_chart.AxisX.PixelsPerUnit + 0.5);
            if ( adjust) {
                m_xyDist++;
            }
        }
        else {
            m_xyDist = m_axisX.GetDistance( m_xyDist, m_currentPoint);
        }
        // volume is a percentage of the spacing computed with integer division; spacing 20 at
        // volume 80 gives 16.
        m_xyWidth = m_xyDist * m_attributesThis.volume / 100;

        // Accumulators reset once per new point. For per-value accumulation, the total is divided
        // by 100 when ReplacePercentage is set and the Y labels aren't formatted as percentages.
        if ( m_currentPoint != m_previousPoint) {
            m_dAcumMax = m_dAcumMin = 0;
            if ( ( m_nAccumulate & ACCUMFLAG.PerValue) != 0) {
                m_dTotalValue = m_scaleInfo.m_data.GetPointTotal( m_currentPoint, out m_dTotalValueP, out m_dTotalValueN);
                if ( ( m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 && ! m_attributes.axisY.LabelsFormat.IsPercentage) {
                    m_dTotalValue /= 100;
                }
            }
        }

        ComputeStackedValue();
        m_xyZero = m_axisY.ValueToPixel( m_scaleInfo, m_iniValue);
        m_xyIndex = GetMarkerPos( m_currentSeries, m_currentPoint, out m_dXValue);
        // Controls whether points near a hidden point are drawn. In a connected series without
        // interpolation, a hidden point sets the count to 2. The next point lowers it to 1 and is
        // still skipped, and the point after that reaches 0 and is drawn. With interpolation the
        // count starts at 1, so only the hidden point is skipped.
        if ( m_hiddenCount != 0) {
            m_hiddenCount--;
        }
        if (  ! m_scaleInfo.m_data.IsHidden( m_currentSeries, m_currentPoint)) {
            m_xyValue = m_axisY.ValueToPixel( m_scaleInfo, m_dValue);
            m_hidden = false;
        }
        else {
            // Hidden Point
            m_hidden = true;
            m_xyValue = m_minYPix;
            if ( m_bConnected && m_hiddenCount == 0) {
                m_hiddenCount = m_scaleInfo.m_data.InterpolateHidden ? 1 : 2;
            }
            else {
                m_hiddenCount++;
            }
        }
        m_bPaint = m_bPaint && m_hiddenCount == 0;
        // Centers the mark in its depth slot. With zDist 20, zWidth 12 and cluster 1, z = 20 + 4 =
        // 24.
        m_p3DMarker.z = m_nCluster * m_zDist + ( m_zDist - m_zWidth) / 2;
    }
}
}
