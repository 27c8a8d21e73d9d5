// Stand-in for DevExpress WPF chart diagrams (DevExpress.Xpf.Charts), which no registry serves here: each diagram
// holds its series and axes; XY diagrams map between screen points and axis values through the axes' ranges.
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public abstract class Diagram : ChartElement
    {
        protected Diagram()
        {
            this.Series = new SeriesCollection();
        }

        public SeriesCollection Series { get; private set; }

        /// <summary>Makes the axis belong to this diagram.</summary>
        protected T Own<T>(T axis) where T : Axis
        {
            if (axis != null) axis.Diagram = this;
            return axis;
        }
    }

    public abstract class Diagram2D : Diagram
    {
    }

    public class Pane : ChartElement
    {
        public Brush DomainBrush { get; set; }
    }

    public class NavigationOptions : ChartNonVisualElement
    {
    }

    /// <summary>Axes of a diagram: each added axis learns its diagram (its automatic range reads the diagram's series).</summary>
    public class AxisCollection<T> : ChartElementCollection<T> where T : Axis
    {
        private readonly Diagram diagram;

        public AxisCollection(Diagram diagram)
        {
            this.diagram = diagram;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Diagram = this.diagram;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            item.Diagram = this.diagram;
            base.SetItem(index, item);
        }
    }

    public class SecondaryAxisXCollection : AxisCollection<SecondaryAxisX2D>
    {
        public SecondaryAxisXCollection(Diagram diagram)
            : base(diagram)
        {
        }
    }

    public class SecondaryAxisYCollection : AxisCollection<SecondaryAxisY2D>
    {
        public SecondaryAxisYCollection(Diagram diagram)
            : base(diagram)
        {
        }
    }

    public class XYDiagram2D : Diagram2D
    {
        public static readonly DependencyProperty SeriesAxisXProperty =
            DependencyProperty.RegisterAttached("SeriesAxisX", typeof(AxisX2D), typeof(XYDiagram2D), new PropertyMetadata(null));

        public static readonly DependencyProperty SeriesAxisYProperty =
            DependencyProperty.RegisterAttached("SeriesAxisY", typeof(AxisY2D), typeof(XYDiagram2D), new PropertyMetadata(null));

        public XYDiagram2D()
        {
            this.SecondaryAxesX = new SecondaryAxisXCollection(this);
            this.SecondaryAxesY = new SecondaryAxisYCollection(this);
            this.DefaultPane = new Pane();
        }

        public event XYDiagram2DZoomEventHandler Zoom;

        public event XYDiagram2DScrollEventHandler Scroll;

        private AxisX2D axisX;
        private AxisY2D axisY;

        public AxisX2D AxisX
        {
            get { return this.axisX; }
            set { this.axisX = this.Own(value); }
        }

        public AxisY2D AxisY
        {
            get { return this.axisY; }
            set { this.axisY = this.Own(value); }
        }

        /// <summary>The axes in use: the ones set, or default ones made on first use.</summary>
        public AxisX2D ActualAxisX
        {
            get { return this.AxisX ?? (this.AxisX = new AxisX2D()); }
        }

        public AxisY2D ActualAxisY
        {
            get { return this.AxisY ?? (this.AxisY = new AxisY2D()); }
        }

        public SecondaryAxisXCollection SecondaryAxesX { get; private set; }

        public SecondaryAxisYCollection SecondaryAxesY { get; private set; }

        public Pane DefaultPane { get; set; }

        public NavigationOptions NavigationOptions { get; set; }

        public bool EnableAxisXNavigation { get; set; }

        public bool EnableAxisYNavigation { get; set; }

        public bool Rotated { get; set; }

        public static void SetSeriesAxisX(XYSeries series, AxisX2D axis)
        {
            series.SetValue(SeriesAxisXProperty, axis);
        }

        public static AxisX2D GetSeriesAxisX(XYSeries series)
        {
            return (AxisX2D)series.GetValue(SeriesAxisXProperty);
        }

        public static void SetSeriesAxisY(XYSeries series, AxisY2D axis)
        {
            series.SetValue(SeriesAxisYProperty, axis);
        }

        public static AxisY2D GetSeriesAxisY(XYSeries series)
        {
            return (AxisY2D)series.GetValue(SeriesAxisYProperty);
        }

        /// <summary>
        /// The axis values at a point of the diagram, by linear mapping over the primary axes' shown ranges (x from the
        /// left edge, y from the bottom edge); empty when the point is outside the diagram or a range is unknown.
        /// </summary>
        public DiagramCoordinates PointToDiagram(Point point)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            double xMin, xMax, yMin, yMax;
            if (width <= 0 || height <= 0 || point.X < 0 || point.Y < 0 || point.X > width || point.Y > height
                || !Range.TryGetLimits(this.AxisX, out xMin, out xMax) || !Range.TryGetLimits(this.AxisY, out yMin, out yMax))
            {
                return new DiagramCoordinates();
            }

            double fx = this.Rotated ? (height - point.Y) / height : point.X / width;
            double fy = this.Rotated ? point.X / width : (height - point.Y) / height;
            return new DiagramCoordinates(xMin + fx * (xMax - xMin), yMin + fy * (yMax - yMin), this.AxisX.DateTimeArgumentScale);
        }

        /// <summary>The point of the diagram where the argument and value are shown (the reverse of PointToDiagram).</summary>
        public ControlCoordinates DiagramToPoint(double argument, double value)
        {
            double xMin, xMax, yMin, yMax;
            if (!Range.TryGetLimits(this.AxisX, out xMin, out xMax) || !Range.TryGetLimits(this.AxisY, out yMin, out yMax)
                || xMax == xMin || yMax == yMin)
            {
                return new ControlCoordinates(new Point(double.NaN, double.NaN));
            }

            double fx = (argument - xMin) / (xMax - xMin);
            double fy = (value - yMin) / (yMax - yMin);
            return this.Rotated
                ? new ControlCoordinates(new Point(fy * this.ActualWidth, this.ActualHeight - fx * this.ActualHeight))
                : new ControlCoordinates(new Point(fx * this.ActualWidth, this.ActualHeight - fy * this.ActualHeight));
        }

        public ControlCoordinates DiagramToPoint(DateTime argument, double value)
        {
            return this.DiagramToPoint((double)argument.Ticks, value);
        }
    }

    public class SimpleDiagram2D : Diagram2D
    {
    }

    public abstract class CircularDiagram2D : Diagram2D
    {
        public Brush DomainBrush { get; set; }
    }

    public class PolarDiagram2D : CircularDiagram2D
    {
        private PolarAxisX2D axisX;
        private PolarAxisY2D axisY;

        public PolarAxisX2D AxisX
        {
            get { return this.axisX; }
            set { this.axisX = this.Own(value); }
        }

        public PolarAxisY2D AxisY
        {
            get { return this.axisY; }
            set { this.axisY = this.Own(value); }
        }

        public double StartAngle { get; set; }
    }

    public abstract class Diagram3D : Diagram
    {
        public bool RuntimeRotation { get; set; }

        public double ZoomPercent { get; set; }

        public double VerticalScrollPercent { get; set; }
    }

    public class XYDiagram3D : Diagram3D
    {
        private AxisX3D axisX;
        private AxisY3D axisY;

        public AxisX3D AxisX
        {
            get { return this.axisX; }
            set { this.axisX = this.Own(value); }
        }

        public AxisY3D AxisY
        {
            get { return this.axisY; }
            set { this.axisY = this.Own(value); }
        }

        public double SeriesDistance { get; set; }

        public double SeriesPadding { get; set; }
    }

    /// <summary>Axis values at a point of a diagram.</summary>
    public class DiagramCoordinates
    {
        private readonly bool isDateTime;

        public DiagramCoordinates()
        {
            this.IsEmpty = true;
        }

        public DiagramCoordinates(double numericalArgument, double numericalValue, bool isDateTime)
        {
            this.NumericalArgument = numericalArgument;
            this.NumericalValue = numericalValue;
            this.isDateTime = isDateTime;
        }

        public bool IsEmpty { get; private set; }

        public double NumericalArgument { get; private set; }

        public double NumericalValue { get; private set; }

        public DateTime DateTimeArgument
        {
            get { return this.isDateTime ? new DateTime((long)this.NumericalArgument) : DateTime.MinValue; }
        }
    }

    /// <summary>A point of a chart control.</summary>
    public class ControlCoordinates
    {
        public ControlCoordinates(Point point)
        {
            this.Point = point;
        }

        public Point Point { get; private set; }
    }
}
