/*
 * Declares the enums of power-quality compliance: chart kinds, chapter codes, limit types,
 * topologies, rule kinds, min/max and range options, and presentation choices. Most members take
 * implicit values counted from 0 in declaration order, so inserting or reordering a member changes
 * the integer of every later member in that enum. A few enums start at 1 or are stored as bytes,
 * and some attach LocalizedDescription attributes. Several enums hold near-duplicate names that
 * are separate values, so matching by name needs the exact spelling.
 */
using System;
using FENROBEX.Translator.Utils;

namespace FENROBEX.PowerQuality.Enums
{
    /// <summary>
    /// Spectrum is 1 and each later member is one more than the member above it. Statistic,
    /// StatisticChart, StatisticsChart and Statistics are four distinct values, as are Scatter,
    /// ScatterChart and ScatterEventNRS.
    /// </summary>
    public enum ChartTypeEnum
    {
        // the first value have to be 0 for not requred chart types - important for combobox
        Trend,
        Spectrum,
        Statistic,
        ScatterParameters,
        Static,
        PriredorSpectrum,
        Table,
        SingleCell,
        TimeRangeTable,
        HorizontalTimeRangeStatusBar,
        NotchTable,
        EventList,
        ScatterEventNRS,
        ScatterEventIEEEType1,
        ScatterEventIEEEType2,
        ScatterEventIEEEType3,
        ScatterEventITIC,
        ScatterEventCBEMA,
        ScatterEventSEMI,
        TxtField,
        MissingData,
        ParametersChart,
        // Names the server and other parts use.
        ScatterChart,
        TableChart,
        StatisticChart,
        SpectrumBarChart,
        HarmonicBarChart,
        StaticTable,
        StatisticsChart,
        Image,
        EventTable,
        EventTotalCountTable,
        EventStatusBarChart,
        Scatter_NRS_X,
        Scatter_IEEE_Transient,
        Scatter_IEEE_HarmInter,
        Scatter_IEEE_Flicker,
        Scatter_ITIC_SEMI_Y,
        Scatter_CBEMA_Y,
        Scatter_SEMI_Y,
        RegularChart,
        PriredorHarmonicChart,
        HarmonicChart,
        Scatter,
        Statistics,
        IEEE_1_ObservedDip,
        IEEE_2_ObservedDip,
        IEEE_3_ObservedDip,
        EventsTable,
        TimeRangeEventsTable,
        AbnormalityShortCircuitDetailedEvent,
        AbnormalityLowVoltageDetailedEvent,
        LocalizationEventsChart,
        InvisibleTable,
        DetectionThreshold,
        Events,
        EventsWithConsecutives,
        ThresholdTableMultipleChart,
        LineChart,
        ComplianceStatisticChart,
        MeasurementParameters,
        Harmonic,
        Event,
        SlidingWindow,
        ScatterPlotMagnitude,
        ScatterPlotSeverity,
        ScatterPlotDuration,
        ScatterPlotDurationOverMagnitude,
        ScatterPlotDurationOverSeverity,
        ScatterPlotSeverityOverDuration,
        ScatterPlotSeveritySquareOverDuration,
        EventSummary,
        Measurements,
        SEMI_F47_0706,
        NRS048,
        CBEMA,
        ITIC,
        IEEE1668A,
        IEEE1668B,
        IEEE1668C,
        VoltageStaticVA,
        VoltageStaticVP,
        TotalStaticVH,
        EvStVA,
        VoltageEvgVAC,
        VoltageEvgVRC,
        VoltageEvmVAC,
        VoltageEvmVRC,
        CurrentEvgIAC,
        CurrentEvgIRC,
        CurrentEvmIAC,
        CurrentEvmIRC,
        EvTAC,
        StatisticsGrid,
        EventsGrid,
        SupplyVoltageVariationsGrid,
        TemporaryOvervoltagesGrid,
        TransientOvervoltagesGrid,
        RapidVoltageChangesGrid,
        RapidVoltageChangesMagnitudeGrid,
        VoltageDropPercentagesGrid,
        Histogram,
        CumulativeHistogram,
        Line,
        ProfileHistogram,
        ProfileBoxHistogram,
        Matrix,
        NormalizedHistogram,
        NotchingList,
        EventsSingleTable,
        TimeSlidingWindowEventsTable,
        EventCategory,
        Voltage_Change,
        RVC_Wheel,
        InterruptionsPieChart,
        DistributionByDurationPieChart
    }

    /// <summary>
    /// Numbered from 0, so Power_Frequency is 0 here but 1 in ComplianceChapterEnum; an integer
    /// cast between the two pairs different names, for example 5 is Total_Harmonic_Distortion here
    /// and Harmonic_Voltage there.
    /// </summary>
    public enum ComplianceChapterCodeEnum
    {
        #region Power Quality

