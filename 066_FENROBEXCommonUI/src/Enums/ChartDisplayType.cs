using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// None is 0 and is the default. Values are implicit and sequential, so inserting a member
    /// renumbers every later one; append new types at the end. Some labels differ from member
    /// names.
    /// </summary>
    public enum ChartDisplayType
    {
        [LocalizedDescription("Investigation_ChartDisplayType_None", "None")]
        None,
        [LocalizedDescription("Investigation_ChartDisplayType_Trend", "Trend")]
        Trend,
        [LocalizedDescription("Investigation_ChartDisplayType_Spectrum", "Spectrum")]
        Spectrum,
        [LocalizedDescription("Investigation_ChartDisplayType_Grid", "Grid")]
        Grid,
        [LocalizedDescription("Investigation_ChartDisplayType_ScatterParameter", "Scatter Parameter")]
        ScatterParameter,
        [LocalizedDescription("Investigation_ChartDisplayType_ScatterEvent", "Scatter Event")]
        ScatterEvent,
        [LocalizedDescription("Investigation_ChartDisplayType_Event", "Event")]
        Event,
        [LocalizedDescription("Investigation_ChartDisplayType_Statistics", "Statistics")]
        Statistics,
        [LocalizedDescription("Investigation_ChartDisplayType_Phasor", "Phasor")]
        Phasor,
        [LocalizedDescription("Investigation_ChartDisplayType_CyclicHistogram", "Cyclic Histogram")]
        CyclicHistogram,
        [LocalizedDescription("Investigation_ChartDisplayType_Summary", "Summary")]
        Summary,
        [LocalizedDescription("Investigation_ChartDisplayType_Template", "Template")]
        Template,
        [LocalizedDescription("Investigation_ChartDisplayType_Energy", "Energy")]
        Energy,
        [LocalizedDescription("Investigation_ChartDisplayType_RealTimeTrend", "Real Time Trend")]
        RealTimeTrend,        
        [LocalizedDescription("Investigation_ChartDisplayType_RealTimeSpectrum", "Real Time Spectrum")]
        RealTimeSpectrum,
        [LocalizedDescription("Investigation_ChartDisplayType_RealTimePhasor", "Real Time Phasor")]
        RealTimePhasor,
        /// <summary>
        /// Its label drops the "Real Time" prefix that the other real-time types show.
        /// </summary>
        [LocalizedDescription("Investigation_ChartDisplayType_RealTimeWaveform", "Waveform")]
        RealTimeWaveform,
        [LocalizedDescription("Investigation_ChartDisplayType_Unipede", "Unipede")]
        Unipede,
        /// <summary>
        /// The default labels of the four energy entries that follow have no space between the
        /// words.
        /// </summary>
        [LocalizedDescription("Investigation_ChartDisplayType_EnergyTrend", "EnergyTrend")]
        EnergyTrend,
        [LocalizedDescription("Investigation_ChartDisplayType_EnergyPie", "EnergyPie")]
        EnergyPie,
        [LocalizedDescription("Investigation_ChartDisplayType_EnergyBars", "EnergyBars")]
        EnergyBars,
        [LocalizedDescription("Investigation_ChartDisplayType_EnergyBilling", "EnergyBilling")]
        EnergyBilling,
        [LocalizedDescription("Investigation_ChartDisplayType_EnergyTable", "EnergyTable")]
        EnergyTable,
        [LocalizedDescription("Investigation_ChartDisplayType_IEEE1366", "IEEE 1366")]
        IEEE1366,
        SagSwellComtrade,
        TransientComtrade,
        All,
        StandardParameter16ResultsSimpleTable,
        // Names the server and other parts use.
        Events,
        UnipedeScatter,
        UNMScatter,
        Custom,
        Scatter,
        Histogram,
        Cyclic,
        ScatterEvents,
        ScatterParameters,
        Operation,
        EnergyBarChart,
        EnergyOverlaidLines,
        EnergyPerProfileBarChart,
        EnergyPerProfileOverlaidLines,
        UniformUnipedeEvents,
        ScatterPlotTypeEvent,
        Parameters,
        HarmonicsSummary,
        DisturbanceEvents
    }
}
