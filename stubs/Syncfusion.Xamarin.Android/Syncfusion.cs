// Stand-in for Syncfusion's Xamarin.Android controls (Com.Syncfusion.Charts SfChart and
// Com.Syncfusion.Sfbusyindicator SfBusyIndicator) and Syncfusion.Licensing: the product is not served here.
// The chart keeps its axes, series (with their bound ItemsSource), legend and behaviors; nothing is drawn.
// Axis labels are made (and LabelCreated raised) for a numerical axis's range, as the chart does on layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>The key the app registered (Syncfusion checks it; the stand-in keeps it).</summary>
        public static string RegisteredKey { get; private set; }
        public static void RegisterLicense(string licenseKey) => RegisteredKey = licenseKey;
    }
}

namespace Com.Syncfusion.Sfbusyindicator.Enums
{
    public enum AnimationTypes { Ball, Battery, DoubleCircle, ECG, Globe, GlobeSpinner, HorizontalPulsingBox, MovieTimer, Print, Rectangle, RollingBall, SingleCircle, SlicedCircle, ZoomingTarget, Gear, Box, CircularMaterial, CircularMaterial2, LinearMaterial }
}

namespace Com.Syncfusion.Sfbusyindicator
{
    [Register("com/syncfusion/sfbusyindicator/SfBusyIndicator")]
    public class SfBusyIndicator : Android.Widget.FrameLayout
    {
        public SfBusyIndicator(Context context) : base(context) { }
        public SfBusyIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsBusy { get; set; }
        public string Title { get; set; }
        public Android.Graphics.Color TextColor { get; set; }
        public Enums.AnimationTypes AnimationType { get; set; }
        public double ViewBoxHeight { get; set; }
        public double ViewBoxWidth { get; set; }
        public double Duration { get; set; }
    }
}

namespace Com.Syncfusion.Charts
{
    public enum Visibility { Visible, Gone, Invisible }
    public enum ChartDock { Bottom, Top, Left, Right, Floating }
    public enum ChartOrientation { Auto, Horizontal, Vertical }
    public enum ChartColorPalette { Metro, Custom, None, Natural, Pastel }
    public enum ChartLegendIcon { None, SeriesType, Circle, Rectangle, StraightLine, VerticalLine, Diamond, Pentagon, Triangle, InvertedTriangle, Cross, Plus, Hexagon }
    public enum ChartPolarAngle { Rotate0, Rotate90, Rotate180, Rotate270 }
    public enum PolarChartDrawType { Area, Line }

    [Register("com/syncfusion/charts/SfChart")]
    public class SfChart : Android.Widget.FrameLayout
    {
        public SfChart(Context context) : base(context) { }
        public SfChart(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ChartLegend Legend { get; set; } = new ChartLegend();
        public ChartColorModel ColorModel { get; set; } = new ChartColorModel();
        public IList<ChartBehavior> Behaviors { get; } = new List<ChartBehavior>();
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ChartTitle Title { get; } = new ChartTitle();
        ChartAxis _primary, _secondary;
        public ChartAxis PrimaryAxis { get => _primary; set { _primary = value; value?.CreateLabels(); } }
        public ChartAxis SecondaryAxis { get => _secondary; set { _secondary = value; value?.CreateLabels(); } }
    }

    public class ChartTitle : Java.Lang.Object
    {
        public string Text { get; set; } = "";
        public float TextSize { get; set; }
    }

    public class ChartLegend : Java.Lang.Object
    {
        public Visibility Visibility { get; set; } = Visibility.Gone;
        public ChartDock DockPosition { get; set; }
        public ChartOrientation Orientation { get; set; }
        public bool ToggleSeriesVisibility { get; set; }
    }

    public class ChartColorModel : Java.Lang.Object
    {
        public ChartColorPalette ColorPalette { get; set; }
        public IList<Android.Graphics.Color> CustomColors { get; set; } = new List<Android.Graphics.Color>();
    }

    public abstract class ChartBehavior : Java.Lang.Object { }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool ScrollingEnabled { get; set; } = true;
        public bool ZoomingEnabled { get; set; } = true;
        public bool DoubleTapEnabled { get; set; } = true;
        public bool SelectionZoomingEnabled { get; set; }
    }

    public class ChartAxisLabel : Java.Lang.Object
    {
        public Java.Lang.Object LabelContent { get; set; }
        public double Position { get; set; }
    }

    public abstract class ChartAxis : Java.Lang.Object
    {
        public ChartTitle Title { get; } = new ChartTitle();
        public bool Inversed { get; set; }
        public float LabelRotationAngle { get; set; }
        public ChartPolarAngle PolarAngle { get; set; }
        public bool ShowMajorGridLines { get; set; } = true;
        public IList<ChartAxisLabel> VisibleLabels { get; } = new List<ChartAxisLabel>();
        public event EventHandler<LabelCreatedEventArgs> LabelCreated;
        internal virtual void CreateLabels() { }
        protected void AddLabel(double position, string text)
        {
            var label = new ChartAxisLabel { Position = position, LabelContent = text };
            LabelCreated?.Invoke(this, new LabelCreatedEventArgs(label));
            VisibleLabels.Add(label);
        }
        public class LabelCreatedEventArgs : EventArgs
        {
            public LabelCreatedEventArgs(ChartAxisLabel label) { AxisLabel = label; }
            public ChartAxisLabel AxisLabel { get; }
        }
    }

    public class CategoryAxis : ChartAxis { }

    /// <summary>A numerical axis: with a range and interval set, its labels are the values from minimum to maximum.</summary>
    public class NumericalAxis : ChartAxis
    {
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public double? Interval { get; set; }
        internal override void CreateLabels()
        {
            VisibleLabels.Clear();
            if (Minimum == null || Maximum == null || Interval == null || Interval <= 0) return;
            for (double v = Minimum.Value; v <= Maximum.Value; v += Interval.Value)
                AddLabel(v, v.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public abstract class ChartSeries : Java.Lang.Object
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string Label { get; set; }
        public Android.Graphics.Color Color { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public bool TooltipEnabled { get; set; }
        public bool VisibilityOnLegend { get; set; } = true;
        public float Alpha { get; set; } = 1f;
        public float StrokeWidth { get; set; }
        public bool EnableAnimation { get; set; }
    }

    public abstract class XyDataSeries : ChartSeries
    {
        public string YBindingPath { get; set; }
    }

    public class LineSeries : XyDataSeries { }
    public class ColumnSeries : XyDataSeries { }
    public class PolarSeries : XyDataSeries
    {
        public PolarChartDrawType DrawType { get; set; }
        public bool Closed { get; set; } = true;
    }
    public class RangeColumnSeries : ChartSeries
    {
        public string High { get; set; }
        public string Low { get; set; }
    }
}
