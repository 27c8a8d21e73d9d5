/*
 * Turns a signed power factor into a displayed magnitude plus a CAP or IND unit label, using one
 * of two sign conventions chosen by the display mode. NormalizeToCapIndIfNeeded acts only when the
 * unit string equals the description of STD_CAP_IND. It then calls NormalizeToCapInd, which hands
 * the value to the load or source helper and rewrites both ref arguments.
 */
using System;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI
{
    public static class PFChartUtils
    {
        public static void NormalizeToCapIndIfNeeded(ref string units, ref double value, PowerFactorDisplayModeEnum powerFactorDisplayMode)
        {
            bool isRawData = false;
            // Any other unit string leaves units and value untouched.
            if (units == EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.STD_CAP_IND).ToString())
            {
                NormalizeToCapInd(ref units, ref value, powerFactorDisplayMode, isRawData);
            }
        }

        public static void NormalizeToCapInd(ref string units, ref double value, PowerFactorDisplayModeEnum powerFactorDisplayMode, bool isRawData)
        {
            double powerFactor;
            double displayedValue = value;

            // For a mode other than Load or Source, value and units come back unchanged, because
            // displayedValue starts out as value.
            switch (powerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.Load:
                    if (isRawData)
                    {
                        powerFactor = value;
                        units = "";
                    }
                    else
                    {
                        NormalizeLoadToCapInd(value, out powerFactor, out displayedValue);
                        // For example, 0.95 gives powerFactor 0.95, a displayed 0.05 and CAP,
                        // while -0.95 gives a displayed 0.05 and IND; values at or below -1 also
                        // count as CAP.
                        if (powerFactor <= -1 || (powerFactor < 1 && powerFactor > 0))
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }

                        else
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                    }
                    break;

                case PowerFactorDisplayModeEnum.Source:
                    if (isRawData)
                    {
                        powerFactor = value;
                        units = "";
                    }
                    else
                    {
                        NormalizeSourceToCapInd(value, out powerFactor, out displayedValue);
                        // Traced: -1.5 becomes powerFactor 0.5, displayed 0.5 with CAP; 1.5
                        // becomes -0.5, displayed 0.5 with IND; 0.3 becomes -1.7, displayed -0.7
                        // with CAP.
                        if (powerFactor <= -1 || (powerFactor < 1 && powerFactor > 0))
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                    }
                    break;

                default:
                    break;
            }

            value = displayedValue;

        }

        public static void NormalizeLoadToCapInd(double value, out double powerFactor, out double displayedValue)
        {
            powerFactor = value;
            displayedValue = 1 - Math.Abs(powerFactor);

            // fix roundoff error
            displayedValue = (float)Math.Round(displayedValue, 6);
        }


        public static void NormalizeSourceToCapInd(double value, out double powerFactor, out double displayedValue)
        {
            // A negative input is shifted up by 2 and shown as 1 minus the result; zero or a
            // positive input is shifted down by 2 and shown as the result plus 1.
            if (value < 0)
            {
                powerFactor = value + 2;
                displayedValue = 1 - powerFactor;
            }
            else
            {
                powerFactor = value - 2;
                displayedValue = powerFactor + 1;
            }

            // fix roundoff error
            displayedValue = (float)Math.Round(displayedValue, 6);
        }
    }
}
