/*
 * Turns one parameter's sequence compliance summary into a table row of display strings. The
 * constructor reads the summary once: it formats the low and high limits by the limit type each
 * one reports, copies the allowed and actual counts of sequence fails, and builds a status text
 * that adds the valid data percentage when there is one. GetRuleValues then returns those fields
 * in column order.
 */
using System;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class SequenceRuleParameterViewModel : BaseComplianceViewModel
    {
        private readonly SequenceSummary _seqSummary;

        public SequenceRuleParameterViewModel(MeasurementParameterBase measurementParameter, SequenceSummary seqSummary) : base("")
        {
            this.DisplayName = measurementParameter.GetParameterTranslatedName();
            this.ComplianceStatus = seqSummary.Result;
            _seqSummary = seqSummary;
            RuleLimitTypeEnum lowLimiType;
            // GetLimitForPresentation also reports each limit's type through its out parameter,
            // and that type decides below whether the limit is formatted as a percentage or as a
            // plain number.
            var minLimit = _seqSummary.LowLimit.GetLimitForPresentation(out lowLimiType);
            RuleLimitTypeEnum highLimiType;
            var maxLimit = _seqSummary.HighLimit.GetLimitForPresentation(out highLimiType);

            RegulationMin = GetFormattedValue(lowLimiType, minLimit, measurementParameter);
            RegulationMax = GetFormattedValue(highLimiType, maxLimit, measurementParameter);
            AllowSequnceCross = seqSummary.AllowedNumSequenceFails;
            MaxSequenceCross = seqSummary.MaxNumOfSequenceFails;

            // The percentage is left off when it is NaN or when the result is NA or NotCalculated,
            // so those rows show only the result description.
            if (float.IsNaN(seqSummary.ValidDataPercent) || seqSummary.Result == ComplianceResultEnum.NA || seqSummary.Result == ComplianceResultEnum.NotCalculated)
                ComplianceStatusDesc = EnumHelper.Description(seqSummary.Result);
            else
            {
               var decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
               // With two percentage decimal places and a ValidDataPercent of 97.456, this gives
               // the result description followed by (97.46%).
               ComplianceStatusDesc = string.Format("{0} ({1}%)", EnumHelper.Description(seqSummary.Result), Math.Round(seqSummary.ValidDataPercent, decimalPlaces));
            }
        }

        /// <summary>
        /// Despite its parameter name, this formats either limit. Percentage limits get the
        /// percentage decimal places and no units, and all other limits get the number decimal
        /// places with an empty unit. The measurement parameter is not read.
        /// </summary>
        private string GetFormattedValue(RuleLimitTypeEnum lowLimiType, float value, MeasurementParameterBase measurementParameter)
        {
           if (lowLimiType == RuleLimitTypeEnum.Percentage)
              return NumericFormatUtils.FormatValueWithoutUnits(value, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), null,
                    LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, true);
           return NumericFormatUtils.Format(value, string.Empty, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), 
                                                    LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
        }

        public string RegulationMin { get; set; }
        public string RegulationMax { get; set; }
        public int AllowSequnceCross { get; set; }
        public int MaxSequenceCross { get; set; }
    

        public override string[] GetRuleValues()
        {
            // The order must match SequenceRulesViewModel.GetAllHeaders, because each value fills
            // the column at the same index.
            return new []{DisplayName, RegulationMin, RegulationMax, AllowSequnceCross.ToString(), MaxSequenceCross.ToString(), ComplianceStatusDesc};
        }
    }
}
