/*
 * Declares ResultProperty, a flat list of result property names running from compliance identity
 * through limits, counts, statistics and chart options. Members take implicit values from 0 in
 * declaration order. The blank lines inside the list group members visually but skip no numbers.
 * Several names also occur in Property and PropertyPrmDesc, where they have other integer values.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer.Records;


namespace FENROBEX.PowerQuality
{
    public enum ResultProperty
    {
        ComplianceName,
        ComplianceResults,
        Result,
        ResultTag,
        DataAvailabilityPercent,
        StartComplianceTime,
        EndComplianceTime,

        /// <summary>
        /// StartPrmTime follows EndComplianceTime directly and takes value 7.
        /// </summary>
        StartPrmTime,
        EndPrmTime,
        StartEventRuleTime,
        EndEventRuleTime,
        Source,
        Feeder,
        Network,
        NetworkNominal,
        /// <summary>
        /// Prod-prefixed members are separate values from their unprefixed counterparts, such as
        /// ProdSource and Source.
        /// </summary>
        ProdStartComplianceTime,
        ProdEndComplianceTime,
        HarmonicChartMinMaxType,
        ProdSource,
        ProdFeeder,
        ProdNetwork,
        ProdNetworkNominal,
        ProdComplianceTopology,              
        EvaluationPeriod,
        ComplianceTopology,
        CustomResults,
        CustomResultCode,
        CustomResultStatus,
        CustomResultTag,

       IntervalSync,
        SlidingWindow,
        IsObservationPeriodExist,
        ObservationPeriod,
        IsNeedEventsTableSummary,
        Version,
        ComplianceConfigurations,
        AlfaFactor,
        Prm,
        ParamType,
        EventLimitPresType,
        TimeRangeSummary,
        StatisticLimitPresType,
        StatisticLimitChartType,
        ChartTitle,
        TableHeader,
        Row,
        TxtCode,
        TxtField,
        IsOnlyForReport,
        ShortChartTitle,
        AxisYHighLimit,
        AxisYLowLimit,
        EventClass,
        PageBreak,
        Code,
        ColumnsCode,
        ColumnCode,
        
        /// <summary>
        /// Same name as in PropertyPrmDesc and Property, but each of those enums gives it another
        /// integer.
        /// </summary>
        PrmDisplayName,
        Rule,

        Nominal,
        Count,
        CountLimit,
        EventData,
        EventID,
        EventDescription,
        StartTime,
        EndTime,
        Duration,
        Deviation,
        Value,
        Phases,
      


        IsShowTrendForDailyFailedHarmonic,
        IsNeedToShowDataAvailability,

        IsComplianceRunOnRightNetworkNominalAndTopology,
   



        ComplianceLimitType,
        NonFlagedDataAvailablePercent,
        MeasureParam,
        MeasureParamDurationInSec,
        HighLimitDefinedByClient,
        LowLimitDefinedByClient,
        HighLimitDefinedByClientByTarget,
        LowLimitDefinedByClientByTarget,
        HighLimitCalculated,
        LowLimitCalculated,
        HighLimitCalculatedByTarget,
        LowLimitCalculatedByTarget,
        TimePercent,
        RuleStartTime,
        RuleEndTime,
        Percentile,
        HighPercentileCalculated,
        LowPercentileCalculated,

        /// <summary>
        /// HighLimit and LowLimit are distinct from the DefinedByClient and Calculated variants
        /// above, each with its own value.
        /// </summary>
        HighLimit,
        LowLimit,

        AllowedNumSequenceFails,
        MaxNumOfSequenceFails,
        MaxDeviationPercent,
        MinDeviationPercent,
        MaxDurationInMilliSec,
        MinDurationInMilliSec,
        IncludeLimit,


        NumOfIntervals,
        AvailableIntervals,
        AvailableNotFlagedIntervals,
        ValidNum,
        NotValidNum,
        ValidDataPercent,
        ValidNumByTarget,        
        ValidDataPercentByTarget,
        FarmContribution,

        MaxNumOfEventsToShowDetails,


 
        /// <summary>
        /// Spelled IsSectionExist here while Property has IsSectionsExist, so matching names
        /// between the two needs care.
        /// </summary>
        IsSectionExist,
        SectionName,
        AvgVal,
        ProbMinHighStatus,
        ProbHighVal,
        ProbMinVal,
        MeasuredMaxVal,
        MeasuredMinVal,
        AvgForLimit,
        IsEventCountAboveLimit,
        ReportImagePath,
         ShowResultSummaryCondition,
         RuleID,
        RuleIDList,
        Charts,              
        EventsData,      
        IsShowSummaryTable,
        EventAdditionalData,
        Chart,
        ChartType,
        IsChartContainAllRulesLimits,
        IntervalsResultsBasedOnDataExistance,
        EventsClassForChart,
        ParameterCollectionA,
        ParameterB,
        PolynomCollection,
        ChapterSummaryResults,
        /// <summary>
        /// Spelled NumberOFRanges here and NumberOfRanges in Property, so a case-sensitive text
        /// match between the two enums fails.
        /// </summary>
        NumberOFRanges,   
        StatisticsValueType,
        MaximumValue,
        MinimumValue,
        PercentileHigh,
        PercentileLow,
        HighRange,
        LowRange,
        AutoDetectMinMax,
        AutoRound,
        StatisticsMode,
        /// <summary>
        /// Also a member of Property and HarmonicChartMinMaxEnum, where it is 0; each enum gives it
        /// its own value.
        /// </summary>
        IncludeFlaggedData
    }


}
