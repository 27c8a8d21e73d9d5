/*
 * Builds the parts of the "Voltage dips, swells and interruptions" scatter chart for the generic
 * event section, on top of EventParamReportBase. BuildEventsPoints turns each event into a point,
 * with duration in milliseconds on X and deviation on Y, and tracks the largest of each. The
 * border methods add fixed or maximum-based polylines to the series they receive. AddChartText
 * places translated region labels as annotations on hidden points, and UpdateAxisAppearence sets
 * up a logarithmic millisecond X axis with percent labels. All of these helpers use the same
 * units, so 3000 means 3000 ms and 90 means 90 %. None of them creates or clears a series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using FENROBEX.CommonReport;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using TelroLor;
using DevExpress.XtraReports.UI;
using static FENROBEX.CommonReport.CustomStyles;

namespace FENROBEX.Tasks.ExportGenericTask
{
    public class GenericEventParamReport : EventParamReportBase
    {
        /// <summary>
        /// Designer-style container, released in Dispose when it is not null.
        /// </summary>
        private IContainer components = null;
        public GenericEventParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
            : base(styleContainer, sideMargin)
        { }
        /// <summary>
        /// Adds the dip borders as one ordered run of points; each new double[1] holds 0, which
        /// takes the line down to the X axis. Traced: (20,0) up to (20,90), across to (3000,90),
        /// back to (20,90), down to (20,40), then a staircase through (150,40), (150,80), (600,80)
        /// and (600,85) to (3000,85). Later points revisit earlier coordinates such as (600,80) and
        /// (150,40). When drawn as one connected line, this lets the line retrace segments already
        /// drawn to reach the next boundary, so the order of the calls is part of the drawing.
        /// </summary>
        private static void AddDipBorder(Series seriesDipBorder)
        {
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[1]));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 85 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 85 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[1]));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[1]));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 60 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 60 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 70 }));
        }

        /// <summary>
        /// Draws a vertical segment at 20 ms from the largest deviation to 110 %, then a horizontal
        /// one at 110 % out to the longest duration plus 200 ms, so the border runs past the
        /// rightmost event. For example, a deviation of 118 and a duration of 1500 give (20,118),
        /// (20,110), (1700,110). The parameter is a copy, so the +200 does not reach the caller.
        /// The cast throws InvalidCastException if the view is not a LineSeriesView.
        /// </summary>
        private static void AddOverVoltageBorder(float maxDeviation, float maxDurationInMillSecond, Series seriesOverVoltageBorder)
        {
            maxDurationInMillSecond = maxDurationInMillSecond + 200;

            seriesOverVoltageBorder.ArgumentScaleType = ScaleType.Numerical;
            seriesOverVoltageBorder.LabelsVisibility = DefaultBoolean.False;
            ((LineSeriesView)seriesOverVoltageBorder.View).MarkerVisibility = DefaultBoolean.False;
            seriesOverVoltageBorder.ArgumentScaleType = ScaleType.Numerical;
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(20, new double[] { maxDeviation }));
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(20, new double[] { 110 }));
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 110 }));
        }

        /// <summary>
        /// Draws the interruption borders at 10 %. The line goes up at 3000 ms from 0 to 10, along
        /// to the short-interruption limit plus 200 ms, down to 0 and back up, and then along to
        /// maxDurationInMillSecond. It then returns to 3000, rises to 85 % and ends at
        /// (maxDurationInMillSecond, 85). With a 60000 ms limit, the drop sits at 60200. Only the
        /// short-interruption limit gets the offset; maxDurationInMillSecond is used as given.
        /// </summary>
        private static void AddInterruptionBorder(float maxDurationInMillSecond, float shortInterruptionMaxDuration, Series seriesInterruptionBorder)
        {
            shortInterruptionMaxDuration = shortInterruptionMaxDuration + 200;

            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[1]));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[1]));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 85 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 85 }));
        }

        /// <summary>
        /// Creates a new title on each call: fixed English text in Tahoma 14 bold, centred, docked
        /// at the top, and wrapped onto at most two lines.
        /// </summary>
        private ChartTitle ChartTitleStyle()
        {

            ChartTitle chartTitle = new ChartTitle();
            chartTitle.Text = "Voltage dips, swells and interruptions scatter-plot";
            chartTitle.WordWrap = true;
            chartTitle.MaxLineCount = 2;
            chartTitle.Alignment = StringAlignment.Center;
            chartTitle.Dock = ChartTitleDockStyle.Top;
            chartTitle.Antialiasing = true;
            chartTitle.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            chartTitle.TextColor = Color.Black;
            chartTitle.Indent = 10;
            return chartTitle;
        }

        /// <summary>
        /// Places labels at fixed chart coordinates (X in milliseconds, Y in percent) by adding
        /// annotated points to seriesText. The short region tags are not translated. Each of the
        /// four longer labels is looked up with a suffix appended to preTranslationStr, and
        /// TranslateOrSetDefault falls back to the English default given.
        /// </summary>
        private static void AddChartText(Series seriesText, float shortInterruptionMaxDuration, string preTranslationStr, BaseReportTask baseReport)
        {

            AddTextPointAnnotation(40, 20, "T", seriesText);
            AddTextPointAnnotation(25, 48, "X2", seriesText);
            AddTextPointAnnotation(25, 65, "X1", seriesText);
            AddTextPointAnnotation(80, 75, "Y", seriesText);
            AddTextPointAnnotation(170, 57, "S", seriesText);
            AddTextPointAnnotation(800, 35, "Z2", seriesText);
            AddTextPointAnnotation(800, 75, "Z1", seriesText);

            string labelStringSwell = baseReport.TranslateOrSetDefault(preTranslationStr + "_Swell", "Swell");
            string labelStringUnderVoltageFast = baseReport.TranslateOrSetDefault(preTranslationStr + "_UnderVoltage", "Under Voltage");
            string labelStringInterruptionSustain = baseReport.TranslateOrSetDefault(preTranslationStr + "_Sustained_Interruptions", "Sustained Interruptions");
            string labelStringInterruptionMomentary = baseReport.TranslateOrSetDefault(preTranslationStr + "_Momentary_Interruptions", "Momentary Interruptions");

            AddTextPointAnnotation(16000, 5, labelStringInterruptionMomentary, seriesText);
            // This is an exact float comparison. A limit of exactly 60000 puts the full label at
            // 200000 ms. Any other limit puts only the text before the first space further right,
            // at 392000, for example "Sustained" from the default; a translation without spaces is
            // used whole.
            if (shortInterruptionMaxDuration == 60000)
            {
                AddTextPointAnnotation(200000, 5, labelStringInterruptionSustain, seriesText);
            }
            else
            {
                string nameLableStringInterruptionSustain = labelStringInterruptionSustain.Split(' ')[0];
                AddTextPointAnnotation(392000, 5, nameLableStringInterruptionSustain, seriesText);
            }
            AddTextPointAnnotation(16000, 44, labelStringUnderVoltageFast, seriesText);
            AddTextPointAnnotation(6000, 135, labelStringSwell, seriesText);

        }

        /// <summary>
        /// Each label is a series point whose annotation carries the text. A zero connector length
        /// and a transparent border and background make the text sit on the point with no box
        /// around it; UpdateSeriesTextView hides the point itself.
        /// </summary>
        private static void AddTextPointAnnotation(int posX, int posY, string text, Series seriesText)
        {
            SeriesPoint pointText;
            TextAnnotation annotation;
            pointText = new SeriesPoint(posX, new double[] { posY });
            annotation = pointText.Annotations.AddTextAnnotation();
            annotation.Text = text;
            annotation.ShapePosition.ConnectorLength = 0;
            annotation.Border.Color = Color.Transparent;
            annotation.BackColor = Color.Transparent;
            seriesText.Points.Add(pointText);
        }

        /// <summary>
        /// Walks every event of every rule summary and adds one point per event at (duration in ms
        /// from PQZTimeSpan.TotalMilliseconds, deviation). The two ref values are running maxima
        /// seeded by the caller; they are only ever raised, and are narrowed from double to float.
        /// Empty lists add no points and leave the maxima unchanged. Example: seeds of 0 with
        /// events (50 ms, 80) and (2000 ms, 120) end with maxDeviation 120 and
        /// maxDurationInMillSecond 2000.
        /// </summary>
        private static void BuildEventsPoints(ComplianceEventParamSummary eventPrmSummary, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (EventBaseSummary eventBaseSummary in eventPrmSummary.EventRulesSummaryList)
            {
                foreach (EventsData eventData in eventBaseSummary.EventDataList)
                {

                    var deviation = eventData.Deviation;
                    PQZTimeSpan duration = new PQZTimeSpan(eventData.Duration);
                    double durationInMillSecond = duration.TotalMilliseconds;
                    SeriesPoint seriesPoint;
                    seriesPoint = new SeriesPoint(durationInMillSecond, new double[] { deviation });
                    seriesEvents.Points.Add(seriesPoint);
                    if (maxDeviation < deviation)
                    {
                        maxDeviation = (float)deviation;
                    }

                    if (maxDurationInMillSecond < durationInMillSecond)
                    {
                        maxDurationInMillSecond = (float)durationInMillSecond;
                    }
                }
            }
        }

        public void RemoveSeriesLable(Series series)
        {
            series.LabelsVisibility = DefaultBoolean.False;
        }

        public void RemoveSeriesLegend(Series series)
        {
            series.ShowInLegend = false;
        }
        /// <summary>
        /// Throws InvalidCastException when the series view is not a LineSeriesView.
        /// </summary>
        public void RemoveSeriesMarker(Series series)
        {
            ((LineSeriesView)series.View).MarkerVisibility = DefaultBoolean.False;
        }
        /// <summary>
        /// Hides the label-carrier points with a transparent colour and a size-1 circle marker, so
        /// only their annotations show. The cast requires a PointSeriesView or a subtype of it.
        /// </summary>
        private static void UpdateSeriesTextView(Series seriesText)
        {
            PointSeriesView seriesTextView;
            seriesTextView = (PointSeriesView)seriesText.View;
            seriesTextView.Color = Color.Transparent;
            seriesTextView.PointMarkerOptions.Kind = MarkerKind.Circle;
            seriesTextView.PointMarkerOptions.Size = 1;
        }

        /// <summary>
        /// A logarithmic X axis lets durations from tens of milliseconds up to minutes share one
        /// chart, and the Y labels get a % suffix.
        /// </summary>
        private static void UpdateAxisAppearence(XYDiagram diagram)
        {
            diagram.AxisX.Logarithmic = true;
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("20ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("0.1s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("0.2s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("30s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10m"));
            // Axis values are assigned by index, so they must stay in the same order as the Add
            // calls above. X is in milliseconds: for example, "1m" at index 10 maps to 60000 and
            // "3s" at index 6 maps to 3000.
            diagram.AxisX.CustomLabels[0].AxisValue = 0;
            diagram.AxisX.CustomLabels[1].AxisValue = 20;
            diagram.AxisX.CustomLabels[2].AxisValue = 100;
            diagram.AxisX.CustomLabels[3].AxisValue = 200;
            diagram.AxisX.CustomLabels[4].AxisValue = 1000;
            diagram.AxisX.CustomLabels[5].AxisValue = 2000;
            diagram.AxisX.CustomLabels[6].AxisValue = 3000;
            diagram.AxisX.CustomLabels[7].AxisValue = 5000;
            diagram.AxisX.CustomLabels[8].AxisValue = 10000;
            diagram.AxisX.CustomLabels[9].AxisValue = 30000;
            diagram.AxisX.CustomLabels[10].AxisValue = 60000;
            diagram.AxisX.CustomLabels[11].AxisValue = 180000;
            diagram.AxisX.CustomLabels[12].AxisValue = 300000;
            diagram.AxisX.CustomLabels[13].AxisValue = 600000;

        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the container only on an explicit dispose, then always lets the base
            // release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
