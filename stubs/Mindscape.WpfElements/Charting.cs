// Stand-in for Mindscape WPF Elements' chart (Mindscape.WpfElements.Charting), which no registry serves here: a
// plain WPF control with an X and a Y axis, the axis value conversion contract and the reset-zoom command.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Mindscape.WpfElements.Charting
{
    /// <summary>Maps data objects to positions along an axis and back (for the axis labels).</summary>
    public interface IAxisValueConverter
    {
        double GetAxisPlotPosition(object dataObject);

        object GetDataObjectAt(double axisPosition);
    }

    public class ChartAxis : Control
    {
        public static readonly DependencyProperty ValueConverterProperty =
            DependencyProperty.Register("ValueConverter", typeof(IAxisValueConverter), typeof(ChartAxis), new PropertyMetadata(null));

        public IAxisValueConverter ValueConverter
        {
            get { return (IAxisValueConverter)this.GetValue(ValueConverterProperty); }
            set { this.SetValue(ValueConverterProperty, value); }
        }
    }

    public class Chart : ItemsControl
    {
        public Chart()
        {
            this.XAxis = new ChartAxis();
            this.YAxis = new ChartAxis();
        }

        public ChartAxis XAxis { get; set; }

        public ChartAxis YAxis { get; set; }
    }

    public static class ChartCommands
    {
        /// <summary>Brings a zoomed chart back to its whole range.</summary>
        public static readonly RoutedUICommand ResetZoom = new RoutedUICommand("Reset zoom", "ResetZoom", typeof(ChartCommands));
    }
}
