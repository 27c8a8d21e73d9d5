// Stand-in for DevExpress.XtraCharts (DevExpress 19.1) diagrams, axes, titles, legend, constant lines and
// annotations: no registry serves DevExpress and Mono has none. They keep what the report code sets; the chart's
// drawing reads the ranges, labels, titles and lines from them.
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum DateTimeMeasureUnit { Millisecond, Second, Minute, Hour, Day, Week, Quarter }
    public enum DateTimeGridAlignment { Millisecond, Second, Minute, Hour, Day, Week, Quarter }
    public enum LegendAlignmentHorizontal { Left, Center, RightOutside }
    public enum LegendAlignmentVertical { Top, BottomOutside }
    public enum LegendDirection { TopToBottom, LeftToRight }
    public enum ChartTitleDockStyle { Top }
    public enum ChartElementVisibility { Visible, Hidden }
    public enum ConstantLineTitleAlignment { Near, Far }
    public enum AxisAlignment { Near, Far }

    /// <summary>Outer or inner spacing of a chart element, in pixels.</summary>
    public class RectangleIndents
    {
        public int Left { get; set; }
        public int All { get; set; }
    }

    #region Titles and legend

    /// <summary>A text shown on a chart element.</summary>
    public class Title
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public Color TextColor { get; set; } = Color.Empty;
        public bool Visible { get; set; } = true;
        public DefaultBoolean Visibility { get { return Visible ? DefaultBoolean.True : DefaultBoolean.False; } set { Visible = value != DefaultBoolean.False; } }
        public StringAlignment Alignment { get; set; } = StringAlignment.Center;
        public bool WordWrap { get; set; }
        public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
        public bool Antialiasing { get; set; }
    }

    public class ChartTitle : Title
    {
        public ChartTitle() { Font = new Font("Tahoma", 12f); }
        public ChartTitleDockStyle Dock { get; set; }
        public int Indent { get; set; }
        public int MaxLineCount { get; set; }
    }

    public class AxisTitle : Title
    {
        public AxisTitle() { Visible = false; Font = new Font("Tahoma", 10f); }
    }

    public class ChartTitleCollection : Collection<ChartTitle>
    {
        public void AddRange(ChartTitle[] titles) { foreach (ChartTitle t in titles) Add(t); }
    }

    /// <summary>The legend: the names and colours of the series shown in it.</summary>
    public class Legend
    {
        public string Name { get; set; }
        public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; } = LegendAlignmentHorizontal.RightOutside;
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public LegendDirection Direction { get; set; }
        public bool EquallySpacedItems { get; set; } = true;
        public bool MarkerVisible { get; set; } = true;
        public bool TextVisible { get; set; } = true;
        public int TextOffset { get; set; }
        public int HorizontalIndent { get; set; }
        public int VerticalIndent { get; set; }
        public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
        public Font Font { get; set; } = new Font("Tahoma", 8.25f);
        public Color TextColor { get; set; } = Color.Empty;
        public Color BackColor { get; set; } = Color.Empty;
        public RectangleFillStyle FillStyle { get; } = new RectangleFillStyle();
        public BorderBase Border { get; } = new BorderBase();
        public RectangleIndents Padding { get; } = new RectangleIndents();
        public RectangleIndents Margins { get; } = new RectangleIndents();
    }

    #endregion

    #region Axes

    /// <summary>The span of an axis; unset ends follow the data.</summary>
    public class Range
    {
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
        public double SideMarginsValue { get; set; } = double.NaN;
        public bool AutoSideMargins { get; set; } = true;
        public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; }
    }

    public class ScaleGridOptionsBase
    {
        public double GridSpacing { get; set; } = 1;
        public double GridOffset { get; set; }
    }

    public class NumericScaleOptions : ScaleGridOptionsBase { }

    public class DateTimeScaleOptions : ScaleGridOptionsBase
    {
        public DateTimeMeasureUnit MeasureUnit { get; set; } = DateTimeMeasureUnit.Day;
        public DateTimeGridAlignment GridAlignment { get; set; } = DateTimeGridAlignment.Day;
    }

    public class TickmarksBase
    {
        public bool MinorVisible { get; set; } = true;
    }

    public class GridLines
    {
        public bool Visible { get; set; } = true;
    }

    /// <summary>How an axis writes its values: {V} stands for the value, with an optional format after a colon.</summary>
    public class AxisLabel
    {
        public string TextPattern { get; set; }
        public bool Visible { get; set; } = true;
        public Color TextColor { get; set; } = Color.Empty;
    }

    public class CustomAxisLabel
    {
        public CustomAxisLabel() { }
        public CustomAxisLabel(string name) { Name = name; }
        public CustomAxisLabel(string name, object axisValue) { Name = name; AxisValue = axisValue; }
        public string Name { get; set; }
        public object AxisValue { get; set; }
    }

    public class CustomAxisLabelCollection : Collection<CustomAxisLabel>
    {
        public void AddRange(CustomAxisLabel[] labels) { foreach (CustomAxisLabel l in labels) Add(l); }
    }

    public class ConstantLineTitle : Title
    {
        public new ConstantLineTitleAlignment Alignment { get; set; }
        public bool ShowBelowLine { get; set; }
    }

    /// <summary>A line across the diagram at a value of an axis.</summary>
    public class ConstantLine
    {
        public ConstantLine(string name) { Title = new ConstantLineTitle { Text = name }; }
        public ConstantLine(string name, object axisValue) : this(name) { AxisValue = axisValue; }
        public object AxisValue { get; set; }
        public Color Color { get; set; } = Color.Empty;
        public LineStyle LineStyle { get; } = new LineStyle { Thickness = 1 };
        public ConstantLineTitle Title { get; private set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public string LegendText { get; set; }
        public bool ShowBehind { get; set; }
    }

    public class ConstantLineCollection : Collection<ConstantLine> { }

    /// <summary>An axis: its ranges, scale options, labels, title and lines.</summary>
    public abstract class AxisBase
    {
        public Range VisualRange { get; } = new Range();
        public Range WholeRange { get; } = new Range();
        public NumericScaleOptions NumericScaleOptions { get; } = new NumericScaleOptions();
        public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
        public AxisLabel Label { get; } = new AxisLabel();
        public bool Logarithmic { get; set; }
        public bool Interlaced { get; set; }
        public GridLines GridLines { get; } = new GridLines();
        public int MinorCount { get; set; } = 2;
        public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;

        /// <summary>Copies the ranges, labels and scale settings of another axis.</summary>
        public void Assign(AxisBase other)
        {
            VisualRange.SetMinMaxValues(other.VisualRange.MinValue, other.VisualRange.MaxValue);
            WholeRange.SetMinMaxValues(other.WholeRange.MinValue, other.WholeRange.MaxValue);
            Label.TextPattern = other.Label.TextPattern;
            Logarithmic = other.Logarithmic;
        }
    }

    public abstract class Axis2D : AxisBase
    {
        public AxisTitle Title { get; } = new AxisTitle();
        public TickmarksBase Tickmarks { get; } = new TickmarksBase();
        public CustomAxisLabelCollection CustomLabels { get; } = new CustomAxisLabelCollection();
        public ConstantLineCollection ConstantLines { get; } = new ConstantLineCollection();
        public AxisAlignment Alignment { get; set; }
    }

    public abstract class Axis : Axis2D { }
    public abstract class AxisXBase : Axis { }
    public abstract class AxisYBase : Axis { }
    public class AxisX : AxisXBase { }
    public class AxisY : AxisYBase { }
    public class SecondaryAxisX : AxisXBase { }
    public class SecondaryAxisY : AxisYBase { }
    public class SecondaryAxisXCollection : Collection<SecondaryAxisX> { }
    public class SecondaryAxisYCollection : Collection<SecondaryAxisY> { }
    public class RadarAxisX : AxisBase { }
    public class RadarAxisY : AxisBase { }

    #endregion

    #region Diagrams

    public abstract class Diagram { }

    /// <summary>A diagram with an argument (X) axis and a value (Y) axis, and optional secondary axes.</summary>
    public class XYDiagram : Diagram
    {
        public AxisX AxisX { get; } = new AxisX();
        public AxisY AxisY { get; } = new AxisY();
        public SecondaryAxisXCollection SecondaryAxesX { get; } = new SecondaryAxisXCollection();
        public SecondaryAxisYCollection SecondaryAxesY { get; } = new SecondaryAxisYCollection();
    }

    public class PolarDiagram : Diagram
    {
        public RadarAxisX AxisX { get; } = new RadarAxisX();
        public RadarAxisY AxisY { get; } = new RadarAxisY();
        public double StartAngleInDegrees { get; set; }
    }

    /// <summary>The diagram of a pie.</summary>
    public class SimpleDiagram : Diagram { }

    #endregion

    #region Annotations and palettes

    public abstract class AnnotationAnchorPoint { }

    public class SeriesPointAnchorPoint : AnnotationAnchorPoint
    {
        public SeriesPointAnchorPoint(SeriesPoint point) { SeriesPoint = point; }
        internal SeriesPoint SeriesPoint { get; private set; }
    }

    public class RelativePosition
    {
        public double ConnectorLength { get; set; } = 15;
    }

    public abstract class Annotation
    {
        public AnnotationAnchorPoint AnchorPoint { get; set; }
        public RelativePosition ShapePosition { get; } = new RelativePosition();
        public Color BackColor { get; set; } = Color.Empty;
        public BorderBase Border { get; } = new BorderBase();
    }

    /// <summary>A text drawn at its anchor point.</summary>
    public class TextAnnotation : Annotation
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Empty;
    }

    public class AnnotationCollection : Collection<Annotation>
    {
        readonly SeriesPoint point;
        internal AnnotationCollection(SeriesPoint point) { this.point = point; }

        public TextAnnotation AddTextAnnotation() { return AddTextAnnotation(null, null); }

        /// <summary>Adds a text annotation anchored to the point that owns the collection.</summary>
        public TextAnnotation AddTextAnnotation(string name, string text)
        {
            var annotation = new TextAnnotation { Text = text, AnchorPoint = new SeriesPointAnchorPoint(point) };
            Add(annotation);
            return annotation;
        }
    }

    public class AnnotationRepository : Collection<Annotation> { }

    public class PaletteEntry
    {
        internal PaletteEntry(Color color) { Color = color; }
        public Color Color { get; private set; }
    }

    #endregion
}