        Power_Frequency,
        Supply_Voltage_Variation,
        Flicker_Severity,
        Supply_Voltage_Unbalance,
        Harmonic_Voltage,
        Total_Harmonic_Distortion,
        Supply_Voltage_Swell,
        Supply_Voltage_Dip,
        Short_Interruptions_Of_The_Supply_Voltage,
        Long_Interruptions_Of_The_Supply_Voltage,
        Notch,
        Current_Distortion

        #endregion
    }
    /// <summary>
    /// Values 1 to 8 are explicit, so 0, the value of an unset field, names no member. Later
    /// members continue implicitly: Harmonic_Voltage_Full_Time_Range is 9, I_T_Product is 17 and
    /// General is 18. Only the members up to I_T_Product carry a LocalizedDescription key and
    /// readable text.
    /// </summary>
    public enum ComplianceChapterEnum
    {
        [LocalizedDescription("Common_COMPLIANCE_PowerFrequency", "Power Frequency")]
        Power_Frequency = 1,
        [LocalizedDescription("Common_COMPLIANCE_SupplyVoltageVariation", "Supply Voltage Variation")]
        Supply_Voltage_Variation = 2,
        [LocalizedDescription("Common_COMPLIANCE_FlickerSeverity", "Flicker Severity")]
        Flicker_Severity = 3,
        [LocalizedDescription("Common_COMPLIANCE_SupplyVoltageUnbalance", "Supply Voltage Unbalance")]
        Supply_Voltage_Unbalance = 4,
        [LocalizedDescription("Common_COMPLIANCE_HarmonicVoltage", "Harmonic Voltage")]
        Harmonic_Voltage = 5,
        [LocalizedDescription("Common_COMPLIANCE_TotalHarmonicDistortion", "Total Harmonic Distortion")]
        Total_Harmonic_Distortion = 6,
        [LocalizedDescription("Common_COMPLIANCE_LongFlickerSeverity", "Long Flicker Severity")]
        Long_Flicker_Severity = 7,
        [LocalizedDescription("Common_COMPLIANCE_ShortFlickerSeverity", "Short Flicker Severity")]
        Short_Flicker_Severity = 8,
        [LocalizedDescription("Common_COMPLIANCE_Harmonic_Voltage_Full_Time_Range", "Harmonic Voltage Full Time Range")]
        Harmonic_Voltage_Full_Time_Range,
        [LocalizedDescription("Common_COMPLIANCE_Total_Harmonic_Distortion_Full_Time_Range", "Total Harmonic Distortion Full Time Range")]
        Total_Harmonic_Distortion_Full_Time_Range,
        [LocalizedDescription("Common_COMPLIANCE_Harmonic_Voltage_Daily", "Harmonic Voltage Daily")]
        Harmonic_Voltage_Daily,
        [LocalizedDescription("Common_COMPLIANCE_Total_Harmonic_Distortion_Daily", "Total Harmonic Distortion Daily")]
        Total_Harmonic_Distortion_Daily,
        [LocalizedDescription("Common_COMPLIANCE_Harmonic_Current_Full_Time_Range", "Harmonic Current Full Time Range")]
        Harmonic_Current_Full_Time_Range,
        [LocalizedDescription("Common_COMPLIANCE_TDD_Full_Time_Range", "TDD Full Time Range")]
        TDD_Full_Time_Range,
        [LocalizedDescription("Common_COMPLIANCE_Harmonic_Current_Daily", "Harmonic Current Daily")]
        Harmonic_Current_Daily,
        [LocalizedDescription("Common_COMPLIANCE_TDD_Daily", "TDD Daily")]
        TDD_Daily,
        [LocalizedDescription("Common_COMPLIANCE_I_T_Product", "I T Product")]
        I_T_Product,
        // Names the server and other parts use.
        General,
        Class_A,
        Class_S,
        SPQ,
        CBEMA_ITIC,
        Area_Vulnerability,
        RecondctedServiceCurrents,
        RecondctedServiceVoltage,
        ShortCircuitRatio,
        CurrentDisortion,
        VoltageDisortion,
        Consummery,
        TableList,
        Ieee519AppandixAChapter,
        Ieee519AppendixCChapter,
        prm15min,
        prm150to180,
        prmTransients,
        prmFlicker,
        prmFreqDev,
        prmVoltageHarmonics,
        prmInterHarmonics
    }

