// Stand-in for DevExpress.XtraCharts (DevExpress 19.1) series, points and series views: no registry serves
// DevExpress and Mono has none. A series keeps its points (or takes them from its data source), its view and its
// look; the chart draws them as plain lines, markers, bars, areas or pie slices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum ViewType
    {
        Bar, SideBySideStackedBar, Pie, Point, Bubble, Line, LineStepArea, RangeBar, SideBySideRangeBar, RangeArea, PolarScatterLine
    }

    public enum ScaleType { Auto, Numerical, DateTime }

    public enum DashStyle { Solid, Dash, Dot, DashDot }

    public enum MarkerKind { Circle, InvertedTriangle }

    public enum FillMode { Empty, Solid, Gradient }

    /// <summary>A point of a series: its argument and its value (two values for range views).</summary>
    public class SeriesPoint
    {
        public SeriesPoint() { Values = new double[0]; Annotations = new AnnotationCollection(this); }

        public SeriesPoint(object argument, params double[] values) : this()
        {
            Argument = argument;
            Values = values ?? new double[0];
        }

        public SeriesPoint(double argument, params double[] values) : this((object)argument, values) { }
        public SeriesPoint(DateTime argument, params double[] values) : this((object)argument, values) { }

        public SeriesPoint(object argument, params object[] values) : this()
        {
            Argument = argument;
            Values = Array.ConvertAll(values ?? new object[0], v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        }

        public double[] Values { get; set; }
        public Color Color { get; set; } = Color.Empty;
        public object Tag { get; set; }
        public AnnotationCollection Annotations { get; private set; }
        internal object Argument { get; private set; }
        internal Series Series { get; set; }
    }

    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    /// <summary>What a chart hands its handler before it draws a point's label.</summary>
    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public Series Series { get; internal set; }
        public SeriesPoint SeriesPoint { get; internal set; }
        public string LabelText { get; set; }
    }

    public class SeriesPointCollection : Collection<SeriesPoint>
    {
        readonly Series owner;
        internal SeriesPointCollection(Series owner) { this.owner = owner; }
        protected override void InsertItem(int index, SeriesPoint item) { item.Series = owner; base.InsertItem(index, item); }
    }

    public class ValueDataMemberCollection : Collection<string>
    {
        public void AddRange(string[] members) { foreach (string m in members) Add(m); }
    }

    /// <summary>Labels shown next to the points of a series.</summary>
    public class SeriesLabelBase : ISupportInitialize
    {
        public string TextPattern { get; set; }
        public bool Visible { get; set; }
        public bool LineVisible { get; set; }
        public DefaultBoolean LineVisibility { get; set; } = DefaultBoolean.Default;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class SideBySideBarSeriesLabel : SeriesLabelBase { }

    public abstract class SeriesColorizerBase { }

    /// <summary>One series: its name, view, points and how it takes points from a data source.</summary>
    public class Series
    {
        public Series() : this(string.Empty, ViewType.Bar) { }

        public Series(string name, ViewType viewType)
        {
            Name = name;
            View = SeriesViewBase.Create(viewType);
            Points = new SeriesPointCollection(this);
            ValueDataMembers = new ValueDataMemberCollection();
            Label = View is BarSeriesView ? new SideBySideBarSeriesLabel() : new SeriesLabelBase();
        }

        public string Name { get; set; }
        public SeriesViewBase View { get; set; }
        public SeriesPointCollection Points { get; private set; }
        public ScaleType ArgumentScaleType { get; set; }
        public ScaleType ValueScaleType { get; set; } = ScaleType.Numerical;
        public object DataSource { get; set; }
        public string ArgumentDataMember { get; set; }
        public ValueDataMemberCollection ValueDataMembers { get; private set; }
        public DefaultBoolean LabelsVisibility { get; set; } = DefaultBoolean.Default;
        public SeriesLabelBase Label { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public string LegendTextPattern { get; set; }
        public DefaultBoolean CrosshairEnabled { get; set; } = DefaultBoolean.Default;
        public string CrosshairLabelPattern { get; set; }
        public DefaultBoolean ToolTipEnabled { get; set; } = DefaultBoolean.Default;
        public SeriesColorizerBase SeriesColorizer { get; set; }
        public object Tag { get; set; }

        /// <summary>The points to draw: the series' own, or those its data source gives through its data members.</summary>
        internal IList<SeriesPoint> EffectivePoints
        {
            get
            {
                if (DataSource == null || string.IsNullOrEmpty(ArgumentDataMember) || ValueDataMembers.Count == 0) return Points;
                IEnumerable rows = DataSource is DataTable table ? table.DefaultView : DataSource as IEnumerable;
                if (rows == null) return Points;
                var points = new List<SeriesPoint>();
                foreach (object row in rows)
                {
                    var values = new double[ValueDataMembers.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        object v = Field(row, ValueDataMembers[i]);
                        values[i] = v == null || v is DBNull ? double.NaN : Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    }
                    points.Add(new SeriesPoint(Field(row, ArgumentDataMember), values) { Series = this });
                }
                return points;
            }
        }

        static object Field(object row, string member)
        {
            if (row is DataRowView view) return view[member];
            PropertyDescriptor property = TypeDescriptor.GetProperties(row)[member];
            return property == null ? null : property.GetValue(row);
        }
    }

    public class SeriesCollection : Collection<Series>
    {
    }

    #region Views

    public class LineStyle
    {
        public DashStyle DashStyle { get; set; }
        public int Thickness { get; set; } = 2;
    }

    public class BorderBase
    {
        public Color Color { get; set; } = Color.Empty;
        public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
    }

    public class RectangleFillStyle
    {
        public FillMode FillMode { get; set; }
    }

    public class MarkerBase
    {
        public bool Visible { get; set; } = true;
        public MarkerKind Kind { get; set; }
        public int Size { get; set; } = 8;
    }

    /// <summary>How a series looks; the view type decides how the chart draws it.</summary>
    public abstract class SeriesViewBase
    {
        public Color Color { get; set; } = Color.Empty;
        public object Tag { get; set; }

        internal static SeriesViewBase Create(ViewType type)
        {
            switch (type)
            {
                case ViewType.Line: return new LineSeriesView();
                case ViewType.LineStepArea: return new StepLineSeriesView();
                case ViewType.Point: return new PointSeriesView();
                case ViewType.Bubble: return new BubbleSeriesView();
                case ViewType.RangeArea: return new RangeAreaSeriesView();
                case ViewType.RangeBar: return new RangeBarSeriesView();
                case ViewType.SideBySideRangeBar: return new SideBySideRangeBarSeriesView();
                case ViewType.SideBySideStackedBar: return new SideBySideStackedBarSeriesView();
                case ViewType.Pie: return new PieSeriesView();
                case ViewType.PolarScatterLine: return new ScatterPolarLineSeriesView();
                default: return new SideBySideBarSeriesView();
            }
        }
    }

    public abstract class XYDiagramSeriesViewBase : SeriesViewBase
    {
        /// <summary>The axes the series is drawn against: the diagram's own when null.</summary>
        public AxisXBase AxisX { get; set; }
        public AxisYBase AxisY { get; set; }
    }

    public class PointSeriesView : XYDiagramSeriesViewBase
    {
        public MarkerBase PointMarkerOptions { get; } = new MarkerBase();
    }

    public class LineSeriesView : PointSeriesView
    {
        public LineStyle LineStyle { get; } = new LineStyle();
        public DefaultBoolean MarkerVisibility { get; set; } = DefaultBoolean.Default;
        public MarkerBase LineMarkerOptions { get { return PointMarkerOptions; } }
    }

    /// <summary>A line drawn in steps: each value holds until the next argument.</summary>
    public class StepLineSeriesView : LineSeriesView { }

    /// <summary>Markers whose size is the point's second value.</summary>
    public class BubbleSeriesView : PointSeriesView { }

    public class AreaSeriesView : XYDiagramSeriesViewBase
    {
        public int Transparency { get; set; } = 135;
        public DefaultBoolean MarkerVisibility { get; set; } = DefaultBoolean.Default;
        public RangeControlOptions RangeControlOptions { get; } = new RangeControlOptions();
    }

    /// <summary>How a series shows in a range control.</summary>
    public class RangeControlOptions
    {
        public int SeriesTransparency { get; set; }
    }

    /// <summary>An area between each point's two values.</summary>
    public class RangeAreaSeriesView : AreaSeriesView
    {
        public BorderBase Border1 { get; } = new BorderBase();
        public BorderBase Border2 { get; } = new BorderBase();
        public DefaultBoolean Marker1Visibility { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean Marker2Visibility { get; set; } = DefaultBoolean.Default;
    }

    public class BarSeriesView : XYDiagramSeriesViewBase
    {
        public RectangleFillStyle FillStyle { get; } = new RectangleFillStyle();
    }

    public class SideBySideBarSeriesView : BarSeriesView { }
    public class SideBySideStackedBarSeriesView : BarSeriesView { }

    /// <summary>Bars between each point's two values.</summary>
    public class RangeBarSeriesView : BarSeriesView { }
    public class SideBySideRangeBarSeriesView : RangeBarSeriesView { }

    public class PieSeriesView : SeriesViewBase { }

    /// <summary>A line on a polar diagram: the argument is the angle in degrees, the value the distance.</summary>
    public class ScatterPolarLineSeriesView : SeriesViewBase { }

    #endregion
}
