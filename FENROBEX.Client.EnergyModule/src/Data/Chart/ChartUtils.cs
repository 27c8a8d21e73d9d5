/*
 * Maps power-factor chart values to displayed power factors and CAP or IND unit text, following
 * the workspace's PowerFactorDisplayMode. CreateCapIndLabels walks the axis from top to bottom and
 * adds one custom label per step. CalculatePFPoint and GetPFPointUnits apply the same value and
 * unit rules to a single point. Unit text comes from TranslationManager, with CAP and IND as
 * fallbacks, and label numbers use the localization settings' decimal places and culture.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Data;
using System.Globalization;
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.EnergyModule.Data.Chart
{
    public static class ChartUtils
    {
        /// <summary>
        /// Appends to the caller's list. Positions start at maxPoint and fall by step while they
        /// are above min, so maxPoint is included and min is not: maxPoint 1, step 0.5 and min -1
        /// give 1, 0.5, 0 and -0.5. Display modes other than the two handled add nothing.
        /// </summary>
        public static void CreateCapIndLabels(double min, double step, double maxPoint, List<CustomAxisLabel> labels)
        {
            double val = maxPoint;
            string units = string.Empty;
            double nextVal, pointToAdd;
            int decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            switch (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.CAP1_IND1:
                    while (val > min)
                    {
                        nextVal = (float)val;
                        // CAP1_IND1 shows 1 - |v> as a value, and marks it CAP when v <= -1 or 0 <
                        // v < 1, IND otherwise: 0.2 gives 0.8 CAP, -0.2 gives 0.8 IND, and 0 gives
                        // 1 IND.
                        pointToAdd = 1 - Math.Abs(nextVal);
                        pointToAdd = (float)Math.Round(pointToAdd, 6);
                        if (nextVal <= -1 || (nextVal < 1 && nextVal > 0))
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                        // Rounding to 6 places drops the small drift that repeated subtraction of
                        // step builds up, before the position is narrowed to float.
                        var doubleLabel = (float)Math.Round(val, 6);
                        // The text rounds again to the configured decimal places and formats with
                        // the settings' culture, so separators follow the user's number format.
                        var label = Math.Round(pointToAdd, decimalPlaces).ToString(culture) + " " + units;
                        var axisLabel = new CustomAxisLabel(doubleLabel, label);
                        labels.Add(axisLabel);
                        val -= step;
                    }
                    break;
                // CAP2_IND2 moves negative positions up by 2 and the others down by 2. It then
                // shows 1 - shifted for negatives and shifted + 1 otherwise: -1.5 shifts to 0.5
                // and shows 0.5 CAP, while 1.5 shifts to -0.5 and shows 0.5 IND.
                case PowerFactorDisplayModeEnum.CAP2_IND2:
                    while (val > min)
                    {
                        if (val < 0)
                        {
                            nextVal = (float)val + 2;
                        }
                        else
                        {
                            nextVal = (float)val - 2;
                        }
                        if (val < 0)
                        {
                            pointToAdd = 1 - nextVal;
                        }
                        else
                        {
                            pointToAdd = nextVal + 1;
                        }
                        pointToAdd = (float)Math.Round(pointToAdd, 6);
                        if (nextVal <= -1 || (nextVal < 1 && nextVal > 0))
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                        var doubleLabel = (float)Math.Round(val, 6);
                        var label = Math.Round(pointToAdd, decimalPlaces).ToString(culture) + " " + units;
                        var axisLabel = new CustomAxisLabel(doubleLabel, label);
                        labels.Add(axisLabel);
                        val -= step;
                    }
                    break;
            }
        }
        /// <summary>
        /// Uses the same value rule as the labels, for one point and without rounding; in any other
        /// mode val comes back unchanged. In CAP1_IND1, 0.3 gives 0.7.
        /// </summary>
        public static double CalculatePFPoint(double val)
        {
            double result = val, nextVal = val;
            switch (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.CAP1_IND1:
                    result = 1 - Math.Abs(nextVal);
                    break;
                case PowerFactorDisplayModeEnum.CAP2_IND2:
                    if (val < 0)
                    {
                        nextVal = (float)val + 2;
                        result = 1 - nextVal;
                    }
                    else
                    {
                        nextVal = (float)val - 2;
                        result = nextVal + 1;
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Uses the same CAP or IND rule as the labels. In modes other than the two handled, val
        /// itself is tested, so 0.5 gives CAP and 2 gives IND.
        /// </summary>
        public static string GetPFPointUnits(double val)
        {
            var result = string.Empty;
            double nextVal = val;
            switch (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.CAP1_IND1:
                    nextVal = (float)val;
                    break;
                case PowerFactorDisplayModeEnum.CAP2_IND2:
                    if (val < 0)
                    {
                        nextVal = (float)val + 2;
                    }
                    else
                    {
                        nextVal = (float)val - 2;
                    }
                    break;
            }
            if (nextVal <= -1 || (nextVal < 1 && nextVal > 0))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
            }
            else
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
            }
            return result;
        }
    }
}
