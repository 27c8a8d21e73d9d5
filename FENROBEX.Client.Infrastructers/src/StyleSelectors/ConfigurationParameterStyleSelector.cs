/*
 * Chooses a WPF Style for each configuration row by turning the bound view model into a resource
 * key and looking that key up in Application.Current.Resources. The static constructor runs once
 * per application domain, merging the shared Styles.xaml and filling three static maps before any
 * lookup, so every selector instance reads the same state. SelectStyle dispatches on the item's
 * runtime type: most types get a fixed key, while plain parameter rows and paired enabled rows go
 * through BuildStyleName. BuildStyleName uses the standard-parameter map for standard parameters
 * and otherwise delegates to BuildCustomConfigurationStyle, which tries the custom map and then
 * the value-type map. The resulting key may gain a "WithOptionalValues" and an "Extandable"
 * suffix, and each combination has to exist as its own resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings;

namespace FENROBEX.Client.Infrastructers.StyleSelectors
{
    /// <summary>
    /// Picks the resource style for each row of a configuration grid from the row's view-model
    /// type, then, for plain parameters, from the parameter enum, value type, editability and value
    /// list.
    /// </summary>
    public class ConfigurationParameterStyleSelector : StyleSelector
    {
        /// <summary>
        /// Fallback key for read-only rows and for value types missing from the type map;
        /// BuildStyleName can still append the optional-values suffix to it when a standard
        /// parameter mapped to it is editable and has values.
        /// </summary>
        private const string NOT_UPDATABLE_STRING_STYLE = "ConfigurationParamNotUpdatableStringStyle";
        private const string BOOL_STYLE = "ConfigurationParamBoolStyle";
        private const string STRING_STYLE = "ConfigurationParamStringStyle";
        private const string ENCRYPTED_STRING_STYLE = "ConfigurationParamEncryptedStringStyle";
        private const string URL_STYLE = "ConfigurationParamStringStyle";
        private const string DATETIME_STYLE = "ConfigurationParamDateTimeStyle";
        private const string NUMERIC_STYLE = "ConfigurationParamNumericStyle";
        private const string FLOATING_POINT_STYLE = "ConfigurationParamFloatingPointNumericStyle";
        private const string DEVICE_IP_STYLE = "ConfigurationParamDeviceIPStyle";
        /// <summary>
        /// Never used alone but appended to a base key: STRING_STYLE plus this suffix gives
        /// "ConfigurationParamStringStyleWithOptionalValues", and adding "Extandable" gives
        /// "ConfigurationParamStringStyleWithOptionalValuesExtandable".
        /// </summary>
        private const string OPTIONAL_VALUES_SUFFIX = "WithOptionalValues";
        private const string COORD_STYLE = "ConfigurationParamCoordinateStyle";
        private const string DB_URL_STYLE = "ConfigurationParamDBURL";
        private const string COMPLIANCE_STYLE_STYLE = "ConfigurationComplianceListParameterStyle";
        private const string GATEWAY_STYLE = "ConfigurationGatewayParameterStyle";
        private const string OPTIONAL_VALUES_WITH_DISPLAY_NAME = "ConfigurationParamStringStyleWithOptionalValuesSupportingDisplayName";
        private const string CONFIGURATION_HEADER_STYLE = "ConfigurationHeaderStyle";
        private const string CONFIGURATION_SUB_HEADER_STYLE = "ConfigurationSubHeaderStyle";
        private const string CONFIGURATION_G3_PQMEASUREMENT_STYLE = "G3PQMeasurementConfigurationParamNumericStyle";
        private const string BLANK_CONFIGURATION_G3_PQMEASUREMENT_STYLE = "ConfigurationParamBlankStyle";
        private const string COMPONENT_CONFIGURATION_STYLE = "ComponentTimeSinchronizationStyle";

        /// <summary>
        /// The maps are static and filled once by the static constructor, so every selector
        /// instance shares them.
        /// </summary>
        private static IDictionary<StandardConfigurationEnum, string> _standartParameterStyleNameMap;
        /// <summary>
        /// Keyed by the parameter's value type; BuildCustomConfigurationStyle consults it after the
        /// custom map, so the value type alone sets the base key for parameters the other two maps
        /// do not cover.
        /// </summary>
        private static IDictionary<FENROBEXType, string> _styleByTypeNameMap;
        /// <summary>
        /// A hit in this map is returned as is, so its keys never gain the optional-values suffix.
        /// </summary>
        private static IDictionary<CustomConfigurationEnum, string> _customParameterStyleNameMap;

        /// <summary>
        /// LoadResources runs first so the merged style dictionary is already in application
        /// resources before any SelectStyle lookup.
        /// </summary>
        static ConfigurationParameterStyleSelector()
        {
            LoadResources();
            // Each Init call assigns only its own field, so their order among themselves does not
            // matter; if any step here throws, for example when Application.Current is null in
            // LoadResources, every later use of the type throws TypeInitializationException.
            InitPredefinedStylesForStandardParameters();
            InitStylesByConfigurationParameter();
            InitCustomPredefinedStyles();
        }

        private static void InitStylesByConfigurationParameter()
        {
            // Entries are set through the indexer, so a key written twice, such as UINT2 or
            // VoltageRationNumeric, keeps the last value instead of throwing as Add would.
            _styleByTypeNameMap = new Dictionary<FENROBEXType, string>();
            // Types missing from this map fall back to the not-updatable string style in
            // BuildCustomConfigurationStyle.
            _styleByTypeNameMap[FENROBEXType.Bool] = BOOL_STYLE;
            _styleByTypeNameMap[FENROBEXType.STRING] = STRING_STYLE;
            _styleByTypeNameMap[FENROBEXType.UINT2] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.INT2] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.REAL8] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.INT8] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.Decimal] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.REAL4] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.UINT2] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.UINT8] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.UINT1] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.GUID] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.NotAssigned] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.INT4] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.INT1] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.GenericNumeric] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.VoltageRationNumeric] = NUMERIC_STYLE;
            _styleByTypeNameMap[FENROBEXType.VoltageRationNumeric] = NUMERIC_STYLE;
            // Of the types listed here, PQZTIME is the only one mapped to the date-time style;
            // Bool and STRING have their own keys and every other listed type gets the numeric
            // style.
            _styleByTypeNameMap[FENROBEXType.PQZTIME] = DATETIME_STYLE;
            _styleByTypeNameMap[FENROBEXType.VoltageRatioPercentage] = NUMERIC_STYLE;
        }

        private static void InitCustomPredefinedStyles()
        {
            // Only consulted for custom parameters whose ParameterEnum has a value; a match here
            // skips the type map and the editability checks.
            _customParameterStyleNameMap = new Dictionary<CustomConfigurationEnum, string>();
            // The key is a literal rather than one of the constants above, and it is returned
            // unchanged, so a resource with exactly this name has to exist.
            _customParameterStyleNameMap[CustomConfigurationEnum.GatewayType] = "ConfigurationParamGatewayStyle";
        }

        private static void InitPredefinedStylesForStandardParameters()
        {
            // A parameter found here takes its style from this map instead of its value type, and
            // BuildStyleName may still add the optional-values suffix to the name.
            _standartParameterStyleNameMap = new Dictionary<StandardConfigurationEnum, string>();
            _standartParameterStyleNameMap[StandardConfigurationEnum.STD_PRODUCT_NAME] = STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.STD_DEVICE_IP] = DEVICE_IP_STYLE;
            // Mapping to the not-updatable key fixes only the base name: an editable row with a
            // non-empty value list would still become
            // "ConfigurationParamNotUpdatableStringStyleWithOptionalValues".
            _standartParameterStyleNameMap[StandardConfigurationEnum.SerialNo] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.CurrentVersion] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.CurrentBootLoaderVersion] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.CurrentProtocolVersion] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.EncryptedDeviceName] = STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FtpUrl] = DB_URL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FtpLogin] = STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FtpPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FTPTimeout] = DATETIME_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.ModbusTimeout] = DATETIME_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.STD_SMTP_USERNAME] = STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.SmtpUserPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.STD_SMTP_SERVER] = STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.SmtpPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.AlertTimePendingOnCommFailIn] = DATETIME_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.AlertTime__UnAcknowledgedSagSwellPendingIn] = DATETIME_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Send_Enable_Disable] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Server_Enable] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.SMTPAuthenticationUsesSecureLogin] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.UseExplicitSSLMode] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Server_Send_Type] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Server_Enabled_On_Error] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Server_Enabled_On] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_UseSSL] = BOOL_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Byte_Received_In_Minutes] = NUMERIC_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Email_Server_Port] = NUMERIC_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Alert_Event_Rate_Exceeds_Enabled_On] = NUMERIC_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Coordinates] = COORD_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FactoryEventsCategory] = OPTIONAL_VALUES_WITH_DISPLAY_NAME;
            _standartParameterStyleNameMap[StandardConfigurationEnum.DI0_State] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Serial_No__Hardware_Version] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.Communication_Restrictions] = NOT_UPDATABLE_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.InformationForPQZIPAddInPhaseSourcesTable] = "ConfigurationParamNoMaintanceStyle";
            _standartParameterStyleNameMap[StandardConfigurationEnum.ComponentTimeSinchonization] = COMPONENT_CONFIGURATION_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.GatewayGSM_PIN] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.AlertPageSenderPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.AlertPortPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.AlertFTPPassword] = ENCRYPTED_STRING_STYLE;
            _standartParameterStyleNameMap[StandardConfigurationEnum.FTP_Backup_Folder] = "BackupFolderConfigurationParamStringStyle";
            _standartParameterStyleNameMap[StandardConfigurationEnum.PM_SQLite_Database_Path] = "DBPathConfigurationParamStringStyle";
            _standartParameterStyleNameMap[StandardConfigurationEnum.Enable_Disable_Database_Limit_Alert_In_Days] = "EnabledDisabledDBLimitInDaysConfigurationParam";
            _standartParameterStyleNameMap[StandardConfigurationEnum.PMUCommandDataMethod] = "PMUCommandTypeConfigurationStyle";
        }

        private static void LoadResources()
        {
            // Merges the shared Styles.xaml into Application.Current.Resources; it needs a running
            // Application when the type is first used.
            ResourceDictionary extandableComboStyle = new ResourceDictionary();
            // Pack-style relative path: the segment before ";component" names the assembly that
            // holds the XAML, and the rest is its path inside that assembly.
            Uri uri = new Uri("/FENROBEX.Client.Infrastructers;component/Resources_FENROBEX.Client.Infrastructers/Styles/Styles.xaml",
                      UriKind.Relative);
            // Setting Source loads and parses the XAML, so a missing or malformed Styles.xaml
            // fails here, inside the static constructor.
            extandableComboStyle.Source = uri;
            // Once merged, its keys are found by the Application.Current.Resources indexer that
            // SelectStyle uses; because the static constructor runs once, the dictionary is added
            // only once.
            Application.Current.Resources.MergedDictionaries.Add(extandableComboStyle);
        }

        /// <summary>
        /// Order matters: the more specific view-model types are tested before their general ones,
        /// so reordering the branches changes which style wins. Returns null when nothing matches
        /// or the named resource is not a Style.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Stays null for item types that none of the branches test, which leaves the container
            // without a selected style.
            Style style = null;
            if (item is CommandButtonViewModel)
            {
                style = Application.Current.Resources["CommandButtonStyle"] as Style;
            }
            else if (item is G5PureFetchDataMethodViewModel)
            {
                style = Application.Current.Resources["G5PureFetchDataTypeConfigurationCaptionStyle"] as Style;
            }
            else if (item is PmuCommandDataMethodViewModel)
            {
                // Same key as the standard-map entry for PMUCommandDataMethod, so both routes can
                // end on one resource.
                style = Application.Current.Resources["PMUCommandTypeConfigurationStyle"] as Style;
            }
            else if (item is DeactivateCommandViewModel)
            {
                style = Application.Current.Resources["DeactivateConfigurationParamButtonStyle"] as Style;
            }
            else if (item is CommandViewModel)
            {
                // Tested after the G5, PMU and deactivate checks, so only items those earlier
                // branches did not claim reach the generic button style.
                style = Application.Current.Resources["ConfigurationParamButtonStyle"] as Style;
            }
            else if (item is DownloadScheduleViewModel)
            {
                style = Application.Current.Resources["ConfigurationParamScheduleStyle"] as Style;
            }
            else if (item is LinkMessageConfigurationViewModel)
            {
                style = Application.Current.Resources["ConfigurationLinkMessageStringStyle"] as Style;
            }
            else if (item is TextMessageConfigurationViewModel)
            {
                style = Application.Current.Resources["ConfigurationTextMessageStringStyle"] as Style;
            }
            else if (item is EnableDisableNeutralSettingsViewModel)
            {
                style = Application.Current.Resources["EnableDisableNeutralSettingsViewModelStyle"] as Style;
            }
            else if (item is EnableDisableSequenceParametersAsWaveformViewModel)
            {
                style = Application.Current.Resources["EnableDisableSequenceParametersAsWaveformViewModelStyle"] as Style;
            }
            else if (item is VToIRationConfigurationViewModel)
            {
                style = Application.Current.Resources["ConfigurationParamVtoINumericStyle"] as Style;
            }
            else if (item is EnumConfigurationBaseViewModel)
            {
                // Items of this type get one fixed key, with no value-list or editability
                // handling.
                style = Application.Current.Resources["ConfigurationParamStyleWithEnumOptionalValues"] as Style;
            }
            else if(item is G3PQMeasurementBlankConfigurationViewModel)
            {
                style = Application.Current.Resources[BLANK_CONFIGURATION_G3_PQMEASUREMENT_STYLE] as Style;
            }
            else if(item is G3PQMeasurementConfigurationViewModel)
            {
                style = Application.Current.Resources[CONFIGURATION_G3_PQMEASUREMENT_STYLE] as Style;
            }
            else if (item is ConfigurationParameterViewModel)
            {
                ConfigurationParameterViewModel configurationParameter = item as ConfigurationParameterViewModel;
                // isEnableDisable stays false here, so a read-only mapped standard parameter with
                // a non-empty value list resolves to the not-updatable string style.
                string resourceName = BuildStyleName(configurationParameter);
                // Because the key is built by concatenation, every name and suffix combination
                // BuildStyleName can produce needs a matching resource; a missing key makes the
                // indexer yield null and the row gets no selected style.
                style = Application.Current.Resources[resourceName] as Style;
            }
            else if (item is ConfigurationSubHeaderViewModel)
            {
                style = Application.Current.Resources[CONFIGURATION_SUB_HEADER_STYLE] as Style;
            }
            else if (item is ConfigurationHeaderViewModel)
            {
                style = Application.Current.Resources[CONFIGURATION_HEADER_STYLE] as Style;
            }
            else if (item is CaptionViewModule)
            {
                style = Application.Current.Resources["ConfigurationCaptionStyle"] as Style;
            }
            else if (item is TestFetchViewModel)
            {
                style = Application.Current.Resources["TestFetchConnectionStyle"] as Style;
            }
            else if (item is PairedEnabledConfigurationViewModel)
            {
                // Looks up the style as "EnabledDisabled" plus the built name. With
                // isEnableDisable true, a read-only parameter that has a value list still gets the
                // optional-values variant.
                PairedEnabledConfigurationViewModel vm = item as PairedEnabledConfigurationViewModel;
                // vm.Configuration must be non-null, since BuildStyleName reads its properties at
                // once. Example: a read-only Alert_Email_UseSSL with two values and no extendable
                // flag gives "EnabledDisabledConfigurationParamBoolStyleWithOptionalValues"; the
                // true flag matters only on this mapped, non-empty-list path.
                string styleName = "EnabledDisabled" + BuildStyleName(vm.Configuration,true);
                style = Application.Current.Resources[styleName] as Style;
            }
            else if (item is DataFetcherAdvancedView || item is AddComponentAdvancedConfigurationViewModel)
            {
                // Both item types share one style key.
                style = Application.Current.Resources["DataFetcherAdvancedConfigurationsStyle"] as Style;
            }

            return style;
        }

        /// <summary>
        /// Builds a resource key. Standard parameters found in the map keep that name, plus
        /// "WithOptionalValues" (and "Extandable") when they are editable and have a value list.
        /// Everything else is resolved through BuildCustomConfigurationStyle.
        /// </summary>
        private string BuildStyleName(ConfigurationParameterViewModel confugurationParameter,bool isEnableDisable = false)
        {
            // TryGetValue's out parameter sets this to null on a miss, so each branch below
            // replaces it before it is returned.
            string name = string.Empty;
            bool isEditable = confugurationParameter.IsEditable;
            // Custom or other parameter kinds give null here and take the final else branch.
            var standartConfiguration = confugurationParameter.Parameter as StandardConfiguration;
            if (standartConfiguration != null)
            {
                // Lookup by ParameterEnum; a hit goes to the else branch, where the mapped key is
                // adjusted for value lists and editability.
                if (!_standartParameterStyleNameMap.TryGetValue(standartConfiguration.ParameterEnum, out name))
                {
                    // Unmapped standard parameters are treated as editable for the value-list
                    // style, except for the two enums below, which follow the row's real
                    // editability.
                    bool isOptionValuesEditable = true;
                    if (standartConfiguration.ParameterEnum == StandardConfigurationEnum.EncryptedDeviceName
                        || standartConfiguration.ParameterEnum == StandardConfigurationEnum.FtpUrl)
                    {
                        isOptionValuesEditable = isEditable;
                    }
                    // Example: an unmapped standard INT4 parameter on a read-only row with no
                    // value list still gets "ConfigurationParamNumericStyle", because the flag
                    // passed is true.
                    name = BuildCustomConfigurationStyle(confugurationParameter.Parameter, isOptionValuesEditable);
                }
                else
                {
                    // These two cases return the mapped name unchanged, ignoring editability and
                    // any value list.
                    if (standartConfiguration.ParameterEnum == StandardConfigurationEnum.InformationForPQZIPAddInPhaseSourcesTable)
                    {
                        return name;
                    }

                    // Uses Contains instead of equality, so any mapped key holding this substring
                    // comes back unchanged; in the map above that is the display-name key used for
                    // FactoryEventsCategory, which therefore gets no suffix and no editability
                    // check.
                    if (name.Contains("StyleWithOptionalValuesSupportingDisplayName"))
                    {
                        return name;
                    }

                    // A null Details or null Values skips both list branches; an empty but
                    // non-null list is handled separately below.
                    if (standartConfiguration.Details != null && standartConfiguration.Details.Values != null)
                    {
                        // A non-empty value list picks the list-style variant when the row is
                        // editable; otherwise the row is shown read-only.
                        if (standartConfiguration.Details.Values.Count > 0)
                        {
                            // Example: an editable STD_DEVICE_IP with three values and
                            // IsValuesExtandable false returns
                            // "ConfigurationParamDeviceIPStyleWithOptionalValues". Extendability
                            // here comes from the view model, whereas
                            // BuildCustomConfigurationStyle reads Details.IsValuesExtendable.
                            if (isEditable || isEnableDisable)
                            {
                                if(confugurationParameter.IsValuesExtandable)
                                {
                                    return name + OPTIONAL_VALUES_SUFFIX + "Extandable";
                                }
                                return name + OPTIONAL_VALUES_SUFFIX;
                            }
                            else
                            {
                                // Replaces the mapped name entirely, so even a mapped Bool
                                // parameter shows as a read-only string when it has values, is not
                                // editable and is not on the paired path.
                                return NOT_UPDATABLE_STRING_STYLE;
                            }
                        }
                        else
                        {
                            // An empty value list keeps the mapped name only when the row is
                            // editable.
                            if (confugurationParameter.IsEditable)
                            {
                                // isEnableDisable plays no part for an empty list, so a paired
                                // read-only row still gets the not-updatable key below.
                                return name;
                            }
                            return NOT_UPDATABLE_STRING_STYLE;
                        }
                    }
                    else 
                    {
                        // With no Details or no value list, a read-only FtpUrl falls back to the
                        // plain string style instead of the mapped URL style.
                        if (standartConfiguration.ParameterEnum == StandardConfigurationEnum.FtpUrl)
                        {
                            if (!confugurationParameter.IsEditable)
                            {
                                return STRING_STYLE;
                            }
                        }
                    }
                }
            }
            else
            {
                // Always passes true, so the row's IsEditable has no effect on the style of a
                // non-standard parameter.
                name = BuildCustomConfigurationStyle(confugurationParameter.Parameter, true);
            }

            // Reached for unmapped standard parameters, non-standard parameters and mapped ones
            // with no Details or value list; in that last case editability is ignored apart from
            // FtpUrl, so a read-only STD_PRODUCT_NAME keeps the editable string key.
            return name;
        }

        /// <summary>
        /// Resolves the style from the custom map first, then from the value type. Unknown types
        /// and read-only rows map to the not-updatable string style.
        /// </summary>
        private string BuildCustomConfigurationStyle(ConfigurationParameterBase configurationParameterBase, bool isEditable)
        {
            string name = string.Empty;

            // Only CustomConfiguration instances can use the custom map; any other parameter kind
            // goes straight to the value-type lookup.
            if (configurationParameterBase is CustomConfiguration)
            {
                CustomConfiguration customConfiguration = configurationParameterBase as CustomConfiguration;
                // A custom parameter with no ParameterEnum value, or one absent from the map,
                // falls through to the type lookup, which reassigns name.
                if (customConfiguration.ParameterEnum.HasValue)
                {
                    if (_customParameterStyleNameMap.TryGetValue(customConfiguration.ParameterEnum.Value, out name))
                    {
                        return name;
                    }
                }
            }

            // ParameterType sets the base key here; for example REAL8 gives NUMERIC_STYLE and
            // PQZTIME gives DATETIME_STYLE.
            if (!_styleByTypeNameMap.TryGetValue(configurationParameterBase.ParameterType, out name))
            {
                // No read-only or value-list checks apply here, since the fallback is already the
                // not-updatable style.
                name = NOT_UPDATABLE_STRING_STYLE;
            }
            else
            {
                if (!isEditable)
                {
                    // Checked before the value list, so a read-only row never gets an
                    // optional-values key from this method.
                    return NOT_UPDATABLE_STRING_STYLE;
                }

                // All three conditions must hold; a null Details, a null Values or an empty list
                // keeps the plain type key.
                if (configurationParameterBase.Details != null
                    && configurationParameterBase.Details.Values != null
                    && configurationParameterBase.Details.Values.Count > 0)
                {
                    // Example: an editable UInt16 with an extendable value list gives
                    // "ConfigurationParamNumericStyleWithOptionalValuesExtandable".
                    if (configurationParameterBase.Details.IsValuesExtendable) 
                    {
                        return name + OPTIONAL_VALUES_SUFFIX + "Extandable";
                    }
                    return name + OPTIONAL_VALUES_SUFFIX;
                }
            }

            // Returns the unsuffixed type key or the fallback; for example an editable Bool with
            // no values gives "ConfigurationParamBoolStyle".
            return name;
        }
    }
}
