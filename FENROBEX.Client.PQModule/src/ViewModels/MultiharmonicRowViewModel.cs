/*
 * Formats one row of a per-phase multi-harmonic table. The row holds the regulation limit, the
 * measured high value for up to three phases, each phase's result with its valid-data percentage,
 * the time-percent limit, and a label. The label is either a harmonic number or the rule's start
 * date. Decimal places come from the localization settings, chosen by whether the limit is a
 * percentage or its parameter's units contain "%". A phase passed as null keeps null strings and
 * the default result.
 */
using System.Linq;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;

using FENROBEX.Data.LocalizationSettings;
using System;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class MultiharmonicRowViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        public MultiharmonicRowViewModel(int? harmonic, StatisticSummary statisticSummaryPhase1, StatisticSummary statisticSummaryPhase2, StatisticSummary statisticSummaryPhase3, ComplianceStatisticRuleSummary rule, float? maxValue, bool showDayInsteadHarmonic = false)
        {
            RuleLimitTypeEnum limitType;
            // Phase 1's high limit alone decides the limit type for the whole row, and it is read
            // here without a null check, so callers must pass phase 1.
            statisticSummaryPhase1.HighLimit.GetLimitForPresentation(out limitType);

            bool isPercentage = limitType == RuleLimitTypeEnum.Percentage;

            var precesionCount = isPercentage
                ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            // For a limit that refers to a measurement parameter, the first key in
            // ParamToStatisticRes decides the format. If its units contain "%", the row switches
            // to percentage precision and formatting. First throws on an empty collection, so at
            // least one key is needed.
            if (limitType == RuleLimitTypeEnum.MeasurementParameter)
            {
                var paramRule = rule.ParamToStatisticRes.Keys.First();
                if (paramRule != null)
                {
                    var unit = paramRule.GetUnits();
                    if (!string.IsNullOrEmpty(unit) && unit.Contains("%"))
                    {
                        precesionCount = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                        isPercentage = true;
                    }
                }
                
            }

            if (statisticSummaryPhase1 != null)
            {
                // The regulation limit always gets maxValue, converted to a nullable double, and
                // the final flag true, whether or not the row is a percentage.
                RegulationMax = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase1.HighLimit.LimitDefinition, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), maxValue == null ? (double?)null : (double?)maxValue, precesionCount, true);

                // Percentage values are formatted without maxValue and with the flag true. Other
                // values pass maxValue and false. Phases 2 and 3 repeat the same choice.
                if (isPercentage)
                {
                    MeasuredMaxPhase1 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase1.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), null, precesionCount, true);
                }
                else
                {
                    MeasuredMaxPhase1 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase1.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), maxValue == null ? (double?)null : (double?)maxValue, precesionCount, false);
                }

                Phase1Compliance = statisticSummaryPhase1.Result;
                Phase1ComplianceDesc = SetResult(statisticSummaryPhase1);
            }

            // The time-percent limit is kept both as formatted text, using percentage decimal
            // places, and as the raw float.
            Percentage = NumericFormatUtils.Format(rule.TimePercentLimit, "", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
            PercentageVal = rule.TimePercentLimit;

            if (statisticSummaryPhase2 != null)
            {
                if (isPercentage)
                {
                    MeasuredMaxPhase2 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase2.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), null, precesionCount, true);
                }
                else
                {
                    MeasuredMaxPhase2 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase2.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), maxValue == null ? (double?)null : (double?)maxValue, precesionCount, false);
                }

                Phase2Compliance = statisticSummaryPhase2.Result;
                Phase2ComplianceDesc = SetResult(statisticSummaryPhase2);
            }


            if (statisticSummaryPhase3 != null)
            {
                if (isPercentage)
                {
                    MeasuredMaxPhase3 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase3.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), null, precesionCount, true);
                }
                else
                {
                    MeasuredMaxPhase3 = NumericFormatUtils.FormatValueWithoutUnits(statisticSummaryPhase3.ProbHighVal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), maxValue == null ? (double?)null : (double?)maxValue, precesionCount, false);
                }

                Phase3Compliance = statisticSummaryPhase3.Result;
                Phase3ComplianceDesc = SetResult(statisticSummaryPhase3);
            }



            // With showDayInsteadHarmonic, the label becomes the rule's start time formatted by
            // the shared converter, and a null conversion leaves Harmonic null. Without it, a null
            // harmonic also leaves Harmonic null.
            if (showDayInsteadHarmonic)
            {
                object dt = _pqzDateTostringCnvrtr.Convert(rule.RuleTimeRange.StartTime, null, "pqFormat", null);

                if (dt != null)
                    Harmonic = dt.ToString();
            }
            else if (harmonic != null)
                Harmonic = harmonic.Value.ToString();
        }

        /// <summary>
        /// Returns only the result description when the valid-data percent is NaN or the result is
        /// NotEnoughData or NotPresented. Otherwise it appends the percent, rounded to the
        /// percentage decimal places, so 98.456 with 2 places gives "&lt;description&gt; (98.46%)".
        /// </summary>
        private static string SetResult(StatisticSummary statisticSummary)
        {
            string result;
            if (float.IsNaN(statisticSummary.ValidDataPercent) || statisticSummary.Result == ComplianceResultEnum.NotEnoughData || statisticSummary.Result == ComplianceResultEnum.NotPresented)
            {
                result = statisticSummary.Result.Description();
            }
            else
            {
                result = string.Format("{0} ({1}%)", statisticSummary.Result.Description(), Math.Round(statisticSummary.ValidDataPercent, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces));
            }
            return result;
        }

        public string Harmonic { get; set; }
        public string RegulationMax { get; set; }
        public string Percentage { get; set; }
        public float PercentageVal { get; set; }

        public string MeasuredMaxPhase1 { get; set; }
        public string MeasuredMaxPhase2 { get; set; }
        public string MeasuredMaxPhase3 { get; set; }

        public ComplianceResultEnum Phase1Compliance { get; set; }
        public ComplianceResultEnum Phase2Compliance { get; set; }
        public ComplianceResultEnum Phase3Compliance { get; set; }

        public string Phase1ComplianceDesc { get; set; }

        public string Phase2ComplianceDesc { get; set; }

        public string Phase3ComplianceDesc { get; set; }

        public PQZDateTime Date { get; set; }

         /// <summary>
         /// One converter instance is shared by every row.
         /// </summary>
         private static FENROBEX.Client.Infrastructers.Converters.PQZDateTimeUTCConverterToLocalDateTimeFormattedString _pqzDateTostringCnvrtr = new FENROBEX.Client.Infrastructers.Converters.PQZDateTimeUTCConverterToLocalDateTimeFormattedString();
      }
}
