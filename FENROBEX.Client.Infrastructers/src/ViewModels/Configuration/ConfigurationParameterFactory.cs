/*
 * Builds and configures the view model that edits one configuration setting, choosing among
 * specialised, enum, numeric, port and plain editors. Both CreateParameter overloads follow the
 * same staged path: identity checks against parameter instances cached in static fields, then a
 * switch on the standard enum or the custom string code, then a switch on the declared value type,
 * then device IP, and last a port or plain editor. Each stage returns as soon as it builds an
 * editor, so a setting is caught by the earliest stage that lists it. The private helpers turn a
 * setting into zero, sign and null flags for the numeric and plain editors. The static fields and
 * sets are filled once and only read afterwards, and they are the only state this class holds.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Notifications;
using FENROBEX.Data.G3.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Chooses the view model that edits one configuration setting. A parameter is matched first by
    /// identity: database URL, time zone, gateway components, time shift, device IP or database
    /// type. It is then matched by standard enum or custom code, and last by value type. Because
    /// each check returns early, the order of the checks decides which editor wins when more than
    /// one would fit.
    /// </summary>
    public static class ConfigurationParameterFactory
    {
        /// <summary>
        /// These fields are looked up once, when the type is first used. Every later match relies
        /// on Equals against them, so a parameter instance only matches if Equals treats it as the
        /// same setting.
        /// </summary>
        private static ConfigurationParameterBase _dbParameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.DB.ConnectionString);
        /// <summary>
        /// These fields are filled by static initializers in textual order, so the mapping
        /// singleton must already be usable when the class is first touched. If a lookup throws,
        /// the runtime reports a type initialization error on that use and on every later use of
        /// the class.
        /// </summary>
        private static ConfigurationParameterBase _externalDbParameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.External.ExternalDb_ConnectionString);
        /// <summary>
        /// The database type parameter never selects an editor by itself. It is compared only at
        /// the very end of each overload, so it changes editability only when that setting has
        /// passed every earlier stage and landed on the port or plain editor.
        /// </summary>
        private static ConfigurationParameterBase _dbTypeParameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.DB.DbType);
        /// <summary>
        /// In the first overload the device IP match also needs a data source and comes after the
        /// type switch; in the second overload no data source is required.
        /// </summary>
        private static ConfigurationParameterBase _deviceIP = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.System.DeviceIp);
        /// <summary>
        /// Matched second, just after the database URLs and before any enum or type switch, so the
        /// time zone setting gets its time zone editor whatever its parameter type.
        /// </summary>
        private static ConfigurationParameterBase _timeZone = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.System.TimeZone);
        /// <summary>
        /// Settings in this set get AllowNullValues set to false when they fall through to the
        /// plain editor. Nothing is added to the set at run time.
        /// </summary>
        private static HashSet<ConfigurationParameterBase> _configurationsThatDoesntSupportNullValuesMap = new HashSet<ConfigurationParameterBase>()
        {
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_DeliveredPercent),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportAll),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportDisturbanceLV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportDisturbanceMV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportDisturbanceHV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportAlarmLV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportAlarmMV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportAlarmHV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportCaptureLV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportCaptureMV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportCaptureHV),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Callback.Enum.Callback_ReportPeriodic),
        };
        /// <summary>
        /// Compared after the gateway test and before both enum switches, so the time-shift
        /// threshold always reaches the time synchronization editor, even when its parameter type
        /// would otherwise pick a numeric editor.
        /// </summary>
        private static ConfigurationParameterBase _timeShift = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Timesync.TimeshiftThresholdMs);
        /// <summary>
        /// Option lists for these settings keep their given order and are not sorted. The negated
        /// flag is passed to the plain view model as its third argument.
        /// </summary>
        private static HashSet<ConfigurationParameterBase> _nonSortableOptionValues = new HashSet<ConfigurationParameterBase>()
        {
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.Retransmission.AditionalParams.PQMeasurementMask),
            FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnumMapper.PQZ_Client.Alarm_Notification.NotificationFilter)
        };

        /// <summary>
        /// This overload takes an optional data source and container. The gateway and device IP
        /// editors are only built when a data source is given; without one, those settings fall
        /// through to the type-based or plain editors. Here shouldChangesBeIgnored is passed to
        /// most editors, but not to the port editors or to the read-only display values.
        /// </summary>
        public static ConfigurationParameterViewModel CreateParameter(IClientConfigurationParameterAndValue paramAndValue, bool shouldChangesBeIgnored, IConfigurationDataSource dataSource = null, ISupportParameterAddingDynamicly container = null)
        {
            // The first assignment is always overwritten on the next line.
            bool shouldBeSorted = true;
            // paramAndValue and its ConfigurationParameter must both be non-null, because the
            // Equals calls below dereference the parameter directly. Example: for the notification
            // filter, Contains is true, shouldBeSorted becomes false, and the fallback editor at
            // the end receives true as its third argument. The flag is read only there, so editors
            // returned earlier never see it.
            shouldBeSorted = !_nonSortableOptionValues.Contains(paramAndValue.ConfigurationParameter);
            // The main and external database connection strings share one URL editor. The editor
            // gets false and null for its second and third arguments, whatever the caller passes.
            if (paramAndValue.ConfigurationParameter.Equals(_dbParameter) 
                || paramAndValue.ConfigurationParameter.Equals(_externalDbParameter))
            {
                // Returning here skips every later stage, so neither the sort flag nor any null or
                // editability rule of the fallback path is applied to a database URL editor.
                return new DBURLConfigurationViewModel(paramAndValue, false, null, shouldChangesBeIgnored);
            }
            // Equals runs on the incoming parameter, so its own override decides whether an
            // instance that is not the cached one still counts as the time zone setting.
            if (paramAndValue.ConfigurationParameter.Equals(_timeZone))
            {
                return new TimeZoneConfigurationViewModel(paramAndValue, shouldChangesBeIgnored);
            }
            // The gateway check builds a throwaway CustomConfiguration with the same parameter
            // type. This way Equals compares only the enum code and type, not the instance. If a
            // custom parameter does not match, it continues through the later checks.
            if (paramAndValue.ConfigurationParameter is CustomConfiguration && dataSource != null)
            {
                // The is test on the line above has passed, so this cast cannot give null here.
                CustomConfiguration cc = paramAndValue.ConfigurationParameter as CustomConfiguration;
                // This result is not used; the device type is read again when the gateway editor
                // is built.
                string temp = dataSource.GetDeviceType();
                // Example: a custom parameter whose code is Gatway_ConnectedComponents matches
                // whatever its ParameterType is. Any other custom code fails the comparison and
                // goes on to the time-shift check and then the custom-code switch.
                CustomConfiguration tempConfig = new CustomConfiguration(CustomConfigurationEnum.Gatway_ConnectedComponents, cc.ParameterType);
                if (cc.Equals(tempConfig))
                {
                    // The data source is asked for its server key, its selected components and its
                    // device type, in that order. The container argument is handed on unchanged,
                    // so it is null when the caller gave none. The final literal true is also
                    // passed by the data-source-free overload.
                    return new GatewayConfigurationParameterViewModel(container, paramAndValue, dataSource.ServerKey, dataSource.GetSelectedComponents(), dataSource.GetDeviceType(), shouldChangesBeIgnored, true);
                }

            }
            // Any parameter, standard or custom, that matched none of the checks above reaches
            // this comparison.
            if (paramAndValue.ConfigurationParameter.Equals(_timeShift))
            {
                return new TimeSynchronizationConfigurationViewModel(paramAndValue, shouldChangesBeIgnored);
            }
            // A null result means the parameter is not a StandardConfiguration. The custom-code
            // switch below is used instead, and this variable is reused for the port switch near
            // the end.
            StandardConfiguration standardConfig = paramAndValue.ConfigurationParameter as StandardConfiguration;

            // Exactly one branch runs. A standard parameter uses the enum switch, anything else
            // tries the custom-code switch, and a parameter of neither kind skips both and goes
            // straight to the type switch.
            if (standardConfig != null)
            {
                // The switch value is the enum member stored on the standard parameter. Cases
                // compare constants, so the Equals rules used for the cached fields above play no
                // part here, and an enum value with no case simply leaves the switch.
                switch (standardConfig.ParameterEnum)
                {
                    // Matched by enum ahead of the type switch, so the day-limit setting gets its
                    // own editor even if its parameter type is numeric. shouldChangesBeIgnored is
                    // passed on, but no sort, zero or null flags are set.
                    case StandardConfigurationEnumMapper.PQZ_Client.Number_of_days_included_in_the_DB:
                        return new DBLimitInDaysConfigurationViewModel(paramAndValue, shouldChangesBeIgnored);

                    // A unit string that parses as ComponentUnitTypeEnum is shown read-only, using
                    // the enum description as its display name. If it is null or does not parse,
                    // the code breaks out and the setting falls through to the type-based editors.
                    case StandardConfigurationEnumMapper.PQZ_Client.G4_PQZIP_Translator_MeasurementUnit:
                        // Only a FENROBEXValue<string> can be shown this way. A value of any other
                        // type makes the cast give null, which skips the display.
                        FENROBEXValue<string> measurementUnits = paramAndValue.ConfigurationValue as FENROBEXValue<string>;
                        ComponentUnitTypeEnum units;
                        // Enum.TryParse here is case-sensitive. It also succeeds for a numeric
                        // string such as "5" even when no member of the enum has that value,
                        // because it does not check that the result is defined.
                        if (measurementUnits != null && Enum.TryParse<ComponentUnitTypeEnum>(measurementUnits.Value, out units))
                        {
                            // Value and Type are copied unchanged from the stored value. Only the
                            // display name is new, and it is taken from the Description of the
                            // parsed member.
                            FENROBEXValueWithDisplayName<string> newValue = new FENROBEXValueWithDisplayName<string>(measurementUnits.Value, measurementUnits.Type, units.Description());
                            // The new pair wraps the same parameter object with the new value. The
                            // two literal false arguments take the place of the caller's
                            // shouldChangesBeIgnored flag and of the negated sort flag.
                            return new ConfigurationParameterViewModel(new ClientConfigurationParameterAndValue(
                            paramAndValue.ConfigurationParameter, newValue), false, false);
                        }
                        // This is the only case label in this switch that can continue to the
                        // later stages; every other label returns.
                        break;

                    // Stop bits, Modbus connection type and G3 fetch mode have cases only in this
                    // overload; the data-source-free overload leaves them to its type switch or
                    // plain editor.
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationStopBits:
                        // Every enum case differs only in the type argument given to
                        // EnumConfigurationViewModel. To give another setting an enum editor, add
                        // its case label with the enum that matches its stored values.
                        return new EnumConfigurationViewModel<StopBits>(paramAndValue, shouldChangesBeIgnored);

                    case StandardConfigurationEnumMapper.System.G4Station_ModbusConnectionType:
                        return new EnumConfigurationViewModel<ModbusConnectionTypeEnum>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.System.G3_SelectedDevices:
                        return new EnumConfigurationViewModel<FetchModeEnum>(paramAndValue, shouldChangesBeIgnored);

                    // Channel configuration is always shown as a read-only text value. The
                    // parameter instance itself is changed so that the channel number is ignored
                    // in translation, and that flag stays on the shared object.
                    case StandardConfigurationEnumMapper.G4_PQZIP_Translator.ChannelConfiguration:
                        // Read before the flag step, with the same string-only rule as the unit
                        // case. A value of any other type counts as absent and ends up as an empty
                        // string.
                        FENROBEXValue<string> channelValue = paramAndValue.ConfigurationValue as FENROBEXValue<string>;
                        // When the parameter is not a ChannelConfiguration, the cast gives null
                        // and the flag step is skipped. The text below is still formatted and
                        // shown.
                        ChannelConfiguration temp = paramAndValue.ConfigurationParameter as ChannelConfiguration;
                        if (temp != null)
                        {
                            temp.IgnoreChannelNumberInTranslation = true;
                        }
                        // A missing or non-string value is shown as an empty string.
                        if (channelValue == null)
                        {
                            channelValue = new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING);
                        }
                        else if (channelValue.Value.Equals("Empty"))
                        {
                            // The comparison is exact and case-sensitive, so "empty" or " Empty"
                            // go on into the try block and, having no prefix, are shown unchanged.
                            // TranslateOrSetDefault is given a translation key and an English
                            // default text.
                            channelValue = new FENROBEXValue<string>(TranslationManager.Instance.TranslateOrSetDefault("System_General_DeviceWasNotCalibrated", "Device was not calibrated"), FENROBEXType.STRING);
                        }
                        else
                        {
                            // Only the timestamp path is inside the try. Any exception from
                            // substring, parsing, construction, time zone conversion or formatting
                            // is swallowed and replaced by the same not-calibrated text used for
                            // "Empty".
                            try
                            {
                                // The prefixes are all nine characters long, which is why the
                                // substring starts at 9. A 19-character timestamp is then
                                // expected, with year at 0-3, month at 5-6 and day at 8-9. For
                                // example, "CAL TIME=2020-03-15 10:20:30" gives the date
                                // 2020-03-15. The time is converted from UTC into the user's
                                // time zone and written in the user's short date format.
                                if (channelValue.Value.StartsWith("CLR TIME=")
                                    || channelValue.Value.StartsWith("CAL TIME=")
                                    || channelValue.Value.StartsWith("SET TIME="))
                                {
                                    // If the string is shorter than 28 characters, Substring
                                    // throws. An invalid month or day makes the DateTime
                                    // constructor throw. Either way the catch shows the
                                    // not-calibrated message.
                                    string tempString = channelValue.Value.Substring(9, 19);
                                    // The prefix test above uses the culture-sensitive
                                    // String.StartsWith overload, since no StringComparison is
                                    // passed. Only a string that begins with one of the three
                                    // prefixes gets this far.
                                    int year;
                                    int month;
                                    int day;
                                    TimeSpan time;
                                    // If any date part fails to parse, or the prefix is absent, the raw
                                    // string is shown unchanged.
                                    if (int.TryParse(tempString.Substring(0, 4), out year)
                                        && int.TryParse(tempString.Substring(5, 2), out month)
                                        && int.TryParse(tempString.Substring(8, 2), out day))
                                    {
                                        // The time of day can move the local date; an unreadable
                                        // one counts as midnight.
                                        TimeSpan.TryParse(tempString.Substring(11), out time);
                                        // Example: tempString "2020-03-15 10:20:30" gives year
                                        // 2020, month 3 and day 15, and Substring(11) gives
                                        // "10:20:30", so before conversion date is 15 March 2020
                                        // at 10:20:30. A signed part such as "-3" still passes
                                        // int.TryParse but makes the DateTime constructor throw,
                                        // which lands in the catch.
                                        DateTime date = new DateTime(year, month, day) + time;
                                        // ConvertFromUTC uses the offset held by the
                                        // LocalizationSettings singleton at the moment the editor
                                        // is built. The result is stored as a fixed string, so a
                                        // later change to those settings does not alter this text.
                                        DateTime convertedDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(date);
                                        // The text is formatted with the ShortDateStandard option,
                                        // so whether the time of day appears depends on that
                                        // format.
                                        string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateStandard, true);
                                        // The formatted text replaces the raw value, so the editor
                                        // shows neither the prefix nor the original UTC timestamp.
                                        channelValue = new FENROBEXValue<string>(convertedDate.ToString(format), FENROBEXType.STRING);
                                    }
                                }
                            }
                            catch
                            {
                                channelValue = new FENROBEXValue<string>(TranslationManager.Instance.TranslateOrSetDefault("System_General_DeviceWasNotCalibrated", "Device was not calibrated"), FENROBEXType.STRING);
                            }
                        }
                        // The two literal false arguments match those of the unit display, so the
                        // caller's shouldChangesBeIgnored flag and the sort flag are not used for
                        // channel text. Every path through this case ends here.
                        return new ConfigurationParameterViewModel(new ClientConfigurationParameterAndValue(
                           paramAndValue.ConfigurationParameter, channelValue), false, false);

                    // Both protocol settings share one enum editor.
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationProtocol:
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationEnterpriseProtocolType:
                        return new EnumConfigurationViewModel<CommunicationProtocol>(paramAndValue, shouldChangesBeIgnored);

                    // Baud rate, data bits, flow control and station parity are mapped to the same
                    // enums in both overloads.
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationBaudRate:
                        return new EnumConfigurationViewModel<BaudRate>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationDataBits:
                        return new EnumConfigurationViewModel<DataBits>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationFlowProtocol:
                        return new EnumConfigurationViewModel<FlowControl>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationParity:
                    // Station parity and component Modbus parity use the same Parity enum.
                    case StandardConfigurationEnumMapper.System.G4Component_ModbusParity:
                        // Both parity settings reach this one return; the data-source-free
                        // overload lists only the station one.
                        return new EnumConfigurationViewModel<Parity>(paramAndValue, shouldChangesBeIgnored);

                    // Download mode, UTC offset type and IL calculation type have cases only in
                    // this overload.
                    case StandardConfigurationEnumMapper.Firmware.Component_DownloadMode:
                        return new EnumConfigurationViewModel<ComponentDownloadModeEnum>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.System.UTCOffsetType:
                        return new EnumConfigurationViewModel<UTCOffsetType>(paramAndValue, shouldChangesBeIgnored);
                    // The two energy interval settings share one enum editor. The energy
                    // integration times named in the helpers below are separate settings with no
                    // case here, so they reach the type switch.
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_interval_1:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_interval_2_3Phase:
                        return new EnumConfigurationViewModel<EnergyIntervalEnum>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.G4_PQeventsTool.ILCalcType:
                        return new EnumConfigurationViewModel<ILCalcTypeEnum>(paramAndValue, shouldChangesBeIgnored);
                    case StandardConfigurationEnumMapper.G3_PQeventsTool.PMU_CommandType:
                        return new EnumConfigurationViewModel<PMUCommandTypeEnum>(paramAndValue, shouldChangesBeIgnored);
                }
            }
            else
            {
                // Custom settings are matched by their string code. Suffixes such as _SET or
                // _DEVICE_CONFIGURATIONS are separate codes that must each be listed to get the
                // same enum editor.
                CustomConfiguration customConfig = paramAndValue.ConfigurationParameter as CustomConfiguration;
                // The cast fails for any subclass other than CustomConfiguration, and such a
                // parameter then skips this switch as well.
                if (customConfig != null)
                {
                    // ParameterCode is compared exactly and case-sensitively, and a null code
                    // matches no case.
                    switch (customConfig.ParameterCode)
                    {
                        case "G3_StarVar_kVArLimitMode":
                            return new EnumConfigurationViewModel<StartupCompensationEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_TargetUpdateFaultAction":
                        case "G3_TargetUpdateFaultAction_SET":
                            return new EnumConfigurationViewModel<TargetUpdateFaultActionEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Sampling_Configuration":
                            return new EnumConfigurationViewModel<SamplingConfigurationEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_WelderControl":
                            return new EnumConfigurationViewModel<SynchronizedCompensationEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_CAPACITOR_CONNECTION_U_MODEL":
                        case "G3_CAPACITOR_CONNECTION":
                            return new EnumConfigurationViewModel<CapacitorConnectionEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_AuxPF_Enable":
                        case "G3_AuxPF_Enable_SET":
                            return new EnumConfigurationViewModel<AuxiliaryPFEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_PrimaryV_cntrl_Enable":
                            return new EnumConfigurationViewModel<PrimaryVoltageControlEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_MV_Measurements_option":
                            return new EnumConfigurationViewModel<VoltageMeasurementLocationEnum>(paramAndValue, shouldChangesBeIgnored);

                        // Each of the six polarity codes that follow has its own case, and all six
                        // return a CTPolarityEnum editor built the same way.
                        case "G3_Im1":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);
                        case "G3_Im2":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);
                        case "G3_Im3":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Ic1":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);
                        case "G3_Ic2":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);
                        case "G3_Ic3":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, shouldChangesBeIgnored);

                        // The alarm, test and fault status codes get enum editors built like those
                        // of the other codes; this factory does not make any of them read-only.
                        case "G3_ALARM_STATUS":
                            return new EnumConfigurationViewModel<AlarmStatus>(paramAndValue, shouldChangesBeIgnored);
                        case "G3_CONTROL_MODE":
                        case "G3_CONTROL_MODE_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<ControlModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_UPSTREAM_COMPENSATION":
                            return new EnumConfigurationViewModel<UpstreamCompensationEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_TEST_STATUS":
                            return new EnumConfigurationViewModel<TestStatusEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_FAULT_STATUS":
                            return new EnumConfigurationViewModel<FaultStatusEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_CAPACITORS_ENABLED":
                            return new EnumConfigurationViewModel<CapacitorsEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_ACTIVE_PHASES":
                            return new EnumConfigurationViewModel<ActivePhasesEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_ControlThreshold":
                            return new EnumConfigurationViewModel<ControlThresholdEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Main_Feeder_type":
                            return new EnumConfigurationViewModel<MainFeederTypeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_MCT_type":
                            return new EnumConfigurationViewModel<MCTTypeEnum>(paramAndValue, shouldChangesBeIgnored);

                        // The _DEVICE_CONFIGURATIONS variant of the scan mode code is listed only
                        // in this overload; the other overload leaves it to the type switch.
                        case "G3_Scan_mode":
                        case "G3_Scan_mode_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<ScanModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_COMPENSATION_LOAD_SHARING":
                        case "G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<CompensationModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        // The same three operation-control codes, including the _GENERAL variant,
                        // are listed in both overloads.
                        case "G3_CONTROL_OPERATION_MODE":
                        case "G3_CONTROL_OPERATION_MODE_SET":
                        case "G3_CONTROL_OPERATION_MODE_GENERAL":
                            return new EnumConfigurationViewModel<OperationControlModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Inverse_IMain":
                            return new EnumConfigurationViewModel<InternalCTRatioEnum>(paramAndValue, shouldChangesBeIgnored);

                        // Both overloads list all three inhibit codes, including the site
                        // installation variant.
                        case "G3_Inhibit_signal_enable":
                        case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS":
                        case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION":
                            return new EnumConfigurationViewModel<InhibitSignalEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_GROUP_STATUS":
                            return new EnumConfigurationViewModel<GroupStatusEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Installation_completed":
                        case "G3_Installation_completed_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<InstallationCompletedEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_GroupArrangement":
                            return new EnumConfigurationViewModel<GroupArrangementEnum>(paramAndValue, shouldChangesBeIgnored);

                        // "G3_Operation_mode_GENERAL" has no label here. In this overload it goes
                        // on to the type switch and, for a non-numeric type, to the plain editor.
                        case "G3_Operation_mode":
                            return new EnumConfigurationViewModel<OperationModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Error3_disable":
                        case "G3_Error3_disable_DEVICE_CONFIGURATIONS":
                        case "G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY":
                            return new EnumConfigurationViewModel<Error3ModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Error5_disable":
                        case "G3_Error5_disable_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error5ModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Error6_status":
                            return new EnumConfigurationViewModel<Error6StatusEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Error7_Mode":
                        case "G3_Error7_Mode_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error7ModeEnum>(paramAndValue, shouldChangesBeIgnored);

                        case "G3_Error10_Mode":
                        case "G3_Error10_Mode_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error10ModeEnum>(paramAndValue, shouldChangesBeIgnored);
                    }
                }
            }


            // The numeric editors below disallow null and then run ValidateNumericInput once, so
            // the initial value is checked against the zero and sign rules. Unsigned types always
            // get positive-only, except IntUnsigned16, which uses the per-setting rule.
            FENROBEXType type = paramAndValue.ConfigurationParameter.ParameterType;
            // The switch uses the declared ParameterType of the parameter, not the runtime type of
            // its value, so a value of another type still gets the editor of the declared type.
            switch (type)
            {
                case FENROBEXType.GeographicCoordinates:
                    // The coordinates editor receives only the pair and the caller's flag; no
                    // zero, sign or null rule is set on it.
                    return new GeographicCoordinatesConfigurationViewModel(paramAndValue, shouldChangesBeIgnored);

                case FENROBEXType.REAL8:
                    // Both helpers are called with the same parameter and list the same settings.
                    // A listed setting is therefore set to reject both zero and negatives, and an
                    // unlisted one gets neither restriction. Example: Retransmission.Interval
                    // gives AllowZero false and AllowOnlyPositiveValues true.
                    DoubleConfigurationViewModel doubleParam = new DoubleConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                    };
                    // ValidateNumericInput runs after the object initializer has finished, so it
                    // sees the final flag values. The initializer itself runs only once the
                    // constructor has returned.
                    doubleParam.ValidateNumericInput();
                    return doubleParam;

                case FENROBEXType.UINT1:
                    // The byte editor takes AllowZero as an initializer rather than a constructor
                    // argument. It gets the per-setting positive-only rule instead of a fixed
                    // true.
                    ByteConfigurationViewModel byteParam = new ByteConfigurationViewModel(paramAndValue, shouldChangesBeIgnored)
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };
                    byteParam.ValidateNumericInput();
                    return byteParam;

                case FENROBEXType.INT2:
                    ShortConfigurationViewModel shortParam = new ShortConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                    };
                    shortParam.ValidateNumericInput();
                    return shortParam;

                case FENROBEXType.INT4:
                    IntConfigurationViewModel intParam = new IntConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };
                    intParam.ValidateNumericInput();
                    return intParam;

                case FENROBEXType.REAL4:
                    FloatConfigurationViewModel floatParam = new FloatConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };
                    floatParam.ValidateNumericInput();
                    return floatParam;

                case FENROBEXType.INT8:
                    LongConfigurationViewModel longParam = new LongConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };
                    longParam.ValidateNumericInput();
                    return longParam;

                case FENROBEXType.UINT8:
                    ULongConfigurationViewModel ulongParam = new ULongConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = true
                    };
                    ulongParam.ValidateNumericInput();
                    return ulongParam;

                // ShortUnsigned and IntUnsigned both get the unsigned-short editor, while
                // IntUnsigned16 gets the unsigned-int editor.
                case FENROBEXType.UINT2:
                case FENROBEXType.IntUnsigned:
                    UShortConfigurationViewModel ushortParam = new UShortConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = true
                    };
                    ushortParam.ValidateNumericInput();
                    return ushortParam;

                case FENROBEXType.UINT4:
                    // An unlisted UINT4 setting gets positive-only false here, because the helper
                    // returns false for it.
                    UIntConfigurationViewModel uintParam = new UIntConfigurationViewModel(paramAndValue, shouldChangesBeIgnored, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };
                    uintParam.ValidateNumericInput();
                    return uintParam;

                // Types with no editor of their own, such as strings, carry on to the identity and
                // port checks below.
                default: break;

            }
           
            // Device IP is checked only after the type switch. If its parameter type were numeric,
            // it would get a numeric editor instead.
            if (paramAndValue.ConfigurationParameter.Equals(_deviceIP) && dataSource != null)
            {
                // The device type is read from the data source for the constructor. ServerKey is
                // assigned by an initializer once the constructor has returned.
                return new DeviceIPConfigurationParameterViewModel(paramAndValue, dataSource.GetDeviceType(), shouldChangesBeIgnored) { ServerKey = dataSource.ServerKey };
            }
         
            
            // Every path below assigns this variable before it is read: both branches build an
            // editor, and the inner switch has a default.
            ConfigurationParameterViewModel temporaryVM;
            // Reuses the cast taken before the enum switch, so custom parameters always take the
            // else branch.
            if (standardConfig != null)
            {
                switch (standardConfig.ParameterEnum)
                {
                    // The listed ports and the retransmission IP address get the port editor, with
                    // nulls allowed and editability taken from the source. Port settings with
                    // numeric types have already returned above, so they only reach here with a
                    // non-numeric type.
                    case StandardConfigurationEnumMapper.System.G4Station_Port:
                    case StandardConfigurationEnumMapper.System.PQZIP_Port:
                    case StandardConfigurationEnumMapper.Gateway.G4Component_ListeningPort:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.SourcePort:
                    case StandardConfigurationEnumMapper.Retransmission.IPAddress:
                        // The port editor gets a literal false where other editors receive
                        // shouldChangesBeIgnored, and it gets no sort flag.
                        temporaryVM = new PortConfigurationParameterViewModel(paramAndValue, false);
                        temporaryVM.AllowNullValues = true;
                        // Editability comes from the incoming pair, not from the caller's flag, so
                        // a pair marked read-only yields a read-only port editor.
                        temporaryVM.IsEditable = paramAndValue.IsEditable;
                        break;
                    default:
                        // For an unlisted setting shouldBeSorted is true, so false is passed as
                        // the third argument; only the two non-sortable settings pass true.
                        temporaryVM = new ConfigurationParameterViewModel(paramAndValue, shouldChangesBeIgnored, !shouldBeSorted);
                        // The null rule is read through the view model's Parameter property rather
                        // than from paramAndValue. Callback settings, and a Parameter that reads
                        // as null, get false.
                        temporaryVM.AllowNullValues = IsConfigurationAllowesNullValues(temporaryVM.Parameter);
                        break;

                }
            }
            else
            {
                // Every non-standard parameter that no earlier stage caught ends on this plain
                // editor, since the port switch applies only to standard ones.
                temporaryVM = new ConfigurationParameterViewModel(paramAndValue, shouldChangesBeIgnored, !shouldBeSorted);
                temporaryVM.AllowNullValues = IsConfigurationAllowesNullValues(temporaryVM.Parameter);

            }
            // The database type is always read-only, whichever branch built the view model.
            if (paramAndValue.ConfigurationParameter.Equals(_dbTypeParameter))
            {
                temporaryVM.IsEditable = false;
            }
            // This is the single exit for the fallback path. The database type rule above reaches
            // only editors built in this last stage.
            return temporaryVM;
        }

        /// <summary>
        /// Returns true for settings whose numeric editors must reject negative values. Any
        /// non-standard or unlisted setting returns false.
        /// </summary>
        private static bool AllowOnlyPositiveValues(ConfigurationParameterBase configurationParameterBase)
        {
            // A custom parameter, or null, makes the cast give null, so the method returns false
            // without throwing.
            StandardConfiguration sc = configurationParameterBase as StandardConfiguration;
            if (sc != null)
            {
                // This switch and the one in AllowZero hold the same seventeen enum values in a
                // different order. A setting added to only one of them would reject zero but allow
                // negatives, or the other way round.
                switch (sc.ParameterEnum)
                {
                    //PQZIP Port
                    //Retransmission Destination Port 
                    //Retransmission Source Port
                    //MODBUS Server
                    //Retransmission Number_of_connection_attempts
                    //Retransmission Interval
                    case StandardConfigurationEnumMapper.System.G4Station_Port:
                    case StandardConfigurationEnumMapper.Retransmission.DestinationPort:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.SourcePort:
                    case StandardConfigurationEnumMapper.System.G4Station_ModbusServerAddress:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.NumberOfConnectionAttempts:
                    case StandardConfigurationEnumMapper.Retransmission.Interval:

                    //PQZIP Peers:
                    //T_ENERGINT_1[ms],
                    //T_ENERGINT_2[ms],
                    //T_ENERGINT_3[ms],
                    //T_ENERGINT1[ms],
                    //T_ENERGINT2[ms],
                    //T_ENERGINT3[ms],PW_ENERGINT[SEC],
                    //Deadtime_ADD[ms],
                    //Deadtime_Par[ms],
                    //Deadtime_Ser[ms],
                    //Deadtime_Mon[ms],
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_1:
                    // The eleven client timing settings that follow share the single return below
                    // with the six transport settings above.
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_2_3Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_3_3Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_1_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_2_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_3_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.EnergyCell_integral_period:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Add:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Parallel:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Serial:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Monitor:
                        // All stacked labels reach this one return; no case has logic of its own.
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for settings where zero is rejected. The list matches
        /// AllowOnlyPositiveValues, so these settings must be strictly positive. All other
        /// settings, including custom ones, accept zero.
        /// </summary>
        private static bool AllowZero(ConfigurationParameterBase configurationParameterBase)
        {
            // A null argument also yields true, because the cast then gives null and the switch is
            // skipped.
            StandardConfiguration sc = configurationParameterBase as StandardConfiguration;
            if (sc != null)
            {
                switch (sc.ParameterEnum)
                {
                    //PQZIP Port
                    //Retransmission Destination Port 
                    //Retransmission Source Port
                    //MODBUS Server
                    //Retransmission Number_of_connection_attempts
                    case StandardConfigurationEnumMapper.System.G4Station_Port:
                    case StandardConfigurationEnumMapper.Retransmission.DestinationPort:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.SourcePort:
                    case StandardConfigurationEnumMapper.System.G4Station_ModbusServerAddress:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.NumberOfConnectionAttempts:

                    //PQZIP Peers:
                    //T_ENERGINT_1[ms],
                    //T_ENERGINT_2[ms],
                    //T_ENERGINT_3[ms],
                    //T_ENERGINT1[ms],
                    //T_ENERGINT2[ms],
                    //T_ENERGINT3[ms],PW_ENERGINT[SEC],
                    //Deadtime_ADD[ms],
                    //Deadtime_Par[ms],
                    //Deadtime_Ser[ms],
                    //Deadtime_Mon[ms],
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_1:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_2_3Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_3_3Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_1_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_2_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_time_3_1Phase:
                    case StandardConfigurationEnumMapper.PQZ_Client.EnergyCell_integral_period:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Add:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Parallel:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Serial:
                    case StandardConfigurationEnumMapper.PQZ_Client.Activ_timeout_in_sec_Monitor:

                    //Retransmission Interval
                    case StandardConfigurationEnumMapper.Retransmission.Interval:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null parameter is treated as not accepting nulls. Any other parameter accepts nulls
        /// unless it is in the callback set.
        /// </summary>
        private static bool IsConfigurationAllowesNullValues(ConfigurationParameterBase configurationParameter)
        {
            if (configurationParameter == null)
            {
                return false;
            }
            // The lookup uses the parameter type's own GetHashCode and Equals. An instance that is
            // equal by Equals but hashes differently would not be found, and would therefore be
            // allowed nulls.
            return !_configurationsThatDoesntSupportNullValuesMap.Contains(configurationParameter);
        }


        /// <summary>
        /// This overload has no data source. It always passes false for ignoring changes and copies
        /// IsEditable from the source onto most editors. Its case lists differ from the other
        /// overload, for example it adds "G3_Operation_mode_GENERAL" and lacks several station
        /// enums. A setting can therefore get a different editor depending on which overload is
        /// called.
        /// </summary>
        public static ConfigurationParameterViewModel CreateParameter(IClientConfigurationParameterAndValue paramAndValue)
        {
            // The URL editor gets the same arguments as in the other overload, except the last,
            // which is false here.
            if (paramAndValue.ConfigurationParameter.Equals(_dbParameter)
                || paramAndValue.ConfigurationParameter.Equals(_externalDbParameter))
            {
                return new DBURLConfigurationViewModel(paramAndValue, false, null, false);
            }
            if (paramAndValue.ConfigurationParameter.Equals(_timeZone))
            {
                return new TimeZoneConfigurationViewModel(paramAndValue, false);
            }
            // Here the gateway test needs no data source, so any custom parameter with the gateway
            // code gets the gateway editor. The first overload builds that editor only when a data
            // source is present.
            if (paramAndValue.ConfigurationParameter is CustomConfiguration)
            {
                CustomConfiguration cc = paramAndValue.ConfigurationParameter as CustomConfiguration;
                CustomConfiguration tempConfig = new CustomConfiguration(CustomConfigurationEnum.Gatway_ConnectedComponents, cc.ParameterType);
                if (cc.Equals(tempConfig))
                {
                    // Gateway components get an editor with no server key, component list or
                    // device type.
                    return new GatewayConfigurationParameterViewModel(paramAndValue, false, true);
                }

            }
            if (paramAndValue.ConfigurationParameter.Equals(_timeShift))
            {
                return new TimeSynchronizationConfigurationViewModel(paramAndValue, false);
            }
            // The sort flag is worked out after the identity checks here. Those checks do not read
            // it, so this order does not change which editor is returned.
            bool shouldBeSorted = true;

            shouldBeSorted = !_nonSortableOptionValues.Contains(paramAndValue.ConfigurationParameter);
        
            // config is kept for the port switch at the very end, which runs after the plain
            // editor has been built and configured.
            StandardConfiguration config = paramAndValue.ConfigurationParameter as StandardConfiguration;
            if (config != null)
            {
                switch (config.ParameterEnum)
                {
                    // This switch has no case for channel configuration, the two protocol
                    // settings, component Modbus parity or the settings noted in the other
                    // overload, so those reach the type switch or the plain editor here. Channel
                    // text, for example, is then not converted into a local date.
                    case StandardConfigurationEnumMapper.PQZ_Client.Number_of_days_included_in_the_DB:
                        return new DBLimitInDaysConfigurationViewModel(paramAndValue, false);

                    case StandardConfigurationEnumMapper.PQZ_Client.G4_PQZIP_Translator_MeasurementUnit:
                        // This is the same unit display as in the other overload. This code does
                        // not copy the pair's IsEditable onto it, unlike most numeric editors
                        // below.
                        FENROBEXValue<string> measurementUnits = paramAndValue.ConfigurationValue as FENROBEXValue<string>;
                        ComponentUnitTypeEnum units;
                        if (measurementUnits != null && Enum.TryParse<ComponentUnitTypeEnum>(measurementUnits.Value, out units))
                        {
                            FENROBEXValueWithDisplayName<string> newValue = new FENROBEXValueWithDisplayName<string>(measurementUnits.Value, measurementUnits.Type, units.Description());
                            return new ConfigurationParameterViewModel(new ClientConfigurationParameterAndValue(
                            paramAndValue.ConfigurationParameter, newValue), false, false);
                        }
                        break;

                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationBaudRate:
                        return new EnumConfigurationViewModel<BaudRate>(paramAndValue, false);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationDataBits:
                        return new EnumConfigurationViewModel<DataBits>(paramAndValue, false);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationFlowProtocol:
                        return new EnumConfigurationViewModel<FlowControl>(paramAndValue, false);
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationParity:
                        return new EnumConfigurationViewModel<Parity>(paramAndValue, false);
              
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_interval_1:
                    case StandardConfigurationEnumMapper.PQZ_Client.Energy_integration_interval_2_3Phase:
                        return new EnumConfigurationViewModel<EnergyIntervalEnum>(paramAndValue, false);
                  
                    // PMU command type is the only G3 events tool setting with a case in either
                    // overload.
                    case StandardConfigurationEnumMapper.G3_PQeventsTool.PMU_CommandType:
                        return new EnumConfigurationViewModel<PMUCommandTypeEnum>(paramAndValue, false);
                }
            }
            else
            {
                CustomConfiguration customConfig = paramAndValue.ConfigurationParameter as CustomConfiguration;
                if (customConfig != null)
                {
                    switch (customConfig.ParameterCode)
                    {
                        case "G3_StarVar_kVArLimitMode":
                            return new EnumConfigurationViewModel<StartupCompensationEnum>(paramAndValue, false);

                        case "G3_TargetUpdateFaultAction":
                        case "G3_TargetUpdateFaultAction_SET":
                            return new EnumConfigurationViewModel<TargetUpdateFaultActionEnum>(paramAndValue, false);

                        case "G3_Sampling_Configuration":
                            return new EnumConfigurationViewModel<SamplingConfigurationEnum>(paramAndValue, false);

                        case "G3_WelderControl":
                            return new EnumConfigurationViewModel<SynchronizedCompensationEnum>(paramAndValue, false);

                        case "G3_CAPACITOR_CONNECTION_U_MODEL":
                        case "G3_CAPACITOR_CONNECTION":
                            return new EnumConfigurationViewModel<CapacitorConnectionEnum>(paramAndValue, false);

                        case "G3_AuxPF_Enable":
                        case "G3_AuxPF_Enable_SET":
                            return new EnumConfigurationViewModel<AuxiliaryPFEnum>(paramAndValue, false);

                        case "G3_PrimaryV_cntrl_Enable":
                            return new EnumConfigurationViewModel<PrimaryVoltageControlEnum>(paramAndValue, false);

                        case "G3_MV_Measurements_option":
                            return new EnumConfigurationViewModel<VoltageMeasurementLocationEnum>(paramAndValue, false);

                        case "G3_Im1":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);
                        case "G3_Im2":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);
                        case "G3_Im3":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);

                        case "G3_Ic1":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);
                        case "G3_Ic2":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);
                        case "G3_Ic3":
                            return new EnumConfigurationViewModel<CTPolarityEnum>(paramAndValue, false);

                        // These three operation-control codes sit before the alarm status case
                        // here; the order of distinct string labels does not change the result.
                        case "G3_CONTROL_OPERATION_MODE":
                        case "G3_CONTROL_OPERATION_MODE_SET":
                        case "G3_CONTROL_OPERATION_MODE_GENERAL":
                            return new EnumConfigurationViewModel<OperationControlModeEnum>(paramAndValue, false);

                        case "G3_ALARM_STATUS":
                            return new EnumConfigurationViewModel<AlarmStatus>(paramAndValue, false);

                        case "G3_CONTROL_MODE":
                        case "G3_CONTROL_MODE_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<ControlModeEnum>(paramAndValue, false);

                        case "G3_UPSTREAM_COMPENSATION":
                            return new EnumConfigurationViewModel<UpstreamCompensationEnum>(paramAndValue, false);

                        case "G3_TEST_STATUS":
                            return new EnumConfigurationViewModel<TestStatusEnum>(paramAndValue, false);

                        case "G3_FAULT_STATUS":
                            return new EnumConfigurationViewModel<FaultStatusEnum>(paramAndValue, false);

                        case "G3_CAPACITORS_ENABLED":
                            return new EnumConfigurationViewModel<CapacitorsEnum>(paramAndValue, false);

                        case "G3_ACTIVE_PHASES":
                            return new EnumConfigurationViewModel<ActivePhasesEnum>(paramAndValue, false);

                        case "G3_ControlThreshold":
                            return new EnumConfigurationViewModel<ControlThresholdEnum>(paramAndValue, false);

                        case "G3_Main_Feeder_type":
                            return new EnumConfigurationViewModel<MainFeederTypeEnum>(paramAndValue, false);

                        case "G3_MCT_type":
                            return new EnumConfigurationViewModel<MCTTypeEnum>(paramAndValue, false);

                        case "G3_Scan_mode":
                            return new EnumConfigurationViewModel<ScanModeEnum>(paramAndValue, false);

                        case "G3_COMPENSATION_LOAD_SHARING":
                        case "G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<CompensationModeEnum>(paramAndValue, false);

                        case "G3_Inverse_IMain":
                            return new EnumConfigurationViewModel<InternalCTRatioEnum>(paramAndValue, false);


                        case "G3_Inhibit_signal_enable":
                        case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS":
                        case "G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION":
                            return new EnumConfigurationViewModel<InhibitSignalEnum>(paramAndValue, false);

                        case "G3_GROUP_STATUS":
                            return new EnumConfigurationViewModel<GroupStatusEnum>(paramAndValue, false);

                        case "G3_Installation_completed":
                        case "G3_Installation_completed_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<InstallationCompletedEnum>(paramAndValue, false);

                        case "G3_GroupArrangement":
                            return new EnumConfigurationViewModel<GroupArrangementEnum>(paramAndValue, false);

                        case "G3_Operation_mode":
                        // The _GENERAL variant of the operation mode code has a label only in this
                        // overload.
                        case "G3_Operation_mode_GENERAL":
                            return new EnumConfigurationViewModel<OperationModeEnum>(paramAndValue, false);

                        case "G3_Error3_disable":
                        case "G3_Error3_disable_DEVICE_CONFIGURATIONS":
                        case "G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY":
                            return new EnumConfigurationViewModel<Error3ModeEnum>(paramAndValue, false);

                        case "G3_Error5_disable":
                        case "G3_Error5_disable_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error5ModeEnum>(paramAndValue, false);

                        case "G3_Error6_status":
                            return new EnumConfigurationViewModel<Error6StatusEnum>(paramAndValue, false);

                        case "G3_Error7_Mode":
                        case "G3_Error7_Mode_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error7ModeEnum>(paramAndValue, false);

                        case "G3_Error10_Mode":
                        case "G3_Error10_Mode_DEVICE_CONFIGURATIONS":
                            return new EnumConfigurationViewModel<Error10ModeEnum>(paramAndValue, false);
                    }
                }
            }

            // Every numeric case in this overload returns straight from its initializer, so none
            // of them runs ValidateNumericInput on the starting value.
            FENROBEXType type = paramAndValue.ConfigurationParameter.ParameterType;
            switch (type)
            {
                case FENROBEXType.GeographicCoordinates:
                    return new GeographicCoordinatesConfigurationViewModel(paramAndValue, false);

                case FENROBEXType.REAL8:
                    // AllowZero is given both to the constructor and as an initializer; the
                    // initializer runs after the constructor and is the value that stays. No
                    // ValidateNumericInput call is made here, unlike in the other overload.
                    return new DoubleConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                        IsEditable = paramAndValue.IsEditable
                    };

                case FENROBEXType.UINT1:
                    // The byte editor has no AllowZero constructor argument, so its zero rule
                    // comes only from the initializer, as in the first overload.
                    return new ByteConfigurationViewModel(paramAndValue, false)
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                        IsEditable = paramAndValue.IsEditable
                    };

                case FENROBEXType.INT2:
                    return new ShortConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };

                // The int, long and unsigned editors copy IsEditable from the pair as their last
                // initializer, so a read-only pair gives a read-only editor.
                case FENROBEXType.INT4:
                    return new IntConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                        IsEditable = paramAndValue.IsEditable
                    };

                case FENROBEXType.REAL4:
                    // IsChanged is reset after construction, so the initial value is not marked as
                    // an edit. Float and ShortSigned do not copy IsEditable.
                    return new FloatConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        IsChanged = false,
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter)
                    };

                case FENROBEXType.INT8:
                    return new LongConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = AllowOnlyPositiveValues(paramAndValue.ConfigurationParameter),
                        IsEditable = paramAndValue.IsEditable
                    };

                // UINT8, UINT2, IntUnsigned and UINT4 all get positive-only true here, while the
                // first overload uses the per-setting rule for UINT4.
                case FENROBEXType.UINT8:
                    return new ULongConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = true,
                        IsEditable = paramAndValue.IsEditable
                    };

                case FENROBEXType.UINT2:
                case FENROBEXType.IntUnsigned:
                    return new UShortConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = true,
                        IsEditable = paramAndValue.IsEditable
                    };

                case FENROBEXType.UINT4:
                    return new UIntConfigurationViewModel(paramAndValue, false, AllowZero(paramAndValue.ConfigurationParameter))
                    {
                        AllowNullValues = false,
                        AllowZero = AllowZero(paramAndValue.ConfigurationParameter),
                        AllowOnlyPositiveValues = true,
                        IsEditable = paramAndValue.IsEditable
                    };

                // Strings and every other type without a case here continue to the device IP check
                // and then to the plain or port editor.
                default: break;

            }
         

            // No data source is needed here. The device IP editor is built from the pair and false
            // alone, with no device type or server key.
            if (paramAndValue.ConfigurationParameter.Equals(_deviceIP))
                
            {
                return new DeviceIPConfigurationParameterViewModel(paramAndValue, false)
                {
                    IsEditable = paramAndValue.IsEditable
                };
            }
            // The plain view model is built and configured first. The port switch after it may
            // then replace it with a new instance, which discards the editability and null
            // settings set here.
            ConfigurationParameterViewModel temporaryVM = new ConfigurationParameterViewModel(paramAndValue, false, !shouldBeSorted);
            // For a callback setting this gives false, and nothing later resets it, since no
            // callback setting appears in the port switch.
            temporaryVM.AllowNullValues = IsConfigurationAllowesNullValues(temporaryVM.Parameter);
            // Unlike the other overload, the database type rule is applied before the port switch
            // and only to the plain editor.
            if (paramAndValue.ConfigurationParameter.Equals(_dbTypeParameter))
            {
                temporaryVM.IsEditable = false;
            }
            else
            {
                // Every other setting copies editability from the pair here; the first overload
                // never does this for its plain editor.
                temporaryVM.IsEditable = paramAndValue.IsEditable;
            }
            if (config != null)
            {
                switch (config.ParameterEnum)
                {
                    case StandardConfigurationEnumMapper.System.G4Station_Port:
                    case StandardConfigurationEnumMapper.System.PQZIP_Port:
                    case StandardConfigurationEnumMapper.Gateway.G4Component_ListeningPort:
                    case StandardConfigurationEnumMapper.Retransmission.AditionalParams.SourcePort:
                    case StandardConfigurationEnumMapper.Retransmission.IPAddress:
                        // The plain editor built above is dropped at this point, which is why null
                        // support and editability are set again on the new port editor.
                        temporaryVM = new PortConfigurationParameterViewModel(paramAndValue, false);
                        temporaryVM.AllowNullValues = true;
                        temporaryVM.IsEditable = paramAndValue.IsEditable;
                        break;
                    // The notification filter and port name reject null values even though they
                    // are not in the callback set.
                    case StandardConfigurationEnumMapper.PQZ_Client.Alarm_Notification.NotificationFilter:
                    case StandardConfigurationEnumMapper.System.G4Station_CommunicationPortName:
                        temporaryVM.AllowNullValues = false;
                        break;
                }
            }
            // Returns the plain editor, or the port editor for the five listed port and address
            // settings.
            return temporaryVM;
        }
    }
}
