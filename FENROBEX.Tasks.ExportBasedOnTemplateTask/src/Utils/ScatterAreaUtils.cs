/*
 * Adds fixed reference regions for several voltage-event standards to a DevExpress report chart
 * whose X axis is an event duration, given as PQZTimeSpan TicksTelroLor values, and whose Y axis
 * is a voltage level. Each public method takes the target XRChart and the data bounds in
 * SeriesDataMinMax. It builds line series that trace boundaries and, in every method except the
 * CBEMA one, RangeArea series that shade between two Y values at each X, then appends each series
 * to chart.Series as soon as it is filled. Open ends of a region are pinned to XminMax.Item1,
 * XminMax.Item2 or YminMax.Item2, so shapes stretch to the edges of the data's own range while
 * their inner corners sit at fixed durations and voltages. The only shared value is the
 * TRANSPARENCY constant, which every shaded series receives through CreateRangeAreaSeries.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Drawing;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils
{
    public static partial class ScatterAreaUtils
    {
        /// <summary>
        /// Transparency handed to every RangeArea series built in this class, on DevExpress's 0–255
        /// byte scale. It is widened to double at each call and turned back into a byte inside
        /// CreateRangeAreaSeries; because a byte is always a whole number from 0 to 255, 200 comes
        /// back as 200.
        /// </summary>
        private const byte TRANSPARENCY = 200;

        /// <summary>
        /// Draws the two CBEMA-style boundary curves as scatter lines: an upper "Prohibited Region"
        /// curve and a lower "No Damage Region" curve. X values are event durations in
        /// TelroLor ticks and Y values are remaining voltage. This method adds no shaded area
        /// series. The curve ends come from seriesData, so the lines span the chart's own duration
        /// range.
        /// </summary>
        public static void AddCBEMAreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData)
        {
            // Upper boundary. Like every series in this method it is a line series only, with no
            // shaded RangeArea counterpart, so nothing is filled. Its points are listed in rising
            // X order because the line is drawn straight from each point to the next in the order
            // they were added.
            Series region = CreateScatterLineSeries(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region"));

            // The variable is set to null and then reassigned for every point; each Points.Add
            // receives a freshly constructed SeriesPoint, so no point object is reused.
            SeriesPoint seriesPoint = null;
            // The curve starts at XminMax.Item1 with Y 148, so it reaches the left edge of the
            // plotted data. The next fixed point is at 3 ms with Y 135, so the first segment falls
            // from 148 to 135 over that span.
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item1, 148);
            region.Points.Add(seriesPoint);
            // Fixed durations are built with PQZTimeSpan.FromMilliseconds and read as
            // TicksTelroLor, so they share the X unit of XminMax and of the plotted events. Each
            // point becomes one corner of the polyline, and the line is straight between
            // neighbours.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 135);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(5).TicksTelroLor, 125);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(6).TicksTelroLor, 121);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(8).TicksTelroLor, 118);
            region.Points.Add(seriesPoint);
            // Between 5 ms and 16 ms the points come every one or two milliseconds while Y drops a
            // few units per step: 125, 121, 118, 115, 114, 113, 112 and 111.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(10).TicksTelroLor, 115);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(11).TicksTelroLor, 114);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(13).TicksTelroLor, 113);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(15).TicksTelroLor, 112);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(16).TicksTelroLor, 111);
            region.Points.Add(seriesPoint);
            // The spacing now widens to roughly 17 ms steps (33, 50, 66, 83 ms and on) while Y
            // eases from 109 toward 106. The curve flattens, for example from 107.5 at 66 ms to
            // 107.3 at 83 ms.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(33).TicksTelroLor, 109);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 108);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(66).TicksTelroLor, 107.5);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(83).TicksTelroLor, 107.3);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 107);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(116).TicksTelroLor, 106.7);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(133).TicksTelroLor, 106.4);
            region.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 106.2);
            region.Points.Add(seriesPoint);
            // The last fixed corner is 166 ms at Y 106.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(166).TicksTelroLor, 106);
            region.Points.Add(seriesPoint);
            // The closing point uses XminMax.Item2 with the same Y as the 166 ms corner, so the
            // final segment runs flat at 106 out to the right edge of the data.
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 106);
            region.Points.Add(seriesPoint);

            // The upper curve is added to the chart before the lower one is built; both go into
            // the same chart.Series collection.
            chart.Series.Add(region);

            // Lower boundary. Unlike the upper curve it has no point at XminMax.Item1, so it
            // begins at 8 ms rather than at the left edge of the data.
            Series region2 = CreateScatterLineSeries(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_NoDamageRegionCaption", "No Damage Region"));

            SeriesPoint seriesPoint2 = null;
            // The first point lies on Y 0, so the curve rises from the axis: 0 at 8 ms, 20 at 10
            // ms, 40 at 11 ms, 50 at 13 ms.
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(8).TicksTelroLor, 0);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(10).TicksTelroLor, 20);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(11).TicksTelroLor, 40);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(13).TicksTelroLor, 50);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(15).TicksTelroLor, 55);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(16).TicksTelroLor, 60);
            region2.Points.Add(seriesPoint2);
            // From 33 ms the rise slows: 72, 76, 78, 79 and 80 at 100 ms, then about two tenths
            // per point up to 81.1 at 166 ms.
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(33).TicksTelroLor, 72);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 76);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(66).TicksTelroLor, 78);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(83).TicksTelroLor, 79);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 80);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(116).TicksTelroLor, 80.5);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(133).TicksTelroLor, 80.7);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80.9);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(166).TicksTelroLor, 81.1);
            region2.Points.Add(seriesPoint2);
            // Past 166 ms the points step about every 167 ms (333, 500, 666, 833 ms) and then
            // about every 167 ms again after one second. Y approaches 87 by fractions: 86.3 at
            // 1000 ms, 86.9 at 1666 ms.
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(333).TicksTelroLor, 83);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 84);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(666).TicksTelroLor, 85);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(833).TicksTelroLor, 86);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, 86.3);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1166).TicksTelroLor, 86.5);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1333).TicksTelroLor, 86.7);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1500).TicksTelroLor, 86.8);
            region2.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1666).TicksTelroLor, 86.9);
            region2.Points.Add(seriesPoint2);
            // The last fixed point is 3333 ms at 87.
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3333).TicksTelroLor, 87);
            region2.Points.Add(seriesPoint2);
            // The closing point at XminMax.Item2 repeats Y 87, so the lower curve also ends with a
            // flat run to the right edge of the data.
            seriesPoint2 = new SeriesPoint(seriesData.XminMax.Item2, 87);
            region2.Points.Add(seriesPoint2);
            chart.Series.Add(region2);
        }

        /// <summary>
        /// Draws an upper stepped region and a lower stepped region. Each region is first traced by
        /// a closed line series and then shaded red by a RangeArea series with the same corners,
        /// giving four series added in the order outline, shade, outline, shade. Only the right
        /// edge and the top of the data range come from seriesData; every inner corner is a fixed
        /// duration and voltage.
        /// </summary>
        public static void AddITICAreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData)
        {
            // The caption is looked up here and again, with the same key and default, before the
            // upper shade is created.
            string seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region");

            Series series = CreateScatterLineSeries(seriesName);

            SeriesPoint point = null;
            // The upper outline starts at 16 µs, built with FromMicroseconds (the only method here
            // that uses microseconds), at the top of the data range YminMax.Item2.
            point = new SeriesPoint(PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, seriesData.YminMax.Item2);
            series.Points.Add(point);
            // The boundary then falls to 200 at 1 ms and to 140 at 3 ms. Between these points the
            // line slopes, because the X values differ.
            point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1).TicksTelroLor, 200);
            series.Points.Add(point);
            point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 140);
            series.Points.Add(point);
            // Repeating the 3 ms X with a new Y draws a vertical drop from 140 to 120 and turns
            // the slope into a step. The pair at 0.5 s does the same from 120 to 110.
            point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, 120);
            series.Points.Add(point);
            point = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, 120);
            series.Points.Add(point);
            point = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, 110);
            series.Points.Add(point);
            // From 0.5 s the boundary runs flat at 110 to XminMax.Item2. The next two points climb
            // to YminMax.Item2 and return to the 16 µs start, which closes the outline along the
            // top of the data range.
            point = new SeriesPoint(seriesData.XminMax.Item2, 110);
            series.Points.Add(point);
            point = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            series.Points.Add(point);
            point = new SeriesPoint(PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, seriesData.YminMax.Item2);
            series.Points.Add(point);

            chart.Series.Add(series);

            // This repeats the earlier lookup, so the shade carries the same caption as the
            // outline above it.
            seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_ProhibitedRegionCaption", "Prohibited Region");
            Series prohibitedRegion = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // Each RangeArea point carries two Y values, and the fill spans between them. Here the
            // first value stays at YminMax.Item2 and the second follows the outline's lower edge,
            // so the red fill runs from the top of the data down to the boundary. A new array is
            // created for every point in this block.
            double[] yValues = new double[] { seriesData.YminMax.Item2, seriesData.YminMax.Item2 };
            SeriesPoint seriesPoint = new SeriesPoint(PQZTimeSpan.FromMicroseconds(16).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            // At 1 ms the lower value is 200, matching the outline. The fill between 16 µs (where
            // both values are YminMax.Item2, so its height is zero) and 1 ms therefore widens
            // along the sloped edge.
            yValues = new double[] { seriesData.YminMax.Item2, 200 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            yValues = new double[] { seriesData.YminMax.Item2, 140 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            // Two points share the 3 ms argument, with lower values 140 and then 120, so the
            // vertical edge of the step also appears in the fill. The pair at 0.5 s does the same
            // from 120 to 110.
            yValues = new double[] { seriesData.YminMax.Item2, 120 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(3).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            yValues = new double[] { seriesData.YminMax.Item2, 120 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            yValues = new double[] { seriesData.YminMax.Item2, 110 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, yValues);
            prohibitedRegion.Points.Add(seriesPoint);
            yValues = new double[] { seriesData.YminMax.Item2, 110 };
            // The shade ends at XminMax.Item2 with a lower value of 110, the outline's right-hand
            // corner.
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            prohibitedRegion.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion);


            // Lower outline: a closed path that starts at 20 ms on Y 0, runs along the axis to
            // XminMax.Item2, and climbs to 90. It then comes back left in steps, down to 80 at 10
            // s and to 70 at 0.5 s, and finally drops to 0 at 20 ms, where it started.
            Series series2 = CreateScatterLineSeries(seriesName);

            SeriesPoint point2 = null;
            point2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(seriesData.XminMax.Item2, 0);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(seriesData.XminMax.Item2, 90);
            series2.Points.Add(point2);
            // Each pair of points with the same X, at 10 s and then at 0.5 s, is one vertical step
            // of the top edge as the path moves right to left.
            point2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 80);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, 80);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, 70);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            series2.Points.Add(point2);
            point2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            series2.Points.Add(point2);

            chart.Series.Add(series2);

            // From here seriesName holds the No Damage Region caption, which the lower shade uses.
            seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_NoDamageRegionCaption", "No Damage Region");
            Series prohibitedRegion2 = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // Here the pairs are written with the upper value first, 70 over 0, so the fill covers
            // from the axis up to the region's top edge. The upper value changes from 70 to 80 at
            // 0.5 s and from 80 to 90 at 10 s, with two points at each of those X values to form
            // the step.
            yValues = new[] { 70.0, 0 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues = new[] { 70.0, 0 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues = new[] { 80.0, 0 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0.5).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues = new[] { 80.0, 0 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues = new[] { 90.0, 0 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues = new[] { 90.0, 0 };
            // The shade ends at XminMax.Item2 with 90 over 0, matching the outline's top-right
            // corner.
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion2);
        }

        /// <summary>
        /// Draws an upper region above a stepped limit (120 up to 10 s, 115 up to 1 min, 110 after)
        /// and a lower region below a stepped limit (85 from 10 s to 1 min, 90 after), each as a
        /// red outline plus a red shade. It then adds a white dash-dot guide. All five series get
        /// the same translated caption.
        /// </summary>
        public static void AddAS61000AreaLayerToChart66KV(XRChart chart, SeriesDataMinMax seriesData)
        {
            //Prohibited Region
            string seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV");
            Series prohibitedRegion = CreateScatterLineSeries(seriesName, Color.Red);

            SeriesPoint seriesPoint = null;
            // The first three points all sit at 0 ms: 120, up to YminMax.Item2, then back to 120.
            // The outline therefore draws the vertical left edge of the region before turning
            // right along 120.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            // The steps at 10 s (120 to 115) and at 1 min (115 to 110) are each made by repeating
            // the X with the new Y.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 115);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 115);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            prohibitedRegion.Points.Add(seriesPoint);
            // The outline's open end runs flat at 110 to XminMax.Item2. Unlike the ITIC outline,
            // this path does not come back along the top.
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 110);
            prohibitedRegion.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion);

            Series prohibitedRegion2 = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // One yValues array is passed to every point of this shade. Before each constructor
            // call, its first entry is set to the lower corner that point describes: 120,
            // YminMax.Item2 and 120 at 0 ms; 120 at 10 s; 115 at 10 s and at 1 min; 110 at 1 min
            // and at XminMax.Item2. The second entry stays at YminMax.Item2 throughout, so the
            // fill reaches the top of the data range.
            double[] yValues = new double[] { 120, seriesData.YminMax.Item2 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = seriesData.YminMax.Item2;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 120;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 115;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 110;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion2);

            //No Damage Region
            Series noDamageRegion = CreateScatterLineSeries(seriesName, Color.Red);

            SeriesPoint seriesPoint2 = null;
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 85);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 85);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(seriesData.XminMax.Item2, 90);
            noDamageRegion.Points.Add(seriesPoint2);

            chart.Series.Add(noDamageRegion);

            Series noDamageRegion2 = CreateRangeAreaSeries(seriesName, Color.Red,TRANSPARENCY);

            // new double[2] starts as {0, 0}, so the first point at 10 s is built with both values
            // at 0. The first entry is then set to 85 and later to 90 before the following calls,
            // while the second entry stays at 0 so the corners pair the limit with the zero line.
            yValues = new double[2];
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            yValues[0] = 85;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            yValues[0] = 90;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            noDamageRegion2.Points.Add(seriesPoint);

            chart.Series.Add(noDamageRegion2);

            //Series for phase to phase
            seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS6100066KV", "AS61000 66 kV");
            // A white dash-dot guide at 150 from 0 s to 10 s that drops to 120 at 10 s, meeting
            // the upper limit's first level. It has a line series only, with no shade.
            Series per1Line = CreateScatterLineSeries(seriesName, Color.White, DashStyle.DashDot);

            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0).TicksTelroLor, 150);
            per1Line.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 150);
            per1Line.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            per1Line.Points.Add(seriesPoint);

            chart.Series.Add(per1Line);
        }

        /// <summary>
        /// Uses the same layout as the 66 kV layer with different limits: the upper limit is 120 up
        /// to 10 s and 113 after, and the lower limit is 90 from 10 s on with no 1 min step. A
        /// white dashed guide is added at the end. The guide has its own translated caption; the
        /// other four series share the first one.
        /// </summary>
        public static void AddAS61000AreaLayerToChartUnder1KV(XRChart chart, SeriesDataMinMax seriesData)
        {
            string seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000LessThan1KV", "AS61000 less than 1 kV");
            Series prohibitedRegion = CreateScatterLineSeries(seriesName, Color.Red);

            SeriesPoint seriesPoint = null;
            // As in the 66 kV layer, three points at 0 ms draw the left edge from 120 up to
            // YminMax.Item2 and back.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            // This variant has a single step, at 10 s from 120 to 113, which then runs flat to
            // XminMax.Item2.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 113);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 113);
            prohibitedRegion.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion);

            Series prohibitedRegion2 = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // The shared array's first entry is set to 120, YminMax.Item2, 120 and then 113 before
            // the matching calls, while the second entry stays at YminMax.Item2.
            double[] yValues = new double[] { 120, seriesData.YminMax.Item2 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = seriesData.YminMax.Item2;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 120;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 113;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion2);

            //NoDamageRegion
            Series noDamageRegion = CreateScatterLineSeries(seriesName, Color.Red);
            // The lower outline rises from the axis at 10 s to 90 and runs flat to XminMax.Item2.
            SeriesPoint seriesPoint2 = null;
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(seriesData.XminMax.Item2, 90);
            noDamageRegion.Points.Add(seriesPoint2);

            chart.Series.Add(noDamageRegion);

            Series noDamageRegion2 = CreateRangeAreaSeries(seriesName,Color.Red, TRANSPARENCY);

            // Shade under the lower limit: at 10 s the corners go from 0 to 90, and they stay at
            // 90 through 1 min to XminMax.Item2, with the second entry left at 0. The 1 min point
            // does not change the level; the outline above has no corner there.
            yValues = new double[2];
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            yValues[0] = 90;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            noDamageRegion2.Points.Add(seriesPoint);

            chart.Series.Add(noDamageRegion2);

            //Series for phase to earth, Vph.n
            seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_PhaseToEarthRegionCaptionUnder1KV", "Phase to earth less than 1 kV");
            // A dashed white guide, unlike the dash-dot one in the 66 kV layer, at 150 up to 10 s
            // that then drops to 120.
            Series per1Line = CreateScatterLineSeries(seriesName, Color.White, DashStyle.Dash);

            var view = per1Line.View;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0).TicksTelroLor, 150);
            per1Line.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 150);
            per1Line.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            per1Line.Points.Add(seriesPoint);

            chart.Series.Add(per1Line);
        }

        /// <summary>
        /// The upper limit is 120 up to 10 s, 110 up to 1 min and 106 after; the lower limit is 90
        /// from 10 s and 94 after 1 min. Besides the two outlines and two red shades, the method
        /// adds a white dashed guide at 180 and two black dashed horizontal lines at 110 and 90
        /// that start at 1 min, seven series in all.
        /// </summary>
        public static void AddAS61000AreaLayerToChart1To22KV(XRChart chart, SeriesDataMinMax seriesData)
        {
            //Prohibited Region
            string seriesName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000", "AS61000 region");
            Series prohibitedRegion = CreateScatterLineSeries(seriesName, Color.Red);

            SeriesPoint seriesPoint = null;
            // Three points at 0 ms draw the vertical left edge, from 120 up to YminMax.Item2 and
            // back to 120, before the limit turns right.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, seriesData.YminMax.Item2);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            prohibitedRegion.Points.Add(seriesPoint);
            // Two steps, each made by repeating the X: at 10 s from 120 to 110, and at 1 min from
            // 110 to 106.
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 110);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 106);
            prohibitedRegion.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 106);
            prohibitedRegion.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion);

            Series prohibitedRegion2 = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // The shared array's first entry follows the outline's corners (120, YminMax.Item2,
            // 120, 110, 106), being set before each call that needs a new level. The second entry
            // stays at YminMax.Item2.
            double[] yValues = new double[] { 120, seriesData.YminMax.Item2 };
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = seriesData.YminMax.Item2;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 120;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(0).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 110;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            yValues[0] = 106;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            prohibitedRegion2.Points.Add(seriesPoint);

            chart.Series.Add(prohibitedRegion2);

            //NoDamageRegion
            Series noDamageRegion = CreateScatterLineSeries(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_PhaseToEarthRegionCaption122", "Phase to earth region"), Color.Red);

            SeriesPoint seriesPoint2 = null;
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 0);
            noDamageRegion.Points.Add(seriesPoint2);
            // The lower limit climbs from the axis at 10 s to 90, steps to 94 at 1 min and runs
            // flat to XminMax.Item2.
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 90);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 94);
            noDamageRegion.Points.Add(seriesPoint2);
            seriesPoint2 = new SeriesPoint(seriesData.XminMax.Item2, 94);
            noDamageRegion.Points.Add(seriesPoint2);

            chart.Series.Add(noDamageRegion);

            Series noDamageRegion2 = CreateRangeAreaSeries(seriesName, Color.Red, TRANSPARENCY);

            // new double[2] starts at {0, 0}. The first entry becomes 90 and later 94, matching
            // the outline's two levels, while the second entry stays 0 to anchor the fill on the
            // axis.
            yValues = new double[2];
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            yValues[0] = 90;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            yValues[0] = 94;
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, yValues);
            noDamageRegion2.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            noDamageRegion2.Points.Add(seriesPoint);

            chart.Series.Add(noDamageRegion2);

            //Series for phase to phase
            Series phase2PhaseLine = CreateScatterLineSeries(seriesName, Color.White, DashStyle.Dash);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(0).TicksTelroLor, 180);
            phase2PhaseLine.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 180);
            phase2PhaseLine.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(10).TicksTelroLor, 120);
            phase2PhaseLine.Points.Add(seriesPoint);
            chart.Series.Add(phase2PhaseLine);


            //110%
            Series metropolitanLine = CreateScatterLineSeries(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000RuralAreas", "AS61000.3.100 Rural areas region"), Color.Black, DashStyle.Dash);

            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 110);
            metropolitanLine.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 110);
            metropolitanLine.Points.Add(seriesPoint);
            chart.Series.Add(metropolitanLine);

            //rural 90%
            Series ruralLine = CreateScatterLineSeries(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventChartTypeAS61000RuralAreas", "AS61000.3.100 Rural areas region"), Color.Black, DashStyle.Dash);

            seriesPoint = new SeriesPoint(PQZTimeSpan.FromMinutes(1).TicksTelroLor, 90);
            ruralLine.Points.Add(seriesPoint);
            seriesPoint = new SeriesPoint(seriesData.XminMax.Item2, 90);
            ruralLine.Points.Add(seriesPoint);
            chart.Series.Add(ruralLine);
        }

        /// <summary>
        /// Draws one orange stepped region chosen by ds.ScatterEventsChartSettings.IEEE1668Type.
        /// The 2012 setting places the steps at 50 ms and 100 ms; any other setting places them at
        /// 200 ms and 500 ms. In both branches the region spans 50 to 100 at the left, narrows to
        /// 70–100 and then 80–100, and ends at 2000 ms, where the outline turns up to 100 and
        /// closes back to XminMax.Item1.
        /// </summary>
        public static void AddIEEE1668AreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData, ScatterEventsChartDataSource ds)
        {
            if (ds.ScatterEventsChartSettings.IEEE1668Type.Value != IEEE1668Type.IEEE1668_2012)
            {
                // 2003 gets its own description. Every other value that is not 2012 is labelled
                // with the 2010 description, not only 2010 itself.
                string subtypeSeriesName = ds.ScatterEventsChartSettings.IEEE1668Type.Value == IEEE1668Type.IEEE1668_2003 ?
                    IEEE1668Type.IEEE1668_2003.Description() : IEEE1668Type.IEEE1668_2010.Description();

                //Prohibited Region
                Series series = CreateScatterLineSeries(subtypeSeriesName);

                SeriesPoint point = null;
                // Closed outline: it runs along 50 from XminMax.Item1 to 200 ms and steps up to 70
                // and then to 80. At 2000 ms it rises to 100, goes back left along 100, and drops
                // to 50 at the start.
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 50);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 70);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 70);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 80);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 80);
                series.Points.Add(point);
                point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                series.Points.Add(point);
                point = new SeriesPoint(seriesData.XminMax.Item1, 100);
                series.Points.Add(point);
                point = new SeriesPoint(seriesData.XminMax.Item1, 50);
                series.Points.Add(point);

                chart.Series.Add(series);

                Series iEC612634_100Area = CreateRangeAreaSeries(subtypeSeriesName, Color.Orange, TRANSPARENCY);

                // Range values are written with the upper value first, 100 over 50. The same array
                // is passed to every point, and its lower entry is set to 70 and then to 80 before
                // the calls that describe those steps. The shade's last corner is 2000 ms, where
                // the outline turns up to 100.
                double[] yValues = new double[] { 100, 50 };
                SeriesPoint seriesPoint = new SeriesPoint(seriesData.XminMax.Item1, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);
                seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);
                yValues[1] = 70;
                seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);
                seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);
                yValues[1] = 80;
                seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);
                seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(seriesPoint);

                chart.Series.Add(iEC612634_100Area);
            }
            else
            {
                //Prohibited Region
                Series iEC612634_50 = CreateScatterLineSeries(IEEE1668Type.IEEE1668_2012.Description());

                // The same closed shape as the other branch, with the steps moved to 50 ms and 100
                // ms and the 2000 ms end unchanged.
                SeriesPoint tu50seriesPoint = null;
                tu50seriesPoint = new SeriesPoint(seriesData.XminMax.Item1, 50);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 50);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, 70);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 70);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, 80);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 80);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, 100);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(seriesData.XminMax.Item1, 100);
                iEC612634_50.Points.Add(tu50seriesPoint);
                tu50seriesPoint = new SeriesPoint(seriesData.XminMax.Item1, 50);
                iEC612634_50.Points.Add(tu50seriesPoint);

                chart.Series.Add(iEC612634_50);

                //Prohibited Region Area
                Series iEC612634_100Area = CreateRangeAreaSeries(IEEE1668Type.IEEE1668_2012.Description(), Color.Orange, TRANSPARENCY);

                // The upper entry stays 100. The lower entry starts at 50 and is set to 70 and
                // then 80 before the points at the 50 ms and 100 ms steps.
                double[] yValues = new double[] { 100, 50 };
                SeriesPoint eutu50Area = new SeriesPoint(seriesData.XminMax.Item1, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);
                eutu50Area = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);
                yValues[1] = 70;
                eutu50Area = new SeriesPoint(PQZTimeSpan.FromMilliseconds(50).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);
                eutu50Area = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);
                yValues[1] = 80;
                eutu50Area = new SeriesPoint(PQZTimeSpan.FromMilliseconds(100).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);
                eutu50Area = new SeriesPoint(PQZTimeSpan.FromMilliseconds(2000).TicksTelroLor, yValues);
                iEC612634_100Area.Points.Add(eutu50Area);

                chart.Series.Add(iEC612634_100Area);
            }
        }

        /// <summary>
        /// Draws a set of labelled blocks that tile the chart: T, X1, X2, Y, S, Z1 and Z2, then
        /// momentary and sustained interruption bands, an under-voltage band and a swell band. Each
        /// block is a closed outline followed by a coloured RangeArea fill of the same extent.
        /// momentaryEndPoint is the X where the momentary band ends and the sustained band begins,
        /// so for the two to sit side by side it has to lie between 3 s and XminMax.Item2.
        /// </summary>
        public static void AddNRSAreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData, PQZTimeSpan momentaryEndPoint)
        {
            //T
            Series seriesT = CreateScatterLineSeries("T");
            // T spans 20–600 ms and 0–40. The five points trace the rectangle and return to the
            // first corner to close it. The caption is the literal "T" and is not translated.
            SeriesPoint seriesTPoint = null;
            seriesTPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            seriesT.Points.Add(seriesTPoint);
            seriesTPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            seriesT.Points.Add(seriesTPoint);
            seriesTPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 40);
            seriesT.Points.Add(seriesTPoint);
            seriesTPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            seriesT.Points.Add(seriesTPoint);
            seriesTPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 0);
            seriesT.Points.Add(seriesTPoint);

            chart.Series.Add(seriesT);

            Series seriesT2 = CreateRangeAreaSeries("T", Color.Aqua, TRANSPARENCY);
            // A rectangle needs only two RangeArea points: both carry 40 over 0, one at each X
            // end.
            double[] yValues = new double[] { 40, 0 };
            SeriesPoint seriesTValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            seriesT2.Points.Add(seriesTValues);
            seriesTValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesT2.Points.Add(seriesTValues);

            chart.Series.Add(seriesT2);

            //X1
            Series seriesX = CreateScatterLineSeries("X1");
            // X1 spans 20–150 ms and 60–70.
            SeriesPoint seriesXPoint = null;
            seriesXPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            seriesX.Points.Add(seriesXPoint);
            seriesXPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 60);
            seriesX.Points.Add(seriesXPoint);
            seriesXPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 70);
            seriesX.Points.Add(seriesXPoint);
            seriesXPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            seriesX.Points.Add(seriesXPoint);
            seriesXPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            seriesX.Points.Add(seriesXPoint);

            chart.Series.Add(seriesX);

            Series seriesX1 = CreateRangeAreaSeries("X1", Color.CadetBlue,TRANSPARENCY);
            // X1 fill: 70 over 60 at 20 ms and at 150 ms.
            yValues = new double[] { 70, 60 };
            SeriesPoint seriesX1Values = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            seriesX1.Points.Add(seriesX1Values);
            seriesX1Values = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, yValues);
            seriesX1.Points.Add(seriesX1Values);

            chart.Series.Add(seriesX1);

            //X2
            Series seriesX1_2 = CreateScatterLineSeries("X2");
            // X2 spans 20–150 ms and 40–60, directly under X1 and sharing its 60 edge. Its lower
            // edge meets T's top at 40.
            SeriesPoint seriesXPoint2 = null;
            seriesXPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            seriesX1_2.Points.Add(seriesXPoint2);
            seriesXPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            seriesX1_2.Points.Add(seriesXPoint2);
            seriesXPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 60);
            seriesX1_2.Points.Add(seriesXPoint2);
            seriesXPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 60);
            seriesX1_2.Points.Add(seriesXPoint2);
            seriesXPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 40);
            seriesX1_2.Points.Add(seriesXPoint2);

            chart.Series.Add(seriesX1_2);

            Series seriesX2 = CreateRangeAreaSeries("X2", Color.Gray,TRANSPARENCY);
            yValues = new double[] { 60, 40 };
            SeriesPoint seriesX2Values = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            seriesX2.Points.Add(seriesX2Values);
            seriesX2Values = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, yValues);
            seriesX2.Points.Add(seriesX2Values);

            chart.Series.Add(seriesX2);

            //Y
            Series seriesY = CreateScatterLineSeries("Y");
            // Y is a stepped block starting at 20 ms. Its lower edge is 70 from 20 to 150 ms, 80
            // up to 600 ms and 85 up to 3 s, under a common top at 90.
            SeriesPoint seriesYPoint = null;
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 70);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 80);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 85);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 90);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 90);
            seriesY.Points.Add(seriesYPoint);
            seriesYPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 70);
            seriesY.Points.Add(seriesYPoint);

            chart.Series.Add(seriesY);

            Series seriesY2 = CreateRangeAreaSeries("Y", Color.Yellow,TRANSPARENCY);
            // The upper value is 90 throughout. The lower entry of the shared array starts at 70
            // and is set to 80 and then 85 before the points for the later steps.
            yValues = new double[] { 90, 70 };
            SeriesPoint seriesyValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);
            seriesyValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);
            yValues[1] = 80;
            seriesyValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);
            seriesyValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);
            yValues[1] = 85;
            seriesyValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);
            seriesyValues = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, yValues);
            seriesY2.Points.Add(seriesyValues);

            chart.Series.Add(seriesY2);

            //S
            Series seriesS = CreateScatterLineSeries("S");
            // S spans 150–600 ms and 40–80. It fills the space to the right of X1 and X2 and under
            // Y's 80 edge, and sits on T's 40 edge.
            SeriesPoint seriesSPoint = null;
            seriesSPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            seriesS.Points.Add(seriesSPoint);
            seriesSPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 40);
            seriesS.Points.Add(seriesSPoint);
            seriesSPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 80);
            seriesS.Points.Add(seriesSPoint);
            seriesSPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 80);
            seriesS.Points.Add(seriesSPoint);
            seriesSPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, 40);
            seriesS.Points.Add(seriesSPoint);

            chart.Series.Add(seriesS);

            Series seriesS2 = CreateRangeAreaSeries("S", Color.Violet,TRANSPARENCY);
            yValues = new double[] { 80, 40 };
            SeriesPoint seriesSValue = new SeriesPoint(PQZTimeSpan.FromMilliseconds(150).TicksTelroLor, yValues);
            seriesS2.Points.Add(seriesSValue);
            seriesSValue = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesS2.Points.Add(seriesSValue);

            chart.Series.Add(seriesS2);

            //Z1
            Series seriesZ = CreateScatterLineSeries("Z1");
            SeriesPoint seriesZPoint = null;
            // Z1 spans 600 ms–3 s and 70–85, directly under Y's 85 step.
            seriesZPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            seriesZ.Points.Add(seriesZPoint);
            seriesZPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 70);
            seriesZ.Points.Add(seriesZPoint);
            seriesZPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            seriesZ.Points.Add(seriesZPoint);
            seriesZPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 85);
            seriesZ.Points.Add(seriesZPoint);
            seriesZPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            seriesZ.Points.Add(seriesZPoint);

            chart.Series.Add(seriesZ);

            Series seriesZ1 = CreateRangeAreaSeries("Z1", Color.Chocolate,TRANSPARENCY);
            yValues = new double[] { 85, 70 };
            SeriesPoint seriesZ1Value = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesZ1.Points.Add(seriesZ1Value);
            seriesZ1Value = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, yValues);
            seriesZ1.Points.Add(seriesZ1Value);

            chart.Series.Add(seriesZ1);

            //Z2
            Series seriesZ2 = CreateScatterLineSeries("Z2");
            SeriesPoint seriesZ2Point = null;
            // Z2 spans 600 ms–3 s and 0–70, directly under Z1, reaching the axis.
            seriesZ2Point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            seriesZ2.Points.Add(seriesZ2Point);
            seriesZ2Point = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            seriesZ2.Points.Add(seriesZ2Point);
            seriesZ2Point = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 70);
            seriesZ2.Points.Add(seriesZ2Point);
            seriesZ2Point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 70);
            seriesZ2.Points.Add(seriesZ2Point);
            seriesZ2Point = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, 0);
            seriesZ2.Points.Add(seriesZ2Point);

            chart.Series.Add(seriesZ2);

            Series seriesZ2_2 = CreateRangeAreaSeries("Z2", Color.DarkBlue,TRANSPARENCY);
            yValues = new double[] { 70, 0 };
            SeriesPoint seriesZPoint2 = new SeriesPoint(PQZTimeSpan.FromMilliseconds(600).TicksTelroLor, yValues);
            seriesZ2_2.Points.Add(seriesZPoint2);
            seriesZPoint2 = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, yValues);
            seriesZ2_2.Points.Add(seriesZPoint2);

            chart.Series.Add(seriesZ2_2);

            //Momentary interruptions
            string momentaryName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_MomentaryInterruptionsCaption", "Momentary Interruptions");
            // The momentary band runs from 3 s to momentaryEndPoint at 0–10 and takes its right
            // edge from momentaryEndPoint.TicksTelroLor rather than from seriesData.
            Series mRegion = CreateScatterLineSeries(momentaryName);

            SeriesPoint mPoint = null;
            mPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            mRegion.Points.Add(mPoint);
            mPoint = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            mRegion.Points.Add(mPoint);
            mPoint = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            mRegion.Points.Add(mPoint);
            mPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            mRegion.Points.Add(mPoint);
            mPoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 0);
            mRegion.Points.Add(mPoint);

            chart.Series.Add(mRegion);

            // This repeats the earlier lookup, so the fill has the same caption as the outline.
            momentaryName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_MomentaryInterruptionsCaption", "Momentary Interruptions");
            Series mRegion2 = CreateRangeAreaSeries(momentaryName, Color.Purple,TRANSPARENCY);

            yValues = new double[] { 10, 0 };
            SeriesPoint mValues = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, yValues);
            mRegion2.Points.Add(mValues);
            mValues = new SeriesPoint(momentaryEndPoint.TicksTelroLor, yValues);
            mRegion2.Points.Add(mValues);

            chart.Series.Add(mRegion2);

            //Sustained Interruptions
            string sustainedName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SustainedInterruptionsCaption", "Sustained Interruptions");
            // The sustained band continues at the same 0–10 height from momentaryEndPoint to
            // XminMax.Item2, so the two bands share the momentaryEndPoint edge.
            Series sRegion = CreateScatterLineSeries(sustainedName);

            SeriesPoint sPoint = null;
            sPoint = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            sRegion.Points.Add(sPoint);
            sPoint = new SeriesPoint(seriesData.XminMax.Item2, 0);
            sRegion.Points.Add(sPoint);
            sPoint = new SeriesPoint(seriesData.XminMax.Item2, 10);
            sRegion.Points.Add(sPoint);
            sPoint = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 10);
            sRegion.Points.Add(sPoint);
            sPoint = new SeriesPoint(momentaryEndPoint.TicksTelroLor, 0);
            sRegion.Points.Add(sPoint);


            chart.Series.Add(sRegion);

            Series sRegion2 = CreateRangeAreaSeries(sustainedName, Color.Lime,TRANSPARENCY);

            // 10 over 0 at both ends: from momentaryEndPoint to XminMax.Item2.
            yValues = new double[] { 10, 0 };
            SeriesPoint sValues = new SeriesPoint(momentaryEndPoint.TicksTelroLor, yValues);
            sRegion2.Points.Add(sValues);
            sValues = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            sRegion2.Points.Add(sValues);


            chart.Series.Add(sRegion2);

            //UnderVoltage
            string underVoltageName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_UnderVoltageCaption", "Under Voltage");
            // The under-voltage band spans from 3 s to XminMax.Item2 at 10–85. It sits on top of
            // the momentary and sustained bands and meets Z1 and Z2 at 3 s.
            Series underVoltageRegion = CreateScatterLineSeries(underVoltageName);

            SeriesPoint underVoltagePoint = null;
            underVoltagePoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            underVoltageRegion.Points.Add(underVoltagePoint);
            underVoltagePoint = new SeriesPoint(seriesData.XminMax.Item2, 10);
            underVoltageRegion.Points.Add(underVoltagePoint);
            underVoltagePoint = new SeriesPoint(seriesData.XminMax.Item2, 85);
            underVoltageRegion.Points.Add(underVoltagePoint);
            underVoltagePoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 85);
            underVoltageRegion.Points.Add(underVoltagePoint);
            underVoltagePoint = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, 10);
            underVoltageRegion.Points.Add(underVoltagePoint);


            chart.Series.Add(underVoltageRegion);

            Series underVoltageRegion2 = CreateRangeAreaSeries(underVoltageName, Color.GreenYellow,TRANSPARENCY);

            yValues = new double[] { 85, 10 };
            SeriesPoint underVoltageValues = new SeriesPoint(PQZTimeSpan.FromSeconds(3).TicksTelroLor, yValues);
            underVoltageRegion2.Points.Add(underVoltageValues);
            underVoltageValues = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            underVoltageRegion2.Points.Add(underVoltageValues);

            chart.Series.Add(underVoltageRegion2);

            //Swells
            string swellName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterEventsChart_SwellsCaption", "Swells");
            // The swell band runs from 20 ms to XminMax.Item2 and from 110 up to YminMax.Item2. If
            // YminMax.Item2 is 110 or less, the band has zero height or its top lies below its
            // bottom.
            Series swellRegion = CreateScatterLineSeries(swellName);

            SeriesPoint swellPoint = null;
            swellPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 110);
            swellRegion.Points.Add(swellPoint);
            swellPoint = new SeriesPoint(seriesData.XminMax.Item2, 110);
            swellRegion.Points.Add(swellPoint);
            swellPoint = new SeriesPoint(seriesData.XminMax.Item2, seriesData.YminMax.Item2);
            swellRegion.Points.Add(swellPoint);
            swellPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, seriesData.YminMax.Item2);
            swellRegion.Points.Add(swellPoint);
            swellPoint = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, 110);
            swellRegion.Points.Add(swellPoint);

            chart.Series.Add(swellRegion);

            Series swellRegion2 = CreateRangeAreaSeries(swellName, Color.Red,TRANSPARENCY);

            // The upper value comes from the data range and the lower value is fixed at 110, the
            // same at both X ends.
            yValues = new double[] { seriesData.YminMax.Item2, 110 };
            SeriesPoint swellValues = new SeriesPoint(PQZTimeSpan.FromMilliseconds(20).TicksTelroLor, yValues);
            swellRegion2.Points.Add(swellValues);
            swellValues = new SeriesPoint(seriesData.XminMax.Item2, yValues);
            swellRegion2.Points.Add(swellValues);
            chart.Series.Add(swellRegion2);
        }

        /// <summary>
        /// Draws a blue stepped boundary with a shaded region on each side of it: a green fill
        /// above the boundary up to 100 and a red fill below it down to 0. Both fills end at 1000
        /// ms, while the outline continues flat at 80 out to XminMax.Item2. The outline caption
        /// comes from the enum description; the two fills use translated captions.
        /// </summary>
        public static void AddSEMI_F47_0706AreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData)
        {
            //F47_0706
            //Unaffected region
            Series f47_0706RegionUnaffected = CreateScatterLineSeries(ScatterEventChartTypeEnum.F47_0706.Description(), Color.Blue);

            SeriesPoint f47_0706PointUnaffected = null;
            // Boundary path: 50 from XminMax.Item1 to 200 ms, 70 up to 500 ms, and 80 after that.
            // It is an open line and does not close.
            f47_0706PointUnaffected = new SeriesPoint(seriesData.XminMax.Item1, 50);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);
            f47_0706PointUnaffected = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 50);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);
            f47_0706PointUnaffected = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, 70);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);
            f47_0706PointUnaffected = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 70);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);
            f47_0706PointUnaffected = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, 80);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);
            f47_0706PointUnaffected = new SeriesPoint(seriesData.XminMax.Item2, 80);
            f47_0706RegionUnaffected.Points.Add(f47_0706PointUnaffected);

            chart.Series.Add(f47_0706RegionUnaffected);

            Series f47_0706RegionUnaffectedArea = CreateRangeAreaSeries(TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventChartType_F47_0706_UnaffectedRegionCaption", "Unaffected region"),
                Color.Green, TRANSPARENCY);

            // Green fill: the upper entry stays at 100, and the lower entry is set to 50, 70 and
            // then 80 ahead of the points for each step, ending at 1000 ms.
            double[] yValues = new double[] { 100, 50 };
            SeriesPoint f47_0706PointUnaffectedArea = new SeriesPoint(seriesData.XminMax.Item1, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);
            f47_0706PointUnaffectedArea = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);
            yValues[1] = 70;
            f47_0706PointUnaffectedArea = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);
            f47_0706PointUnaffectedArea = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);
            yValues[1] = 80;
            f47_0706PointUnaffectedArea = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);
            f47_0706PointUnaffectedArea = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, yValues);
            f47_0706RegionUnaffectedArea.Points.Add(f47_0706PointUnaffectedArea);

            chart.Series.Add(f47_0706RegionUnaffectedArea);

            //Misoperation region
            Series f47_0706RegionMisoperation = CreateRangeAreaSeries(TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventChartType_F47_0706_MisoperationRegionCaption", "Misoperation region"),
                Color.Red, TRANSPARENCY);

            // Red fill: here the first entry is the one that steps (50, 70, 80) and the second
            // entry stays at 0, so the fill lies under the boundary. It meets the green fill along
            // the same corners.
            yValues = new double[] { 50, 0 };
            SeriesPoint f47_0706PointMisoperation = new SeriesPoint(seriesData.XminMax.Item1, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);
            f47_0706PointMisoperation = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);
            yValues[0] = 70;
            f47_0706PointMisoperation = new SeriesPoint(PQZTimeSpan.FromMilliseconds(200).TicksTelroLor, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);
            f47_0706PointMisoperation = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);
            yValues[0] = 80;
            f47_0706PointMisoperation = new SeriesPoint(PQZTimeSpan.FromMilliseconds(500).TicksTelroLor, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);
            f47_0706PointMisoperation = new SeriesPoint(PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor, yValues);
            f47_0706RegionMisoperation.Points.Add(f47_0706PointMisoperation);

            chart.Series.Add(f47_0706RegionMisoperation);
        }

        /// <summary>
        /// Creates an empty RangeArea series that shades between the two values of each point. The
        /// series is hidden from the legend, tooltips, crosshair and labels, so it adds only colour
        /// behind the chart's other series. The caller adds the points and then adds the series to
        /// the chart.
        /// </summary>
        private static Series CreateRangeAreaSeries(string seriesName, Color color, double trancparency)
        {
            var areaSeries = new Series(seriesName, ViewType.RangeArea);
            // An empty crosshair pattern, together with CrosshairEnabled set to False below,
            // leaves no crosshair text for the shaded area.
            areaSeries.CrosshairLabelPattern = "";
            // A numerical argument scale places the TicksTelroLor X values by size instead of
            // treating them as categories, so the fill corners line up with the outline series.
            areaSeries.ArgumentScaleType = ScaleType.Numerical;
            areaSeries.ShowInLegend = false;
            areaSeries.ToolTipEnabled = DefaultBoolean.False;
            areaSeries.CrosshairEnabled = DefaultBoolean.False;

            areaSeries.LabelsVisibility = DefaultBoolean.False;
            // The cast holds because the series was created with ViewType.RangeArea. Markers on
            // both edges are turned off so only the filled band is drawn.
            RangeAreaSeriesView view = areaSeries.View as RangeAreaSeriesView;
            view.Marker1Visibility = DefaultBoolean.False;
            view.Marker2Visibility = DefaultBoolean.False;
            view.Color = color;
            byte trancparencyValue = 0;
            // Transparency arrives as a double, but the view takes a byte, so the value is turned
            // into text and parsed back. For example, 200.0 gives "200" and then 200. A value with
            // a fraction or outside 0–255 fails TryParse, which leaves trancparencyValue at 0.
            Byte.TryParse(trancparency.ToString(), out trancparencyValue);
            view.Transparency = trancparencyValue;
            return areaSeries;
        }

    }
}
