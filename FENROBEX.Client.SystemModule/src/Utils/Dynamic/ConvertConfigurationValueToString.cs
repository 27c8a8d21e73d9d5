/*
 * Turns one configuration parameter and its value into the text shown for it. The single extension
 * method first returns an empty string for a missing value or a NoValue value. It then switches on
 * the parameter code, but only when the parameter is a CustomConfiguration. For a known code it
 * reads the value as a FENROBEXValue<ushort>, checks that the number is a defined member of the
 * enum paired with that code, and returns that member's Description() text. Every other case,
 * including a failed cast or an undefined number, falls through to the value's own ToString, with
 * "NoValue" or empty text turned into an empty string.
 */
namespace FENROBEX.Client.SystemModule.Utils.Dynamic
{
    using System;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.G3.Enums;
    using FENROBEX.Translator;

    /// <summary>
    /// Class ConvertConfigurationValueToString.
    /// </summary>
    public static class ConvertConfigurationValueToString
    {
        /// <summary>
        /// Converts to stringvalue.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        public static string ToStringValue(this ConfigurationParameterAndValue value)
        {
            // This check must come first: the fallback at the end calls ToString on
            // ConfigurationValue, which would throw on null. A missing value is shown as an empty
            // string rather than as an error.
            if (value.ConfigurationValue == null)
            {
                return string.Empty;
            }

            // NoValue is a distinct value type that stands for an absent value, so it gets the
            // same blank text as null without reaching the switch or ToString.
            if (value.ConfigurationValue is NoValue)
            {
                return string.Empty;
            }

            // The "as" cast with "?." makes the switch subject null when the parameter is not a
            // CustomConfiguration or is itself null. A null string matches no case label here, so
            // such values skip all enum lookups and go straight to the ToString fallback. A code
            // with no case below takes the same route.
            switch ((value.ConfigurationParameter as CustomConfiguration)?.ParameterCode)
            {
                // Stacked labels let several codes share one block and one enum. Here the plain
                // code and its "_SET" variant are translated the same way. Later stacked labels
                // follow the same pattern for their suffixed variants.
                case "G3_TargetUpdateFaultAction":
                case "G3_TargetUpdateFaultAction_SET":
                {
                    // The enum lookup runs only when the stored value is an FENROBEXValue<ushort>.
                    // A value of any other numeric type fails the cast and is shown through
                    // ToString instead.
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(TargetUpdateFaultActionEnum), result.Value))
                    {
                        return ((TargetUpdateFaultActionEnum)result.Value).Description();
                    }
                }