    /// <summary>
    /// NominalPercentLimit is 0 and so the default. Const, ConstVal, Constant and ConstLimit, or
    /// AVG, Average and CalcAvg, are each separate values that compare unequal.
    /// </summary>
    public enum ComplianceLimitTypeEnum
    {
        NominalPercentLimit,
        DynamicPercentLimit,
        AveragePercentLimit,
        ConstLimit,
        PolynomLimit,
        GlobalPercent,
        // Names the server and other parts use.
        AggregateDemandLimit,
        AbsoluteValue,
        FIC,
        Harmonics,
        Interharmonics,
        ConstVal,
        CalcNominal,
        CalcAvg,
        TrafficLightAmplitude,
        Constant,
        Nominal,
        TrafficLightTime,
        ConstantLimitAsIs,
        DynamicLimit,
        Const,
        AVG,
        Rule,
        Average,
        Statistical,
        PrmVsRef,
        EventLimit
    }

    /// <summary>
    /// NominalRange is 0 and thus the value of an unset field.
    /// </summary>
    public enum ComplianceNomianlRangeEnum
    {
        NominalRange,
        NoNominalLimitation//All cases of non nominal compliances and even in nominal compliance when define noNominal limitation        
    }

    /// <summary>
    /// Stored as a byte; values run from 0 (Statistics) to 4 (NoData).
    /// </summary>
    public enum ComplianceParameterEnum : byte
    {
        Statistics,
        Events,
        Merged,//Statistics and Events
        WithoutType,// for bridge of new logic
        // Names the server and other parts use.
        NoData
    }

    /// <summary>
    /// The topology that exist in metadata only
    /// </summary>
    public enum ComplianceTopologyEnum
    {       
        /// <summary>
        /// Set to 0 so an unset topology reads as NoTopology; Wye through TRSPLIT_LLN follow as 1
        /// to 5.
        /// </summary>
        NoTopology = 0,
        Wye,
        Delta,
        LN,
        LL,
        TRSPLIT_LLN
    }

    /// <summary>
    /// The COMP_RULE_ members hold 0 to 2, and the later names continue from Events at 3 to Single
    /// at 9.
    /// </summary>
    public enum EventRuleEnum
    {
        COMP_RULE_EV_U,
        COMP_RULE_EV_DELTA_U,
        COMP_RULE_TIME_RANGE_TOTAL,
        // Names the server and other parts use.
        Events,
        Delta,
        EVENT,
        EVENT_DELTA,
        RuleEventType,
        RuleEventDelta,
        Single
    }

    /// <summary>
    /// NotDefined sits at 3 rather than 0, so an unset field of this type reads as
    /// IncludeFlaggedData.
    /// </summary>
    public enum HarmonicChartMinMaxEnum
    {
        IncludeFlaggedData,
        WithoutFlaggedData,
        RulePercentileWithouFlaggedData,
        NotDefined,              
        // Names the server and other parts use.
        Max,
        Depiction,
        Percentile,
        Min,
        Short,
        Long,
        Everything,
        BoundariesForMinMax,
        AllDataPoints
    }

    /// <summary>
    /// Three values, 0 to 2, with NotchDepthPercent as the default.
    /// </summary>
    public enum IEEEReportConfEnum
    {
        NotchDepthPercent,
        THDVoltagePercent,
        NotchArea
    }

    /// <summary>
    /// Starts at 1, so 0 names no member. ProbMinMax, value 2, is the kind HarmonicChartHelper
    /// passes to GetMaxValForChart.
    /// </summary>
    public enum MinMaxTypeEnum
    {
         MeasuredMinMax = 1,
         ProbMinMax,
         // Names the server and other parts use.
         Upper,
         SelectedForNominalVoltages,
         Value,
         ValidData
    }


    /// <summary>
    /// Starts at 1 so OnePhase, TwoPhase and ThreePhase equal their phase counts; the combined
    /// choices follow as 4 to 6, and 0 names no member.
    /// </summary>
    public enum PhasesEnum
    {
        
        OnePhase = 1,
        TwoPhase,
        ThreePhase,        
        OneOrTwoPhases,
        TwoOrThreePhases,
        AllNumOfPhases,        
        // Names the server and other parts use.
        NoPhase,
        LineToLine,
        AllPhasesAndLine,
        LineToNeutral,
        AllPhasesOnly
    }
    /// <summary>
    /// Byte-backed, with None as 0. OpenBoth, OpenOpen and MinMaxExcluded, like the other range
    /// names, are each their own value and compare unequal.
    /// </summary>
    public enum RangeEnum : byte
    {
        None,
        IncludeMax,
        IncludeMin,
        IncludeBoth,
        // Names the server and other parts use.
        RangeExcludeMax,
        RangeExcludeMin,
        RangeNone,
        OpenOpen,
        OpenClosed,
        ClosedOpen,
        ClosedClosed,
        CLOSED,
        OpenFromRightCloseFromLeft,
        CloseFromRightOpenFromLeft,
        CloseBoth,
        OpenBoth,
        NoLimitation,
        OPEN,
        CLOSE,
        CLOSE_INCLUDE,
        OPEN_INCLUDE,
        MinMaxExcluded,
        MinExcludedMaxIncluded,
        MinIncludedMaxExcluded,
        MinMaxIncluded
    }
    /// <summary>
    /// DefinedLimit is 0 and NotDefined is 3 here, whereas NotDefined is 2 in RuleLimitTypeEnum, so
    /// same-named members differ in value between enums.
    /// </summary>
    public enum RuleLimitForPresentaionEnum
    {
        DefinedLimit,
        CalculatedLimit,
        DefinedLimitMinus100,
        NotDefined,
        MissingData,
        Table,
        SingleCell,
        TimeRangeTable,
        ChartAndTable,
        OnlyChart,
        NoPresentation
    }

