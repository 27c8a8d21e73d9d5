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
        CompliantForObservationPeriod
    }
}
