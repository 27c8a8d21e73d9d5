// Stand-in for DevExpress WPF charts (DevExpress.Xpf.Charts), which no registry serves here and Mono can't run.
// The chart is a plain WPF control that holds what the client's chart behaviors build (diagram, axes, series,
// points, legend, titles, crosshair options) and raises the events they handle; it draws nothing of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/charts", "dxc")]

namespace DevExpress.Xpf.Charts
{
    /// <summary>A visual part of a chart.</summary>
    public abstract class ChartElementBase : Control
    {
    }

    public abstract class ChartElement : ChartElementBase
    {
    }

    /// <summary>A part of a chart that is not drawn by itself (ranges, points, options).</summary>
    public abstract class ChartNonVisualElement : DependencyObject
    {
    }

    /// <summary>A list of chart parts, as the chart's collections are.</summary>
    public class ChartElementCollection<T> : ObservableCollection<T>
    {
    }

    public class ChartDependencyObjectCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                this.Add(item);
            }
        }

        /// <summary>Starts a batch of changes (the stand-in applies each change as it comes).</summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class TitleCollection : ChartElementCollection<Title>
    {
    }

    public class LegendCollection : ChartElementCollection<Legend>
    {
    }

    /// <summary>The colors given to series in turn.</summary>
    public class Palette : List<Color>
    {
        public Palette(IEnumerable<Color> colors)
            : base(colors)
        {
        }

        public new Color this[int index]
        {
            get { return base[((index % this.Count) + this.Count) % this.Count]; }
        }
    }

    public class ChartControl : Control
    {
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register("Diagram", typeof(Diagram), typeof(ChartControl), new PropertyMetadata(null));

        public static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register("Legend", typeof(Legend), typeof(ChartControl), new PropertyMetadata(null));

        public ChartControl()
        {
            this.Titles = new TitleCollection();
            this.Legends = new LegendCollection();
            this.CrosshairOptions = new CrosshairOptions();
            this.Palette = new Palette(new[]
            {
                Color.FromRgb(0x5B, 0x9B, 0xD5), Color.FromRgb(0xED, 0x7D, 0x31), Color.FromRgb(0xA5, 0xA5, 0xA5),
                Color.FromRgb(0xFF, 0xC0, 0x00), Color.FromRgb(0x44, 0x72, 0xC4), Color.FromRgb(0x70, 0xAD, 0x47),
                Color.FromRgb(0x25, 0x5E, 0x91), Color.FromRgb(0x9E, 0x48, 0x0E), Color.FromRgb(0x63, 0x63, 0x63),
                Color.FromRgb(0x99, 0x73, 0x00), Color.FromRgb(0x26, 0x44, 0x78), Color.FromRgb(0x43, 0x68, 0x2B),
            });
            this.AutoLayout = true;
        }

        public event System.Windows.RoutedEventHandler BoundDataChanged;

        public event CustomDrawCrosshairEventHandler CustomDrawCrosshair;

        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;

        public Diagram Diagram
        {
            get { return (Diagram)this.GetValue(DiagramProperty); }
            set { this.SetValue(DiagramProperty, value); }
        }

        public Legend Legend
        {
            get { return (Legend)this.GetValue(LegendProperty); }
            set { this.SetValue(LegendProperty, value); }
        }

        public LegendCollection Legends { get; private set; }

        public TitleCollection Titles { get; private set; }

        public CrosshairOptions CrosshairOptions { get; set; }

        public bool? CrosshairEnabled { get; set; }

        public bool? ToolTipEnabled { get; set; }

        public ToolTipOptions ToolTipOptions { get; set; }

        public ChartToolTipController ToolTipController { get; set; }

        public Palette Palette { get; set; }

        public bool AutoLayout { get; set; }

        /// <summary>What lies under the point: nothing is drawn here, so no series or point is ever hit.</summary>
        public ChartHitInfo CalcHitInfo(Point point)
        {
            return new ChartHitInfo();
        }

        /// <summary>Writes the chart as it is shown to a PNG image.</summary>
        public void ExportToImage(Stream stream)
        {
            int width = Math.Max(1, (int)Math.Ceiling(this.ActualWidth));
            int height = Math.Max(1, (int)Math.Ceiling(this.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }

        /// <summary>Writes the chart as it is shown to a PNG image file.</summary>
        public void ExportToImage(string filePath)
        {
            using (var stream = File.Create(filePath))
            {
                ExportToImage(stream);
            }
        }
    }

    public class CrosshairOptions : ChartNonVisualElement
    {
        public CrosshairOptions()
        {
            this.ShowArgumentLine = true;
        }

        public bool ShowArgumentLine { get; set; }

        public bool ShowValueLine { get; set; }

        public CrosshairLabelPosition CommonLabelPosition { get; set; }
    }

    public abstract class CrosshairLabelPosition : ChartNonVisualElement
    {
        public Point Offset { get; set; }
    }

    public class CrosshairMousePosition : CrosshairLabelPosition
    {
    }

    public class ToolTipOptions : ChartNonVisualElement
    {
        public bool ShowForPoints { get; set; } = true;

        public bool ShowForSeries { get; set; }
    }

    public class ChartToolTipController : ChartNonVisualElement
    {
        public TimeSpan InitialDelay { get; set; }
    }

    /// <summary>What lies under a point of the chart.</summary>
    public class ChartHitInfo
    {
        public Series Series { get; internal set; }

        public SeriesPoint SeriesPoint { get; internal set; }
    }
}
