/*
 * Builds one row of the compliance rule table for a single measured parameter from its statistic
 * summary and rule. The row holds a status text, the time-percentage limit, the regulation low and
 * high limits and the measured low and high values, all preformatted as strings in the
 * constructor. For power-factor parameters, limits and measured values are first converted to the
 * capacitive/inductive form set by the investigation settings and given a units suffix.
 * GetRuleValues hands these strings out in the table's column order.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class RuleMeasurementParameterViewModel : BaseComplianceViewModel
    {
        private StatisticSummary _summary;

        /// <summary>
        /// All values are computed here once; nothing is recomputed if the summary changes later.
        /// </summary>
        public RuleMeasurementParameterViewModel(MeasurementParameterBase measurementParameter, StatisticSummary statisticSummary, ComplianceStatisticRuleSummary rule, float? maxValue)
            : base("")
        {
            _units = string.Empty;

            this.DisplayName = measurementParameter.GetPqParameterName();

            RuleLimitTypeEnum typeMin = default(RuleLimitTypeEnum);
            float min;
            RuleLimitTypeEnum typeMax = default(RuleLimitTypeEnum);
            float max;

            string lmtUnits = string.Empty;
            string highLmtUnits = string.Empty;

            // Out-of-range interval-by-target results show the percentage by target. NaN valid
            // data, missing data or in-progress results show only the result text. All others show
            // the valid-data percentage. Example: 98.456 with 2 configured decimals gives the
            // description followed by "(98.46%)".
            if ((statisticSummary is IntervalByTargetSummary) && (statisticSummary.Result == ComplianceResultEnum.OutOfRange))
            {
                IntervalByTargetSummary intervalByTargetSummary = statisticSummary as IntervalByTargetSummary;
                this.ComplianceStatusDesc = string.Format("{0} ({1}%)", statisticSummary.Result.Description(), Math.Round(intervalByTargetSummary.ValidDataPercentByTarget, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces));
            }
            else if (float.IsNaN(statisticSummary.ValidDataPercent) || statisticSummary.Result == ComplianceResultEnum.DataMissing || statisticSummary.Result == ComplianceResultEnum.InProgress)
            {
                this.ComplianceStatusDesc = statisticSummary.Result.Description();
            }
            else
            {
                this.ComplianceStatusDesc = string.Format("{0} ({1}%)", statisticSummary.Result.Description(), Math.Round(statisticSummary.ValidDataPercent, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces));
            }

            _summary = statisticSummary;
            this.ComplianceStatus = statisticSummary.Result;

            // AVG15OutOfrange rules show 100 as the time percentage; other rules show their own
            // TimePercentLimit.
            if (rule.StatisticRuleType == StatisticRuleEnum.AVG15OutOfrange)
            {
                this.Percentage = 100;
            }
            else
            {
                this.Percentage = rule.TimePercentLimit;
            }

            min = _summary.LowLimit.GetLimitForPresentation(out typeMin);
            max = _summary.HighLimit.GetLimitForPresentation(out typeMax);



            // New RuleLimit objects are built and converted, so the summary's own limits stay
            // unchanged. Both the calculated limit and the limit definition are converted before
            // GetLimitForPresentation is called on them. The units string is passed by reference,
            // so each side ends with the units from its last conversion, and the high side starts
            // from the low side's result.
            if (measurementParameter.IsPFParameter())
            {
                string low_units = UnitsEnum.STD_CAP_IND.Description().ToString();
                RuleLimit lowLimit = new RuleLimit(_summary.LowLimit.LimitDefinition, _summary.LowLimit.CalculatedLimit, _summary.LowLimit.ComplianceLimitType, _summary.LowLimit.RuleLimitTypeForPresentation, _summary.LowLimit.RuleLimitTypeForChart);
                RuleLimit highLimit = new RuleLimit(_summary.HighLimit.LimitDefinition, _summary.HighLimit.CalculatedLimit, _summary.HighLimit.ComplianceLimitType, _summary.HighLimit.RuleLimitTypeForPresentation, _summary.HighLimit.RuleLimitTypeForChart);
                double temp = lowLimit.CalculatedLimit;
                CommonChartUtils.NormalizeToCapInd(ref low_units, ref temp, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, false);
                lowLimit.CalculatedLimit = (float)temp;

                temp = lowLimit.LimitDefinition;
                CommonChartUtils.NormalizeToCapInd(ref low_units, ref temp, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, false);
                lowLimit.LimitDefinition = (float)temp;
                lmtUnits = low_units;

                string high_units = low_units;
                temp = highLimit.CalculatedLimit;
                CommonChartUtils.NormalizeToCapInd(ref high_units, ref temp, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, false);
                highLimit.CalculatedLimit = (float)temp;

                temp = highLimit.LimitDefinition;
                CommonChartUtils.NormalizeToCapInd(ref high_units, ref temp, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, false);
                highLimit.LimitDefinition = (float)temp;
                highLmtUnits = high_units;

                min = lowLimit.GetLimitForPresentation(out typeMin);
                max = highLimit.GetLimitForPresentation(out typeMax);
            }

            // Units are appended only to a non-empty formatted value; for other parameters the
            // units strings stay empty, so nothing is added. This must run before the measured
            // block below, which overwrites lmtUnits and highLmtUnits.
            this.RegulationMin = ComplianceExtensions.GetFormattedValue(typeMin, min, measurementParameter, maxValue);
            if (!string.IsNullOrEmpty(this.RegulationMin))
            {
                this.RegulationMin += lmtUnits;
            }
            this.RegulationMax = ComplianceExtensions.GetFormattedValue(typeMax, max, measurementParameter, maxValue);
            if (!string.IsNullOrEmpty(this.RegulationMax))
            {
                this.RegulationMax += highLmtUnits;
            }


            // typeMin and typeMax are reused here, and from this point they describe the measured
            // values, not the limits.
            float measuredMin = _summary.GetMinValForPresentation(out typeMin, MinMaxTypeEnum.ValidData);
            float measuredMax = _summary.GetMaxValForPresentation(out typeMax, MinMaxTypeEnum.ValidData);

            // Power-factor measured values come from ProbLowVal and ProbHighVal, converted only if
            // needed, and their units replace the limit units for the measured strings.
            if (measurementParameter.IsPFParameter())
            {
                string prob_low_units = UnitsEnum.STD_CAP_IND.Description().ToString();
                double prob_low_value = _summary.ProbLowVal;
                CommonChartUtils.NormalizeToCapIndIfNeeded(ref prob_low_units, ref prob_low_value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                measuredMin = _summary.GetMinValForPFParameterPresentation(out typeMin, (float)prob_low_value);
                lmtUnits = prob_low_units;

                string prob_high_units = UnitsEnum.STD_CAP_IND.Description().ToString();
                double prob_high_value = _summary.ProbHighVal;
                CommonChartUtils.NormalizeToCapIndIfNeeded(ref prob_high_units, ref prob_high_value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                measuredMax = _summary.GetMaxValForPFParameterPresentation(out typeMax, (float)prob_high_value);
                highLmtUnits = prob_high_units;
            }

            this.MeasuredMax = ComplianceExtensions.GetFormattedValue(typeMax, measuredMax, measurementParameter, maxValue);
            if (!string.IsNullOrEmpty(this.MeasuredMax))
            {
                this.MeasuredMax += highLmtUnits;
            }
            this.MeasuredMin = ComplianceExtensions.GetFormattedValue(typeMin, measuredMin, measurementParameter, maxValue);
            if (!string.IsNullOrEmpty(this.MeasuredMin))
            {
                this.MeasuredMin += lmtUnits;
            }
        }

        string _units;

        /// <summary>
        /// Column order: name, time percentage, regulation min, measured min, regulation max,
        /// measured max, status.
        /// </summary>
        public override string[] GetRuleValues()
        {
            return new string[] { DisplayName, this.Percentage.ToString(), RegulationMin, MeasuredMin, RegulationMax, MeasuredMax, this.ComplianceStatusDesc };
        }

        public double Percentage { get; set; }

        public string RegulationMin { get; set; }

        public string MeasuredMin { get; set; }

        public string RegulationMax { get; set; }

        public string MeasuredMax { get; set; }
    }
}
