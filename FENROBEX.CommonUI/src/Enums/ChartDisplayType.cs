/*
 * Lists the chart display types as one integer-backed enum. Every member from None through
 * IEEE1366 carries a LocalizedDescription pairing a translation key with a default English label.
 * The members after IEEE1366 carry no attribute. No member sets its number, so each value is its
 * position counted from zero.
 */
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
        /// <summary>
        /// Because None is 0, a zero read from storage or an unset field comes back as None. The
        /// numbering then climbs by one per member, so Trend is 1 and Spectrum is 2.
        /// </summary>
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
        /// <summary>
        /// Event is 6. Events (28) and Events2 are separate values, so a check against one of them
        /// never matches the others.
        /// </summary>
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
        /// <summary>
        /// RealTimeTrend, RealTimeSpectrum, RealTimePhasor and RealTimeWaveform are 13 to 16 in a
        /// row. Moving any of them shifts the value of every member after it.
        /// </summary>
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
        /// <summary>
        /// IEEE1366 is 23 and is the last member with a LocalizedDescription. IEEE1366_2012 further
        /// down is a different value, 145.
        /// </summary>
        [LocalizedDescription("Investigation_ChartDisplayType_IEEE1366", "IEEE 1366")]
        IEEE1366,
        /// <summary>
        /// From here on, members have no LocalizedDescription, so they have neither a translation
        /// key nor a default label. SagSwellComtrade is 24 and TransientComtrade is 25.
        /// </summary>
        SagSwellComtrade,
        TransientComtrade,
        /// <summary>
        /// The enum has no Flags attribute, so All is the plain value 26 and not a combination of
        /// the other members.
        /// </summary>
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
        DisturbanceEvents,
        Scalar,
        PowerQualityScorecard,
        TrackingParameters,
        SiteSurvey,
        TrendOverview,
        ScatterChart,
        DataView,
        AmplitudeDrop,
        PercentageDeviation,
        LinePeakPhasor,
        LinePeakPercentageDeviation,
        LinePeakTrend,
        LinePeakAmplitudeDrop,
        LineGridPhasor,
        LineGridTrend,
        FFT,
        RMS,
        Harmonics,
        /// <summary>
        /// Waveform is 65, a different value from RealTimeWaveform at 16. RealTimeWaveform's
        /// default label also reads "Waveform", so that label alone does not tell the two apart.
        /// </summary>
        Waveform,
        Chart3D,
        Horizontal,
        LastCycleHarmonics,
        IEEE1159Chart,
        NormalChart,
        EnergyParameters,
        Polar,
        Table,
        Events2,
        FlickerEvents,
        EventStatistics,
        EventsHistogram,
        EventsScatterPlot,
        DailyPlot,
        DailyHistogram,
        PhasorDiagram,
        NegativeSequenceBands,
        Survey,
        EnergyIntegrationIndices,
        TrendPlot,
        StatisticsCurves,
        TrendPeakPrimary,
        TrendPeakCombined,
        TrendPrimary,
        TrendPeakSecondary,
        TrendSecondary,
        TrendCombined,
        MultipleEventChartTimeBased,
        DistributionOfMeasurementsTimeBased,
        RealTime0,
        RealTime1,
        RealTime2,
        PhasorParameters,
        EventsBarChart2D,
        EnergyChart,
        PowerQualityEvent,
        /// <summary>
        /// Harmonic is 102 and Harmonics is 64; they are separate values despite the similar names.
        /// </summary>
        Harmonic,
        Detailed,
        ScalarTrend,
        /// <summary>
        /// Uniped is 105, a different value from Unipede at 17 and UnipedeScatter at 29.
        /// </summary>
        Uniped,
        EventsChart,
        Regular,
        ScatterSwells,
        PhasorCycle,
        LoggerCalculation,
        TimeComposition,
        FlickerChart,
        PowerVectors,
        RealTimeSequenceComponentsChart,
        TriggeredCycleChart,
        UnipedeDistribution,
        /// <summary>
        /// This member named Default is 117. default(ChartDisplayType) is still None (0), not this
        /// member.
        /// </summary>
        Default,
        XYChart,
        VswTHDChart,
        HarmonicVectorChart,
        HarmonicVectorConvertedChart,
        StatisticsNormalBarChart,
        StatisticsStackedBarChart,
        DurationMagnitudeChart,
        SpectrumChart,
        EventChart,
        AlarmsChart,
        EventsAndAlarmsChart,
        ScatterEventsChart,
        AddEnergyMeasureChart,
        EnergyMeasureChart,
        EnergyMeasureChartForReport,
        EnergyMeasureTableForReport,
        Power,
        NormalValues,
        Line,
        Area,
        Curve,
        MultiAxisCurves,
        Box,
        Bar,
        StackedBar,
        PercentStackedBar,
        FullStackedBar,
        /// <summary>
        /// IEEE1366_2012 is 145, so code that handles IEEE1366 (23) does not cover it.
        /// </summary>
        IEEE1366_2012,
        Volt_RMS_1Cycle_Ridgeline,
        Pie,
        SpectrumLine,
        SpectrumBar,
        Vector,
        HarmonicPolar,
        ParametersPie,
        SingleChannelBar,
        Signal,
        HarmonicLine,
        Harmonic3DPolar,
        WaveformLine,
        HeatMap,
        AccumulatedScatterPlot,
        DisplayBasedOnHarmonic,
        LineHarmonicSingleChart,
        WavePlot,
        RecurringChannels,
        EpisodeScatterPlot,
        PockerPlot,
        HarmonicPolygon,
        ExtraPolygon,
        ExtraPolygonLine,
        Changeble,
        RecrSummationScatterPlot,
        NoHarmonicsAndScales,
        ScatterPlot,
        OneChannel,
        Billing,
        ValuesAsXAxisVsTime,
        /// <summary>
        /// ColumnsModeData has the highest value, 176: Events at 28 plus one for each of the 148
        /// members that follow Events.
        /// </summary>
        ColumnsModeData
    }
}
