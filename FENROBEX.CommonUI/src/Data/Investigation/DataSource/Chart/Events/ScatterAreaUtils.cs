/*
 * Draws reference envelopes onto a DevExpress XYDiagram2D for event scatter charts, with one
 * public static method per envelope family. Each method builds pairs of series. A
 * LineScatterSeries2D traces a border through its points in the order they are added, and usually
 * a RangeAreaSeries2D fills the space between each point's Value and its Value2. X positions are
 * PQZTimeSpan tick counts on a numerical argument scale, and y values are percentages. seriesData
 * supplies the X end (XminMax.Item2), sometimes the X start (Item1), and the top Y
 * (YminMax.Item2). The methods share no state; each only appends to diagram.Series, so calling one
 * twice adds duplicate layers.
 */
using System;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using TelroLor;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events
{
    /// <summary>
    /// Stateless holder for the envelope builders. Every method takes the diagram to draw on and
    /// the min/max data that anchors the open ends of each shape, and returns nothing.
    /// </summary>
    public static class ScatterAreaUtils
    {
        /// <summary>
        /// Adds two open black border lines and no filled area. The upper curve falls from 148 at
        /// the X start to 106 at the X end, and the lower curve rises from 0 at 8 ms to 87 at the X
        /// end. All other vertices sit at fixed millisecond arguments, so only the first upper
        /// point and the last point of each curve move with seriesData.
        /// </summary>
        public static void AddCBEMAreaLayerToChart(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            // Upper border. Markers, the legend entry and the crosshair are off, so only the line
            // and its tooltip show. The caption comes from the translation manager by key, with
            // the second argument as the default text.
            var ITIC = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            // One SeriesPoint variable is reassigned for every vertex. Each Add stores the
            // instance current at that moment, so reassigning the variable does not alter points
            // already added.
            SeriesPoint point = null;
            // The curve starts at the X start rather than a fixed time, so its first segment runs
            // from seriesData's minimum argument to 135 at 3 ms. If that minimum lies beyond 3 ms,
            // the line doubles back to the left, because a line scatter joins points in insertion
            // order.
            point = new SeriesPoint(seriesData.XminMax.Item1, 148);
            ITIC.Points.Add(point);
            // Fixed arguments are built as PQZTimeSpan tick counts so they share units with the
            // XminMax values used in the same series.
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 135);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(5).TicksTelroLor, 125);
            ITIC.Points.Add(point);

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(6).TicksTelroLor, 121);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(8).TicksTelroLor, 118);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(10).TicksTelroLor, 115);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(11).TicksTelroLor, 114);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(13).TicksTelroLor, 113);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(15).TicksTelroLor, 112);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(16).TicksTelroLor, 111);
            ITIC.Points.Add(point);
            // From 16 ms on, the spacing widens and the drop per point shrinks: 111 at 16 ms, 109
            // at 33 ms, 108 at 50 ms, flattening toward 106 by 166 ms.
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(33).TicksTelroLor, 109);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 108);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(66).TicksTelroLor, 107.5);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(83).TicksTelroLor, 107.3);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 107);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(116).TicksTelroLor, 106.7);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(133).TicksTelroLor, 106.4);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 106.2);
            ITIC.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(166).TicksTelroLor, 106);
            ITIC.Points.Add(point);
            // The last point holds 106 out to the X end, giving a horizontal tail. If
            // XminMax.Item2 is below 166 ms, the tail runs leftward instead.
            point = new SeriesPoint(seriesData.XminMax.Item2, 106);
            ITIC.Points.Add(point);

            // Appended after any series already in the collection; nothing here removes or
            // replaces earlier layers.
            diagram.Series.Add(ITIC);

            // Lower border, built the same way with its own translated caption. It starts at a
            // fixed 8 ms rather than the X start, so nothing of it is drawn to the left of 8 ms.
            var points = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_NoDamageRegionCaption", "No Damage Region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            SeriesPoint pointN = null;

            // Begins on the zero line at 8 ms and climbs steeply: 20 by 10 ms, 40 by 11 ms and 60
            // by 16 ms.
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(8).TicksTelroLor, 0);
            points.Points.Add(pointN);

            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(10).TicksTelroLor, 20);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(11).TicksTelroLor, 40);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(13).TicksTelroLor, 50);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(15).TicksTelroLor, 55);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(16).TicksTelroLor, 60);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(33).TicksTelroLor, 72);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 76);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(66).TicksTelroLor, 78);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(83).TicksTelroLor, 79);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 80);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(116).TicksTelroLor, 80.5);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(133).TicksTelroLor, 80.7);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80.9);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(166).TicksTelroLor, 81.1);
            points.Points.Add(pointN);

            // Past 166 ms the steps lengthen to roughly 167 ms each and the rise slows, from 83 at
            // 333 ms to 87 at 3333 ms.
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(333).TicksTelroLor, 83);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 84);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(666).TicksTelroLor, 85);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(833).TicksTelroLor, 86);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, 86.3);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1166).TicksTelroLor, 86.5);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1333).TicksTelroLor, 86.7);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1500).TicksTelroLor, 86.8);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1666).TicksTelroLor, 86.9);
            points.Points.Add(pointN);
            pointN = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3333).TicksTelroLor, 87);
            points.Points.Add(pointN);
            // Flat tail at 87 out to the X end, matching the upper curve's tail at 106.
            pointN = new SeriesPoint(seriesData.XminMax.Item2, 87);
            points.Points.Add(pointN);

            // Only the two outlines are added for this envelope; no RangeAreaSeries2D fill is
            // created.
            diagram.Series.Add(points);
        }
        /// <summary>
        /// Adds four series: a closed upper outline with a red fill above it, and a closed lower
        /// outline with a red fill below it. The upper pair reaches seriesData's top Y and the
        /// lower pair reaches the zero line; both run to the X end. The upper shape's left edge is
        /// at 16 µs and the lower shape's at 20 ms.
        /// </summary>
        public static void AddITICAreaLayerToChart(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            // Upper outline, traced as a closed polygon. It runs from the top Y down a stepped
            // edge, along 110 to the X end, then up the right side and back along the top to its
            // first vertex.
            var swell = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            // The outline starts at 16 µs rather than zero. Its first and last vertices are
            // identical, which closes the polygon.
            SeriesPoint point = null;

            //0, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, seriesData.YminMax.Item2);
            swell.Points.Add(point);
            //1ms, 200%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1).TicksTelroLor, 200);
            // The edge falls from the top Y to 200 at 1 ms and to 140 at 3 ms. These segments
            // slope because their arguments differ.
            swell.Points.Add(point);
            //3ms, 140%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 140);
            swell.Points.Add(point);
            //3ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 120);
            // A second point at the same 3 ms argument makes a vertical drop from 140 to 120, so
            // the edge steps rather than slopes.
            swell.Points.Add(point);
            //0.5 sec, 120 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 120);
            swell.Points.Add(point);
            //0.5 sec, 110%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 110);
            // The same device at 0.5 s drops 120 straight to 110, and 110 then holds to the X end.
            swell.Points.Add(point);
            //EndX, 110%
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            swell.Points.Add(point);
            //EndX, VmaxOfAvailable
            point = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            // The outline climbs the right edge at the X end to the top Y, then returns along the
            // top to the start point to close.
            swell.Points.Add(point);
            //0, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, seriesData.YminMax.Item2);
            swell.Points.Add(point);

            diagram.Series.Add(swell);

            // Red fill for the region above the upper edge. Every point's Value is the top Y and
            // its Value2 follows the stepped edge, so the band spans from the edge up to the top.
            // Transparency 0.7 leaves the fill partly see-through.
            var swellRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region"),
                Marker1Visible = false,
                Marker2Visible = false,
                ShowInLegend = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.7
            };

            //0, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, seriesData.YminMax.Item2);
            // Value2 equals Value here, so the band has zero height at 16 µs and opens toward 1
            // ms.
            swellRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //1ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1).TicksTelroLor, seriesData.YminMax.Item2);
            swellRedRectangleArea.Points.Add(point);
            // At 1 ms the band spans 200 to the top Y, matching the outline's vertex there.
            RangeAreaSeries2D.SetValue2(point, 200);
            //3ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, seriesData.YminMax.Item2);
            swellRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 140);
            //3ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(3).TicksTelroLor,
                seriesData.YminMax.Item2);
            // Two points at 3 ms, with Value2 of 140 and then 120, give the fill the same vertical
            // step as the outline.
            swellRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 120);
            //0.5 sec, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, seriesData.YminMax.Item2);
            swellRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 120);
            //0.5 sec, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, seriesData.YminMax.Item2);
            swellRedRectangleArea.Points.Add(point);
            // Likewise at 0.5 s, Value2 steps from 120 to 110, so the fill's lower edge follows
            // the outline.
            RangeAreaSeries2D.SetValue2(point, 110);
            //EndX, VmaxOfAvailable
            point = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            swellRedRectangleArea.Points.Add(point);
            // The last point carries the 110 floor to the X end. The fill needs no closing point
            // because a range area is bounded by Value and Value2 alone.
            RangeAreaSeries2D.SetValue2(point, 110);

            diagram.Series.Add(swellRedRectangleArea);

            // Lower outline, a closed polygon. It runs along zero from 20 ms to the X end, up to
            // 90, then steps down to 80 at 10 s and to 70 at 0.5 s, and returns to 20 ms.
            var normalsBorder = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_NoDamageRegionCaption", "No Damage Region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            // This outline uses a separate point variable; the fill that follows goes back to
            // reusing point.
            SeriesPoint point1 = null;
            //20 ms, 0%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            // Bottom edge, along zero from 20 ms to the X end.
            normalsBorder.Points.Add(point1);
            //EndX, 0%
            point1 = new SeriesPoint(seriesData.XminMax.Item2, 0);
            normalsBorder.Points.Add(point1);
            //EndX, 90%
            point1 = new SeriesPoint(seriesData.XminMax.Item2, 90);
            normalsBorder.Points.Add(point1);
            //10 s, 90%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            // The top edge is walked right to left: 90 back to 10 s, a drop to 80, back to 0.5 s,
            // a drop to 70, then back to 20 ms.
            normalsBorder.Points.Add(point1);
            //10 s, 80%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 80);
            normalsBorder.Points.Add(point1);
            //0.5s,80%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 80);
            normalsBorder.Points.Add(point1);
            //0.5s,70%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 70);
            normalsBorder.Points.Add(point1);
            //20ms,70%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            normalsBorder.Points.Add(point1);
            //20ms,0%
            point1 = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            // Repeats the first vertex to close the shape.
            normalsBorder.Points.Add(point1);

            diagram.Series.Add(normalsBorder);

            // Red fill below the lower outline. Value follows the stepped top edge and Value2 is 0
            // throughout, so the band runs from the zero line up to 70, 80 or 90 depending on
            // duration. Transparency 0.8 makes it slightly more see-through than the upper fill.
            var normalsRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_NoDamageRegionCaption", "No Damage Region"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //20ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            normalsRedRectangleArea.Points.Add(point);
            // Points go left to right here, the reverse of the outline's top edge. For example,
            // between 0.5 s and 10 s the band spans 0 to 80.
            RangeAreaSeries2D.SetValue2(point, 0);
            //0.5sec,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 70);
            normalsRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //0.5 sec,80 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(.5).TicksTelroLor, 80);
            normalsRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //10 s,80 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 80);
            normalsRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //10 s,90 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            normalsRedRectangleArea.Points.Add(point);
            // Two points at 10 s make the step from 80 up to 90.
            RangeAreaSeries2D.SetValue2(point, 0);
            //EndX,90 %
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            normalsRedRectangleArea.Points.Add(point);
            // The 90 level holds to the X end. Nothing here shades the area left of 20 ms.
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(normalsRedRectangleArea);
        }

        /// <summary>
        /// Adds the 66 kV envelope: a red upper boundary with a fill above it, a red lower boundary
        /// with a fill below it, and a dashed white line. The upper boundary steps 120, then 115 at
        /// 10 s, then 110 at 1 min. The lower boundary starts at 10 s and steps from 85 to 90 at 1
        /// min. Both run to the X end.
        /// </summary>
        public static void AddAS61000AreaLayerToChart66KV(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            //AS61000 66 kV
            var rms = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            // The first three points sit at argument 0 with values 120, top Y, 120. The line runs
            // up to the top Y and straight back down, drawing a vertical edge at zero above 120
            // before heading right.
            SeriesPoint point = null;

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            rms.Points.Add(point);

            // Each drop is made from two points at one argument: 120 to 115 at 10 s, then 115 to
            // 110 at 1 min.
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 115);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 115);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            rms.Points.Add(point);
            // The 110 level holds to the X end.
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            rms.Points.Add(point);

            diagram.Series.Add(rms);

            // Fill above the upper boundary. Value traces the boundary and Value2 is always the
            // top Y, so the shaded band lies between the boundary and the top.
            var temporaryOvervoltageRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            // The three zero-argument points repeat the outline's vertical edge. Where Value is
            // already the top Y, the band has no height.
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            //10 s, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            // From 0 to 10 s the band spans 120 to the top Y; for example, a point at 5 s and 130
            // lies inside it.
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //10 s,115 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 115);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            //1min,115%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 115);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //1min,110%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            // After 1 min, the lower edge of the band is 110.
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //EndX, 110%
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            diagram.Series.Add(temporaryOvervoltageRedRectangleArea);

            // Lower boundary, red like the upper one. It has no part before 10 s.
            var sustained = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            // Setting the variable to null does not affect points already added, and the next line
            // assigns a new point anyway.
            point = null;

            // Starts on the zero line at 10 s and rises straight to 85, so this vertical edge
            // closes the left side of the lower region.
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            sustained.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 85);
            sustained.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 85);
            sustained.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            sustained.Points.Add(point);
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            sustained.Points.Add(point);

            diagram.Series.Add(sustained);

            // Fill below the lower boundary, running from 0 (Value2) up to the boundary value
            // (Value).
            var sustainedRedRectangle = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //10s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            sustainedRedRectangle.Points.Add(point);
            // The first point has Value and Value2 both 0, giving a zero-height start. The second
            // point, still at 10 s, opens the band to 0–85.
            RangeAreaSeries2D.SetValue2(point, 0);
            //10s, 85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 85);
            sustainedRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            //1min,85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 85);
            sustainedRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //1min,90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            sustainedRedRectangle.Points.Add(point);
            // At 1 min the band steps from 0–85 to 0–90 and keeps that height to the X end.
            RangeAreaSeries2D.SetValue2(point, 0);
            //EndX, 90%
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            sustainedRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(sustainedRedRectangle);

            // Dashed white line of thickness 2. A DashStyle with the single entry 5 gives dashes
            // and gaps of equal length, offset by 1.
            var phaseToEarth = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_ScatterEventChartTypeAS61000PhaseToEarth66KV", "Phase to earth 66 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.White),
                LineStyle = new LineStyle(2)
                {
                    DashStyle = new DashStyle(new double[] {5.0}, 1)
                }
            };

            point = null;

            // Runs level at 150 from 0 to 10 s, then drops to 120 at 10 s, meeting the upper
            // boundary there. It has no fill and does not reach the X end.
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(0).TicksTelroLor, 150);
            phaseToEarth.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 150);
            phaseToEarth.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            phaseToEarth.Points.Add(point);

            // This is the last series the method adds, placed after both fills.
            diagram.Series.Add(phaseToEarth);
        }

        /// <summary>
        /// Adds the under-1 kV envelope in the same layout as the 66 kV one, with different levels.
        /// The upper boundary steps from 120 to 113 at 10 s and has no 1 min step. The lower
        /// boundary is 90 from 10 s on. The dashed line is again at 150 up to 10 s.
        /// </summary>
        public static void AddAS61000AreaLayerToChartUnder1KV(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            //AS61000 Less than 1 kV
            var rms = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS61000 less than 1 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            // As in the 66 kV method, three points at argument 0 draw a vertical edge from 120 up
            // to the top Y and back.
            SeriesPoint point = null;

            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            rms.Points.Add(point);
            //0ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            rms.Points.Add(point);
            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            rms.Points.Add(point);


            //10 s,120 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            rms.Points.Add(point);
            //10 s,113 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 113);
            // A single step at 10 s, from 120 to 113, then held to the X end.
            rms.Points.Add(point);
            //EndX, 113%
            point = new SeriesPoint(seriesData.XminMax.Item2, 113);
            rms.Points.Add(point);

            diagram.Series.Add(rms);

            // Fill above the upper boundary, with Value2 fixed at the top Y. Its default caption
            // text differs from the outline's, but both use the same translation key, so the
            // difference only shows when the key has no translation.
            var temporaryOvervoltageRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS61000 < 1 kV"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            // From 0 to 10 s the band spans 120 to the top Y; after 10 s it spans 113 to the top
            // Y.
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            //10 s, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //10 s,113 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 113);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //EndX, 113%
            point = new SeriesPoint(seriesData.XminMax.Item2, 113);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            diagram.Series.Add(temporaryOvervoltageRedRectangleArea);

            // Lower boundary, drawn in red. It rises vertically from 0 to 90 at 10 s, then runs
            // level at 90 to the X end.
            var temporaryOvervoltageRedArea = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS61000 < 1 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            //10s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            temporaryOvervoltageRedArea.Points.Add(point);
            //10s, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            temporaryOvervoltageRedArea.Points.Add(point);
            //EndX, 90%
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            temporaryOvervoltageRedArea.Points.Add(point);

            diagram.Series.Add(temporaryOvervoltageRedArea);

            // Fill below the lower boundary, from 0 up to 90.
            var temporaryOvervoltageRedRectangle = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS61000 < 1 kV"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //10s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            // Zero-height start at 10 s, after which the band opens to 0–90.
            RangeAreaSeries2D.SetValue2(point, 0);
            //10s, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            //1min, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            // The 1 min point keeps 90, so it adds no step. The band is 0–90 from 10 s to the X
            // end.
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //EndX, 90%
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(temporaryOvervoltageRedRectangle);

            // Dashed white line at 150 from 0 to 10 s, dropping to 120, styled like the 66 kV
            // dashed line.
            var sustained = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_PhaseToEarthRegionCaptionUnder1KV", "Phase to earth less than 1 kV"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.White),
                LineStyle = new LineStyle(2)
                {
                    DashStyle = new DashStyle(new double[] { 5.0 }, 1)
                }
            };

            point = null;

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(0).TicksTelroLor, 150);
            sustained.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 150);
            sustained.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            sustained.Points.Add(point);
            // Appended as soon as its last point is in place; this line has no matching fill.
            diagram.Series.Add(sustained);
        }

        /// <summary>
        /// Adds the 1 to 22 kV envelope. The upper boundary and its fill step 120, then 110 at 10
        /// s, then 106 at 1 min. The lower boundary and its fill step from 90 to 94 at 1 min. There
        /// is also a dashed white line at 180 up to 10 s, and two dashed black lines at 110 and 90
        /// from 1 min to the X end.
        /// </summary>
        public static void AddAS61000AreaLayerToChart1To22KV(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            var rms = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000", "AS61000 region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            SeriesPoint point = null;

            //"0, 120%


            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            // Same vertical edge at argument 0 as the other voltage classes, from 120 up to the
            // top Y and back.
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            rms.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            rms.Points.Add(point);
            //"10 s, 120%

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            rms.Points.Add(point);
            //"10s, 110%

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 110);
            rms.Points.Add(point);
            //"1min, 110%"

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            // Two steps: 120 to 110 at 10 s, and 110 to 106 at 1 min.
            rms.Points.Add(point);
            //"1min, 106%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 106);
            rms.Points.Add(point);

            //"EndX, 106%"
            point = new SeriesPoint(seriesData.XminMax.Item2, 106);
            // The 106 level holds to the X end.
            rms.Points.Add(point);

            diagram.Series.Add(rms);

            // Fill between the upper boundary and the top Y; for example, between 10 s and 1 min
            // it spans 110 to the top Y.
            var temporaryOvervoltageRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000", "AS61000 region"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //0ms, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            //10 s, 120%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //10 s,110 %
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 110);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            //1min,110%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //1min,106%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 106);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);
            //EndX, 106%
            point = new SeriesPoint(seriesData.XminMax.Item2, 106);
            temporaryOvervoltageRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, seriesData.YminMax.Item2);

            diagram.Series.Add(temporaryOvervoltageRedRectangleArea);

            // Lower boundary in red. Its DisplayName comes from the phase-to-earth caption key
            // rather than the region key used by the other red series in this method.
            var temporaryOvervoltageRedArea = new LineScatterSeries2D()
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_PhaseToEarthRegionCaption122", "Phase to earth region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red)
            };

            //10s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            // Rises from 0 to 90 at 10 s, runs level to 1 min, rises to 94, then runs level to the
            // X end.
            temporaryOvervoltageRedArea.Points.Add(point);
            //10s, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            temporaryOvervoltageRedArea.Points.Add(point);
            //1min, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            temporaryOvervoltageRedArea.Points.Add(point);
            //1min, 94%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 94);
            temporaryOvervoltageRedArea.Points.Add(point);
            //EndX, 94%
            point = new SeriesPoint(seriesData.XminMax.Item2, 94);
            temporaryOvervoltageRedArea.Points.Add(point);

            diagram.Series.Add(temporaryOvervoltageRedArea);

            // Fill below the lower boundary, with Value2 at 0: 0–90 from 10 s to 1 min, then 0–94
            // to the X end.
            var temporaryOvervoltageRedRectangle = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000", "AS61000 region"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };

            //10s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //10s, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            //1min, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //1min, 94%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 94);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //EndX, 94%
            point = new SeriesPoint(seriesData.XminMax.Item2, 94);
            temporaryOvervoltageRedRectangle.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(temporaryOvervoltageRedRectangle);


            // Dashed white line at 180 from 0 to 10 s, dropping to 120 at 10 s, where it meets the
            // upper boundary.
            var phaseToEarth122 = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_PhaseToEarthRegionCaption122", "Phase to earth region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.White),
                LineStyle = new LineStyle(2)
                {
                    DashStyle = new DashStyle(new double[] { 5.0 }, 1)
                }
            };

            point = null;

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(0).TicksTelroLor, 180);
            phaseToEarth122.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 180);
            phaseToEarth122.Points.Add(point);
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            phaseToEarth122.Points.Add(point);

            diagram.Series.Add(phaseToEarth122);

            // Dashed black line at 110 from 1 min to the X end. After 1 min it lies above the 106
            // upper boundary, and it has no fill.
            var sustained = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_ScatterEventChartTypeAS61000RuralAreas",
                    "AS61000.3.100 Rural areas region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black),
                LineStyle = new LineStyle(2)
                {
                    DashStyle = new DashStyle(new double[] {5.0}, 1)
                }
            };

            // As earlier, clearing the variable changes nothing already added.
            point = null;

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            sustained.Points.Add(point);
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            sustained.Points.Add(point);

            diagram.Series.Add(sustained);

            // Matching dashed black line at 90 from 1 min to the X end, below the 94 lower
            // boundary. Both dashed black lines share the rural-areas caption.
            var ruralAreasLower = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000RuralAreas", "AS61000.3.100 Rural areas region"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black),
                LineStyle = new LineStyle(2)
                {
                    DashStyle = new DashStyle(new double[] { 5.0 }, 1)
                }
            };

            point = null;

            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            ruralAreasLower.Points.Add(point);
            point = new SeriesPoint(seriesData.XminMax.Item2, 90);
            ruralAreasLower.Points.Add(point);

            diagram.Series.Add(ruralAreasLower);
        }
        /// <summary>
        /// Adds one IEEE1668 shape, chosen by ds.ScatterEventsChartSettings.IEEE1668Type: a closed
        /// black outline starting at the X start, plus an orange fill between the stepped curve and
        /// 100. Type1 and Type2 share steps at 200 ms and 500 ms; Type3 steps earlier, at 50 ms and
        /// 100 ms. Every type ends at 2000 ms.
        /// </summary>
        public static void AddIEEE1668AreaLayerToChart(XYDiagram2D diagram, SeriesDataMinMax seriesData, ScatterEventsChartDataSource ds)
        {
            // The caption is the enum description of the chosen type. Any value other than Type1
            // or Type2 takes the Type3 description.
            string areaName;
            if (ds.ScatterEventsChartSettings.IEEE1668Type.Value == IEEE1668Type.Type1)
                areaName = EnumHelper.Description(IEEE1668Type.Type1);
            else if (ds.ScatterEventsChartSettings.IEEE1668Type.Value == IEEE1668Type.Type2)
                areaName = EnumHelper.Description(IEEE1668Type.Type2);
            else
                areaName = EnumHelper.Description(IEEE1668Type.Type3);

            //Type 1 and Type 2:
            if (ds.ScatterEventsChartSettings.IEEE1668Type.Value != IEEE1668Type.Type3)
            {
                // Type1 and Type2 path. The outline walks from the X start to 200 ms at 50, up to
                // 70, on to 500 ms, up to 80, on to 2000 ms, up to 100, back to the X start, and
                // down to close.
                var swell = new LineScatterSeries2D
                {
                    DisplayName = areaName,
                    CrosshairLabelPattern = "",
                    ArgumentScaleType = ScaleType.Numerical,
                    MarkerVisible = false,
                    ShowInLegend = false,
                    ToolTipEnabled = true,
                    CrosshairEnabled = false,
                    Brush = new SolidColorBrush(Colors.Black)
                };

                SeriesPoint point = null;

                //StartX, 50%
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                swell.Points.Add(point);
                //200ms, 50%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 50);
                swell.Points.Add(point);
                //200ms, 70%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 70);
                swell.Points.Add(point);
                //500ms, 70%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 70);
                swell.Points.Add(point);
                //500ms, 80%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 80);
                swell.Points.Add(point);
                //2000ms, 80%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 80);
                swell.Points.Add(point);
                //2000ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                swell.Points.Add(point);
                //StartX, 100%
                point = new SeriesPoint(seriesData.XminMax.Item1, 100);
                // The top edge at 100 runs back to the X start, and the last point repeats the
                // first to close the outline.
                swell.Points.Add(point);
                //StartX, 50%
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                swell.Points.Add(point);

                diagram.Series.Add(swell);

                // Orange fill, 0.7 transparent. Value is 100 throughout, and Value2 follows the
                // stepped lower edge of 50, 70 and 80.
                var swellRedRectangleArea = new RangeAreaSeries2D
                {
                    DisplayName = areaName,
                    ShowInLegend = false,
                    Marker1Visible = false,
                    Marker2Visible = false,
                    ArgumentScaleType = ScaleType.Numerical,
                    ToolTipEnabled = true,
                    CrosshairEnabled = false,
                    Brush = new SolidColorBrush(Colors.Orange),
                    Transparency = 0.7
                };

                //StartX, 100%
                point = new SeriesPoint(seriesData.XminMax.Item1, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 50);
                //200ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 50);
                //200ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                // Paired points at 200 ms, with Value2 of 50 and then 70, give the fill a vertical
                // step. The same happens at 500 ms, from 70 to 80.
                RangeAreaSeries2D.SetValue2(point, 70);
                //500ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 70);
                //500ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 80);
                //2000 ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                // The fill ends at 2000 ms spanning 80–100, matching the outline's right edge.
                RangeAreaSeries2D.SetValue2(point, 80);

                diagram.Series.Add(swellRedRectangleArea);
            }
            else
            //Type 3
            {
                // Type3 path, taken for any value that is not Type1 or Type2. It draws the same
                // kind of shape with the steps moved to 50 ms and 100 ms, still ending at 2000 ms.
                var sustainedSwellArea = new LineScatterSeries2D
                {
                    DisplayName = areaName,
                    CrosshairLabelPattern = "",
                    ArgumentScaleType = ScaleType.Numerical,
                    MarkerVisible = false,
                    ShowInLegend = false,
                    ToolTipEnabled = true,
                    CrosshairEnabled = false,
                    Brush = new SolidColorBrush(Colors.Black)
                };

                // For example, a point at 75 ms and 60% lies below the 70 level that applies from
                // 50 ms to 100 ms, so it falls outside the shaded band.
                SeriesPoint point = null;

                //StartX, 50%
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                sustainedSwellArea.Points.Add(point);
                //50ms, 50%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 50);
                sustainedSwellArea.Points.Add(point);
                //50ms, 70%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 70);
                sustainedSwellArea.Points.Add(point);
                //100ms, 70%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 70);
                sustainedSwellArea.Points.Add(point);
                //100ms, 80%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 80);
                sustainedSwellArea.Points.Add(point);
                //2000ms, 80%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 80);
                sustainedSwellArea.Points.Add(point);
                //2000ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                sustainedSwellArea.Points.Add(point);
                //StartX, 100%
                point = new SeriesPoint(seriesData.XminMax.Item1, 100);
                sustainedSwellArea.Points.Add(point);
                //StartX, 50%
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                sustainedSwellArea.Points.Add(point);

                diagram.Series.Add(sustainedSwellArea);

                var swellRedRectangleArea = new RangeAreaSeries2D
                {
                    DisplayName = areaName,
                    ShowInLegend = false,
                    Marker1Visible = false,
                    Marker2Visible = false,
                    ArgumentScaleType = ScaleType.Numerical,
                    ToolTipEnabled = true,
                    CrosshairEnabled = false,
                    Brush = new SolidColorBrush(Colors.Orange),
                    Transparency = 0.7
                };

                //StartX, 100%
                point = new SeriesPoint(seriesData.XminMax.Item1, 100);
                swellRedRectangleArea.Points.Add(point);
                // Value is 100 and Value2 steps from 50, to 70 at 50 ms, to 80 at 100 ms — the
                // same fill pattern as the Type1/Type2 branch.
                RangeAreaSeries2D.SetValue2(point, 50);
                //50ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 50);
                //50ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 70);
                //100ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 70);
                //100ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 80);
                //2000 ms, 100%
                point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                swellRedRectangleArea.Points.Add(point);
                RangeAreaSeries2D.SetValue2(point, 80);

                diagram.Series.Add(swellRedRectangleArea);
            }
        }

        /// <summary>
        /// Adds the NRS layout. Labelled rectangles T, X1, X2, Y, S, Z1 and Z2 lie between 20 ms
        /// and 3 s. After them come momentary and sustained interruption bands split at
        /// momentaryEndPoint, an under-voltage band and a swell band. Each region is a closed black
        /// outline plus a fill of its own colour.
        /// </summary>
        public static void AddNRSAreaLayerToChart(
            XYDiagram2D diagram, 
            SeriesDataMinMax seriesData,
            PQZTimeSpan momentaryEndPoint)
        {
            //T:
            var T = new LineScatterSeries2D
            {
                DisplayName = "T",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            // Rectangle T spans 20 ms to 600 ms and 0 to 40. It is traced bottom, right, top,
            // left, and closed on its first point.
            SeriesPoint point = null;

            //20ms,0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            T.Points.Add(point);
            //600ms,0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            T.Points.Add(point);
            //600ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 40);
            T.Points.Add(point);
            //20ms, 40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            T.Points.Add(point);
            //20ms,0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            T.Points.Add(point);

            diagram.Series.Add(T);

            // Aqua fill for T, from 0 (Value2) to 40. Two points suffice because a range area is
            // bounded by its two values.
            var TRredRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = "T",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Aqua),
                Transparency = 0.7
            };

            //"20ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            TRredRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //"600ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 40);
            TRredRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            
            diagram.Series.Add(TRredRectangleArea);

            //X1:
            var X1 = new LineScatterSeries2D
            {
                DisplayName = "X1",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //20ms,60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            // Rectangle X1 spans 20 ms to 150 ms and 60 to 70.
            X1.Points.Add(point);
            //150ms,60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 60);
            X1.Points.Add(point);
            //150ms,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 70);
            X1.Points.Add(point);
            //20ms,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            X1.Points.Add(point);
            //20ms,60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            X1.Points.Add(point);

            diagram.Series.Add(X1);

            // CadetBlue fill for X1, between 60 and 70.
            var X1RedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = "X1",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.CadetBlue),
                Transparency = 0.8
            };

            //20ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            X1RedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 60);
            //150ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 70);
            X1RedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 60);

            diagram.Series.Add(X1RedRectangleArea);

            //X2:
            var X2 = new LineScatterSeries2D
            {
                DisplayName = "X2",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //20ms, 40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            // Rectangle X2 spans 20 ms to 150 ms and 40 to 60, sitting between T and X1.
            X2.Points.Add(point);
            //150ms, 40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            X2.Points.Add(point);
            //150ms, 60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 60);
            X2.Points.Add(point);
            //20ms,60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            X2.Points.Add(point);
            //20ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            X2.Points.Add(point);

            diagram.Series.Add(X2);

            // Gray fill for X2, between 40 and 60.
            var X2RedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = "X2",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Gray),
                Transparency = 0.8
            };

            //"20ms, 60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            X2RedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 40);
            //"150ms, 60%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 60);
            X2RedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 40);
            // Between 20 ms and 150 ms the stack so far is T at 0–40, X2 at 40–60 and X1 at 60–70;
            // Y adds 70–90 next.
            diagram.Series.Add(X2RedRectangleArea);

            //Y:
            var Y = new LineScatterSeries2D
            {
                DisplayName = "Y",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //20ms,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            // Region Y is stepped, not a rectangle. Its lower edge is 70 up to 150 ms, 80 up to
            // 600 ms and 85 up to 3 s. Its upper edge is 90 from 20 ms to 3 s.
            Y.Points.Add(point);
            //150ms,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 70);
            Y.Points.Add(point);
            //150ms,80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80);
            Y.Points.Add(point);
            //600ms,80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 80);
            Y.Points.Add(point);
            //600ms,85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 85);
            Y.Points.Add(point);
            //3s,85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            Y.Points.Add(point);
            //3s,90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 90);
            // At 3 s the outline rises to 90, runs straight back along the top to 20 ms, then
            // drops to close at 70.
            Y.Points.Add(point);
            //20ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 90);
            Y.Points.Add(point);
            //20ms,70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            Y.Points.Add(point);

            diagram.Series.Add(Y);

            // Yellow fill for Y. Value is 90 throughout, and Value2 steps from 70, to 80 at 150
            // ms, to 85 at 600 ms, using paired points at each step.
            var red = new RangeAreaSeries2D
            {
                DisplayName = "Y",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Yellow),
                Transparency = 0.8
            };

            //20ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);
            //150ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);
            //150ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 80);
            //600ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 80);
            //600ms, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 85);
            //3s, 90%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 90);
            red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 85);

            diagram.Series.Add(red);

            //S:
            var S = new LineScatterSeries2D
            {
                DisplayName = "S",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //150ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            // Rectangle S spans 150 ms to 600 ms and 40 to 80, lying under Y's 80 edge and above
            // T.
            S.Points.Add(point);
            //600ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 40);
            S.Points.Add(point);
            //600ms,80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 80);
            S.Points.Add(point);
            //150ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80);
            S.Points.Add(point);
            //150ms,40%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            S.Points.Add(point);

            diagram.Series.Add(S);

            // Violet fill for S, between 40 and 80.
            var Sred = new RangeAreaSeries2D
            {
                DisplayName = "S",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Violet),
                Transparency = 0.8
            };

            //150ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80);
            Sred.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 40);
            //600ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 80);
            Sred.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 40);

            diagram.Series.Add(Sred);

            //Z1:
            var Z1 = new LineScatterSeries2D
            {
                DisplayName = "Z1",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //"600ms, 70%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            // Rectangle Z1 spans 600 ms to 3 s and 70 to 85, lying under Y's 85 edge.
            Z1.Points.Add(point);
            //"3s, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 70);
            Z1.Points.Add(point);
            //"3s, 85%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            Z1.Points.Add(point);
            //"600ms, 85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 85);
            Z1.Points.Add(point);
            //"600ms, 70%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            Z1.Points.Add(point);

            diagram.Series.Add(Z1);

            // Chocolate fill for Z1, between 70 and 85.
            var Z1red = new RangeAreaSeries2D
            {
                DisplayName = "Z1",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Chocolate),
                Transparency = 0.8
            };

            //"600ms, 85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 85);
            Z1red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);
            //"3s, 85%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            Z1red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);

            diagram.Series.Add(Z1red);

            //Z2:
            var Z2 = new LineScatterSeries2D
            {
                DisplayName = "Z2",
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };
            //"600ms, 0%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            // Rectangle Z2 spans 600 ms to 3 s and 0 to 70. Together, T, X1, X2, S, Z1, Z2 and Y
            // cover 0 to 90 from 20 ms to 3 s without overlap; for example, at 300 ms they stack T
            // at 0–40, S at 40–80 and Y at 80–90.
            Z2.Points.Add(point);
            //"3s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            Z2.Points.Add(point);
            //"3s, 70%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 70);
            Z2.Points.Add(point);
            //"600ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            Z2.Points.Add(point);
            //"600ms, 0%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            Z2.Points.Add(point);
            diagram.Series.Add(Z2);

            // DarkBlue fill for Z2, between 0 and 70.
            var Z2red = new RangeAreaSeries2D
            {
                DisplayName = "Z2",
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.DarkBlue),
                Transparency = 0.8
            };

            //"600ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            Z2red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //"3s, 70%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 70);
            Z2red.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(Z2red);

            //Momentary Interruptions:
            var MomentaryInterruptions = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_MomentaryInterruptionsCaption", "Momentary Interruptions"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };
            //3s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            // Momentary band from 3 s to momentaryEndPoint, 0 to 10. Its right edge comes from the
            // parameter, so its width follows the caller's value.
            MomentaryInterruptions.Points.Add(point);
            //MomentaryEndPoint, 0%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            MomentaryInterruptions.Points.Add(point);
            //MomentaryEndPoint, 10%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            MomentaryInterruptions.Points.Add(point);
            //3s, 10%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            MomentaryInterruptions.Points.Add(point);
            //3s, 0%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            MomentaryInterruptions.Points.Add(point);

            diagram.Series.Add(MomentaryInterruptions);

            // Purple fill for the momentary band, between 0 and 10.
            var momentaryInterruptionsRed = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_MomentaryInterruptionsCaption", "Momentary Interruptions"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Purple),
                Transparency = 0.8
            };

            //3s, 10%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            momentaryInterruptionsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //MomentaryEndPoint, 10%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            momentaryInterruptionsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(momentaryInterruptionsRed);

            //Sustained Interruptions:
            var SustainedInterruptions = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SustainedInterruptionsCaption", "Sustained Interruptions"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };
            //MomentaryEndPoint, 0%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            // The sustained band starts where the momentary band ends, at momentaryEndPoint, and
            // runs to the X end, 0 to 10. A momentaryEndPoint past the X end makes its left and
            // right edges swap sides.
            SustainedInterruptions.Points.Add(point);
            //EndX,0%
            point = new SeriesPoint(seriesData.XminMax.Item2, 0);
            SustainedInterruptions.Points.Add(point);
            //EndX, 10%
            point = new SeriesPoint(seriesData.XminMax.Item2, 10);
            SustainedInterruptions.Points.Add(point);
            //MomentaryEndPoint, 10%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            SustainedInterruptions.Points.Add(point);
            //MomentaryEndPoint, 0%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            SustainedInterruptions.Points.Add(point);

            diagram.Series.Add(SustainedInterruptions);

            // Lime fill for the sustained band, between 0 and 10.
            var sustainedInterruptionsRed = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SustainedInterruptionsCaption", "Sustained Interruptions"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Lime),
                Transparency = 0.8
            };

            //MomentaryEndPoint, 10%
            point = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            sustainedInterruptionsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //EndX, 10%
            point = new SeriesPoint(seriesData.XminMax.Item2, 10);
            sustainedInterruptionsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(sustainedInterruptionsRed);


            //Under Voltage:
            var UnderVoltage = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_UnderVoltageCaption", "Under Voltage"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //3s,10%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            // Under-voltage band from 3 s to the X end, 10 to 85, stacked on top of the momentary
            // and sustained bands.
            UnderVoltage.Points.Add(point);
            //EndX,10%
            point = new SeriesPoint(seriesData.XminMax.Item2, 10);
            UnderVoltage.Points.Add(point);
            //"EndX, 85%
            point = new SeriesPoint(seriesData.XminMax.Item2, 85);
            UnderVoltage.Points.Add(point);
            //"3s, 85%"
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            UnderVoltage.Points.Add(point);
            //"3s, 10%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            UnderVoltage.Points.Add(point);

            diagram.Series.Add(UnderVoltage);

            // GreenYellow fill for the under-voltage band, between 10 and 85.
            var underVoltageRed = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_UnderVoltageCaption", "Under Voltage"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.GreenYellow),
                Transparency = 0.8
            };
            //"3s, 85%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            underVoltageRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 10);
            //"EndX, 85%
            point = new SeriesPoint(seriesData.XminMax.Item2, 85);
            underVoltageRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 10);
            diagram.Series.Add(underVoltageRed);

            //Swells:
            var Swells = new LineScatterSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SwellsCaption", "Swells"),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Black)
            };

            //"20ms, 110%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 110);
            // Swell band from 20 ms to the X end, from 110 up to seriesData's top Y. The space
            // between 90 and 110 before 3 s, and between 85 and 110 after 3 s, is left unshaded.
            Swells.Points.Add(point);
            //EndX,110%
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            Swells.Points.Add(point);
            //"EndX,VmaxOfAvailable
            point = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            Swells.Points.Add(point);
            //"20 ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, seriesData.YminMax.Item2);
            Swells.Points.Add(point);
            //"20ms, 110%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 110);
            Swells.Points.Add(point);

            diagram.Series.Add(Swells);

            // Red fill with Value at the top Y and Value2 at 110. If the top Y is below 110, Value
            // falls under Value2 and the band is drawn inverted.
            var swellsRed = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SwellsCaption", "Swells"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.8
            };
            //"20 ms, VmaxOfAvailable
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, seriesData.YminMax.Item2);
            swellsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 110);
            //"EndX,VmaxOfAvailable
            point = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            swellsRed.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 110);

            diagram.Series.Add(swellsRed);
        }

        /// <summary>
        /// Adds the SEMI_F47_0706 layout. A blue stepped line runs from the X start to the X end. A
        /// green "Unaffected region" fill lies above it up to 100, and a red "Misoperation region"
        /// fill lies below it down to 0. Both fills stop at 1000 ms, while the line continues to
        /// the X end.
        /// </summary>
        public static void AddSEMI_F47_0706AreaLayerToChart(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            // Blue open line, captioned with the enum description. It steps from 50, to 70 at 200
            // ms, to 80 at 500 ms, and holds 80 from there.
            var swell = new LineScatterSeries2D
            {
                DisplayName = EnumHelper.Description(ScatterEventChartTypeEnum.SEMI_F47_0706),
                CrosshairLabelPattern = "",
                ArgumentScaleType = ScaleType.Numerical,
                MarkerVisible = false,
                ShowInLegend = false,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Blue)
            };

            SeriesPoint point = null;

            //StartX 50%
            point = new SeriesPoint(seriesData.XminMax.Item1, 50);
            // Starts at the X start, so the first segment depends on seriesData's minimum
            // argument.
            swell.Points.Add(point);
            //200 ms, 50%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 50);
            swell.Points.Add(point);
            //200 ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 70);
            swell.Points.Add(point);
            //500 ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 70);
            swell.Points.Add(point);
            //500 ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 80);
            swell.Points.Add(point);
            //EndX, 80%
            point = new SeriesPoint(seriesData.XminMax.Item2, 80);
            // Unlike the two fills, the line runs on to the X end.
            swell.Points.Add(point);

            diagram.Series.Add(swell);

            //Unaffected region
            var unaffectedGreenRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventChartType_F47_0706_UnaffectedRegionCaption", "Unaffected region"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Green),
                Transparency = 0.7
            };

            //StartX, 100%
            point = new SeriesPoint(seriesData.XminMax.Item1, 100);
            // Green band: Value is 100 and Value2 steps from 50, to 70 at 200 ms, to 80 at 500 ms,
            // with paired points at each step.
            unaffectedGreenRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 50);
            //200ms, 100%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 100);
            unaffectedGreenRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 50);
            //200ms, 100%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 100);
            unaffectedGreenRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);
            //500ms, 100%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 100);
            unaffectedGreenRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 70);
            //500ms, 100%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 100);
            unaffectedGreenRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 80);
            //1000ms, 100%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, 100);
            unaffectedGreenRectangleArea.Points.Add(point);
            // The green band ends at 1000 ms, spanning 80–100.
            RangeAreaSeries2D.SetValue2(point, 80);

            diagram.Series.Add(unaffectedGreenRectangleArea);

            //Misoperation region
            var misoperationRedRectangleArea = new RangeAreaSeries2D
            {
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventChartType_F47_0706_MisoperationRegionCaption", "Misoperation region"),
                ShowInLegend = false,
                Marker1Visible = false,
                Marker2Visible = false,
                ArgumentScaleType = ScaleType.Numerical,
                ToolTipEnabled = true,
                CrosshairEnabled = false,
                Brush = new SolidColorBrush(Colors.Red),
                Transparency = 0.7
            };

            //StartX, 50%
            point = new SeriesPoint(seriesData.XminMax.Item1, 50);
            // Red band: Value traces the same steps and Value2 is 0. For example, between 200 ms
            // and 500 ms it spans 0 to 70, meeting the green band's 70 edge.
            misoperationRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //200ms, 50%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 50);
            misoperationRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //200ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 70);
            misoperationRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //500 ms, 70%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 70);
            misoperationRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //500 ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 80);
            misoperationRedRectangleArea.Points.Add(point);
            RangeAreaSeries2D.SetValue2(point, 0);
            //1000 ms, 80%
            point = new SeriesPoint(TelroLor.PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, 80);
            misoperationRedRectangleArea.Points.Add(point);
            // Ends at 1000 ms spanning 0–80, so the two bands together fill 0 to 100 from the X
            // start to 1000 ms.
            RangeAreaSeries2D.SetValue2(point, 0);

            diagram.Series.Add(misoperationRedRectangleArea);
        }        
    }
}
