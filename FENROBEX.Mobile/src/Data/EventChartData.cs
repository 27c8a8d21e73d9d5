/*
 * Carries everything a chart needs to draw event measurement series: one value list per series,
 * legend names, colors and phases, the Y-axis title and scale factor, and the value range. One
 * constructor is for time-based charts and fills LocalDateTimeList. The other is for
 * harmonic-spectrum charts and fills the harmonic order range instead.
 */
using System.Collections.Generic;
using System.Drawing;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;

namespace FENROBEX.Mobile.Data
{
    public class EventChartData
    {
        /// <summary>
        /// Set only by the constructors, because the private setters keep the object unchanged
        /// after it is built.
        /// </summary>
        public float MaxVal { get; private set; }
        public float MinVal { get; private set; }
        public double MultiplyByForChart { get; private set; }
        public string AxisYTitle { get; private set; }
        public List<PQZDateTime> LocalDateTimeList { get; private set; }
        public List<List<float>> MsrPrmValuesMatrix { get; private set; }
        public List<string> MsrPrmNameForChartLegendList { get; private set; }
        public List<Color> SeriesColorList { get; private set; }
        public List<PhaseMeasurementEnum> PhaseList { get; private set; }
        public short MaxEventHarmonicNum { get; private set; }
        public short MinEventHarmonicNum { get; private set; }
        public short QuantityNum { get; private set; }

        /// <summary>
        /// Time-based variant: MinEventHarmonicNum and MaxEventHarmonicNum stay 0. The lists are
        /// stored as references, so the caller's later changes to them show through.
        /// </summary>
        public EventChartData(List<List<float>> msrPrmValuesMatrix,
                                List<string> msrPrmNameForChartLegendList,
                                List<Color> seriesColorList, List<PhaseMeasurementEnum> phaseList,
                                List<PQZDateTime> localDateTimeList, string axisYTitle,
                                double multiplyByForChart, short quantityNum, float minVal, float maxVal)
        {
            MaxVal = maxVal;
            MinVal = minVal;
            MultiplyByForChart = multiplyByForChart;
            AxisYTitle = axisYTitle;
            LocalDateTimeList = localDateTimeList;
            MsrPrmValuesMatrix = msrPrmValuesMatrix;
            MsrPrmNameForChartLegendList = msrPrmNameForChartLegendList;
            SeriesColorList = seriesColorList;
            PhaseList = phaseList;
            QuantityNum = quantityNum;
        }

        /// <summary>
        /// Harmonic variant: LocalDateTimeList stays null, so consumers must not assume a time axis
        /// exists. Note that the order of the minimum and maximum harmonic parameters is the
        /// reverse of the value range order (minVal, maxVal) used after them.
        /// </summary>
        public EventChartData(List<List<float>> msrPrmValuesMatrix,
                                List<string> msrPrmNameForChartLegendList,
                                List<Color> seriesColorList, List<PhaseMeasurementEnum> phaseList,
                                string axisYTitle,
                                double multiplyByForChart, short minEventHarmonicNum, short maxEventHarmonicNum, short quantityNum,
                                float minVal, float maxVal)
        {
            MaxVal = maxVal;
            MinVal = minVal;
            MultiplyByForChart = multiplyByForChart;
            AxisYTitle = axisYTitle;
            MsrPrmValuesMatrix = msrPrmValuesMatrix;
            MsrPrmNameForChartLegendList = msrPrmNameForChartLegendList;
            MaxEventHarmonicNum = maxEventHarmonicNum;
            MinEventHarmonicNum = minEventHarmonicNum;
            SeriesColorList = seriesColorList;
            PhaseList = phaseList;
            QuantityNum = quantityNum;
        }
    }
}
