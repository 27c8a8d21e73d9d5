// Stand-in for DevExpress WPF chart series and points (DevExpress.Xpf.Charts), which no registry serves here:
// each series keeps its points and look; a point keeps its argument, value(s) and tag.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public class SeriesCollection : ChartElementCollection<Series>
    {
    }

    public class SeriesPointCollection : ChartDependencyObjectCollection<SeriesPoint>
    {
        private readonly Series owner;

        public SeriesPointCollection(Series owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, SeriesPoint item)
        {
            item.Series = this.owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, SeriesPoint item)
        {
            item.Series = this.owner;
            base.SetItem(index, item);
        }
    }

    public class SeriesLabelItem
    {
        public string Text { get; set; }
    }

    public class SeriesLabel : ChartElement
    {
        public SeriesLabel()
        {
            this.Items = new ObservableCollection<SeriesLabelItem>();
        }

        public ObservableCollection<SeriesLabelItem> Items { get; private set; }

        public bool ConnectorVisible { get; set; } = true;

        public string TextPattern { get; set; }

        public DataTemplate ElementTemplate { get; set; }
    }

    public class SeriesBorder : ChartNonVisualElement
    {
        public Brush Brush { get; set; }

        public LineStyle LineStyle { get; set; }
    }

    public abstract class Series : ChartElement
    {
        protected Series()
        {
            this.Points = new SeriesPointCollection(this);
            this.ShowInLegend = true;
            this.Visible = true;
        }

        public SeriesPointCollection Points { get; private set; }

        public string DisplayName { get; set; }

        public bool ShowInLegend { get; set; }

        public bool Visible { get; set; }

        public Brush Brush { get; set; }

        public ScaleType ArgumentScaleType { get; set; }

        public ScaleType ValueScaleType { get; set; }

        public SeriesLabel Label { get; set; }

        public bool LabelsVisibility { get; set; }

        public string CrosshairLabelPattern { get; set; }

        public bool? CrosshairEnabled { get; set; }

        public bool? ToolTipEnabled { get; set; }

        public string ToolTipPointPattern { get; set; }

        public string ToolTipSeriesPattern { get; set; }

        public string LegendTextPattern { get; set; }

        public DataTemplate LegendMarkerTemplate { get; set; }

        public object DataSource { get; set; }

        public string ArgumentDataMember { get; set; }

        public string ValueDataMember { get; set; }
    }

    public abstract class XYSeries : Series
    {
    }

    public abstract class XYSeries2D : XYSeries
    {
        public AxisX2D AxisX
        {
            get { return XYDiagram2D.GetSeriesAxisX(this); }
            set { XYDiagram2D.SetSeriesAxisX(this, value); }
        }

        public AxisY2D AxisY
        {
            get { return XYDiagram2D.GetSeriesAxisY(this); }
            set { XYDiagram2D.SetSeriesAxisY(this, value); }
        }
    }

    public abstract class Marker2DModel : ChartNonVisualElement
    {
    }

    public class CircleMarker2DModel : Marker2DModel
    {
    }

    public class TriangleMarker2DModel : Marker2DModel
    {
    }

    public class LineSeries2D : XYSeries2D
    {
        public bool? MarkerVisible { get; set; }

        public int MarkerSize { get; set; }

        public Marker2DModel MarkerModel { get; set; }

        public LineStyle LineStyle { get; set; }
    }

    public class LineScatterSeries2D : LineSeries2D
    {
    }

    public abstract class MarkerSeries2D : XYSeries2D
    {
        public int MarkerSize { get; set; }

        public Marker2DModel MarkerModel { get; set; }
    }

    public class PointSeries2D : MarkerSeries2D
    {
    }

    public abstract class AreaSeries2DBase : XYSeries2D
    {
        public double Transparency { get; set; }
    }

    public class AreaSeries2D : AreaSeries2DBase
    {
        public bool? MarkerVisible { get; set; }
    }

    public class RangeAreaSeries2D : AreaSeries2DBase
    {
        public bool? Marker1Visible { get; set; }

        public bool? Marker2Visible { get; set; }

        public SeriesBorder Border1 { get; set; }

        public SeriesBorder Border2 { get; set; }

        public static void SetValue2(SeriesPoint point, double value)
        {
            point.Value2 = value;
        }

        public static double GetValue2(SeriesPoint point)
        {
            return point.Value2;
        }
    }

    public abstract class Bar2DModel : ChartNonVisualElement
    {
    }

    public class TransparentBar2DModel : Bar2DModel
    {
    }

    public abstract class BarSeries2D : XYSeries2D
    {
        public double BarWidth { get; set; }

        public Bar2DModel Model { get; set; }
    }

    public class BarSideBySideSeries2D : BarSeries2D
    {
    }

    public class BarStackedSeries2D : BarSeries2D
    {
    }

    public class BarSideBySideStackedSeries2D : BarStackedSeries2D
    {
        public object StackedGroup { get; set; }
    }

    public class RangeBarSeries2D : BarSeries2D
    {
        public static void SetValue2(SeriesPoint point, double value)
        {
            point.Value2 = value;
        }

        public static double GetValue2(SeriesPoint point)
        {
            return point.Value2;
        }
    }

    public class RangeBarOverlappedSeries2D : RangeBarSeries2D
    {
    }

    public class RangeBarSideBySideSeries2D : RangeBarSeries2D
    {
    }

    public enum PieLabelPosition
    {
        Inside,
        Outside,
        TwoColumns
    }

    public abstract class PieSeries : Series
    {
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.RegisterAttached("LabelPosition", typeof(PieLabelPosition), typeof(PieSeries), new PropertyMetadata(PieLabelPosition.Outside));

        public static void SetLabelPosition(SeriesLabel label, PieLabelPosition position)
        {
            label.SetValue(LabelPositionProperty, position);
        }

        public static PieLabelPosition GetLabelPosition(SeriesLabel label)
        {
            return (PieLabelPosition)label.GetValue(LabelPositionProperty);
        }
    }

    public class PieSeries2D : PieSeries
    {
        public double HoleRadiusPercent { get; set; }
    }

    public abstract class CircularSeries2D : Series
    {
        public bool? MarkerVisible { get; set; }
    }

    public class PolarLineScatterSeries2D : CircularSeries2D
    {
    }

    public class PolarLineSeries2D : CircularSeries2D
    {
    }

    public abstract class Series3D : Series
    {
    }

    public class BarSeries3D : Series3D
    {
    }

    /// <summary>A point of a series: its argument (text, number or date), its value and a second value for ranges.</summary>
    public class SeriesPoint : ChartNonVisualElement
    {
        private object argumentValue;

        public SeriesPoint()
        {
            this.Value2 = double.NaN;
        }

        /// <summary>A point with an argument and no value (an empty point).</summary>
        public SeriesPoint(double argument)
            : this(argument, double.NaN)
        {
        }

        public SeriesPoint(string argument, double value)
            : this()
        {
            this.argumentValue = argument;
            this.Value = value;
        }

        public SeriesPoint(double argument, double value)
            : this()
        {
            this.argumentValue = argument;
            this.Value = value;
        }

        public SeriesPoint(DateTime argument, double value)
            : this()
        {
            this.argumentValue = argument;
            this.Value = value;
        }

        public Series Series { get; internal set; }

        public string Argument
        {
            get { return Convert.ToString(this.argumentValue, CultureInfo.CurrentCulture); }
            set { this.argumentValue = value; }
        }

        public double NumericalArgument
        {
            get { return this.argumentValue is DateTime ? ((DateTime)this.argumentValue).Ticks : ToDouble(this.argumentValue); }
        }

        public DateTime DateTimeArgument
        {
            get { return this.argumentValue is DateTime ? (DateTime)this.argumentValue : DateTime.MinValue; }
        }

        public double Value { get; set; }

        internal double Value2 { get; set; }

        internal bool HasValue2
        {
            get { return !double.IsNaN(this.Value2); }
        }

        public object Tag { get; set; }

        public Brush Brush { get; set; }

        /// <summary>The argument as a number; a text argument counts by its place in the series.</summary>
        internal double NumericalArgumentAt(int index)
        {
            double number = this.NumericalArgument;
            return double.IsNaN(number) ? index : number;
        }

        private static double ToDouble(object value)
        {
            if (value == null) return double.NaN;
            if (value is string)
            {
                double parsed;
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed) ? parsed : double.NaN;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
