/*
 * Pairs a chart series with its X range as longs and its Y range as floats.
 */
using DevExpress.Xpf.Charts;
using System;

namespace FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events
{
    public struct SeriesDataMinMax
    {
        public XYSeries2D Series;
        public Tuple<long, long> XminMax;
        public Tuple<float, float> YminMax;
    }
}
