using System.Text;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Data.Measurements
{
    /// <summary>
    /// The texts a chart or a table shows for a measurement parameter: its unit, its legend name
    /// and its axis title, in the current language.
    /// </summary>
    public static class MsrPrmTranslator
    {
        /// <summary>
        /// The unit shown next to the values ("V", "A", "%" ...). A custom parameter shows the unit
        /// name of its details; no unit gives an empty string.
        /// </summary>
        public static string GetMsrPrmUnits(MeasurementParameterBase msrPrm)
        {
            UnitsEnum units = UnitsEnum.STD_NONE;
            NetworkFeederMeasurementParameter feederPrm = msrPrm as NetworkFeederMeasurementParameter;
            StandardMeasurementParameter standardPrm = msrPrm as StandardMeasurementParameter;
            if (feederPrm != null)
            {
                units = UnitsUtility.GetUnitsFromGroupAndPhase(feederPrm.Group, feederPrm.CalcultionBase, feederPrm.Phase);
            }
            else if (standardPrm != null)
            {
                units = UnitsUtility.GetUnitsFromGroupAndPhase(standardPrm.Group, standardPrm.CalcultionBase);
            }
            else if (msrPrm != null && msrPrm.Details != null && msrPrm.Details.Units != null)
            {
                return msrPrm.Details.Units.Name;
            }
            return units.Description();
        }

        /// <summary>
        /// The series name in a chart legend: the group and the phase ("Voltage, V1N"), or the
        /// channel, followed by the harmonic number when isShowHarmonicNum is set. A custom
        /// parameter shows its description, or its group when it has none.
        /// </summary>
        public static string GetMsrPrmNameForGraphLegend(MeasurementParameterBase msrPrm, bool isShowHarmonicNum)
        {
            StringBuilder name = new StringBuilder(GetMsrPrmNameForScatterGraphLegend(msrPrm));
            if (isShowHarmonicNum && msrPrm.HarmonicNum != null)
            {
                name.Append(", ").Append(msrPrm.HarmonicNum);
            }
            return name.ToString();
        }

        /// <summary>
        /// The series name of a scatter chart: the legend name without the harmonic number.
        /// </summary>
        public static string GetMsrPrmNameForScatterGraphLegend(MeasurementParameterBase msrPrm)
        {
            NetworkFeederMeasurementParameter feederPrm = msrPrm as NetworkFeederMeasurementParameter;
            ChannelMeasurementParameter channelPrm = msrPrm as ChannelMeasurementParameter;
            CustomMeasurementParameter customPrm = msrPrm as CustomMeasurementParameter;
            if (feederPrm != null)
            {
                return feederPrm.Group.Description() + ", " + feederPrm.Phase.Description();
            }
            if (channelPrm != null)
            {
                return channelPrm.Group.Description() + ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + channelPrm.ChannelNumber;
            }
            if (customPrm != null && customPrm.Details != null && !string.IsNullOrEmpty(customPrm.Details.Description))
            {
                return customPrm.Details.Description;
            }
            return msrPrm.GetGroupName();
        }

        /// <summary>
        /// An axis title: the group and, when the parameter has one, its unit in brackets
        /// ("Frequency [Hz]").
        /// </summary>
        public static string GetMsrPrmNameForGraphAxis(MeasurementParameterBase msrPrm)
        {
            StandardMeasurementParameter standardPrm = msrPrm as StandardMeasurementParameter;
            string name = standardPrm != null ? standardPrm.Group.Description() : GetMsrPrmNameForScatterGraphLegend(msrPrm);
            string units = GetMsrPrmUnits(msrPrm);
            return string.IsNullOrEmpty(units) ? name : name + " [" + units + "]";
        }
    }
}
