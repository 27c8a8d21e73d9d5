/*
 * Builds the ordered list of parameter view models for one component's data-acquisition wizard
 * page and writes valid edits back to the configuration data source. The constructor loads the
 * group's parameters into a map. Each helper that creates a view model removes its parameter from
 * that map, so the final loop turns only the leftovers into plain entries. Value changes go
 * through OnUpdateConfigurationValue to the data source, and the fetch-method dropdown also drives
 * OnFetchTypeChanged, which shows or hides dependent fields and adjusts the default file path.
 * Gateway parameters can later be inserted after a gateway row and removed again by tracking an
 * index and a count into Parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DataAcquisition;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    /// <summary>
    /// Wizard page that builds the data-acquisition parameter list for one component. The unit type
    /// picks one of three layouts: PQube2/PQube3 or EvbelorMainControl get fetch method, path and
    /// FTP fields; Pmu gets a command type; any other type gets port and credentials. Whatever is
    /// still left in the group map is then appended as plain parameters.
    /// </summary>
    public class DataAquisitionPageViewModel : BaseNamedViewModel, IConfigurationGroup, INotifyDoubleClick, IWizardPage, ISupportParameterAddingDynamicly
    {
        /// <summary>
        /// Group name used both to read this page's parameters and as the group key when
        /// OnUpdateConfigurationValue writes a changed value back.
        /// </summary>
        private string _group;

        /// <summary>
        /// Index in Parameters of the gateway row that dynamically added parameters follow. It
        /// starts at -1, which makes AddParameters and ClearLastGateWayConfiguration do nothing.
        /// AddSimpleConfiguration sets it when the custom Username parameter is created, and
        /// AddParameters moves it onto the first gateway view model.
        /// </summary>
        private int _gatewayLocation = -1;

        /// <summary>
        /// Number of parameters inserted directly after _gatewayLocation by AddParameters.
        /// ClearLastGateWayConfiguration counts it back down as it removes them, so the pair always
        /// describes the block (location, location + range].
        /// </summary>
        private int _gatewayParameterRange;

        /// <summary>
        /// Backing value for PageLocation; the constructor sets it to BottomEnd without raising a
        /// change notification.
        /// </summary>
        private WizardPageLocation _pLocation;

        private PageStepType _pageStep;

        #region Protected fields.

        /// <summary>
        /// Receives every value update, invalid-parameter mark and removal made by this page,
        /// including those for dynamically added gateway parameters.
        /// </summary>
        protected IConfigurationDataSource _configurationsDataSource;

        #endregion Protected fields.

        #region Private Fields

        /// <summary>
        /// View model of the STD_DEVICE_IP parameter, captured inside AddSimpleConfiguration.
        /// DataAcqusitionSettingsAreValid validates it and IsIPDefined reads it.
        /// </summary>
        private ConfigurationParameterViewModel _ip;

        /// <summary>
        /// View model of the acquisition-enable flag. When it is missing or not a boolean value,
        /// the IP check in DataAcqusitionSettingsAreValid is skipped.
        /// </summary>
        private ConfigurationParameterViewModel _enableDataAcquisitionip;

        /// <summary>
        /// Holds the same device IP parameter, but only when the factory produced the device-picker
        /// type. It is the one that gets hidden and shown by fetch type and raises DeviceSelected.
        /// </summary>
        private DeviceIPConfigurationParameterViewModel _deviceIP;

        // Properties are added to the map as they are created, in order to avoid adding them 
        // twice during the dynamic creation of Unit configurations.
        private Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> _configurationMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();

        /// <summary>
        /// Unit type string given to the constructor. The fetch-test and PMU command helpers get it
        /// wrapped as an STD_UNIT_TYPE value.
        /// </summary>
        private string _unitType;

        #endregion Private Fields

        #region Pure Fields

        /// <summary>
        /// Main fetch method dropdown. Its current string value is parsed into _dataFetchType and
        /// decides which dependent fields are visible.
        /// </summary>
        private G5PureFetchDataMethodViewModel _fetchMethodVM;

        /// <summary>
        /// Last fetch type that parsed from the dropdown. It keeps its previous value, or the enum
        /// default at first, when the dropdown holds text that is not a FetchTypeEnum name.
        /// </summary>
        private FetchTypeEnum _dataFetchType;

        /// <summary>
        /// Port field. In the PQube and Evbelor layout it is shown only for FTP, Browse and SFTP
        /// fetch types.
        /// </summary>
        private ConfigurationParameterViewModel _ftpPort;

        /// <summary>
        /// Username field, shown and hidden together with _ftpPort.
        /// </summary>
        private ConfigurationParameterViewModel _ftpUsername;

        /// <summary>
        /// Password field, shown and hidden together with _ftpPort.
        /// </summary>
        private ConfigurationParameterViewModel _ftpPassword;

        /// <summary>
        /// Evbelor delete-after-download option. OnFetchTypeChanged shows it only for RTFetch,
        /// RTEthernet and NoDefined, and hides it for the file-transfer fetch types.
        /// </summary>
        private ConfigurationParameterViewModel _evbelorDeleteAfterDownload;

        /// <summary>
        /// Real-time gateway fetch dropdown, created only for PQube units that received gateway
        /// configurations. For non-file fetch types it is forced to match the main fetch type and
        /// locked.
        /// </summary>
        private ConfigurationParameterViewModel _rtFetchMethodVM;

        /// <summary>
        /// File path parameter whose value SetDataFetchPath switches between the FTP and SFTP
        /// default paths.
        /// </summary>
        private ConfigurationParameterViewModel _fileSource;

        /// <summary>
        /// PMU command dropdown. Its string value is parsed into _pmuCommandType on creation and on
        /// each change.
        /// </summary>
        private PmuCommandDataMethodViewModel _pmuCmdMethodVM;

        /// <summary>
        /// Last PMU command type that parsed successfully from _pmuCmdMethodVM.
        /// </summary>
        private PMUCommandTypeEnum _pmuCommandType;

        private readonly PmuCommandDataMethodViewModel _pmuCmdParam;

        /// <summary>
        /// True for PQube2 and PQube3. It also makes AddSimpleConfiguration create parameters
        /// without this page as their dynamic-adding listener.
        /// </summary>
        private bool _isPure;

        /// <summary>
        /// True when the unit type equals the PMU enum name. It selects the PMU layout only when
        /// _isPure and _isEvbelor are both false.
        /// </summary>
        private readonly bool _isPmu;

        /// <summary>
        /// True only for the exact unit type string EvbelorMainControl. It changes the fetch
        /// dropdown entries and adds delete-after-download handling.
        /// </summary>
        private readonly bool _isEvbelor;

        #endregion Pure Fields

        #region Consts

        /// <summary>
        /// SetDataFetchPath replaces this path with DEFAULT_SFTP_PATH when switching to SFTP. A
        /// path the user typed is left untouched.
        /// </summary>
        private const string DEFAULT_FTP_PATH = "/PQZ/PQZDA_";

        /// <summary>
        /// SetDataFetchPath replaces this path with DEFAULT_FTP_PATH when switching to FTP or
        /// Browse.
        /// </summary>
        private const string DEFAULT_SFTP_PATH = "/mnt/PQZ/PQZDA_";

        #endregion Consts

        /// <summary>
        /// The page title is translated through TranslationManager with an English fallback.
        /// Everything else is built here, so the order of the steps below fixes the order of rows
        /// on the page.
        /// </summary>
        public DataAquisitionPageViewModel(string group, IConfigurationDataSource datasource, IEnumerable<IClientConfigurationParameterAndValue> gatewayConfigurations, string unitType, Infrastructers.Data.ServerCompositeKey server) : base(TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_DataAcquisitionAndProcessing", "Data Acquisition And Processing"))
        {
            _group = group;
            IsEditable = true;
            IsEnabled = true;
            Parameters = new ObservableCollection<IConfigurationElement>();

            // Gateway configurations keyed by parameter, with later duplicates overwriting earlier
            // ones. This map is only read by the BackupConfiguration step in the generic layout.
            Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> gatewayConfigurationMap = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
            if (gatewayConfigurations != null)
            {
                foreach (var c in gatewayConfigurations)
                {
                    gatewayConfigurationMap[c.ConfigurationParameter] = c;
                }
            }

            // Holds every parameter of the group. Each Add* helper removes the entry it consumes,
            // so after the layout branches the map contains only what still needs a plain row.
            var configurationMap = InitConfigurationMap(group, datasource);
            _configurationsDataSource = datasource;

            PageType = PageStepType.DynamicStatusConfiguration;
            _pLocation = WizardPageLocation.BottomEnd;
            _unitType = unitType;

            // The advanced view model gets the map before any entry has been consumed by the steps
            // below.
            AddComponentAdvancedConfigurationViewModel advancedVM = new AddComponentAdvancedConfigurationViewModel(group, configurationMap, datasource);
            // These flags must be set before the first AddSimpleConfiguration call, which reads
            // _isPure, and before AddPureG5FileFetchMethod, which reads _isEvbelor.
            _isPure = IsPureOrG5(unitType);
            _isPmu = IsPmu(unitType);
            _isEvbelor = unitType == "EvbelorMainControl";

            // The enable flag is added first so it heads the list. AddSimpleConfiguration also
            // stores it in _enableDataAcquisitionip for validation.
            ConfigurationParameterBase bs = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataAcquisitionAndProcessingEnable);
            if (configurationMap.ContainsKey(bs))
            {
                var vm = AddSimpleConfiguration(datasource, configurationMap, bs);
                Parameters.Add(vm);
            }

            var bsIp = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_IP);
            if (configurationMap.ContainsKey(bsIp))
            {
                // AddSimpleConfiguration stores this view model in _ip whatever its type. Only the
                // device-picker subtype is also tracked as _deviceIP and forwards device
                // selection.
                var vm = AddSimpleConfiguration(datasource, configurationMap, bsIp);

                if (vm != null && vm is DeviceIPConfigurationParameterViewModel)
                {
                    DeviceIPConfigurationParameterViewModel paramVIewModel = vm as DeviceIPConfigurationParameterViewModel;
                    _deviceIP = paramVIewModel;
                    paramVIewModel.DeviceSelected += Ds_DeviceSelected;
                }

                Parameters.Add(vm);
            }

            // PQube and Evbelor layout: fetch method, file path, transfer port and credentials,
            // the Evbelor delete option, and, for PQube with gateway data, the real-time gateway
            // section.
            if (_isPure || _isEvbelor)
            {
                // Creating the fetch method first also sets _fetchMethodVM and _dataFetchType,
                // which the later visibility logic reads.
                var fetchMethodVM = AddPureG5FileFetchMethod(configurationMap);

                // define the value instead of bringing it from config, because this is a pure/g5 only configuration
                var vltbn = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_UNIT_TYPE, new FENROBEXValue<string>(_unitType, FENROBEXType.STRING), null);

                if (fetchMethodVM != null)
                {
                    // The test view model is attached before the row is shown. ClearTest
                    // dereferences it on every value change of this dropdown.
                    fetchMethodVM.TestVM = new TestFetchViewModel(vltbn, server, datasource);
                    Parameters.Add(fetchMethodVM);
                }

                // The path row is kept in _fileSource so SetDataFetchPath can rewrite it when the
                // fetch protocol changes.
                ConfigurationParameterBase fileSourceParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FetchFilePathPureG5);
                if (configurationMap.ContainsKey(fileSourceParam))
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, fileSourceParam);
                    _fileSource = vm;
                    Parameters.Add(vm);
                }

                // Port, username and password are stored in fields because OnFetchTypeChanged
                // toggles their visibility. Without them it cannot hide the transfer settings for
                // real-time fetch types.
                fileSourceParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Port);
                if (configurationMap.ContainsKey(fileSourceParam))
                {
                    _ftpPort = AddSimpleConfiguration(datasource, configurationMap, fileSourceParam);
                    Parameters.Add(_ftpPort);
                }

                fileSourceParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);
                if (configurationMap.ContainsKey(fileSourceParam))
                {
                    _ftpUsername = AddSimpleConfiguration(datasource, configurationMap, fileSourceParam);
                    Parameters.Add(_ftpUsername);
                }

                fileSourceParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD);
                if (configurationMap.ContainsKey(fileSourceParam))
                {
                    _ftpPassword = AddSimpleConfiguration(datasource, configurationMap, fileSourceParam);
                    Parameters.Add(_ftpPassword);
                }

                // A new CustomConfiguration instance is used as the key, so this lookup depends on
                // value equality of CustomConfiguration rather than on reference identity.
                fileSourceParam = new CustomConfiguration("DELELTE_FILES_AFTER_DOWNLOADING", FENROBEXType.BOOL);
                if (configurationMap.ContainsKey(fileSourceParam))
                {
                    _evbelorDeleteAfterDownload = AddSimpleConfiguration(datasource, configurationMap, fileSourceParam);
                    Parameters.Add(_evbelorDeleteAfterDownload);
                }

                // The custom Username entry is dropped here so the final leftover loop does not
                // add it. It can still be created from the gateway configurations below, and that
                // is where AddSimpleConfiguration records _gatewayLocation.
                CustomConfiguration userConfiguration = new CustomConfiguration(CustomConfigurationEnum.Username, FENROBEXType.STRING);

                if (configurationMap.ContainsKey(userConfiguration))
                {
                    configurationMap.Remove(userConfiguration);
                }

                // Real-time gateway settings are only set up for PQube units, never for Evbelor.
                if (gatewayConfigurations != null && !_isEvbelor)
                {
                    // The real-time dropdown offers only RTFetch and RTEthernet, in that order.
                    List<BaseValue> values = new List<BaseValue>(); values.Add(new FENROBEXValue<string>(FetchTypeEnum.RTFetch.ToString(), FENROBEXType.STRING));
                    values.Add(new FENROBEXValue<string>(FetchTypeEnum.RTEthernet.ToString(), FENROBEXType.STRING));

                    var rtFetchMethodVM = AddFetchMethodConfiguration(configurationMap, StandardConfigurationEnum.RTFetchMethodPureG5, values);
                    if (rtFetchMethodVM != null)
                    {
                        Parameters.Add(rtFetchMethodVM);
                        // The data source is cast to AddComponentDataSource so each gateway value
                        // can be inserted under the DataAcquisitionAndProcessing group before the
                        // gateway rows are built.
                        var ds = datasource as AddComponentDataSource;

                        // Fallback source for gateway parameters that are not part of the page's
                        // own group. AddSimpleConfiguration removes entries from it as rows are
                        // created.
                        Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> gwConfigMap = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
                        foreach (var item in gatewayConfigurations)
                        {
                            gwConfigMap[item.ConfigurationParameter] = item;
                            ds.InsertValues("DataAcquisitionAndProcessing", item);
                        }

                        rtFetchMethodVM.TestVM = new TestFetchViewModel(vltbn, server, datasource, Infrastructers.Enums.TestConnectionType.Gateway);
                        _rtFetchMethodVM = rtFetchMethodVM;
                        foreach (var conf in gatewayConfigurations)
                        {
                            // The real-time fetch parameter is skipped because it already has its
                            // own row.
                            if (!conf.ConfigurationParameter.Equals(rtFetchMethodVM.Parameter))
                            {
                                // The group's own value takes precedence. Only parameters absent
                                // from the group are built from the gateway copy.
                                if (configurationMap.ContainsKey(conf.ConfigurationParameter))
                                {
                                    var vm = AddSimpleConfiguration(datasource, configurationMap, conf.ConfigurationParameter);
                                    if (vm != null)
                                    {
                                        Parameters.Add(vm);
                                    }
                                }
                                else
                                {
                                    var vm = AddSimpleConfiguration(datasource, gwConfigMap, conf.ConfigurationParameter);
                                    if (vm != null)
                                    {
                                        Parameters.Add(vm);
                                    }
                                }
                            }
                        }

                        // Runs once after every dependent field exists, so the initial visibility
                        // and the default path match the stored fetch type.
                        OnFetchTypeChanged(_fetchMethodVM, null);
                    }
                }

                // Evbelor never reaches the OnFetchTypeChanged call above. It applies the
                // NoDefined state itself, and for other values it leaves every field visible.
                if (_isEvbelor && _fetchMethodVM != null)
                {
                    // Re-parses the dropdown value that AddPureG5FileFetchMethod already read. An
                    // unparsable value keeps the earlier _dataFetchType.
                    if (Enum.TryParse((_fetchMethodVM.Value as FENROBEXValue<string>).Value, out FetchTypeEnum val))
                    {
                        _dataFetchType = val;
                    }

                    if (_dataFetchType == FetchTypeEnum.NoDefined)
                    {
                        _ftpPort.IsVisible = false;
                        _ftpUsername.IsVisible = false;
                        _ftpPassword.IsVisible = false;

                        if (_rtFetchMethodVM != null)
                        {
                            _rtFetchMethodVM.SetValue(new FENROBEXValue<string>(_dataFetchType.ToString(), FENROBEXType.STRING), true);
                            _rtFetchMethodVM.IsEditable = false;
                        }

                        if (_deviceIP != null)
                        {
                            _deviceIP.IsVisible = false;
                        }
                    }
                }
            }
            else if (_isPmu)
            {
                // The PMU command type parameter is looked up in the group map.
                // AddPmuCommandMethod then builds the command dropdown from the same standard
                // parameter and removes it from the map.
                var ccp = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PMU_COMMAND_TYPE);
                if (configurationMap.ContainsKey(ccp))
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, ccp);
                    Parameters.Add(vm);
                }

                var cmdPmtp = AddPmuCommandMethod(configurationMap);

                // define the value instead of bringing it from config, because this is a pmu only configuration
                var vltbx = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_UNIT_TYPE, new FENROBEXValue<string>(_unitType, FENROBEXType.STRING), null);

                if (cmdPmtp != null)
                {
                    // The command view model gets the unit type value, the server key and the data
                    // source.
                    cmdPmtp.PmuCommandVM = new PmuCommandViewModel(vltbx, server, datasource);
                    Parameters.Add(cmdPmtp);
                }
            }
            else
            {
                // Generic layout: port, username and password are added in this fixed order when
                // the group has them.
                ConfigurationParameterBase comPortParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Port);
                if (configurationMap.ContainsKey(comPortParam))
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, comPortParam);
                    Parameters.Add(vm);
                }

                comPortParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);
                if (configurationMap.ContainsKey(comPortParam))
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, comPortParam);
                    Parameters.Add(vm);
                }

                comPortParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD);
                if (configurationMap.ContainsKey(comPortParam))
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, comPortParam);
                    Parameters.Add(vm);
                }

                // When both the gateway list and the group carry BackupConfiguration, the group's
                // parameter takes the gateway's Details. The entry stays in the map, so the
                // leftover loop below creates its row.
                var udpConfig = new CustomConfiguration(CustomConfigurationEnum.BackupConfiguration, FENROBEXType.STRING);
                if (gatewayConfigurationMap.ContainsKey(udpConfig) && configurationMap.TryGetValue(udpConfig, out IClientConfigurationParameterAndValue item))
                {
                    item.ConfigurationParameter.Details = gatewayConfigurationMap[udpConfig].ConfigurationParameter.Details;
                }
            }

            // The map is copied first because AddSimpleConfiguration removes each key as it goes.
            // Enumerating the dictionary directly while removing from it would throw
            // InvalidOperationException.
            var configurations = new List<KeyValuePair<ConfigurationParameterBase, IClientConfigurationParameterAndValue>>(configurationMap);

            // Add all remaining parameters as simple configuration parameters.
            var monitoringParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MonitoringFrequency);
            foreach (var item in configurations)
            {
                // This is the standard configuarion enum for the monitoring frequency, and it shouldn't be editable in AM.
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.AnalyticsModule)
                {
                    // In the Analytics Module the monitoring frequency stays out of the page
                    // entirely. Every other leftover parameter gets a row in both application
                    // types.
                    if (!monitoringParamBase.Equals(item.Key))
                    {
                        var vm = AddSimpleConfiguration(datasource, configurationMap, item.Key);
                        Parameters.Add(vm);
                    }
                }
                else
                {
                    var vm = AddSimpleConfiguration(datasource, configurationMap, item.Key);
                    Parameters.Add(vm);
                }
            }

            // The advanced section is appended last and only when it has at least one
            // configuration.
            if (advancedVM.AdvancedConfigurations.Count > 0)
            {
                Parameters.Add(advancedVM);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the PMU enum name.
        /// </summary>
        private bool IsPmu(string unitType)
        {
            return unitType == ComponentUnitTypeEnum.PMU.ToString();
        }

        /// <summary>
        /// Builds the PMU command dropdown from every PMUCommandTypeEnum name, keeps it in
        /// _pmuCmdMethodVM and records the initial command type when its value parses. Returns null
        /// when the group has no command type parameter.
        /// </summary>
        private PmuCommandDataMethodViewModel AddPmuCommandMethod(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configMap)
        {
            // Create the list of available command methods for the PMU dropdown list.
            var commandTypes = GetEnumNames(typeof(PMUCommandTypeEnum));

            // Add all available PMU commands from the PMU command Dropdown list.
            var sfvm = AddPmuCommandMethodConfiguration(configMap, StandardConfigurationEnum.STD_PMU_COMMAND_TYPE, commandTypes);
            if (sfvm != null)
            {
                _pmuCmdMethodVM = sfvm;
                sfvm.UpdateValueEvent += OnUpdateConfigurationValue;
                sfvm.UpdateValueEvent += OnPmuCommandTypeChanged;
                if (Enum.TryParse((sfvm.Value as FENROBEXValue<string>).Value, out PMUCommandTypeEnum val))
                {
                    _pmuCommandType = val;
                }
            }

            return sfvm;
        }

        /// <summary>
        /// Returns one string value per enum name, in Enum.GetNames order. For an enum with members
        /// A and B, the list is "A", "B".
        /// </summary>
        private static List<BaseValue> GetEnumNames(Type enumType)
        {
            List<BaseValue> values = new List<BaseValue>();
            var names = Enum.GetNames(enumType);
            foreach (var name in names)
            {
                values.Add(new FENROBEXValue<string>(name, FENROBEXType.STRING));
            }

            return values;
        }

        /// <summary>
        /// Keeps _pmuCommandType in step with the dropdown. A value that does not parse leaves the
        /// previous type.
        /// </summary>
        private void OnPmuCommandTypeChanged(object sender, ConfigurationUpdateArgs e)
        {
            if (Enum.TryParse((_pmuCmdMethodVM.Value as FENROBEXValue<string>).Value, out PMUCommandTypeEnum val))
            {
                _pmuCommandType = val;
            }
        }

        /// <summary>
        /// Replaces the parameter's allowed values with the given list, creating Details if needed,
        /// and wraps it in a PMU command view model. The row stays editable only if both the view
        /// model and the page allow it, and the entry is removed from the map so it is not added
        /// twice.
        /// </summary>
        private PmuCommandDataMethodViewModel AddPmuCommandMethodConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configMap, StandardConfigurationEnum config, List<BaseValue> values)
        {
            var cfbs = StandardConfigurationMapping.Instance.GetParameterBase(config);
            if (!configMap.TryGetValue(cfbs, out IClientConfigurationParameterAndValue value))
            {
                return null;
            }

            if (values != null)
            {
                if (value.ConfigurationParameter.Details == null)
                {
                    value.ConfigurationParameter.Details = new ConfigurationParameterDetails();
                }

                value.ConfigurationParameter.Details.Values = values;
            }

            var vm = new PmuCommandDataMethodViewModel(value);

            if (vm.IsEditable)
            {
                vm.IsEditable = IsEditable;
            }

            vm.UpdateValueEvent += OnUpdateConfigurationValue;
            configMap.Remove(cfbs);
            return vm;
        }

        /// <summary>
        /// The order of the dropdown is FTP, Browse, SFTP, RT, RTEthernet. Evbelor loses Browse
        /// and gains NoDefined at the end.
        /// </summary>
        private G5PureFetchDataMethodViewModel AddPureG5FileFetchMethod(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap)
        {
            // Evbelor gets FtpFetch, SftpFetch, RTFetch, RTEthernet, NoDefined. Other units get
            // FtpFetch, BrowseFetch, SftpFetch, RTFetch, RTEthernet.
            List<BaseValue> values = new List<BaseValue>();
            values.Add(new FENROBEXValue<string>(FetchTypeEnum.FtpFetch.ToString(), FENROBEXType.STRING));
            if (!_isEvbelor)
            {
                values.Add(new FENROBEXValue<string>(FetchTypeEnum.BrowseFetch.ToString(), FENROBEXType.STRING));
            }

            values.Add(new FENROBEXValue<string>(FetchTypeEnum.SftpFetch.ToString(), FENROBEXType.STRING));
            values.Add(new FENROBEXValue<string>(FetchTypeEnum.RTFetch.ToString(), FENROBEXType.STRING));
            values.Add(new FENROBEXValue<string>(FetchTypeEnum.RTEthernet.ToString(), FENROBEXType.STRING));

            if (_isEvbelor)
            {
                values.Add(new FENROBEXValue<string>(FetchTypeEnum.NoDefined.ToString(), FENROBEXType.STRING));
            }

            var vm = AddFetchMethodConfiguration(configurationMap, StandardConfigurationEnum.FetchDataMethodPureG5, values);

            if (vm != null)
            {
                // The view model becomes the page's main fetch method. Its changes go both to the
                // data source and to OnFetchTypeChanged, which recomputes field visibility.
                _fetchMethodVM = vm;

                if (vm != null)
                {
                    vm.UpdateValueEvent += OnUpdateConfigurationValue;
                    vm.UpdateValueEvent += OnFetchTypeChanged;
                    if (Enum.TryParse((vm.Value as FENROBEXValue<string>).Value, out FetchTypeEnum val))
                    {
                        _dataFetchType = val;
                    }
                }
            }

            return vm;
        }

        /// <summary>
        /// Shows or hides the FTP fields, the device IP and the Evbelor delete option to match the
        /// fetch type. It also keeps the RT fetch method locked to a real-time value. A value that
        /// cannot be parsed keeps the previous _dataFetchType.
        /// </summary>
        private void OnFetchTypeChanged(object sender, ConfigurationUpdateArgs e)
        {
            // Reads the dropdown rather than the event arguments, so the constructor can call this
            // with null arguments to apply the stored value.
            if (Enum.TryParse((_fetchMethodVM.Value as FENROBEXValue<string>).Value, out FetchTypeEnum val))
            {
                _dataFetchType = val;
            }

            switch (_dataFetchType)
            {
                // File-transfer types show the transfer settings and device IP, unlock the
                // real-time dropdown and move the path toward the FTP default.
                case FetchTypeEnum.FtpFetch:
                case FetchTypeEnum.BrowseFetch:
                    if (_isEvbelor)
                    {
                        if (_evbelorDeleteAfterDownload != null)
                            _evbelorDeleteAfterDownload.IsVisible = false;
                    }
                    _ftpPort.IsVisible = true;
                    _ftpUsername.IsVisible = true;
                    _ftpPassword.IsVisible = true;
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = true;
                    }
                    if (_deviceIP != null)
                    {
                        _deviceIP.IsVisible = true;
                    }

                    SetDataFetchPath(DEFAULT_FTP_PATH, _dataFetchType);
                    break;
                // SFTP shows the same fields as FTP but moves the path toward the SFTP default.
                case FetchTypeEnum.SftpFetch:
                    if (_isEvbelor)
                    {
                        if (_evbelorDeleteAfterDownload != null)
                            _evbelorDeleteAfterDownload.IsVisible = false;
                    }
                    _ftpPort.IsVisible = true;
                    _ftpUsername.IsVisible = true;
                    _ftpPassword.IsVisible = true;
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.IsEditable = true;
                    }
                    if (_deviceIP != null)
                    {
                        _deviceIP.IsVisible = true;
                    }

                    SetDataFetchPath(DEFAULT_SFTP_PATH, _dataFetchType);
                    break;
                // Real-time and undefined types hide the transfer settings. The real-time dropdown
                // is set to the same fetch type and locked, so the two dropdowns cannot disagree.
                case FetchTypeEnum.RTFetch:
                case FetchTypeEnum.RTEthernet:
                case FetchTypeEnum.NoDefined:
                    if (_isEvbelor)
                    {
                        if (_evbelorDeleteAfterDownload != null)
                            _evbelorDeleteAfterDownload.IsVisible = true;
                    }
                    _ftpPort.IsVisible = false;
                    _ftpUsername.IsVisible = false;
                    _ftpPassword.IsVisible = false;
                    if (_rtFetchMethodVM != null)
                    {
                        _rtFetchMethodVM.SetValue(new FENROBEXValue<string>(_dataFetchType.ToString(), FENROBEXType.STRING), true);
                        _rtFetchMethodVM.IsEditable = false;
                    }

                    // Only NoDefined also hides the device IP. RTFetch and RTEthernet leave its
                    // visibility as it was.
                    if (_dataFetchType == FetchTypeEnum.NoDefined)
                    {
                        if (_deviceIP != null)
                        {
                            _deviceIP.IsVisible = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces the path only when it still holds the other protocol's default, or when it is
        /// not a string value at all. For example, switching to SFTP turns "/PQZ/PQZDA_" into
        /// "/mnt/PQZ/PQZDA_", while a custom path such as "/data" stays. Any exception is logged
        /// and the path is left as it was.
        /// </summary>
        private void SetDataFetchPath(string defaultPath, FetchTypeEnum currentFetchType)
        {
            try
            {
                bool isSftp = currentFetchType == FetchTypeEnum.SftpFetch;
                if (_fileSource != null)
                {
                    FENROBEXValue<string> value = _fileSource.Value as FENROBEXValue<string>;
                    if (value != null)
                    {
                        bool pathChange = false;
                        if (isSftp)
                        {
                            pathChange = (value.Value == DEFAULT_FTP_PATH);
                        }
                        else
                        {
                            pathChange = (value.Value == DEFAULT_SFTP_PATH);
                        }

                        if (pathChange)
                        {
                            _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                        }
                    }
                    else
                    {
                        _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        /// <summary>
        /// Shared builder for both fetch dropdowns. It replaces the allowed values when a list is
        /// given and limits editability to the page's IsEditable. It also wires value saving and
        /// test reset, and removes the entry from the map. Returns null when the group lacks the
        /// parameter.
        /// </summary>
        private G5PureFetchDataMethodViewModel AddFetchMethodConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, List<BaseValue> values)
        {
            var b = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            if (configurationMap.TryGetValue(b, out IClientConfigurationParameterAndValue value))
            {
                if (values != null)
                {
                    if (value.ConfigurationParameter.Details == null)
                    {
                        value.ConfigurationParameter.Details = new ConfigurationParameterDetails();
                    }

                    value.ConfigurationParameter.Details.Values = values;
                }

                var vm = new G5PureFetchDataMethodViewModel(value, false);

                if (vm.IsEditable)
                {
                    vm.IsEditable = IsEditable;
                }

                vm.UpdateValueEvent += OnUpdateConfigurationValue;
                vm.UpdateValueEvent += ClearTest;
                configurationMap.Remove(b);
                return vm;
            }
            return null;
        }

        /// <summary>
        /// A changed fetch method makes any earlier connection-test result stale, so the test's
        /// visual state and message are cleared.
        /// </summary>
        private void ClearTest(object sender, ConfigurationUpdateArgs e)
        {
            var vm = sender as G5PureFetchDataMethodViewModel;
            if (vm != null)
            {
                vm.TestVM.VisualState = CommonUI.Enums.WizardVisualState.None;
                vm.TestVM.NotificationMessage = string.Empty;
            }
        }

        /// <summary>
        /// True only for PQube2 and PQube3. Evbelor is detected separately through _isEvbelor.
        /// </summary>
        private static bool IsPureOrG5(string unitCode)
        {
            if (unitCode == ComponentUnitTypeEnum.PQube2.ToString()
                 || unitCode == ComponentUnitTypeEnum.PQube3.ToString())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwards the chosen device's name to DeviceSelected listeners and notes that the
        /// component name came from the device list.
        /// </summary>
        private void Ds_DeviceSelected(object sender, PhysicalDeviceViewModule e)
        {
            DeviceSelected?.Invoke(this, e.Name);
            IsNameWasExctactedFromDeviceList = true;
        }

        public event EventHandler<string> DeviceSelected;

        /// <summary>
        /// Creates the row for one parameter and registers it for saving. It also captures the IP
        /// and enable view models and records _gatewayLocation at the custom Username row. If a
        /// view model already exists for the parameter, the new one takes the old one's position in
        /// Parameters and its value is written under DataAcquisitionAndProcessing. Returns null
        /// when the map lacks the parameter.
        /// </summary>
        private ConfigurationParameterViewModel AddSimpleConfiguration(IConfigurationDataSource dataSource, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, ConfigurationParameterBase configuration)
        {
            if (configurationMap.TryGetValue(configuration, out IClientConfigurationParameterAndValue value))
            {
                // PQube units get no dynamic listener, so only other unit types can add parameters
                // through this page's ISupportParameterAddingDynamicly implementation.
                var dynamicListener = _isPure ? null : this;
                ConfigurationParameterViewModel vm = ConfigurationParameterFactory.CreateParameter(value, true, dataSource, dynamicListener);
                if (IsIP(configuration))
                {
                    _ip = vm;
                }

                if (IsEnableAcquisitionParameter(configuration))
                {
                    _enableDataAcquisitionip = vm;
                }

                vm.UpdateValueEvent += OnUpdateConfigurationValue;
                // Removing the entry is what keeps the constructor's leftover loop from creating a
                // second row for a parameter already handled.
                configurationMap.Remove(configuration);

                if (vm.Parameter.Equals(new CustomConfiguration(CustomConfigurationEnum.Username, FENROBEXType.STRING)))
                {
                    // Parameters.Count is taken before the caller adds this row, so it is the
                    // index the Username row is about to occupy.
                    _gatewayLocation = Parameters.Count;
                }

                if (_configurationMap.TryGetValue(vm.Parameter, out ConfigurationParameterViewModel oldvm))
                {
                    var index = Parameters.IndexOf(oldvm);
                    if (index >= 0)
                    {
                        Parameters.RemoveAt(index);
                        Parameters.Insert(index, vm);
                        _configurationsDataSource.UpdateConfigurationProperty("DataAcquisitionAndProcessing", vm.Value, vm.Parameter);
                    }
                }
                else
                {
                    _configurationMap[vm.Parameter] = vm;
                }

                return vm;
            }
            return null;
        }

        private bool IsEnableAcquisitionParameter(ConfigurationParameterBase configuration)
        {
            var sconf = configuration as StandardConfiguration;
            if (sconf != null && sconf.ParameterEnum == StandardConfigurationEnum.DataAcquisitionAndProcessingEnable)
            {
                return true;
            }

            return false;
        }

        private bool IsIP(ConfigurationParameterBase configuration)
        {
            var sconf = configuration as StandardConfiguration;
            if (sconf != null && sconf.ParameterEnum == StandardConfigurationEnum.STD_DEVICE_IP)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a parameter-keyed map of the group's properties. If the same parameter appears
        /// twice, the later item wins.
        /// </summary>
        private static Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> InitConfigurationMap(string groupName, IConfigurationDataSource dataSource)
        {
            var configuration = dataSource.GetConfigurationPropertiesByGroup(groupName);
            var configurationMap = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
            foreach (var item in configuration)
            {
                configurationMap[item.ConfigurationParameter] = item;
            }

            return configurationMap;
        }

        /// <summary>
        /// A row that reports itself invalid is only marked invalid in the data source and its
        /// value is not written. A valid row is unmarked and its value stored under this page's
        /// group. Senders that are not parameter view models are ignored, and exceptions are
        /// logged.
        /// </summary>
        private void OnUpdateConfigurationValue(object sender, ConfigurationUpdateArgs e)
        {
            try
            {
                var vm = sender as ConfigurationParameterViewModel;
                if (vm != null)
                {
                    if (vm.IsInvalid)
                    {
                        _configurationsDataSource.AddInvalidParameter(vm.Parameter);
                    }
                    else
                    {
                        _configurationsDataSource.RemoveInvalidParameter(vm.Parameter);
                        _configurationsDataSource.UpdateConfigurationProperty(this._group, e.Value, e.Parameter);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        #region Properties

        public bool CanNavigate { get; set; }

        public string Group
        {
            get { return _group; }
        }

        public bool IsEditable { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Always false, so the wizard does not require a save before leaving this page.
        /// </summary>
        public bool ShouldBeSavedBeforeSwitching
        {
            get { return false; }
        }

        #region Methods

        /// <summary>
        /// No-op; the data source is fixed by the constructor.
        /// </summary>
        public void AssignDataSource(string group, IConfigurationDataSource componentConfigurationDataSource)
        {
        }

        public void CleanUp()
        {
        }

        public void NotifyDoubleClick(object viewModel)
        {
        }

        public WizardPageLocation PageLocation
        {
            get { return _pLocation; }
            set
            {
                _pLocation = value; RaisePropertyChanged(nameof(PageLocation));
            }
        }

        public PageStepType PageType
        {
            get { return _pageStep; }
            set
            {
                _pageStep = value; RaisePropertyChanged(nameof(PageType));
            }
        }

        /// <summary>
        /// Fails on the first parameter that reports itself invalid. Otherwise the result depends
        /// on the data-acquisition IP check.
        /// </summary>
        public bool IsValid()
        {
            foreach (var item in Parameters)
            {
                if (item.IsInvalid)
                {
                    return false;
                }
            }

            if (DataAcqusitionSettingsAreValid())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes whenever the IP or enable row is missing, the enable value is absent or not
        /// boolean, or acquisition is disabled; in the disabled case the IP error is also cleared.
        /// With acquisition enabled, an empty IP fails unless the fetch method is NoDefined. A
        /// non-empty IP must parse as a relative or absolute URI.
        /// </summary>
        private bool DataAcqusitionSettingsAreValid()
        {
            if (_enableDataAcquisitionip == null)
            {
                return true;
            }

            if (_ip == null)
            {
                return true;
            }

            if (_enableDataAcquisitionip.Value == null)
            {
                return true;
            }

            var enableValue = _enableDataAcquisitionip.Value as FENROBEXValue<bool>;
            if (enableValue == null)
            {
                return true;
            }

            if (!enableValue.Value)
            {
                if (_ip != null)
                {
                    _ip.IsInErrorState = false;
                }
                return true;
            }

            // Enabled to continue, now check if ip field is valid.
            var ipValue = _ip.Value as FENROBEXValue<string>;
            // Both null and empty strings get the same error and tooltip. The two checks differ
            // only in whether a value object exists.
            if (ipValue == null && !InBrowseFetch())
            {
                _ip.IsInErrorState = true;
                _ip.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_AddComponent_PleaseEnterIP", "Please , enter IP or URL");
                return false;
            }

            if (string.IsNullOrEmpty(ipValue?.Value) && !InBrowseFetch())
            {
                _ip.IsInErrorState = true;
                _ip.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_AddComponent_PleaseEnterIP", "Please , enter IP or URL");
                return false;
            }

            // Reached with an empty IP only when the fetch method is NoDefined, which accepts the
            // empty value and clears any earlier error.
            if (ipValue == null || string.IsNullOrEmpty(ipValue.Value))
            {
                _ip.IsInErrorState = false;
                _ip.ErrorToolTip = string.Empty;
                return true;
            }

            // UriKind.RelativeOrAbsolute also accepts relative references, so a bare host name
            // passes this check.
            if (!Uri.TryCreate(ipValue.Value, UriKind.RelativeOrAbsolute, out _))
            {
                _ip.IsInErrorState = true;
                _ip.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("System_AddComponent_InvalidIP", "Invalid URL");
                return false;
            }

            _ip.IsInErrorState = false;
            _ip.ErrorToolTip = string.Empty;
            return true;
        }

        /// <summary>
        /// True only when the main fetch dropdown currently holds NoDefined. A missing dropdown or
        /// a non-string value gives false.
        /// </summary>
        private bool InBrowseFetch()
        {
            if (_fetchMethodVM == null)
            {
                return false;
            }

            var value = _fetchMethodVM.Value as FENROBEXValue<string>;

            if (value == null)
            {
                return false;
            }

            return value.Value == FetchTypeEnum.NoDefined.ToString();
        }

        public bool IsNameWasExctactedFromDeviceList { get; set; }

        public void Reload()
        {
        }

        public void SaveData()
        {
        }

        #endregion Methods

        #endregion Properties

        #region ISupportParameterAddingDynamicly Implemetation

        /// <summary>
        /// Inserts new gateway parameters right after the gateway row, in input order, and returns
        /// the view models it created. Parameters that already have a row in _configurationMap are
        /// skipped. Each inserted row is saved at once and then tracked for edits. For example,
        /// with the gateway row at 4 and no prior additions, two parameters land at 5 and 6 and the
        /// range becomes 2. Exceptions are logged and the parameters added so far are returned.
        /// </summary>
        public IEnumerable<ConfigurationParameterViewModel> AddParameters(ConfigurationParameterViewModel anchor, IEnumerable<IClientConfigurationParameterAndValue> parameters)
        {
            var result = new List<ConfigurationParameterViewModel>();
            try
            {
                // This can only happen if searching was not performed - user tries to add new command without searching first.
                if (_gatewayLocation < 0)
                {
                    return result;
                }

                GatewayConfigurationParameterViewModel gwParamterViewModel = null;
                // The gateway row's index is looked up again here because rows may have shifted
                // since _gatewayLocation was first recorded.
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (Parameters[i] is GatewayConfigurationParameterViewModel)
                    {
                        _gatewayLocation = i;
                        gwParamterViewModel = Parameters[i] as GatewayConfigurationParameterViewModel;
                        break;
                    }
                }

                foreach (var p in parameters)
                {
                    var vm = ConfigurationParameterFactory.CreateParameter(p, gwParamterViewModel.ShouldChangedBeIgnored, _configurationsDataSource);
                    if (!_configurationMap.TryGetValue(vm.Parameter, out ConfigurationParameterViewModel oldVM))
                    {
                        _configurationsDataSource.UpdateConfigurationProperty("DataAcquisitionAndProcessing", vm.Value, vm.Parameter);
                        result.Add(vm);
                        vm.IsEditable = IsEditable;
                        vm.UpdateValueEvent += OnUpdateConfigurationValue;
                        _gatewayParameterRange++;
                        Parameters.Insert(_gatewayLocation + _gatewayParameterRange, vm);
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException(false);
            }

            return result;
        }

        /// <summary>
        /// Removes every gateway parameter inserted by AddParameters; the anchor argument is not
        /// used.
        /// </summary>
        public void ClearDynamiclyAddedParametersParameter(ConfigurationParameterViewModel anchor)
        {
            ClearLastGateWayConfiguration();
        }

        /// <summary>
        /// Walks the block after the gateway row. Each removal decrements both i and the range, so
        /// the next row, which shifts into position i, is examined with a window shrunk by one.
        /// With location 4 and range 2, rows at 5 and then the shifted one at 5 again are removed
        /// and the range ends at 0. Each removed row is unsubscribed and its pending update dropped
        /// from the data source.
        /// </summary>
        private void ClearLastGateWayConfiguration()
        {
            if (_gatewayLocation < 0)
            {
                return;
            }

            if (_gatewayParameterRange <= 0)
            {
                return;
            }

            for (var i = 0; i < Parameters.Count; i++)
            {
                if (i > _gatewayLocation && i <= (_gatewayLocation + _gatewayParameterRange))
                {
                    var vm = Parameters[i] as ConfigurationParameterViewModel;
                    if (vm != null)
                    {
                        vm.UpdateValueEvent -= OnUpdateConfigurationValue;
                        Parameters.RemoveAt(i);
                        _configurationsDataSource.RemoveUpdatedConfigurations(vm.Parameter);
                        i--;
                        _gatewayParameterRange--;
                    }
                }
            }
        }

        /// <summary>
        /// Ordered rows shown on the page. The gateway bookkeeping and the swap in
        /// AddSimpleConfiguration depend on these positions.
        /// </summary>
        public ObservableCollection<IConfigurationElement> Parameters { get; private set; }

        /// <summary>
        /// False when there is no IP row, no value, a string-typed NoValue, or an empty string. Any
        /// other value counts as defined.
        /// </summary>
        internal bool IsIPDefined()
        {
            if (_ip == null)
            {
                return false;
            }

            if (_ip.Value == null)
            {
                return false;
            }

            if (_ip.Value.Equals(new NoValue(FENROBEXType.STRING)) ||
            _ip.Value.Equals(new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING)))
            {
                return false;
            }

            return true;
        }

        #endregion ISupportParameterAddingDynamicly Implemetation

        /// <summary>
        /// Returns the current value of the view model recorded for this parameter in
        /// _configurationMap, or null if none is recorded. Rows inserted by AddParameters are never
        /// recorded there.
        /// </summary>
        internal BaseValue GetValue(ConfigurationParameterBase bs)
        {
            if (!_configurationMap.TryGetValue(bs, out ConfigurationParameterViewModel vm))
            {
                return null;
            }

            return vm.Value;
        }
    }
}
