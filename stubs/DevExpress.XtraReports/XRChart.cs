// Stand-in for DevExpress.XtraReports.UI.XRChart (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The report chart control holds a chart of the charts stand-in (series, diagram, legend, titles, annotations);
// the report's layout draws it as an image of the control's size.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;

namespace DevExpress.XtraReports.UI
{
    public class XRChart : XRControl, ISupportInitialize
    {
        public XRChart() { WidthF = 300f; HeightF = 200f; }

        internal Chart Chart { get; } = new Chart();
        public SeriesCollection Series { get { return Chart.Series; } }
        public SeriesTemplate SeriesTemplate { get { return Chart.SeriesTemplate; } }
        public Legend Legend { get { return Chart.Legend; } }
        public ChartTitleCollection Titles { get { return Chart.Titles; } }
        public AnnotationRepository AnnotationRepository { get { return Chart.AnnotationRepository; } }
        public Diagram Diagram { get { return Chart.Diagram; } set { Chart.Diagram = value; } }
        public string PaletteName { get { return Chart.PaletteName; } set { Chart.PaletteName = value; } }
        public object DataSource { get { return Chart.DataSource; } set { Chart.DataSource = value; } }
        public PaletteEntry[] GetPaletteEntries(int count) { return Chart.GetPaletteEntries(count); }
        /// <summary>The stand-in draws no point labels, so it raises no such event.</summary>
        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint { add { } remove { } }

        /// <summary>The series as the designer writes them.</summary>
        public Series[] SeriesSerializable
        {
            get { var all = new Series[Series.Count]; Series.CopyTo(all, 0); return all; }
            set { Series.Clear(); foreach (Series s in value ?? new Series[0]) Series.Add(s); }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
