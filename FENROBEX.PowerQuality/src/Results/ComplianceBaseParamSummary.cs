/*
 * Holds what the statistic, event and merged parameter summaries share: parameter code and display
 * name, overall result, an optional observation period, the parameter kind and a showing
 * condition. Each derived constructor passes its own ComplianceParameterEnum value.
 * IsNeedToShowResult applies the stored showing condition to a result the caller supplies.
 */
namespace FENROBEX.PowerQuality.Results
{
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;
    using FENROBEX.Data.PowerQuality.Enums;
    using TelroLor;

    public class ComplianceBaseParamSummary
    {
        #region properties

        public string ParamCode { get; private set; }

        public ComplianceResultEnum ComplianceResultType { get; private set; }

        /// <summary>
        /// ResultTag is the only property here with a public setter, so callers may change it after
        /// construction. All the others are fixed by the constructor.
        /// </summary>
        public string ResultTag { get; set; }

        public string ParamDisplayName { get; private set; }

        public bool IsObservationPeriodExist { get; private set; }

        public PQZTimeSpan ObservationPeriod { get; private set; }

        public ComplianceParameterEnum ComplianceParameterType { get; private set; }

        public ShowingResultSummaryConditionEnum ShowingResultCondition { get; private set; }
        #endregion

        /// <summary>
        /// Stores each argument as given, with no validation. A null code or name stays null.
        /// </summary>
        public ComplianceBaseParamSummary(
             ComplianceResultEnum complianceResultType,
             string paramCode,
             string displayName,
             bool isObservationPeriodExist,
             PQZTimeSpan observationPeriod,
            ShowingResultSummaryConditionEnum showingResultCondition,
            ComplianceParameterEnum complianceParameterType)
        {
            ParamCode = paramCode;
            ComplianceResultType = complianceResultType;
            IsObservationPeriodExist = isObservationPeriodExist;
            ObservationPeriod = observationPeriod;
            ComplianceParameterType = complianceParameterType;
            ParamDisplayName = displayName;
            ShowingResultCondition = showingResultCondition;
        }

        /// <summary>
        /// check if need to show this result in the show anything but pass/fail/pass / no data
        /// </summary>
        public bool IsNeedToShowResult(ComplianceResultEnum resultType)
        {
            // The decision depends only on the configured condition and the result passed in, not
            // on this summary's own ComplianceResultType.
            switch (ShowingResultCondition)
            {
                case ShowingResultSummaryConditionEnum.ShowAlways:
                    return true;
                // Only an exact Pass is shown; Fail, ParameterWarning, NoData and any other result
                // are hidden.
                case ShowingResultSummaryConditionEnum.ShowOnlyPass:
                    if (resultType == ComplianceResultEnum.Pass)
                    {
                        return true;
                    }
                    return false;

                case ShowingResultSummaryConditionEnum.ShowOnlyFails:
                    // ParameterWarning counts as a failure here, so ShowOnlyFails shows it while
                    // ShowOnlyPass hides it.
                    if ((resultType == ComplianceResultEnum.Fail) || (resultType == ComplianceResultEnum.ParameterWarning))
                    {
                        return true;
                    }
                    return false;
                // Shows every result except Pass, including NoData and ParameterWarning.
                case ShowingResultSummaryConditionEnum.ShowAnythingButPass:
                    if (resultType != ComplianceResultEnum.Pass)
                    {
                        return true;
                    }
                    return false;
                // Any condition value without its own case falls back to showing the result.
                default:
                    return true;
            }
        } 

    }
}
