/*
 * Describes one compliance limit on a measurement parameter: threshold, absolute value, percentage
 * of time, optional group and whether it is a minimum. Equals compares only the threshold, the
 * absolute value and, when both sides have one, the group code. Percentage, IsMinLimit, Parameter
 * and LimitType are ignored. GetLimitDescription builds a chart label from translated text, the
 * parameter's units and the workspace's number and power-factor display settings.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.Client.PQModule.Data
{
    public class MeasurementComplianceLimit : IEquatable<MeasurementComplianceLimit>
    {
        public double Threshold { get; set; }

        public float Percentage { get; set; }

        public double AbsoluteValue { get; set; }

        public int? GroupCode { get; set; }

        public bool IsMinLimit { get; set; }

        public MeasurementParameterBase Parameter { get; set; }

        public RuleLimitTypeEnum LimitType { get; set; }

        public bool Equals(MeasurementComplianceLimit other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            if (Threshold != other.Threshold)
                return false;

            if (AbsoluteValue != other.AbsoluteValue)
                return false;

            // A missing group code on either side matches any group. For example, null against 3
            // is equal, while 2 against 3 is not.
            if (GroupCode != null && other.GroupCode != null)
            {
                if (GroupCode.Value != other.GroupCode.Value)
                    return false;
            }
            return true;
        }

        public string GetLimitDescription()
        {
            string desc = IsMinLimit ? Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_MinLimit", "Min limit") :
                                       Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_MaxLimit", "Max limit");

            // A NaN percentage means no time-share clause, so the label is just the translated min
            // or max text.
            if (!float.IsNaN(Percentage))
            {
                // Parameter must be set whenever Percentage is a number, because its units are
                // read here.
                string units = Parameter.GetUnits();
                double value = AbsoluteValue;
                // Both units and value are passed by ref, so this call may change them according
                // to the workspace power-factor display mode before formatting.
                CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                string postfix = Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_LimitPercentageTemplate", "  {0}% of time {1}");

                // Fills {0} with the percentage and {1} with the possibly adjusted value and
                // units. Both use the percentage decimal-place setting.
                desc += String.Format(postfix, NumericFormatUtils.Format(Percentage, "", System.Globalization.CultureInfo.CurrentCulture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, null, false),
                                                NumericFormatUtils.Format(value, units, System.Globalization.CultureInfo.CurrentCulture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces, null, false));

            }

            return desc;
        }

        public override int GetHashCode()
        {
            return Threshold.GetHashCode() ^ AbsoluteValue.GetHashCode() ^ Percentage.GetHashCode();
        }
    }
}
