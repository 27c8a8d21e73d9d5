/*
 * Groups a chart series with its X range as long values and its Y range as float values.
 */
using DevExpress.XtraCharts;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils
{
    public struct SeriesDataMinMax
    {
        public Series Series;
        public Tuple<long, long> XminMax;
        public Tuple<float, float> YminMax;
    }
}
