// Stand-in for the DevExpress 19.1 chart core (DevExpress.XtraCharts.Native.Chart): no registry serves DevExpress
// and Mono has none, and a chart renderer is not rebuilt. The chart keeps its series, diagram, titles, legend and
// annotations, and draws them plainly with System.Drawing: titles on top, the legend below or beside, axes with
// their labels and constant lines, and each series as lines, markers, bars, areas or pie slices.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>The settings new series of a bound chart take.</summary>
    public class SeriesTemplate : Series
    {
    }
}

namespace DevExpress.XtraCharts.Native
{
    /// <summary>A chart: its series and everything drawn around them.</summary>
    public class Chart
    {
        static readonly Color[] DefaultPalette =
        {
            Color.FromArgb(91, 155, 213), Color.FromArgb(237, 125, 49), Color.FromArgb(165, 165, 165), Color.FromArgb(255, 192, 0),
            Color.FromArgb(68, 114, 196), Color.FromArgb(112, 173, 71), Color.FromArgb(37, 94, 145), Color.FromArgb(158, 72, 14),
            Color.FromArgb(99, 99, 99), Color.FromArgb(153, 115, 0), Color.FromArgb(38, 68, 120), Color.FromArgb(67, 104, 43)
        };

        static readonly Color[] PastelPalette =
        {
            Color.FromArgb(155, 187, 89), Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70),
            Color.FromArgb(192, 80, 77), Color.FromArgb(79, 129, 189), Color.FromArgb(195, 214, 155), Color.FromArgb(178, 161, 199),
            Color.FromArgb(147, 205, 221), Color.FromArgb(250, 192, 144)
        };

        Diagram diagram;

        public SeriesCollection Series { get; } = new SeriesCollection();
        public SeriesTemplate SeriesTemplate { get; } = new SeriesTemplate();
        public Legend Legend { get; } = new Legend();
        public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
        public AnnotationRepository AnnotationRepository { get; } = new AnnotationRepository();
        public string PaletteName { get; set; } = "Default";
        public object DataSource { get; set; }

        /// <summary>The diagram: set by the code, or made to fit the first series (pie, polar or XY).</summary>
        public Diagram Diagram
        {
            get
            {
                SeriesViewBase first = Series.Count > 0 ? Series[0].View : null;
                if (diagram == null || first is PieSeriesView && !(diagram is SimpleDiagram) || first is ScatterPolarLineSeriesView && !(diagram is PolarDiagram))
                    diagram = first is PieSeriesView ? new SimpleDiagram() : first is ScatterPolarLineSeriesView ? (Diagram)new PolarDiagram() : diagram as XYDiagram ?? new XYDiagram();
                return diagram;
            }
            set { diagram = value; }
        }

        Color[] Palette { get { return PaletteName != null && PaletteName.StartsWith("Pastel", StringComparison.OrdinalIgnoreCase) ? PastelPalette : DefaultPalette; } }

        public PaletteEntry[] GetPaletteEntries(int count)
        {
            Color[] palette = Palette;
            var entries = new PaletteEntry[Math.Max(count, palette.Length)];
            for (int i = 0; i < entries.Length; i++)
            {
                Color c = palette[i % palette.Length];
                entries[i] = new PaletteEntry(c);
            }
            return entries;
        }

        Color SeriesColor(Series s)
        {
            if (!s.View.Color.IsEmpty) return s.View.Color;
            return Palette[Math.Max(0, Series.IndexOf(s)) % Palette.Length];
        }

