// Stand-in for DevExpress WPF chart axes and ranges (DevExpress.Xpf.Charts), which no registry serves here. An axis
// holds its labels, strips, constant lines and two ranges; a range not set by the code takes its limits from the
// data of the series shown against its axis, as DevExpress' automatic ranges do.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public enum ScaleType
    {
        Qualitative,
        Numerical,
        DateTime,
        Auto
    }

    public enum AxisAlignment
    {
        Near,
        Far,
        Zero
    }

    public enum DateTimeMeasureUnit
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Quarter,
        Year
    }

    public enum DateTimeGridAlignment
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Quarter,
        Year
    }

    public class CustomAxisLabelCollection : ChartDependencyObjectCollection<CustomAxisLabel>
    {
    }

    public class StripCollection : ChartElementCollection<Strip>
    {
    }

    public class ConstantLineCollection : ChartElementCollection<ConstantLine>
    {
    }

    public abstract class Axis : ChartElement
    {
        private Range wholeRange;
        private Range visualRange;

        protected Axis()
        {
            this.CustomLabels = new CustomAxisLabelCollection();
            this.Strips = new StripCollection();
            this.ConstantLinesInFront = new ConstantLineCollection();
            this.ConstantLinesBehind = new ConstantLineCollection();
            this.WholeRange = new Range();
            this.VisualRange = new Range();
        }

        /// <summary>The diagram the axis belongs to (set when it is given to a diagram).</summary>
        internal Diagram Diagram { get; set; }

        internal virtual bool IsArgumentAxis
        {
            get { return false; }
        }

        public Range WholeRange
        {
            get { return this.wholeRange; }
            set
            {
                this.wholeRange = value;
                if (value != null) value.Axis = this;
            }
        }

        /// <summary>The older name of the whole range.</summary>
        public Range Range
        {
            get { return this.WholeRange; }
            set { this.WholeRange = value; }
        }

        public Range VisualRange
        {
            get { return this.visualRange; }
            set
            {
                this.visualRange = value;
                if (value != null)
                {
                    value.Axis = this;
                    value.IsVisualRange = true;
                }
            }
        }

        public CustomAxisLabelCollection CustomLabels { get; private set; }

        public StripCollection Strips { get; private set; }

        public ConstantLineCollection ConstantLinesInFront { get; private set; }

        public ConstantLineCollection ConstantLinesBehind { get; private set; }

        public AxisLabel Label { get; set; }

        public AxisTitle Title { get; set; }

        public bool GridLinesVisible { get; set; }

        public bool TickmarksMinorVisible { get; set; }

        public bool Interlaced { get; set; }

        public bool Logarithmic { get; set; }

        public bool Visible { get; set; } = true;

        public AxisAlignment Alignment { get; set; }

        public ScaleOptionsBase DateTimeScaleOptions { get; set; }

        /// <summary>Whether the axis shows dates (its series' arguments are DateTime).</summary>
        internal bool DateTimeArgumentScale
        {
            get { return this.IsArgumentAxis && this.SeriesOfAxis().Any(s => s.ArgumentScaleType == ScaleType.DateTime); }
        }

        /// <summary>The limits of the data of the series shown against this axis, or false when there is none.</summary>
        internal bool TryGetDataLimits(out double min, out double max)
        {
            var values = new List<double>();
            foreach (Series series in this.SeriesOfAxis())
            {
                foreach (SeriesPoint point in series.Points)
                {
                    if (this.IsArgumentAxis)
                    {
                        values.Add(point.NumericalArgumentAt(series.Points.IndexOf(point)));
                    }
                    else
                    {
                        values.Add(point.Value);
                        if (point.HasValue2) values.Add(point.Value2);
                    }
                }
            }
            values.RemoveAll(v => double.IsNaN(v) || double.IsInfinity(v));

            min = values.Count > 0 ? values.Min() : 0;
            max = values.Count > 0 ? values.Max() : 0;
            return values.Count > 0;
        }

        private IEnumerable<Series> SeriesOfAxis()
        {
            var diagram = this.Diagram as XYDiagram2D;
            if (diagram == null)
            {
                return this.Diagram != null ? this.Diagram.Series.AsEnumerable() : Enumerable.Empty<Series>();
            }

            return diagram.Series.Where(series =>
            {
                var xySeries = series as XYSeries;
                if (xySeries == null) return false;
                if (this.IsArgumentAxis)
                {
                    return (XYDiagram2D.GetSeriesAxisX(xySeries) ?? diagram.AxisX) == this;
                }
                return (XYDiagram2D.GetSeriesAxisY(xySeries) ?? diagram.AxisY) == this;
            });
        }
    }

    public abstract class Axis2D : Axis
    {
    }

    public class AxisX2D : Axis2D
    {
        internal override bool IsArgumentAxis
        {
            get { return true; }
        }
    }

    public class AxisY2D : Axis2D
    {
    }

    public class SecondaryAxisX2D : AxisX2D
    {
    }

    public class SecondaryAxisY2D : AxisY2D
    {
    }

    public abstract class PolarAxisX2DBase : Axis2D
    {
        internal override bool IsArgumentAxis
        {
            get { return true; }
        }
    }

    public class PolarAxisX2D : PolarAxisX2DBase
    {
    }

    public class PolarAxisY2D : Axis2D
    {
    }

    public abstract class Axis3D : Axis
    {
    }

    public class AxisX3D : Axis3D
    {
        internal override bool IsArgumentAxis
        {
            get { return true; }
        }
    }

    public class AxisY3D : Axis3D
    {
    }

    public abstract class ScaleOptionsBase : ChartNonVisualElement
    {
    }

    public class ManualDateTimeScaleOptions : ScaleOptionsBase
    {
        public DateTimeMeasureUnit MeasureUnit { get; set; }

        public DateTimeGridAlignment GridAlignment { get; set; }
    }

    /// <summary>
    /// The limits of an axis. Limits set by the code are kept; otherwise a visual range shows the whole range,
    /// and a whole range spans the data of the axis' series.
    /// </summary>
    public class Range : ChartNonVisualElement
    {
        private object minValue;
        private object maxValue;

        public Range()
        {
            this.AutoSideMargins = true;
        }

        internal Axis Axis { get; set; }

        internal bool IsVisualRange { get; set; }

        public object MinValue
        {
            get { return this.minValue; }
            set { this.minValue = value; }
        }

        public object MaxValue
        {
            get { return this.maxValue; }
            set { this.maxValue = value; }
        }

        public double SideMarginsValue { get; set; }

        public bool AutoSideMargins { get; set; }

        public double ActualSideMarginsValue
        {
            get { return this.AutoSideMargins ? 0 : this.SideMarginsValue; }
        }

        public object ActualMinValue
        {
            get
            {
                double min, max;
                return this.minValue ?? (this.TryGetAutoLimits(out min, out max) ? this.FromNumber(min) : null);
            }
        }

        public object ActualMaxValue
        {
            get
            {
                double min, max;
                return this.maxValue ?? (this.TryGetAutoLimits(out min, out max) ? this.FromNumber(max) : null);
            }
        }

        public void SetMinMaxValues(object minValue, object maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>Back to automatic limits.</summary>
        public void SetAuto()
        {
            this.minValue = null;
            this.maxValue = null;
        }

        /// <summary>The numeric limits the axis shows: those of its visual range, else of its whole range.</summary>
        internal static bool TryGetLimits(Axis axis, out double min, out double max)
        {
            min = max = 0;
            if (axis == null) return false;

            Range range = axis.VisualRange ?? axis.WholeRange;
            if (range == null) return false;
            return range.TryGetNumericLimits(out min, out max);
        }

        internal bool TryGetNumericLimits(out double min, out double max)
        {
            double autoMin, autoMax;
            bool hasAuto = this.TryGetAutoLimits(out autoMin, out autoMax);
            min = this.minValue != null ? ToNumber(this.minValue) : autoMin;
            max = this.maxValue != null ? ToNumber(this.maxValue) : autoMax;
            return (this.minValue != null || hasAuto) && (this.maxValue != null || hasAuto);
        }

        private bool TryGetAutoLimits(out double min, out double max)
        {
            min = max = 0;
            if (this.Axis == null) return false;

            if (this.IsVisualRange && this.Axis.WholeRange != null && this.Axis.WholeRange != this)
            {
                return this.Axis.WholeRange.TryGetNumericLimits(out min, out max);
            }
            return this.Axis.TryGetDataLimits(out min, out max);
        }

        private object FromNumber(double value)
        {
            if (this.Axis != null && this.Axis.DateTimeArgumentScale)
            {
                return new DateTime((long)value);
            }
            return value;
        }

        internal static double ToNumber(object value)
        {
            if (value is DateTime) return ((DateTime)value).Ticks;
            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The limits of a range before or after a zoom or scroll.</summary>
    public class RangeInfo
    {
        public RangeInfo(object minValue, object maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public object MinValue { get; private set; }

        public object MaxValue { get; private set; }

        public double Min
        {
            get { return Range.ToNumber(this.MinValue); }
        }

        public double Max
        {
            get { return Range.ToNumber(this.MaxValue); }
        }
    }

    public class CustomAxisLabel : ChartElement
    {
        public CustomAxisLabel()
        {
        }

        public CustomAxisLabel(object value, object content)
        {
            this.Value = value;
            this.Content = content;
        }

        public object Value { get; set; }

        public object Content { get; set; }
    }

    public class AxisLabel : ChartElement
    {
        public bool Visible { get; set; } = true;

        public string TextPattern { get; set; }

        public DataTemplate ElementTemplate { get; set; }
    }

    public class AxisTitle : TitleBase
    {
        public TitleAlignment Alignment { get; set; }
    }

    public enum TitleAlignment
    {
        Near,
        Center,
        Far
    }

    public enum ConstantLineTitleAlignment
    {
        Near,
        Far
    }

    public class Strip : ChartElement
    {
        public Strip()
        {
        }

        public Strip(double minLimit, double maxLimit)
        {
            this.MinLimit = minLimit;
            this.MaxLimit = maxLimit;
        }

        public object MinLimit { get; set; }

        public object MaxLimit { get; set; }

        public Brush Brush { get; set; }

        public Color BorderColor { get; set; }
    }

    public class ConstantLine : ChartElement
    {
        public ConstantLine()
        {
        }

        public ConstantLine(object value)
        {
            this.Value = value;
        }

        public ConstantLine(object value, string title)
        {
            this.Value = value;
            this.Title = new ConstantLineTitle { Content = title };
        }

        public object Value { get; set; }

        public ConstantLineTitle Title { get; set; }

        public Brush Brush { get; set; }

        public LineStyle LineStyle { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class ConstantLineTitle : TitleBase
    {
        public bool ShowBelowLine { get; set; }

        public ConstantLineTitleAlignment Alignment { get; set; }

        public string Text
        {
            get { return this.Content as string; }
            set { this.Content = value; }
        }
    }

    public class LineStyle : ChartNonVisualElement
    {
        public LineStyle()
        {
            this.Thickness = 1;
        }

        public LineStyle(int thickness)
        {
            this.Thickness = thickness;
        }

        public int Thickness { get; set; }

        public DashStyle DashStyle { get; set; }
    }
}