    /// <summary>
    /// Type of the out argument of GetMaxValForChart in HarmonicChartHelper. Lower-case members
    /// such as booldt and value keep that exact spelling when turned into text.
    /// </summary>
    public enum RuleLimitTypeEnum
    {
        Percentage,
        LikeMeasurementParameter,
        NotDefined,      
        // Names the server and other parts use.
        Default,
        Absolute,
        Percent,
        AbsoluteValue,
        booldt,
        value,
        RMS,
        MeasurementParameter
    }    
    /// <summary>
    /// ShowAlways is 0 and ShowNever 6; AlwaysShow, at 7, is a separate member from ShowAlways.
    /// </summary>
    public enum ShowingResultSummaryConditionEnum
    {
        ShowAlways,
        ShowOnlyPass,
        ShowOnlyFails,
        ShowAnythingButPass,
        ShowAllRuleInfoOnlyWhenFailExist,
        ShowAllRuleInfoOnlyWhenFailExistOtherwiseOnlyRuleSummary,
        ShowNever,
        // Names the server and other parts use.
        AlwaysShow,
        OnlyErrorsInIndividualEvent,
        ShowByDuration,
        ShowWithAll
    }        

    /// <summary>
    /// The COMP_RULE_ members run from 0 to COMP_RULE_PRIREDOR_PROB at 7, and later names begin
    /// with Interval at 8. Sequence and COMP_RULE_SEQUENCE are different values.
    /// </summary>
    public enum StatisticRuleEnum
    {
        COMP_RULE_INTERVALS,
        COMP_RULE_INTERVALS_BY_TARGET,
        COMP_RULE_MIN_MAX,
        COMP_RULE_AVG,
        COMP_RULE_SEQUENCE,
        COMP_RULE_PROB,
        COMP_RULE_CATEGORY,
        COMP_RULE_PRIREDOR_PROB,
        // Names the server and other parts use.
        Interval,
        IntervalByTarget,
        Probability,
        FailureCounter,
        CategoryInIntervals,
        Priredor,
        EvsPercentileLeTimeII,
        EvsRetangularOfMaximumDemandLeShortTime,
        EvsHistogramLeTimeII,
        EvsPercentileGtTimeII,
        EvsHistogramGtTimeII,
        DemandEnergy1SymPower15Min,
        EvsDemandEnergy,
        DemandEnergy1SymPower1Min,
        AvgMinMax,
        Max95PercentileThreshold,
        EnergyLossPercent,
        Max99PercentileThreshold,
        HistoricalDataCollectionRatio,
        OverThreshold,
        BelowThreshold,
        AvgOnly,
        MinMax,
        Limit,
        Sequence,
        CategoryAnalysis,
        Percentile,
        MagnetFieldIntensity,
        Category,
        Rule62,
        NoIntervalStep1,
        NoIntervalStep2,
        IntervalByAbsoluteValue,
        MaxValue,
        MinValue,
        AVG15OutOfrange
    }
    /// <summary>
    /// Range is 0 and Global 1; each carries a LocalizedDescription key and readable text.
    /// </summary>
    public enum StatisticsModeEnum
    {
        [LocalizedDescription("Investigation_StatisticsChartStateEnum_Range", "Range")]
        Range,
        [LocalizedDescription("Investigation_StatisticsChartStateEnum_Global", "Global")]
        Global
    }
    /// <summary>
    /// Auto is 0 and the default, AutoRound 1, Value 2.
    /// </summary>
    public enum StatisticsValueEnum
    {
        Auto,
        AutoRound,
        Value
    }

    /// <summary>
    /// AbovePolynom is 0 and BelowPolynom 1, with OutsidePolynom and InsidePolynom following as 2
    /// and 3.
    /// </summary>
    public enum SurfaceRelativeToPolynomLimitEnum
    {
        /// <summary>
        /// Means  after polynom is drawn as a chart, curve, above the curve is defined as above polynom
        /// </summary>
        AbovePolynom,
        BelowPolynom,
        // Names the server and other parts use.
        OutsidePolynom,
        InsidePolynom
    }
}