                // The break is reached when the cast fails or the number is not a defined member.
                // For example, if the enum has no member numbered 9, a stored 9 returns nothing
                // here and leaves the switch. It is then shown through ToString. Every later break
                // in the switch works the same way.
                break;
                // Each case from here on follows the same steps with its own enum: cast to
                // FENROBEXValue<ushort>, check Enum.IsDefined, cast and return Description().
                // Adding a new code means adding a label and a block of this shape.
                case "G3_Sampling_Configuration":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(SamplingConfigurationEnum), result.Value))
                    {
                        return ((SamplingConfigurationEnum)result.Value).Description();
                    }
                }

                break;
                // The code G3_WelderControl is paired with SynchronizedCompensationEnum, so the
                // enum used is set by this case and not by the code's name. Changing a pairing
                // changes the text shown for every stored value of that code.
                case "G3_WelderControl":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(SynchronizedCompensationEnum), result.Value))
                    {
                        return ((SynchronizedCompensationEnum)result.Value).Description();
                    }
                }

                break;
                // This case and the five after it (G3_Im2, G3_Im3, G3_Ic1, G3_Ic2, G3_Ic3) all
                // translate through CTPolarityEnum. Each has its own block with the same body
                // rather than stacked labels, so a change to one must be repeated in all six to
                // keep them alike.
                case "G3_Im1":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Im2":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Im3":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Ic1":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Ic2":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Ic3":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CTPolarityEnum), result.Value))
                    {
                        return ((CTPolarityEnum)result.Value).Description();
                    }
                }

                break;
                // A value of this code is shown as the description of the matching AlarmStatus
                // member only when the number is defined in that enum. Any other number falls back
                // to its plain ToString text.
                case "G3_ALARM_STATUS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(AlarmStatus), result.Value))
                    {
                        return ((AlarmStatus)result.Value).Description();
                    }
                }

                break;

                // Both labels share ControlModeEnum, so a value read under the
                // device-configurations code looks the same as one read under the plain code.
                case "G3_CONTROL_MODE":
                case "G3_CONTROL_MODE_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(ControlModeEnum), result.Value))
                    {
                        return ((ControlModeEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_TEST_STATUS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(TestStatusEnum), result.Value))
                    {
                        return ((TestStatusEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_FAULT_STATUS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(FaultStatusEnum), result.Value))
                    {
                        return ((FaultStatusEnum)result.Value).Description();
                    }
                }

                break;
                // G3_CAPACITORS_ENABLED is translated through CapacitorsEnum. A number with no
                // member, or a value stored as any type other than FENROBEXValue<ushort>, is shown
                // as its raw ToString text.
                case "G3_CAPACITORS_ENABLED":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CapacitorsEnum), result.Value))
                    {
                        return ((CapacitorsEnum)result.Value).Description();
                    }
                }

                break;
                // The plain code and its "_DEVICE_CONFIGURATIONS" variant are both read through
                // CompensationModeEnum.
                case "G3_COMPENSATION_LOAD_SHARING":
                case "G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CompensationModeEnum), result.Value))
                    {
                        return ((CompensationModeEnum)result.Value).Description();
                    }
                }

                break;
                // Both labels, the plain code and the "_U_MODEL" variant, share
                // CapacitorConnectionEnum.
                case "G3_CAPACITOR_CONNECTION":
                case "G3_CAPACITOR_CONNECTION_U_MODEL":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(CapacitorConnectionEnum), result.Value))
                    {
                        return ((CapacitorConnectionEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_StarVar_kVArLimitMode":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(StartupCompensationEnum), result.Value))
                    {
                        return ((StartupCompensationEnum)result.Value).Description();
                    }
                }

                break;
                // Three codes, the plain one and its "_SET" and "_GENERAL" variants, all map to
                // OperationControlModeEnum. Removing a label here sends that code to the ToString
                // fallback.
                case "G3_CONTROL_OPERATION_MODE":
                case "G3_CONTROL_OPERATION_MODE_SET":
                case "G3_CONTROL_OPERATION_MODE_GENERAL":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(OperationControlModeEnum), result.Value))
                    {
                        return ((OperationControlModeEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_MV_Measurements_option":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(VoltageMeasurementLocationEnum), result.Value))
                    {
                        return ((VoltageMeasurementLocationEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_PrimaryV_cntrl_Enable":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(PrimaryVoltageControlEnum), result.Value))
                    {
                        return ((PrimaryVoltageControlEnum)result.Value).Description();
                    }
                }

                break;
                // The "_SET" variant shares AuxiliaryPFEnum with the plain code, as the other
                // "_SET" pairs above do.
                case "G3_AuxPF_Enable":
                case "G3_AuxPF_Enable_SET":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(AuxiliaryPFEnum), result.Value))
                    {
                        return ((AuxiliaryPFEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_MCT_type":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(MCTTypeEnum), result.Value))
                    {
                        return ((MCTTypeEnum)result.Value).Description();
                    }
                }

                break;
                // Both Scan_mode labels are read through ScanModeEnum.
                case "G3_Scan_mode":
                case "G3_Scan_mode_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(ScanModeEnum), result.Value))
                    {
                        return ((ScanModeEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Main_Feeder_type":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(MainFeederTypeEnum), result.Value))
                    {
                        return ((MainFeederTypeEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_ControlThreshold":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(ControlThresholdEnum), result.Value))
                    {
                        return ((ControlThresholdEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_Inverse_IMain":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(InternalCTRatioEnum), result.Value))
                    {
                        return ((InternalCTRatioEnum)result.Value).Description();
                    }
                }

                break;
                // Three labels share InhibitSignalEnum, including a variant with both the
                // "_DEVICE_CONFIGURATIONS" and "_SITE_INSTALLATION" suffixes. Each code string
                // must match exactly, because C# string switch labels are compared by ordinal,
                // case-sensitive equality.
                case "G3_Inhibit_signal_enable":
                case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS":
                case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(InhibitSignalEnum), result.Value))
                    {
                        return ((InhibitSignalEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_GROUP_STATUS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(GroupStatusEnum), result.Value))
                    {
                        return ((GroupStatusEnum)result.Value).Description();
                    }
                }

                break;
                // The plain code and its device-configurations variant both use
                // InstallationCompletedEnum.
                case "G3_Installation_completed":
                case "G3_Installation_completed_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(InstallationCompletedEnum), result.Value))
                    {
                        return ((InstallationCompletedEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_GroupArrangement":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(GroupArrangementEnum), result.Value))
                    {
                        return ((GroupArrangementEnum)result.Value).Description();
                    }
                }

                break;
                // The "_GENERAL" variant shares OperationModeEnum with the plain code. This is a
                // different enum from the OperationControlModeEnum used by the
                // G3_CONTROL_OPERATION_MODE codes above.
                case "G3_Operation_mode":
                case "G3_Operation_mode_GENERAL":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(OperationModeEnum), result.Value))
                    {
                        return ((OperationModeEnum)result.Value).Description();
                    }
                }

                break;
                // Three codes share Error3ModeEnum; the longest one adds
                // "_SYSTEM_STRUCTURE_SUMMARY" after the device-configurations suffix.
                case "G3_Error3_disable":
                case "G3_Error3_disable_DEVICE_CONFIGURATIONS":
                case "G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(Error3ModeEnum), result.Value))
                    {
                        return ((Error3ModeEnum)result.Value).Description();
                    }
                }

                break;

                // G3_ACTIVE_PHASES is a single code with no suffixed variant, translated through
                // ActivePhasesEnum.
                case "G3_ACTIVE_PHASES":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(ActivePhasesEnum), result.Value))
                    {
                        return ((ActivePhasesEnum)result.Value).Description();
                    }
                }

                break;
                case "G3_UPSTREAM_COMPENSATION":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(UpstreamCompensationEnum), result.Value))
                    {
                        return ((UpstreamCompensationEnum)result.Value).Description();
                    }
                }

                break;
                // Both Error5 labels use Error5ModeEnum.
                case "G3_Error5_disable":
                case "G3_Error5_disable_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(Error5ModeEnum), result.Value))
                    {
                        return ((Error5ModeEnum)result.Value).Description();
                    }
                }

                break;
                // G3_Error6_status has no suffixed variant here. It goes through Error6StatusEnum,
                // a status enum, while the other error codes use mode enums.
                case "G3_Error6_status":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(Error6StatusEnum), result.Value))
                    {
                        return ((Error6StatusEnum)result.Value).Description();
                    }
                }

                break;
                // Both Error7 labels share Error7ModeEnum.
                case "G3_Error7_Mode":
                case "G3_Error7_Mode_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(Error7ModeEnum), result.Value))
                    {
                        return ((Error7ModeEnum)result.Value).Description();
                    }
                }

                break;
                // Both Error10 labels share Error10ModeEnum. This is the last case, so any code
                // not listed above skips all of these blocks.
                case "G3_Error10_Mode":
                case "G3_Error10_Mode_DEVICE_CONFIGURATIONS":
                {
                    var result = value.ConfigurationValue as FENROBEXValue<ushort>;

                    if (result != null && Enum.IsDefined(typeof(Error10ModeEnum), result.Value))
                    {
                        return ((Error10ModeEnum)result.Value).Description();
                    }
                }

                break;
            }

            // This is the fallback for every value the switch did not return. It is safe to call
            // here because null was already handled at the top of the method.
            var stringValue = value.ConfigurationValue.ToString();

            // The text "NoValue" is blanked as well as the NoValue type. This covers a value of
            // another type whose ToString produces that word. IsNullOrEmpty also covers a ToString
            // that returns null or "".
            if (stringValue == "NoValue" || string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }

            // Any other text is returned as ToString produced it. For example, a number that maps
            // to no enum, or a value under an unlisted code, is shown exactly as its own ToString
            // renders it.
            return value.ConfigurationValue.ToString();
        }
    }
}