        /// <summary>The chart as a bitmap of the given size in pixels, drawn scale times finer.</summary>
        public Bitmap ToImage(int width, int height, float scale)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            var bitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(width * scale)), Math.Max(1, (int)Math.Ceiling(height * scale)));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.ScaleTransform(scale, scale);
                Draw(g, new Rectangle(0, 0, width, height));
            }
            return bitmap;
        }

        /// <summary>Draws the chart into a rectangle of a graphics.</summary>
        void Draw(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.FillRectangle(Brushes.White, bounds);
            RectangleF area = new RectangleF(bounds.X + 4, bounds.Y + 4, bounds.Width - 8, bounds.Height - 8);

            foreach (ChartTitle title in Titles.Where(t => t.Visible && !string.IsNullOrEmpty(t.Text)))
            {
                Font font = title.Font ?? new Font("Tahoma", 12f);
                SizeF size = g.MeasureString(title.Text, font, (int)area.Width);
                var format = new StringFormat { Alignment = title.Alignment };
                using (var brush = new SolidBrush(title.TextColor.IsEmpty ? Color.Black : title.TextColor))
                    g.DrawString(title.Text, font, brush, new RectangleF(area.X, area.Y, area.Width, size.Height), format);
                area.Y += size.Height + 2;
                area.Height -= size.Height + 2;
            }

            var shown = Series.Where(s => s.Visible).ToList();
            area = DrawLegend(g, area, shown);
            if (area.Width < 10 || area.Height < 10) return;

            Diagram d = Diagram;
            if (d is SimpleDiagram) DrawPie(g, area, shown.FirstOrDefault());
            else if (d is PolarDiagram) DrawPolar(g, area, shown);
            else DrawXY(g, area, (XYDiagram)d, shown);
        }

        #region Legend

        RectangleF DrawLegend(Graphics g, RectangleF area, List<Series> shown)
        {
            if (Legend.Visibility == DefaultBoolean.False) return area;
            var items = new List<KeyValuePair<string, Color>>();
            if (Diagram is SimpleDiagram && shown.Count > 0)
            {
                var entries = GetPaletteEntries(shown[0].EffectivePoints.Count);
                int i = 0;
                foreach (SeriesPoint p in shown[0].EffectivePoints)
                    items.Add(new KeyValuePair<string, Color>(Convert.ToString(p.Argument, CultureInfo.CurrentCulture), p.Color.IsEmpty ? entries[i++ % entries.Length].Color : p.Color));
            }
            else
            {
                foreach (Series s in shown.Where(s => s.ShowInLegend && !string.IsNullOrEmpty(s.Name)))
                    items.Add(new KeyValuePair<string, Color>(s.Name, SeriesColor(s)));
                if (Diagram is XYDiagram xy)
                    foreach (ConstantLine line in xy.AxisY.ConstantLines.Concat(xy.AxisX.ConstantLines).Where(l => l.ShowInLegend))
                        items.Add(new KeyValuePair<string, Color>(line.LegendText ?? line.Title.Text, line.Color.IsEmpty ? Color.Black : line.Color));
            }
            if (items.Count == 0) return area;

            Font font = Legend.Font ?? new Font("Tahoma", 8.25f);
            float rowHeight = font.GetHeight(g) + 4, marker = font.GetHeight(g) * 0.8f;
            var textBrush = new SolidBrush(Legend.TextColor.IsEmpty ? Color.Black : Legend.TextColor);
            bool bottom = Legend.AlignmentVertical == LegendAlignmentVertical.BottomOutside || Legend.AlignmentHorizontal != LegendAlignmentHorizontal.RightOutside;
            if (bottom)
            {
                // Items flow left to right in rows under the diagram.
                var rows = new List<List<KeyValuePair<string, Color>>> { new List<KeyValuePair<string, Color>>() };
                float x = 0;
                foreach (var item in items)
                {
                    float w = marker + 4 + g.MeasureString(item.Key, font).Width + 10;
                    if (x + w > area.Width && rows[rows.Count - 1].Count > 0) { rows.Add(new List<KeyValuePair<string, Color>>()); x = 0; }
                    rows[rows.Count - 1].Add(item);
                    x += w;
                }
                float top = area.Bottom - rows.Count * rowHeight;
                foreach (var row in rows)
                {
                    float left = area.X;
                    foreach (var item in row)
                    {
                        using (var b = new SolidBrush(item.Value)) g.FillRectangle(b, left, top + (rowHeight - marker) / 2, marker, marker);
                        g.DrawString(item.Key, font, textBrush, left + marker + 4, top + 2);
                        left += marker + 4 + g.MeasureString(item.Key, font).Width + 10;
                    }
                    top += rowHeight;
                }
                area.Height -= rows.Count * rowHeight + 4;
            }
            else
            {
                float width = Math.Min(area.Width / 3, items.Max(i => g.MeasureString(i.Key, font).Width) + marker + 8);
                float left = area.Right - width, top = area.Y;
                foreach (var item in items)
                {
                    using (var b = new SolidBrush(item.Value)) g.FillRectangle(b, left, top + (rowHeight - marker) / 2, marker, marker);
                    g.DrawString(item.Key, font, textBrush, new RectangleF(left + marker + 4, top + 2, width - marker - 4, rowHeight));
                    top += rowHeight;
                }
                area.Width -= width + 4;
            }
            textBrush.Dispose();
            return area;
        }

        #endregion

        #region XY diagram

        /// <summary>Maps argument values to numbers: dates by their OLE date, texts by their order of first appearance.</summary>
        class ArgumentMap
        {
            public readonly List<string> Qualitative = new List<string>();
            public bool IsDate;

            public double Of(SeriesPoint p)
            {
                object a = p.Argument;
                if (a is DateTime dt) { IsDate = true; return dt.ToOADate(); }
                if (a is string s)
                {
                    double parsed;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed)) return parsed;
                    int index = Qualitative.IndexOf(s);
                    if (index < 0) { Qualitative.Add(s); index = Qualitative.Count - 1; }
                    return index;
                }
                if (a == null) return double.NaN;
                try { return Convert.ToDouble(a, CultureInfo.InvariantCulture); }
                catch (Exception) { return double.NaN; }
            }
        }

        static double? AsNumber(object value)
        {
            if (value == null) return null;
            if (value is DateTime dt) return dt.ToOADate();
            try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return null; }
        }

        /// <summary>A numeric scale of an axis over a pixel span.</summary>
        class Scale
        {
            public double Min, Max;
            public bool Log, IsDate;
            public float From, To;

            double T(double v) { return Log ? Math.Log10(Math.Max(v, 1e-12)) : v; }
            public float Map(double v)
            {
                double k = (T(v) - T(Min)) / (T(Max) - T(Min));
                return (float)(From + k * (To - From));
            }

            /// <summary>Grid values: powers of ten on a logarithmic axis, else about six round steps.</summary>
            public List<double> Ticks()
            {
                var ticks = new List<double>();
                if (Log)
                {
                    for (double v = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(Min, 1e-12)))); v <= Max * 1.0001; v *= 10) if (v >= Min * 0.9999) ticks.Add(v);
                    return ticks;
                }
                double raw = (Max - Min) / 6, mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
                double step = raw / mag < 1.5 ? mag : raw / mag < 3 ? 2 * mag : raw / mag < 7 ? 5 * mag : 10 * mag;
                if (IsDate)
                {
                    // Dates step by whole seconds, minutes, hours or days (OLE dates count days).
                    double[] days = { 1 / 86400.0, 10 / 86400.0, 1 / 1440.0, 5 / 1440.0, 15 / 1440.0, 30 / 1440.0, 1 / 24.0, 2 / 24.0, 3 / 24.0, 6 / 24.0, 12 / 24.0, 1, 2, 7, 14, 30, 91, 365 };
                    step = days.FirstOrDefault(d => d >= raw);
                    if (step == 0) step = Math.Ceiling(raw / 365) * 365;
                }
                for (double v = Math.Ceiling(Min / step) * step; v <= Max + step * 1e-6; v += step) ticks.Add(Math.Abs(v) < step * 1e-9 ? 0 : v);
                return ticks;
            }
        }

        static Scale MakeScale(AxisBase axis, IEnumerable<double> data, bool isArgument, bool hasBars)
        {
            List<double> values = data.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
            double? min = AsNumber(axis.VisualRange.MinValue) ?? AsNumber(axis.WholeRange.MinValue);
            double? max = AsNumber(axis.VisualRange.MaxValue) ?? AsNumber(axis.WholeRange.MaxValue);
            double lo = min ?? (values.Count > 0 ? values.Min() : 0), hi = max ?? (values.Count > 0 ? values.Max() : 1);
            if (!isArgument && min == null && !axis.Logarithmic && lo > 0 && hasBars) lo = 0;
            if (hi <= lo) { hi = lo + 1; lo -= isArgument ? 0 : 1; }
            double side = double.IsNaN(axis.VisualRange.SideMarginsValue) ? axis.WholeRange.SideMarginsValue : axis.VisualRange.SideMarginsValue;
            if (double.IsNaN(side) && (!axis.VisualRange.AutoSideMargins || !axis.WholeRange.AutoSideMargins)) side = 0;
            if (double.IsNaN(side)) side = isArgument ? (hasBars ? SmallestStep(values) / 2 : 0) : (min == null && max == null ? (hi - lo) * 0.05 : 0);
            if (min == null) lo -= side;
            if (max == null) hi += side;
            if (axis.Logarithmic && lo <= 0) lo = values.Where(v => v > 0).DefaultIfEmpty(1).Min();
            return new Scale { Min = lo, Max = hi, Log = axis.Logarithmic };
        }

        /// <summary>A value written through an axis' text pattern: {V} or {A} with an optional format.</summary>
        static string Format(string pattern, double value, bool isDate, DateTimeGridAlignment alignment)
        {
            Func<string, string> text = fmt =>
            {
                if (isDate)
                {
                    DateTime dt = DateTime.FromOADate(value);
                    if (!string.IsNullOrEmpty(fmt)) return dt.ToString(fmt, CultureInfo.CurrentCulture);
                    return alignment <= DateTimeGridAlignment.Hour || dt.TimeOfDay != TimeSpan.Zero ? dt.ToString("g", CultureInfo.CurrentCulture) : dt.ToString("d", CultureInfo.CurrentCulture);
                }
                return value.ToString(string.IsNullOrEmpty(fmt) ? "G4" : fmt, CultureInfo.CurrentCulture);
            };
            if (string.IsNullOrEmpty(pattern)) return text(null);
            return Regex.Replace(pattern, @"\{[VA](:([^}]*))?\}", m => text(m.Groups[2].Success ? m.Groups[2].Value : null));
        }

        void DrawXY(Graphics g, RectangleF area, XYDiagram xy, List<Series> shown)
        {
            var args = new ArgumentMap();
            var xyShown = shown.Where(s => s.View is XYDiagramSeriesViewBase).ToList();
            var points = xyShown.ToDictionary(s => s, s => s.EffectivePoints.ToList());
            var argumentOf = new Dictionary<SeriesPoint, double>();
            foreach (var pair in points) foreach (SeriesPoint p in pair.Value) argumentOf[p] = args.Of(p);
            bool dateArguments = args.IsDate || xyShown.Any(s => s.ArgumentScaleType == ScaleType.DateTime);
            bool hasBars = xyShown.Any(s => s.View is BarSeriesView);

            Func<Series, AxisYBase> yAxisOf = s => ((XYDiagramSeriesViewBase)s.View).AxisY ?? xy.AxisY;
            var yAxes = new List<AxisYBase> { xy.AxisY };
            yAxes.AddRange(xy.SecondaryAxesY.Where(a => xyShown.Any(s => yAxisOf(s) == a)));

            Font labelFont = new Font("Tahoma", 8f);
            float labelHeight = labelFont.GetHeight(g);
            Scale xScale = MakeScale(xy.AxisX, argumentOf.Values.Concat(xy.AxisX.CustomLabels.Select(l => AsNumber(l.AxisValue) ?? double.NaN)), true, hasBars);
            xScale.IsDate = dateArguments;
            var yScales = yAxes.ToDictionary(a => a, a => MakeScale(a,
                xyShown.Where(s => yAxisOf(s) == a).SelectMany(s => points[s].SelectMany(p => p.Values))
                    .Concat(a.ConstantLines.Select(l => AsNumber(l.AxisValue) ?? double.NaN)), false, hasBars));

            // Room for the value labels on the left (and right for a secondary axis), the argument labels and the titles.
            Func<AxisYBase, float> labelsWidth = a => a.Label.Visible
                ? yScales[a].Ticks().Select(v => g.MeasureString(Format(a.Label.TextPattern, v, false, 0), labelFont).Width).DefaultIfEmpty(0).Max() + 4 : 0;
            float left = labelsWidth(xy.AxisY) + (xy.AxisY.Title.Visible && !string.IsNullOrEmpty(xy.AxisY.Title.Text) ? labelHeight + 6 : 0);
            float right = yAxes.Skip(1).Sum(a => labelsWidth(a) + (a.Title.Visible ? labelHeight + 6 : 0)) + 8;
            float bottom = (xy.AxisX.Label.Visible ? labelHeight + 6 : 0) + (xy.AxisX.Title.Visible && !string.IsNullOrEmpty(xy.AxisX.Title.Text) ? labelHeight + 6 : 0);
            RectangleF plot = new RectangleF(area.X + left, area.Y + 4, Math.Max(10, area.Width - left - right), Math.Max(10, area.Height - bottom - 4));
            xScale.From = plot.Left; xScale.To = plot.Right;
            foreach (Scale s in yScales.Values) { s.From = plot.Bottom; s.To = plot.Top; }

            using (var gridPen = new Pen(Color.FromArgb(220, 220, 220)))
            using (var axisPen = new Pen(Color.FromArgb(120, 120, 120)))
            using (var textBrush = new SolidBrush(Color.FromArgb(60, 60, 60)))
            {
                Scale y = yScales[xy.AxisY];
                // Value grid and labels.
                foreach (double v in y.Ticks())
                {
                    float py = y.Map(v);
                    if (xy.AxisY.GridLines.Visible) g.DrawLine(gridPen, plot.Left, py, plot.Right, py);
                    if (xy.AxisY.Label.Visible)
                    {
                        string t = Format(xy.AxisY.Label.TextPattern, v, false, 0);
                        SizeF sz = g.MeasureString(t, labelFont);
                        g.DrawString(t, labelFont, textBrush, plot.Left - sz.Width - 2, py - sz.Height / 2);
                    }
                }
                float rightEdge = plot.Right + 4;
                foreach (AxisYBase a in yAxes.Skip(1))
                {
                    float w = labelsWidth(a);
                    if (a.Label.Visible)
                        foreach (double v in yScales[a].Ticks())
                        {
                            string t = Format(a.Label.TextPattern, v, false, 0);
                            g.DrawString(t, labelFont, textBrush, rightEdge, yScales[a].Map(v) - labelHeight / 2);
                        }
                    rightEdge += w;
                    if (a.Title.Visible && !string.IsNullOrEmpty(a.Title.Text)) { DrawVertical(g, a.Title, new RectangleF(rightEdge, plot.Top, labelHeight + 4, plot.Height)); rightEdge += labelHeight + 6; }
                }

                // Argument grid and labels: the custom labels when there are some, else round steps (or the texts of a qualitative axis).
                var xLabels = new List<KeyValuePair<double, string>>();
                if (xy.AxisX.CustomLabels.Count > 0)
                    xLabels.AddRange(xy.AxisX.CustomLabels.Where(l => AsNumber(l.AxisValue).HasValue).Select(l => new KeyValuePair<double, string>(AsNumber(l.AxisValue).Value, l.Name)));
                else if (args.Qualitative.Count > 0)
                    xLabels.AddRange(args.Qualitative.Select((t, i) => new KeyValuePair<double, string>(i, t)));
                else
                    xLabels.AddRange(xScale.Ticks().Select(v => new KeyValuePair<double, string>(v, Format(xy.AxisX.Label.TextPattern, v, dateArguments, xy.AxisX.DateTimeScaleOptions.GridAlignment))));
                float lastRight = float.MinValue;
                foreach (var label in xLabels.Where(l => l.Key >= Math.Min(xScale.Min, xScale.Max) && l.Key <= Math.Max(xScale.Min, xScale.Max)))
                {
                    float px = xScale.Map(label.Key);
                    if (xy.AxisX.GridLines.Visible && xy.AxisX.CustomLabels.Count == 0) g.DrawLine(gridPen, px, plot.Top, px, plot.Bottom);
                    g.DrawLine(axisPen, px, plot.Bottom, px, plot.Bottom + 3);
                    if (!xy.AxisX.Label.Visible || string.IsNullOrEmpty(label.Value)) continue;
                    SizeF sz = g.MeasureString(label.Value, labelFont);
                    if (px - sz.Width / 2 < lastRight) continue;
                    g.DrawString(label.Value, labelFont, textBrush, px - sz.Width / 2, plot.Bottom + 4);
                    lastRight = px + sz.Width / 2 + 2;
                }
                g.DrawRectangle(axisPen, plot.X, plot.Y, plot.Width, plot.Height);
                if (xy.AxisX.Title.Visible && !string.IsNullOrEmpty(xy.AxisX.Title.Text))
                    using (var b = new SolidBrush(xy.AxisX.Title.TextColor.IsEmpty ? Color.Black : xy.AxisX.Title.TextColor))
                        g.DrawString(xy.AxisX.Title.Text, xy.AxisX.Title.Font ?? labelFont, b, new RectangleF(plot.X, plot.Bottom + labelHeight + 6, plot.Width, labelHeight + 6), new StringFormat { Alignment = StringAlignment.Center });
                if (xy.AxisY.Title.Visible && !string.IsNullOrEmpty(xy.AxisY.Title.Text))
                    DrawVertical(g, xy.AxisY.Title, new RectangleF(area.X, plot.Top, labelHeight + 4, plot.Height));
            }

            var clip = g.Save();
            g.SetClip(plot);
            int barSeries = xyShown.Count(s => s.View is BarSeriesView), barIndex = 0;
            double spacing = SmallestStep(argumentOf.Values);
            foreach (Series s in xyShown)
            {
                Scale y = yScales.ContainsKey(yAxisOf(s)) ? yScales[yAxisOf(s)] : yScales[xy.AxisY];
                Color color = SeriesColor(s);
                var pts = points[s];
                if (s.View is BarSeriesView bar)
                {
                    float width = (float)(Math.Abs(xScale.Map(xScale.Min + spacing) - xScale.Map(xScale.Min)) * 0.6 / Math.Max(1, barSeries));
                    float offset = (barIndex - (barSeries - 1) / 2f) * width;
                    using (var brush = new SolidBrush(color))
                        foreach (SeriesPoint p in pts.Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0])))
                        {
                            float px = xScale.Map(argumentOf[p]) + offset;
                            float y0 = y.Map(bar is RangeBarSeriesView && p.Values.Length > 1 ? p.Values[1] : Math.Max(y.Min, Math.Min(0, y.Max)));
                            float y1 = y.Map(p.Values[0]);
                            using (var pb = p.Color.IsEmpty ? null : new SolidBrush(p.Color))
                                g.FillRectangle(pb ?? brush, px - width / 2, Math.Min(y0, y1), width, Math.Abs(y1 - y0));
                        }
                    barIndex++;
                }
                else if (s.View is AreaSeriesView areaView)
                {
                    var top = pts.Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0])).Select(p => new PointF(xScale.Map(argumentOf[p]), y.Map(p.Values[0]))).ToList();
                    if (top.Count < 2) continue;
                    List<PointF> lower = areaView is RangeAreaSeriesView
                        ? pts.Where(p => p.Values.Length > 1 && !double.IsNaN(p.Values[0])).Select(p => new PointF(xScale.Map(argumentOf[p]), y.Map(p.Values[1]))).Reverse().ToList()
                        : new List<PointF> { new PointF(top[top.Count - 1].X, y.Map(Math.Max(y.Min, Math.Min(0, y.Max)))), new PointF(top[0].X, y.Map(Math.Max(y.Min, Math.Min(0, y.Max)))) };
                    int alpha = Math.Max(40, 255 - areaView.Transparency);
                    using (var brush = new SolidBrush(Color.FromArgb(color.A == 0 ? 0 : alpha, color)))
                        g.FillPolygon(brush, top.Concat(lower).ToArray());
                    using (var pen = new Pen(color, 1)) g.DrawLines(pen, top.ToArray());
                }
                else
                {
                    var view = (PointSeriesView)s.View;
                    var line = s.View as LineSeriesView;
                    if (line != null)
                        using (var pen = new Pen(color, Math.Max(1, line.LineStyle.Thickness)) { DashStyle = DashOf(line.LineStyle.DashStyle) })
                        {
                            var run = new List<PointF>();
                            Action flush = () => { if (run.Count > 1) g.DrawLines(pen, run.ToArray()); run.Clear(); };
                            foreach (SeriesPoint p in pts)
                            {
                                if (p.Values.Length == 0 || double.IsNaN(p.Values[0]) || double.IsInfinity(p.Values[0])) { flush(); continue; }
                                var pt = new PointF(xScale.Map(argumentOf[p]), y.Map(p.Values[0]));
                                if (line is StepLineSeriesView && run.Count > 0) run.Add(new PointF(pt.X, run[run.Count - 1].Y));
                                run.Add(pt);
                            }
                            flush();
                        }
                    bool markers = view.PointMarkerOptions.Visible && (line == null || line.MarkerVisibility == DefaultBoolean.True);
                    if (markers)
                        foreach (SeriesPoint p in pts.Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0])))
                        {
                            float size = view is BubbleSeriesView && p.Values.Length > 1 ? (float)Math.Max(4, Math.Min(40, p.Values[1])) : view.PointMarkerOptions.Size;
                            Color c = !p.Color.IsEmpty ? p.Color : color;
                            DrawMarker(g, view.PointMarkerOptions.Kind, new PointF(xScale.Map(argumentOf[p]), y.Map(p.Values[0])), size, c);
                        }
                }
            }

            // Constant lines across the diagram, with their titles.
            Font lineFont = new Font("Tahoma", 8f);
            foreach (AxisYBase a in yAxes)
                foreach (ConstantLine line in a.ConstantLines.Where(l => l.Visible && AsNumber(l.AxisValue).HasValue))
                {
                    float py = yScales[a].Map(AsNumber(line.AxisValue).Value);
                    Color c = line.Color.IsEmpty ? Color.Black : line.Color;
                    using (var pen = new Pen(c, Math.Max(1, line.LineStyle.Thickness)) { DashStyle = DashOf(line.LineStyle.DashStyle) }) g.DrawLine(pen, plot.Left, py, plot.Right, py);
                    DrawLineTitle(g, line, lineFont, c, plot.Left, plot.Right, py);
                }
            foreach (ConstantLine line in xy.AxisX.ConstantLines.Where(l => l.Visible && AsNumber(l.AxisValue).HasValue))
            {
                float px = xScale.Map(AsNumber(line.AxisValue).Value);
                Color c = line.Color.IsEmpty ? Color.Black : line.Color;
                using (var pen = new Pen(c, Math.Max(1, line.LineStyle.Thickness)) { DashStyle = DashOf(line.LineStyle.DashStyle) }) g.DrawLine(pen, px, plot.Top, px, plot.Bottom);
                if (line.Title.Visible && !string.IsNullOrEmpty(line.Title.Text))
                    using (var b = new SolidBrush(line.Title.TextColor.IsEmpty ? c : line.Title.TextColor)) g.DrawString(line.Title.Text, lineFont, b, px + 2, plot.Top + 2);
            }

            // Text annotations at the points they are anchored to.
            foreach (TextAnnotation annotation in AnnotationRepository.OfType<TextAnnotation>().Concat(pointsAnnotations(points)).Distinct())
            {
                var anchor = annotation.AnchorPoint as SeriesPointAnchorPoint;
                if (anchor == null || anchor.SeriesPoint == null || string.IsNullOrEmpty(annotation.Text) || anchor.SeriesPoint.Values.Length == 0) continue;
                SeriesPoint p = anchor.SeriesPoint;
                double ax = argumentOf.ContainsKey(p) ? argumentOf[p] : args.Of(p);
                Scale y = p.Series != null && yScales.ContainsKey(yAxisOf(p.Series)) ? yScales[yAxisOf(p.Series)] : yScales[xy.AxisY];
                Font font = lineFont;
                SizeF size = g.MeasureString(annotation.Text, font);
                using (var b = new SolidBrush(annotation.TextColor.IsEmpty ? Color.Black : annotation.TextColor))
                    g.DrawString(annotation.Text, font, b, xScale.Map(ax) - size.Width / 2, y.Map(p.Values[0]) - size.Height - (float)annotation.ShapePosition.ConnectorLength);
            }
            g.Restore(clip);
        }

        static IEnumerable<TextAnnotation> pointsAnnotations(Dictionary<Series, List<SeriesPoint>> points)
        {
            return points.Values.SelectMany(l => l).SelectMany(p => p.Annotations.OfType<TextAnnotation>());
        }

        static void DrawLineTitle(Graphics g, ConstantLine line, Font font, Color color, float left, float right, float y)
        {
            if (!line.Title.Visible || string.IsNullOrEmpty(line.Title.Text)) return;
            Font f = line.Title.Font ?? font;
            SizeF size = g.MeasureString(line.Title.Text, f);
            float x = line.Title.Alignment == ConstantLineTitleAlignment.Far ? right - size.Width - 2 : left + 2;
            float top = line.Title.ShowBelowLine ? y + 1 : y - size.Height - 1;
            using (var b = new SolidBrush(line.Title.TextColor.IsEmpty ? color : line.Title.TextColor)) g.DrawString(line.Title.Text, f, b, x, top);
        }

        static void DrawVertical(Graphics g, Title title, RectangleF rect)
        {
            var state = g.Save();
            g.TranslateTransform(rect.X, rect.Bottom);
            g.RotateTransform(-90);
            using (var b = new SolidBrush(title.TextColor.IsEmpty ? Color.Black : title.TextColor))
                g.DrawString(title.Text, title.Font ?? new Font("Tahoma", 9f), b, new RectangleF(0, 0, rect.Height, rect.Width), new StringFormat { Alignment = StringAlignment.Center });
            g.Restore(state);
        }

        static double SmallestStep(IEnumerable<double> arguments)
        {
            var sorted = arguments.Where(v => !double.IsNaN(v)).Distinct().OrderBy(v => v).ToList();
            double step = double.MaxValue;
            for (int i = 1; i < sorted.Count; i++) step = Math.Min(step, sorted[i] - sorted[i - 1]);
            return step == double.MaxValue || step <= 0 ? 1 : step;
        }

        static System.Drawing.Drawing2D.DashStyle DashOf(DashStyle style)
        {
            switch (style)
            {
                case DashStyle.Dash: return System.Drawing.Drawing2D.DashStyle.Dash;
                case DashStyle.Dot: return System.Drawing.Drawing2D.DashStyle.Dot;
                case DashStyle.DashDot: return System.Drawing.Drawing2D.DashStyle.DashDot;
                default: return System.Drawing.Drawing2D.DashStyle.Solid;
            }
        }

        static void DrawMarker(Graphics g, MarkerKind kind, PointF c, float size, Color color)
        {
            if (color.A == 0) return;
            float r = size / 2;
            using (var brush = new SolidBrush(color))
            {
                if (kind == MarkerKind.InvertedTriangle) g.FillPolygon(brush, new[] { new PointF(c.X - r, c.Y - r), new PointF(c.X + r, c.Y - r), new PointF(c.X, c.Y + r) });
                else g.FillEllipse(brush, c.X - r, c.Y - r, size, size);
            }
        }

        #endregion

        #region Pie and polar

        void DrawPie(Graphics g, RectangleF area, Series series)
        {
            if (series == null) return;
            var pts = series.EffectivePoints.Where(p => p.Values.Length > 0 && p.Values[0] > 0).ToList();
            double total = pts.Sum(p => p.Values[0]);
            if (total <= 0) return;
            float d = Math.Min(area.Width, area.Height) - 8;
            RectangleF circle = new RectangleF(area.X + (area.Width - d) / 2, area.Y + (area.Height - d) / 2, d, d);
            var entries = GetPaletteEntries(pts.Count);
            float start = -90;
            for (int i = 0; i < pts.Count; i++)
            {
                float sweep = (float)(pts[i].Values[0] / total * 360);
                using (var b = new SolidBrush(pts[i].Color.IsEmpty ? entries[i % entries.Length].Color : pts[i].Color)) g.FillPie(b, circle.X, circle.Y, circle.Width, circle.Height, start, sweep);
                g.DrawPie(Pens.White, circle.X, circle.Y, circle.Width, circle.Height, start, sweep);
                start += sweep;
            }
        }

        void DrawPolar(Graphics g, RectangleF area, List<Series> shown)
        {
            float d = Math.Min(area.Width, area.Height) - 8;
            PointF center = new PointF(area.X + area.Width / 2, area.Y + area.Height / 2);
            var all = shown.SelectMany(s => s.EffectivePoints).Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0])).ToList();
            double max = all.Count > 0 ? all.Max(p => Math.Abs(p.Values[0])) : 1;
            if (max <= 0) max = 1;
            var diagram = (PolarDiagram)Diagram;
            double? axisMax = AsNumber(diagram.AxisY.VisualRange.MaxValue) ?? AsNumber(diagram.AxisY.WholeRange.MaxValue);
            if (axisMax.HasValue && axisMax.Value > 0) max = axisMax.Value;
            using (var grid = new Pen(Color.FromArgb(210, 210, 210)))
            {
                for (int i = 1; i <= 4; i++) { float r = d / 2 * i / 4; g.DrawEllipse(grid, center.X - r, center.Y - r, 2 * r, 2 * r); }
                for (int a = 0; a < 360; a += 30)
                {
                    double rad = (a - 90) * Math.PI / 180;
                    g.DrawLine(grid, center, new PointF(center.X + (float)(Math.Cos(rad) * d / 2), center.Y + (float)(Math.Sin(rad) * d / 2)));
                }
            }
            var args = new ArgumentMap();
            foreach (Series s in shown)
            {
                var pts = s.EffectivePoints.Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0]))
                    .Select(p =>
                    {
                        double rad = (args.Of(p) - 90) * Math.PI / 180, r = p.Values[0] / max * d / 2;
                        return new PointF(center.X + (float)(Math.Cos(rad) * r), center.Y + (float)(Math.Sin(rad) * r));
                    }).ToArray();
                Color color = SeriesColor(s);
                using (var pen = new Pen(color, 2))
                    if (pts.Length > 1) g.DrawLines(pen, pts);
            }
        }

        #endregion
    }
}
