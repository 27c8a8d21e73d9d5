/*
 * Declares three enums directly in the FENROBEX.PowerQuality namespace, not inside a class, so
 * they are referenced as FENROBEX.PowerQuality.Property and so on. All members take implicit
 * values from 0 in declaration order. Several names also appear in PropertyPrmDesc and
 * ResultProperty, where they carry different integers.
 */
using System;

namespace FENROBEX.PowerQuality
{  
        /// <summary>
        /// EventMapping is 0, EventClass 1 and ConfsID 2.
        /// </summary>
        public enum PQEventMapProperty
        {
            EventMapping,
            EventClass,
            ConfsID
        }
        #region Compliance Enums
        /// <summary>
        /// Values are positional, so PrmCode is 21 here but 1 in PropertyPrmDesc, and
        /// ComplianceName is 6 here but 0 in ResultProperty. Inserting a member shifts every later
        /// value.
        /// </summary>
        public enum Property
        {
            Events,
            ComplianceDefinition,
            Code,
            EvaluationPeriod,
            SlidingWindow,
            ClientReqSlidingWindow,
            ComplianceName,
            SyncByTimeSinceMidnight,
            SyncToFirstDayOfTheWeek,
            Version,
            EventsIDList,
            ConfigType,
            ConfigVal,
            ConfigurationsForComplianceEvents,
            ConfigurationsForReport,
            ConfigurationsForFooter,
            MinDataAvailability,
            IsStoreComplianceIfBelowMinDataAvailability,
            NumOfMinToCalcAvg,
            ComplianceDelay,
            Prm,
            PrmCode,
            PrmDesc,
            PrmDescTag,
            PrmDescData,
            PrmDisplayName,
            EventPresType,
            AlfaFactor,
            IsTakePrmAsItDefined,
            IsUsePrmForDataExistenceState,
            StatisticPresType,
            StatisticChartType,
            TableHeader,
            Row,
            IsOnlyForReport,
            AxisYHighLimit,
            AxisYLowLimit,
            ChartTitle,
            ShortChartTitle,
            ChartEvents,
            ObservationPeriod,
            PageBreak,
            IsAllPrmsFlagEventsTheSame,
            IsNeedEventsTableSummary,
            IsCanTakeOnlyPartialObservationPeriod,
            Rule,
            SectionTag,
            Exclude,
            UserTagSet,
            ReferancePrmsLimit,
            ConsecutiveFailureLimit,
            ConsecutiveFailureBulkLimit,
            ParameterCollection,
            ComplianceLimitType,
            IsNominalLimitless,
            EventCountLimit,
            EventCountLimitByTarget,
            IsReturnEventsData,
            HighLimit,
            LowLimit,
            HighLimitByTarget,
            LowLimitByTarget,
            MaxDurationInMilliSec,
            MinDurationInMilliSec,
            TimePercentLimit,
            ProbTime,
            CategoryRange,
            PhaseType,
            Charts,
            Chart,
            ChartType,
            TxtCode,
            TxtField,
            IsUseOptimizationForExistingSmallSyncPrm,
            IsAddAdditionalData,
            IsEventCountLimitIsConstant,
            IsShowDataAvailability,
            IsTakeAllPrmsFromRules,
            IsNeedToIgnoreExistanceOfLessThan60SecPrm,
            ReportImagePath,
            PolynomCollection,
            PolynomSurfaceConditions,
            MaxNumOfEventsToShowDetails,
            EventsAggDuration,
            HarmonicChartMinMaxType,
            IsOmitReportImage,
            IsOmitReportFooter,
            FooterTag,
            NumOfMinorTicksInTrend,
            NominalRanges,
            NominalRangesAndPhaseNum,
            MsrPrmNotInRules,
            IncludeLimit,
            IsSectionsExist,
            IsChartIncludeAllRulesLimits,
            RuleID,
            RuleCodeList,
            IsShowTrendForDailyFailedHarmonic,
            IsShowTrendForFailedHarmonicInFullTimeRange,
            IsShowSummaryTable,
            Result,
            ResultTag,
            ShowResultCondition,
            ParamsATopologies,
            ParamBTopologies,
            SectionName,
            Range,
            Topology,
            Topologies,
            TaskCode,
            TaskVersion,
            RuleIDList,

            /// <summary>
            /// The blank line above does not restart numbering; ValuesRanges is one more than
            /// RuleIDList, and the members through StatisticalMode continue from there.
            /// </summary>
            ValuesRanges,
            NumberOfRanges,
            MinimumValue,
            MaximumValue,
            AutoDetectMinMax,
            AutoRound,
            IncludeFlaggedData,
            PercentageLow,
            PercentageHigh,
            StatisticalMode
        }       

        /// <summary>
        /// Compliances is 0, ComplianceCode 1 and ChapterCode 2; the surrounding region only groups
        /// these enums in the editor and has no effect on compiled code.
        /// </summary>
        public enum PropertyCompliances
        {
            Compliances,
            ComplianceCode,
            ChapterCode
        }
        #endregion
}
