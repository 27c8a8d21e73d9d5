/*
 * Builds one row of a category compliance summary. The constructor reads a statistic summary,
 * expects it to be a CategorySummary, formats its measured maximum, translates its result tag and
 * copies its compliance status. GetRuleValues then returns those values as the row's text cells.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results; 
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class CategorySummaryViewModel : BaseComplianceViewModel
    {
        public CategorySummaryViewModel(MeasurementParameterBase measurementParameter, FENROBEX.PowerQuality.Results.StatisticSummary statisticSummary, ComplianceStatisticRuleSummary rule)
            : base("")
        {
            DisplayName = measurementParameter.GetPqParameterName();
            FENROBEX.PowerQuality.Results.CategorySummary cs = statisticSummary as FENROBEX.PowerQuality.Results.CategorySummary;

            var measMax = cs.MeasuredMaxVal;
            // The maximum is always formatted with the RMS limit type, using the measurement
            // parameter's own formatting and no extra format argument.
            MeasuredMax = ComplianceExtensions.GetFormattedValue(FENROBEX.PowerQuality.Enums.RuleLimitTypeEnum.RMS, measMax, measurementParameter, null);                

            // Result holds the translated text of the result tag, while ComplianceStatus keeps the
            // raw result value that ComplianceStatusDesc is derived from.
            Result = FENROBEX.Translator.TranslationManager.Instance.Translate(cs.ResultTag);
            ComplianceStatus = cs.Result;
        }

        public string MeasuredMax { get; set; }
        public string Result { get; set; }

        /// <summary>
        /// Cell order is name, formatted maximum and status description, matching the columns the
        /// row is shown in.
        /// </summary>
        public override string[] GetRuleValues()
        {
            return new string[] { DisplayName, MeasuredMax, ComplianceStatusDesc };
        }
    }
}
