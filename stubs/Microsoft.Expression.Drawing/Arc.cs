// Stand-in for Microsoft.Expression.Drawing's Arc shape (Blend SDK), which no registry serves here: a ring segment
// from StartAngle to EndAngle (degrees, 0 at the top, clockwise), ArcThickness wide, in pixels or as a share of
// the radius, drawn inside the shape's bounds.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]

namespace Microsoft.Expression.Media
{
    /// <summary>How a length is given.</summary>
    public enum UnitType
    {
        Pixel,
        Percent
    }
}

namespace Microsoft.Expression.Shapes
{
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessUnitProperty =
            DependencyProperty.Register("ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)this.GetValue(StartAngleProperty); }
            set { this.SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)this.GetValue(EndAngleProperty); }
            set { this.SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)this.GetValue(ArcThicknessProperty); }
            set { this.SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)this.GetValue(ArcThicknessUnitProperty); }
            set { this.SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = this.RenderSize.Width > 0 ? this.RenderSize.Width : (double.IsNaN(this.Width) ? 0 : this.Width);
                double height = this.RenderSize.Height > 0 ? this.RenderSize.Height : (double.IsNaN(this.Height) ? 0 : this.Height);
                double half = this.StrokeThickness / 2;
                double outerRadius = Math.Max(0, Math.Min(width, height) / 2 - half);
                if (outerRadius <= 0) return Geometry.Empty;

                double thickness = this.ArcThicknessUnit == UnitType.Percent ? this.ArcThickness * outerRadius : this.ArcThickness;
                double innerRadius = Math.Max(0, outerRadius - Math.Max(0, thickness));
                var center = new Point(width / 2, height / 2);

                double sweep = this.EndAngle - this.StartAngle;
                if (Math.Abs(sweep) >= 360)
                {
                    var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                    ring.Children.Add(new EllipseGeometry(center, outerRadius, outerRadius));
                    if (innerRadius > 0) ring.Children.Add(new EllipseGeometry(center, innerRadius, innerRadius));
                    return ring;
                }

                bool isLargeArc = Math.Abs(sweep) > 180;
                SweepDirection outerDirection = sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection innerDirection = sweep >= 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                var figure = new PathFigure { StartPoint = PointAt(center, outerRadius, this.StartAngle), IsClosed = innerRadius < outerRadius };
                figure.Segments.Add(new ArcSegment(PointAt(center, outerRadius, this.EndAngle), new Size(outerRadius, outerRadius), 0, isLargeArc, outerDirection, true));
                if (innerRadius < outerRadius)
                {
                    figure.Segments.Add(new LineSegment(PointAt(center, innerRadius, this.EndAngle), true));
                    figure.Segments.Add(new ArcSegment(PointAt(center, innerRadius, this.StartAngle), new Size(innerRadius, innerRadius), 0, isLargeArc, innerDirection, true));
                }

                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        /// <summary>The point at the angle (0 at the top, clockwise) on the circle.</summary>
        private static Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
        }
    }
}
