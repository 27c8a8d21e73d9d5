// Stand-in for DevExpress WPF chart titles, legends and crosshair event data (DevExpress.Xpf.Charts), which no
// registry serves here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public enum HorizontalPosition
    {
        LeftOutside,
        Left,
        Center,
        Right,
        RightOutside
    }

    public enum VerticalPosition
    {
        TopOutside,
        Top,
        Center,
        Bottom,
        BottomOutside
    }

    public abstract class TitleBase : ChartElement
    {
        public object Content { get; set; }
    }

    public class Title : TitleBase
    {
    }

    public enum LegendItemVisibilityMode
    {
        Auto,
        Custom,
        Manual
    }

    public enum LegendMarkerMode
    {
        Marker,
        CheckBox,
        CheckBoxAndMarker,
        None
    }

    /// <summary>A legend entry added by the code rather than made from a series.</summary>
    public class CustomLegendItem : ChartElement
    {
        public string Text { get; set; }

        public Brush MarkerBrush { get; set; }

        public DataTemplate MarkerTemplate { get; set; }
    }

    /// <summary>An entry of the legend as shown.</summary>
    public class LegendItem
    {
        public string Text { get; set; }
    }

    public class Legend : ChartElement
    {
        public Legend()
        {
            this.CustomItems = new ObservableCollection<CustomLegendItem>();
            this.Items = new ObservableCollection<LegendItem>();
        }

        public ObservableCollection<CustomLegendItem> CustomItems { get; private set; }

        public ObservableCollection<LegendItem> Items { get; private set; }

        public LegendItemVisibilityMode ItemVisibilityMode { get; set; }

        public LegendMarkerMode MarkerMode { get; set; }

        public HorizontalPosition HorizontalPosition { get; set; }

        public VerticalPosition VerticalPosition { get; set; }

        public Orientation Orientation { get; set; }

        public Thickness IndentFromDiagram { get; set; }
    }

    public delegate void CustomDrawCrosshairEventHandler(object sender, CustomDrawCrosshairEventArgs e);

    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    public delegate void XYDiagram2DZoomEventHandler(object sender, XYDiagram2DZoomEventArgs e);

    public delegate void XYDiagram2DScrollEventHandler(object sender, XYDiagram2DScrollEventArgs e);

    /// <summary>A text of the crosshair (a point's label or a group's header).</summary>
    public class CrosshairLabelElement
    {
        public string Text { get; set; }

        public string HeaderText { get; set; }

        public string FooterText { get; set; }

        public bool Visible { get; set; } = true;

        public bool MarkerVisible { get; set; } = true;

        public Brush MarkerFill { get; set; }
    }

    public class CrosshairGroupHeaderElement : CrosshairLabelElement
    {
    }

    /// <summary>The crosshair's part for one point of one series.</summary>
    public class CrosshairElement
    {
        public CrosshairElement(Series series, SeriesPoint seriesPoint)
        {
            this.Series = series;
            this.SeriesPoint = seriesPoint;
            this.LabelElement = new CrosshairLabelElement();
            this.AxisLabelElement = new CrosshairLabelElement();
            this.Visible = true;
        }

        public bool Visible { get; set; }

        public CrosshairLabelElement AxisLabelElement { get; private set; }

        public Series Series { get; private set; }

        public SeriesPoint SeriesPoint { get; private set; }

        public CrosshairLabelElement LabelElement { get; private set; }
    }

    public class CrosshairElementGroup
    {
        public CrosshairElementGroup(IEnumerable<CrosshairElement> elements)
        {
            this.CrosshairElements = new List<CrosshairElement>(elements);
            this.HeaderElement = new CrosshairGroupHeaderElement();
        }

        public List<CrosshairElement> CrosshairElements { get; private set; }

        public CrosshairGroupHeaderElement HeaderElement { get; private set; }
    }

    public class CustomDrawCrosshairEventArgs : EventArgs
    {
        public CustomDrawCrosshairEventArgs(IEnumerable<CrosshairElementGroup> groups)
        {
            this.CrosshairElementGroups = new List<CrosshairElementGroup>(groups);
        }

        public List<CrosshairElementGroup> CrosshairElementGroups { get; private set; }

        public IEnumerable<CrosshairElement> CrosshairElements
        {
            get
            {
                foreach (var group in this.CrosshairElementGroups)
                {
                    foreach (var element in group.CrosshairElements)
                    {
                        yield return element;
                    }
                }
            }
        }
    }

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public CustomDrawSeriesPointEventArgs(SeriesPoint seriesPoint, string labelText)
        {
            this.SeriesPoint = seriesPoint;
            this.LabelText = labelText;
        }

        public SeriesPoint SeriesPoint { get; private set; }

        public string LabelText { get; set; }
    }

    public class XYDiagram2DZoomEventArgs : RoutedEventArgs
    {
        public XYDiagram2DZoomEventArgs(RangeInfo oldXRange, RangeInfo newXRange, RangeInfo oldYRange, RangeInfo newYRange)
        {
            this.OldXRange = oldXRange;
            this.NewXRange = newXRange;
            this.OldYRange = oldYRange;
            this.NewYRange = newYRange;
        }

        public RangeInfo OldXRange { get; private set; }

        public RangeInfo NewXRange { get; private set; }

        public RangeInfo OldYRange { get; private set; }

        public RangeInfo NewYRange { get; private set; }
    }

    public class XYDiagram2DScrollEventArgs : RoutedEventArgs
    {
        public XYDiagram2DScrollEventArgs(RangeInfo oldXRange, RangeInfo newXRange, RangeInfo oldYRange, RangeInfo newYRange)
        {
            this.OldXRange = oldXRange;
            this.NewXRange = newXRange;
            this.OldYRange = oldYRange;
            this.NewYRange = newYRange;
        }

        public RangeInfo OldXRange { get; private set; }

        public RangeInfo NewXRange { get; private set; }

        public RangeInfo OldYRange { get; private set; }

        public RangeInfo NewYRange { get; private set; }
    }
}
