/*
 * Builds display text for measurement parameters: a readable name, a units label, and whether the
 * parameter is a power-factor one. Each method branches on the runtime parameter type (channel,
 * network feeder, other standard, custom) and assembles text from the parameter's Description()
 * values, TranslationManager lookups and UnitsUtility.GetUnitsFromGroupAndPhase. The one-argument
 * GetParameterTranslatedName delegates to GetParameterBaseDescTranslatedName. The channel-map
 * overload falls back to that one-argument method for non-channel parameters. IsPFParameter
 * repeats the units lookup of the simpler GetUnits overload and is true exactly when it yields
 * STD_CAP_IND, the units for which the ref-value GetUnits overload may rewrite the caller's value.
 */
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.CommonUI.Utils
{
    public static class MeasurementParameterTranslationExtentsion
    {
        /// <summary>
        /// Leaves baseDesc null, so the calculation base's own description is used; the non-channel
        /// branch of the channel-map overload also lands here.
        /// </summary>
        public static string GetParameterTranslatedName(this MeasurementParameterBase parameter)
        {
            return parameter.GetParameterBaseDescTranslatedName();
        }

        /// <summary>
        /// A non-empty baseDesc replaces the calculation base description for channel parameters
        /// and most network-feeder parameters. It is ignored for unbalance A_B_C feeders, custom
        /// parameters and any other type.
        /// </summary>
        public static string GetParameterBaseDescTranslatedName(this MeasurementParameterBase parameter, string baseDesc = null)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(100);
            // The channel form is space-separated: group text "G", base "B" and channel 4 give "G
            // B <Common_Channel text> 4".
            if (parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter theParam = parameter as ChannelMeasurementParameter;
                result.Append(theParam.Group.Description());
                result.Append(' ');
                if (string.IsNullOrEmpty(baseDesc))
                {
                    result.Append(theParam.CalcultionBase.Description());
                }
                else
                {
                    result.Append(baseDesc);
                }
                result.Append(' ');
                result.Append(TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel"));
                result.Append(' ');
                result.Append(theParam.ChannelNumber);
            }
            else if (parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter theParam = parameter as NetworkFeederMeasurementParameter;
                // The combined unbalance over phases A_B_C gets only "Group, Base": no phase, no
                // harmonic, and baseDesc is not applied.
                if (theParam.Group == FENROBEX.Data.Measurements.Enums.Group.UNBAL && theParam.Phase == FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.A_B_C)
                {
                    result.Append(theParam.Group.Description());
                    result.Append(", ");
                    result.Append(theParam.CalcultionBase.Description());
                }
                else
                {
                    // Other feeders give "Group, Base, Phase", plus ", N" when HarmonicNum has a
                    // value, e.g. "G, B, P, 5".
                    result.Append(theParam.Group.Description());
                    result.Append(", ");
                    if (string.IsNullOrEmpty(baseDesc))
                    {
                        result.Append(theParam.CalcultionBase.Description());
                    }
                    else
                    {
                        result.Append(baseDesc);
                    }
                    result.Append(", ");
                    result.Append(theParam.Phase.Description());
                    if (theParam.HarmonicNum != null)
                    {
                        result.Append(", ");
                        result.Append(theParam.HarmonicNum);
                    }
                }
            }
            else if (parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter theParam = parameter as CustomMeasurementParameter;
                // A custom parameter shows its own Details.Description when that is non-empty;
                // otherwise its Group string serves as both the translation key and the default.
                if (theParam.Details != null && !string.IsNullOrEmpty(theParam.Details.Description))
                {
                    result.Append(theParam.Details.Description);
                }
                else
                {
                    result.Append(TranslationManager.Instance.TranslateOrSetDefault(theParam.Group, theParam.Group));
                }
            }
            else
            {
                // Any other parameter type falls back to GetParameterCodeWithoutInterval().
                result.Append(parameter.GetParameterCodeWithoutInterval());
            }
            return result.ToString();
        }

        /// <summary>
        /// Channel parameters are ordered differently from GetParameterBaseDescTranslatedName:
        /// comma-separated group, channel, then base. For example, "G, Inlet, B" results when the
        /// map holds "Inlet" for the channel number.
        /// </summary>
        public static string GetParameterTranslatedName(this MeasurementParameterBase parameter, Dictionary<uint, string> channelNamesMap = null)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(100);
            if (parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter theParam = parameter as ChannelMeasurementParameter;
                result.Append(theParam.Group.Description());
                result.Append(", ");
                if (channelNamesMap != null)
                {
                    string name;
                    // A missing map entry, like a null map, falls back to the "<Common_Channel
                    // text> N" label, so the map only needs entries for renamed channels.
                    if (!channelNamesMap.TryGetValue(theParam.ChannelNumber, out name))
                    {
                        result.Append(TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel"));
                        result.Append(" ");
                        result.Append(theParam.ChannelNumber);
                    }
                    else
                    {
                        result.Append(name);
                    }
                }
                else
                {
                    result.Append(TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel"));
                    result.Append(" ");
                    result.Append(theParam.ChannelNumber);
                }
                result.Append(", ");
                result.Append(theParam.CalcultionBase.Description());
            }
            else
            {
                // Overload resolution picks the one-argument overload here because it needs no
                // default filled in, so this call does not recurse.
                result.Append(GetParameterTranslatedName(parameter));
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns an empty string for null, for standard units that resolve to STD_NONE, for
        /// custom parameters without Details or Units, and for any type that is neither standard
        /// nor custom.
        /// </summary>
        public static string GetUnits(this MeasurementParameterBase parameter)
        {
            if (parameter != null)
            {
                StandardMeasurementParameter theStandard = parameter as StandardMeasurementParameter;
                if (theStandard != null)
                {
                    NetworkFeederMeasurementParameter theNetworkFeeder = theStandard as NetworkFeederMeasurementParameter;
                    UnitsEnum theUnits = UnitsEnum.STD_NONE;
                    if (theNetworkFeeder != null)
                    {
                        // Only network feeders pass their Phase to the lookup; other standard
                        // parameters are resolved from group and calculation base alone.
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theNetworkFeeder.CalcultionBase, theNetworkFeeder.Phase);
                    }
                    else
                    {
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase);
                    }
                    if (theUnits == UnitsEnum.STD_NONE)
                        return string.Empty;
                    else
                        return theUnits.Description();
                }
                else
                {
                    CustomMeasurementParameter theCustom = parameter as CustomMeasurementParameter;
                    if (theCustom == null)
                        return string.Empty;

                    if (theCustom.Details == null || theCustom.Details.Units == null)
                        return string.Empty;

                    UnitsEnum customUnits;
                    // A custom unit name that parses as a UnitsEnum member shows that member's
                    // description. Enum.TryParse is case-sensitive here and also accepts numeric
                    // text. Any other name is shown as is.
                    if (Enum.TryParse<UnitsEnum>(theCustom.Details.Units.Name, out customUnits))
                    {
                        return customUnits.Description();
                    }
                    else
                    {
                        return theCustom.Details.Units.Name;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the same result as the simpler GetUnits, except in two cases. Channel parameters
        /// may take their units from the two maps. STD_CAP_IND units may rewrite both the returned
        /// text and val according to pfMode.
        /// </summary>
        public static string GetUnits(this MeasurementParameterBase parameter, Enums.PowerFactorDisplayModeEnum pfMode, ref FENROBEX.Data.Common.Values.BaseValue val, Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channelAndUnits = null, Dictionary<uint, FENROBEX.Data.Common.Units.UnitBase> channelUnits=null)
        {
            if (parameter != null)
            {
                StandardMeasurementParameter theStandard = parameter as StandardMeasurementParameter;
                if (theStandard != null)
                {
                    NetworkFeederMeasurementParameter theNetworkFeeder = theStandard as NetworkFeederMeasurementParameter;
                    UnitsEnum theUnits = UnitsEnum.STD_NONE;
                    if (theNetworkFeeder != null)
                    {
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theNetworkFeeder.CalcultionBase, theNetworkFeeder.Phase);
                    }
                    else if (theStandard is ChannelMeasurementParameter)
                    {
                        var channelMParameter = theStandard as ChannelMeasurementParameter;
                        if(channelMParameter!=null)
                        {
                            UnitBase theUnit;
                            // A per-channel unit in channelUnits takes priority and returns at
                            // once, so val is left untouched even for power-factor channels. A
                            // StandartUnits entry shows its enum description, and any other unit
                            // shows its Name.
                            if (channelUnits != null && channelUnits.TryGetValue(channelMParameter.ChannelNumber, out theUnit))
                            {
                                if (!(theUnit is StandartUnits))
                                {
                                    return theUnit.Name;
                                }
                                return (theUnit as StandartUnits).Units.Description();
                            }
                            else
                            {
                                // Without a unit entry, a known channel type is passed to the
                                // lookup as channelType; a null map or missing entry resolves from
                                // group and base only.
                                if (channelAndUnits != null)
                                {
                                    FENROBEX.Data.Configurations.Enums.ChannelTypeEnum channelType;
                                    if (channelAndUnits.TryGetValue(channelMParameter.ChannelNumber, out channelType))
                                    {
                                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase, channelType: channelType);
                                    }
                                    else
                                    {
                                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase);
                                    }
                                }
                                else
                                {
                                    theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase);
                                }
                            }
                        }

                    } else
                    {
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase);
                    }
                    if (theUnits == UnitsEnum.STD_NONE)
                        return string.Empty;
                    else
                    {
                        // Only power-factor units with a value to adjust take this path; with a
                        // null val the plain description is returned.
                        if(theUnits==UnitsEnum.STD_CAP_IND && val!=null)
                        {
                            double theValue = double.NaN;
                            string theUnitsString = theUnits.Description();
                            bool isFloat = false;
                            // REAL4 and REAL8 values are unpacked into a double so
                            // NormalizeToCapIndIfNeeded can adjust the value and the units text
                            // together through ref.
                            switch(val.Type)
                            {
                                case FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4:
                                    isFloat = true;
                                    FENROBEX.Data.Common.Values.FENROBEXValue<float> floatG = val as FENROBEX.Data.Common.Values.FENROBEXValue<float>;
                                    if (floatG != null)
                                        theValue = floatG.Value;
                                    break;
                                case FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8:
                                    isFloat = false;
                                    FENROBEX.Data.Common.Values.FENROBEXValue<double> doubleG = val as FENROBEX.Data.Common.Values.FENROBEXValue<double>;
                                    if (doubleG != null)
                                        theValue = doubleG.Value;
                                    break;
                            }
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref theUnitsString, ref theValue, pfMode);
                            // For REAL4 and REAL8, val is replaced with a new value of the same
                            // type, so the caller gets the normalized number paired with the
                            // returned units text.
                            if(isFloat)
                            {
                                val = new FENROBEX.Data.Common.Values.FENROBEXValue<float>((float)theValue, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4);
                            } else
                            {
                                val = new FENROBEX.Data.Common.Values.FENROBEXValue<double>(theValue, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8);
                            }
                            return theUnitsString;
                        }
                        return theUnits.Description();
                    }
                }
                else
                {
                    CustomMeasurementParameter theCustom = parameter as CustomMeasurementParameter;
                    if (theCustom == null)
                        return string.Empty;

                    if (theCustom.Details == null || theCustom.Details.Units == null)
                        return string.Empty;

                    UnitsEnum customUnits;
                    if (Enum.TryParse<UnitsEnum>(theCustom.Details.Units.Name, out customUnits))
                    {
                        return customUnits.Description();
                    }
                    else
                    {
                        return theCustom.Details.Units.Name;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// True only for a standard parameter whose units, resolved as in the one-parameter
        /// GetUnits, are STD_CAP_IND; null, custom and other parameters give false. The
        /// channel-type maps used by the other GetUnits overload are not consulted.
        /// </summary>
        public static bool IsPFParameter(this MeasurementParameterBase parameter)
        {
            if (parameter != null)
            {
                StandardMeasurementParameter theStandard = parameter as StandardMeasurementParameter;
                if (theStandard != null)
                {
                    NetworkFeederMeasurementParameter theNetworkFeeder = theStandard as NetworkFeederMeasurementParameter;
                    UnitsEnum theUnits = UnitsEnum.STD_NONE;
                    if (theNetworkFeeder != null)
                    {
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theNetworkFeeder.CalcultionBase, theNetworkFeeder.Phase);
                    }
                    else
                    {
                        theUnits = UnitsUtility.GetUnitsFromGroupAndPhase(theStandard.Group, theStandard.CalcultionBase);
                    }
                    if (theUnits == UnitsEnum.STD_NONE)
                        return false;
                    else
                        return theUnits == UnitsEnum.STD_CAP_IND;
                }
            }

            return false;
        }
    }
}
