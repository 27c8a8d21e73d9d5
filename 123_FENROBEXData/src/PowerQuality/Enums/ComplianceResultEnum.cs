using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.PowerQuality.Enums
{
    /// <summary>
    /// The values are persisted meanings. Explicit anchors at 16 and 24 pin the count, so inserting
    /// a member before either anchor would create a duplicate or a gap.
    /// </summary>
    public enum ComplianceResultEnum
    {
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_Fail", "Fail")]
        Fail = 0,
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_Pass", "Pass")]
        Pass = 1,
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_NoData", "No Data")]
        NoData = 2,
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_NotEnouthData", "Not Enough Data")]
        NotEnoughData = 3,
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_AllDataIsFlagged", "No Data (Flagged)")]
        AllDataIsFlagged = 4,        

        /// <summary>
        /// These members have no LocalizedDescription, so they have no display text.
        /// </summary>
        NoDataDueToRefMeasurement,
        MaxAndMinHaveNotMatchedData,
        NotEnoughDataDueToRefMeasurement,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ThereIsNoNominalForMsrPrm", "There Is No Nominal For Msr Prm")]
        ThereIsNoNominalForMeasuredPrm ,
        ThereIsNoValueForCalcAvgForLimit,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ErrorGettingData", "Error Getting Parameters Data For Compliance")]
        ErrorGettingData,

        SyncIntervalIsN,
        SyncIntervalOfMsrIsDiffFromRef,
        ErroeGetRefMsr,
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_RuleNotExistForNominal", "Rule Not Exist For Nominal")]
        RuleNotExistForNetworkNominal,
        /// <summary>
        /// The implicit count before this member already reaches 16, so the explicit value matches
        /// position and only guards the numbering.
        /// </summary>
        TopologyNotExistForRule = 16,
        TopologyNotExistForRefParamRule,
        AllDataIsFlaggedDueToRefMeasurement,
        ThereAreNoMeasuredParamsForTopology,
        ThereAreNoRefMeasuredParamsForTopology,
        
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ThereAreNoComplianceRuleSummaryForParam", "There Are No Compliance Rule Summary For Param")]
        ThereAreNoComplianceRuleSummaryForParam,
        
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_SystemLogicFailure", "System Logic Failure")]
        SystemLogicFailure,
        
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ComplianceNotExist", "Compliance Not Exists")]
        NoSummaryData,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long")]
        EvaluationPeriodIsTooBigDBFailure,
        /// <summary>
        /// The members between 16 and this one reach 23, so 24 continues the sequence without a
        /// gap.
        /// </summary>
        NotRelevant = 24,
                
        NoDataAndConfig,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_NotCalculated", "Not Calculated")]
        NotCalculated,
                        
        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_NotEnoughDataDueToFlagged", "Not Enough Data (Flagged)")]
        NotEnoughDataDueToFlagged,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ThereAreNoMinMaxLimits", "No Limits Defined")]
        ThereAreNoMinMaxLimits,

        PolynomAndConditionsNotMatched,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_FailByTarget", "Fail By Target")]
        FailByTarget,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_ThereAreNoDefinedLimits", "No Limit Defined")]
        ThereAreNoDefinedLimits,
        FailWithNoValidPercentage,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_SamplesNumOfHRMSAndIHRMSNotEqual", "Samples num of HRMS fund and IHRMS not equal")]
        SamplesNumOfHRMSAndIHRMSNotEqual,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_NoComplianceSummary", "No Compliance Summary")]
        NoComplianceSummary,

        [LocalizedDescriptionAttribute("Common_COMPLIANCE_RES_CALCULATION_TIME_IS_TOO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION", "Binary calculation time is too long for compliance")]
        CalculationTimeIsTooLongDueToLongBinaryInvestigation,
        NotChecked,
        NotApplicable,
        Error,
        PassWithRemarks,
        Warning,
        PartiallyPassed,
        Inconclusive,
        FailWithRemarks,
        Violation,
        PassWithCondition,
        ParameterWarning,
        ER_IMPACTED_BY_NEIGHBOR_FAULT,
        CompliantForObservationPeriod,
        UnknownStatus,
        // Names the server and other parts use.
        ErrorOnDecideTotalResult,
        Success,
        NotCompliance,
        ConfigNotExist,
        DataExistenceAnalysisNotPass,
        NotExecuted,
        NoDataAvailable,
        ERROR_NO_ATTRIBUTES,
        NOTICE,
        WARNING_1,
        WARNING_2,
        ERROR_INVALID_VALUES,
        ERROR_INVALID_ATTRIBUTES,
        SKIPPED_FOR_CALCULATION,
        TARGET_FAIL,
        NoDataForCalculations,
        ToLongToCalculate,
        RULE_CONTAINS_NULL_PARAMETERS,
        PARAMETER_MAPPING_ERROR,
        VALID,
        RULE_NULL_REFER_PARAMETERS,
        REFER_PARAMETER_MAPPING_ERROR,
        ItemsCountConsistencyError,
        UnexpectedErr,
        OK,
        TechnicalError,
        HarmonicHierarchyClcFailTechnicalError,
        GeneralError,
        success,
        ComplianceHasDataProblem,
        DataNotExists,
        DurationCalculationExceedMaximumValue,
        DataNotAvailable,
        UnsupportedCalculationInterval,
        CALCULATION_FAILED,
        UNEXPECTED_EXCEPTION,
        SUCCESS,
        CalcFailed,
        CompleteWithoutViolation,
        NotApplicableForDynamic,
        Calculated,
        NoLimitDefinedFound,
        WrongSeconds,
        NotAvailable,
        AllMeasurementsFlagged,
        LessThanMinData,
        NoNominal,
        NoAvgFound,
        CalculatePowerQualityError,
        ErrorEventConfigurationFlags,
        DataNaOrNotExist,
        DataNotExist,
        NotInMeasuredPeriod,
        NotEnoughDataCalcStat,
        PassByTarget,
        NoLimitsDefined,
        ERROR_INVALID_MEASUREMENT_PARAMETER_PASSED_TO_THE_RULE,
        COMPLETED_SUCCESSFULLY,
        FAIL_WITH_100_PERCENTILE,
        ERROR_THE_RULE_IS_NOT_APPLICABLE_FOR_CALCULATION_IN_PHYSICAL_OR_LOGICAL_PARAMETERS_SECONDARY,
        FAIL_OUTSIDE_FINAL_LIMITS,
        DefinitionFailure,
        StatisticTableNominalVltFromMeasurementDataNotFound,
        NoDataForDefinedNominalNetwork,
        Combined,
        SyncIssueForSelectedISNsPQ,
        InsufficientDataCheckedPhases,
        NegativeValue,
        GetMeasurementsDataError,
        AnyOutOfLimits,
        Completed,
        AllDataFlagged,
        InsufficientData,
        ReferenceMeasurementParameterNotDefined,
        NoDataAvailableForDynamicLimit,
        InsufficientDataForDynamicLimit,
        NoDataValidationPassedDynamicLimit,
        InsufficientDataForSequence,
        FailSingleSinglePointOnly,
        ThresholdsAreNotSupposedToBeActualValues,
        NominalMSRNotDefined,
        AvgDataIsNA,
        NotEnoughDataToMakeDecision,
        ClassCastErrorInComplianceModule,
        Succeed,
        BadQualityData,
        FlickerRule,
        MsrPrmMissingNominalConfigInClient,
        CalculationRule,
        OperationFailed,
        IncorrectComplianceRule,
        ExistanceCensored,
        ExistanceCorrect,
        InsufficentData,
        NoExistingData,
        NotComplianceDueToMissingData,
        ComplianceIndeterminateDueToMissingData,
        InvalidDueToMissingData,
        MissingReferenceMeasurementParameter,
        EndOfFile,
        IndeterminateDueToMissingDataResult,
        ComplianceIndeterminateDueToCalculationError,
        Negative,
        Positive,
        ExceptionGeneral,
        NegativeDueToMissingOtherParams,
        NegativeDueToDataInAvailability,
        ValidDataInAvailability,
        NegativeAvailabilityLessThenMin,
        ExceptionPassFailListSizeIsDiffrentThanPolynomsInRule,
        Compliance,
        ComplianceByInterpolation,
        InterpolationPointsNumberNotInRange,
        NonCompliance,
        CyclicalNotAssessed,
        NotAssessed,
        DataInInstallingOrRemoving,
        MinMaxRangesExceededInConfigurationPeriod,
        ThdPointsProblemForDLIC,
        NoDataAndNotAssessed,
        TagMismatch,
        Excluded,
        DataMissingAndNotDue,
        NoDataForEntireTopology,
        Blk,
        NoLimit,
        NotComply,
        NotComply_Note,
        Comply,
        Insufficient_Data,
        SystemError,
        Statistics_Is_Not_Relevant,
        Pattern_Recognition_In_Progress_Result,
        NA_Event_Status_Error,
        CannotCalculateParam,
        UnSupportedNetwork,
        LimitMissing,
        CannotCalculateThreshold,
        NoLimitation,
        NoCompliance,
        InvalidParamsValues,
        NONE,
        FAILED_RULE,
        MAX_ENUM_VAL,
        NO_DATA_AVAILABLE,
        COMMUNICATION_ERROR,
        INSUFFICIENT_DATA,
        ERROR_IN_CALCULATED_ISC,
        ZeroDataLenInTimeRange,
        UnconfiguredCompliance,
        FailNotAllTimeRangesInRuleWereChecked,
        TimeRangeTooShort,
        CompliancePass
    }
}
