using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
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
            /// <summary>
        /// The unit of a parameter whose channel may carry voltage or current: a channel parameter takes the
        /// type its channel had at the given time (0: the latest) in the component's channel type mapping.
        /// </summary>
        public static string GetMsrPrmUnits(MeasurementParameterBase msrPrm, Dictionary<uint, ChannelTypesSortedByTime> channelTypeMapping, long ticks = 0)
        {
            ChannelMeasurementParameter channelPrm = msrPrm as ChannelMeasurementParameter;
            ChannelTypesSortedByTime channelTypes;
            if (channelPrm != null && channelTypeMapping != null && channelTypeMapping.TryGetValue(channelPrm.ChannelNumber, out channelTypes)
                && channelTypes.SortedList.Count > 0)
            {
                ChannelTypeAndTimes channelType = ticks == 0 ? channelTypes.SortedList.Last()
                    : channelTypes.SortedList.LastOrDefault(t => t.StartTime <= ticks) ?? channelTypes.SortedList.First();
                return UnitsUtility.GetUnitsFromGroupAndPhase(channelPrm.Group, channelPrm.CalcultionBase, null, channelType.Type).Description();
            }
            return GetMsrPrmUnits(msrPrm);
        }

        /// <summary>
        /// The series name in a legend that shows one group: the phase of a feeder parameter, the channel of a
        /// channel parameter, else the group.
        /// </summary>
        public static string GetMsrPrmPhaseForGraphLegend(MeasurementParameterBase msrPrm)
        {
            NetworkFeederMeasurementParameter feederPrm = msrPrm as NetworkFeederMeasurementParameter;
            ChannelMeasurementParameter channelPrm = msrPrm as ChannelMeasurementParameter;
            if (feederPrm != null)
            {
                return feederPrm.Phase.Description();
            }
            if (channelPrm != null)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + channelPrm.ChannelNumber;
            }
            return GetMsrPrmGroupName(msrPrm);
        }

        /// <summary>
        /// The group's name ("Voltage").
        /// </summary>
        public static string GetMsrPrmGroupName(MeasurementParameterBase msrPrm)
        {
            StandardMeasurementParameter standardPrm = msrPrm as StandardMeasurementParameter;
            return standardPrm != null ? standardPrm.Group.Description() : msrPrm.GetGroupName();
        }

        /// <summary>
        /// The calculation base a value is given in ("%", "Actual" ...).
        /// </summary>
        public static string GetPrmBase(MeasurementParameterBase msrPrm)
        {
            return msrPrm.CalcultionBase.Description();
        }

        /// <summary>
        /// The name of a parameter in a map's real-time table: the legend name, with the feeder's or the
        /// channel's own name from the component's electrical map when it has one.
        /// </summary>
        public static string GetMsrPrmNameForMapRealTime(MeasurementParameterBase msrPrm, SystemElectricalMap systemElectricalMap = null)
        {
            NetworkFeederMeasurementParameter feederPrm = msrPrm as NetworkFeederMeasurementParameter;
            ChannelMeasurementParameter channelPrm = msrPrm as ChannelMeasurementParameter;
            string name;
            if (systemElectricalMap != null && feederPrm != null && systemElectricalMap.TryGetFeederName(feederPrm.FeederNumber, out name) && !string.IsNullOrEmpty(name))
            {
                return feederPrm.Group.Description() + ", " + name + ", " + feederPrm.Phase.Description();
            }
            if (systemElectricalMap != null && channelPrm != null && systemElectricalMap.TryGetChannelName(channelPrm.ChannelNumber, out name) && !string.IsNullOrEmpty(name))
            {
                return channelPrm.Group.Description() + ", " + name;
            }
            return GetMsrPrmNameForScatterGraphLegend(msrPrm);
        }
    }
}
