/*
 * Builds the "AdvancedSettings" group of data-acquisition settings from a parameter map, turning
 * each known parameter into an element of AdvancedConfigurations and removing every consumed key
 * from the caller's dictionary. The constructor calls AddPair, AddSimpleConfiguration and
 * AddG5PureTestUpgradeConfiguration in a fixed order, so the collection follows that order.
 * Element changes go to the parent group's handler and, through Vm_UpdateValueEvent, into the
 * upgrade test's value set once that test exists. Choosing a G5 Pure transfer type runs
 * OnChangeFTPConectionType, which may switch the firmware file source between the FTP and SFTP
 * default paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DataFetcherAdvancedView : BaseNamedViewModel, IConfigurationElement
    {
        /// <summary>
        /// Parent group that receives the data-fetch and upgrade test models and is subscribed to
        /// every created element's UpdateValueEvent; it must be non-null before any element is
        /// built.
        /// </summary>
        private string _group;
        private DataAcquisitionConfigurationGroup _parent ;
        /// <summary>
        /// Set only when the G5 Pure transfer-type element is created in the DataEditor
        /// application; until then Vm_UpdateValueEvent mirrors nothing.
        /// </summary>
        private G5PureFetchDataMethodViewModel _testUpgradeMethod;
        private ConfigurationParameterAndValue _type;
        /// <summary>
        /// Default remote firmware paths; SetDataFetchPath replaces one with the other only when
        /// the current source still equals the opposite default, so custom paths are kept.
        /// </summary>
        private const string DEFAULT_FTP_PATH = "/PQZ/";
        private const string DEFAULT_SFTP_PATH = "/mnt/PQZ/";
        /// <summary>
        /// Firmware file source element, kept so a transfer-type change can rewrite its path; null
        /// when that parameter is absent or only removed from the map.
        /// </summary>
        private ConfigurationParameterViewModel _fileSource;
        /// <summary>
        /// configurationMap is mutated: each parameter this view consumes is removed from it,
        /// whether or not an element is shown for it.
        /// </summary>
        public DataFetcherAdvancedView(ServerCompositeKey server, string group, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, DataAcquisitionConfigurationGroup parent, IEnumerable<IClientConfigurationParameterAndValue> configurations, ConfigurationParameterAndValue type, bool isInvestigation, bool shouldChangesBeIgnored = false, bool isEditable = true, bool isG5Pure = false)
            : base("AdvancedSettings")
        {
            _group = group;
            _parent = parent;
            AdvancedConfigurations = new ObservableCollection<IConfigurationElement>();
            IsEditable = isEditable;
            _type = type;
            
            // Any exception is logged and swallowed, so a failure leaves the object with the
            // elements added so far and the map only partly pruned.
            try
            {
                // In the Investigation application these parameters are taken out of the map
                // without creating elements.
                var onlyRemoveFromMap = FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Investigation;
                AddPair(StandardConfigurationEnum.VerbosityLogEnableReadings, StandardConfigurationEnum.VerbosityLogFilePathReadings, configurationMap, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddPair(StandardConfigurationEnum.LogMailsEnableReadings, StandardConfigurationEnum.LogMailsFilePathReadings, configurationMap, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddPair(StandardConfigurationEnum.VerbosityLogEnableDiagnostics, StandardConfigurationEnum.VerbosityLogFilePathDiagnostics, configurationMap, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddPair(StandardConfigurationEnum.LogMailsEnableDiagnostics, StandardConfigurationEnum.LogMailsFilePathDiagnostics, configurationMap, shouldChangesBeIgnored, onlyRemoveFromMap);

                // The data-lifetime pair always gets an element, even in the Investigation
                // application.
                AddPair(StandardConfigurationEnum.DataLifetimeEnableLogs, StandardConfigurationEnum.DataLifetimeLogs, configurationMap, shouldChangesBeIgnored, false);

                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.StatusFeedbackEnabled, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.StatusFeedbackQueueSizeLimit, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.G5VirtualMemoryParameter1, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.G5VirtualMemoryParameter2, shouldChangesBeIgnored, onlyRemoveFromMap);
                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.G5VirtualMemoryParameter3, shouldChangesBeIgnored, onlyRemoveFromMap);

                if (type != null)
                {
                    if (type.ConfigurationValue != null)
                    {
                        if (type.ConfigurationValue is FENROBEXValue<string>)
                        {
                            // A data-fetch connection test is offered only when the component unit
                            // type string equals CTU or G5CTU; the parent keeps a reference to it.
                            if ((type.ConfigurationValue as FENROBEXValue<string>).Value == ComponentUnitTypeEnum.CTU.ToString() ||
                                (type.ConfigurationValue as FENROBEXValue<string>).Value == ComponentUnitTypeEnum.G5CTU.ToString())
                            {
                                TestFetchViewModel testMethod = new TestFetchViewModel(type, server, configurations, Enums.TestConnectionType.DataFetch);
                                _parent.DataFetchTest = testMethod;
                                AdvancedConfigurations.Add(testMethod);
                            }
                        }
                    }
                }

                // AddSimpleConfiguration returns null when the key is missing or only removed, so
                // every use below is null-checked.
                ConfigurationParameterViewModel backupFolderEnableConfig = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.BackuEnable, shouldChangesBeIgnored, onlyRemoveFromMap);
                
                if (backupFolderEnableConfig != null)
                {
                    // Only a missing value (null or NoValue) is defaulted; an existing true or
                    // false is left as is.
                    if (backupFolderEnableConfig.Value == null || backupFolderEnableConfig.Value is NoValue)
                    {
                        //By default need to be false
                        backupFolderEnableConfig.SetValue(new FENROBEXValue<bool>(false, FENROBEXType.BOOL), false);
                    }
                }

                AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.EnableProfilingData, shouldChangesBeIgnored, onlyRemoveFromMap);

                ConfigurationParameterViewModel useBackupDirectory = null;
                IClientConfigurationParameterAndValue confBackup;
                ConfigurationParameterBase backupFolder = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BackupFolder);

                // The backup folder gets a dedicated element only in the DataEditor application;
                // in every other case the key is still removed from the map.
                if (configurationMap.TryGetValue(backupFolder, out confBackup))
                {
                    if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.DataEditor)
                    {
                        useBackupDirectory = new BackupFolderConfigurationParameterViewModel(server, confBackup, shouldChangesBeIgnored, false);
                        useBackupDirectory.AllowNullValues = false;
                        useBackupDirectory.SupportInputValidation = true;
                        useBackupDirectory.IsEditable = IsEditable;
                        AdvancedConfigurations.Add(useBackupDirectory);
                        useBackupDirectory.UpdateValueEvent += _parent.OnUpdateConfigurationValue;
                    }
                    configurationMap.Remove(backupFolder);
                }

                ConfigurationParameterViewModel useBackupDirectorySize = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.BackupFolderMaxSize, shouldChangesBeIgnored, onlyRemoveFromMap);

                // The folder and size elements are shown or hidden by the enable flag, both now
                // and on each later change; ShowHideBackupConfiguration acts only if both exist.
                if (backupFolderEnableConfig != null)
                {
                    if (useBackupDirectory != null)
                    {
                        useBackupDirectory.AllowNullValues = false;
                    }
                    if (useBackupDirectorySize != null)
                    {
                        useBackupDirectorySize.AllowNullValues = false;
                    }

                    backupFolderEnableConfig.UpdateValueEvent += (sender, e) =>
                    {
                        // A non-boolean value yields null, which hides both backup elements.
                        FENROBEXValue<bool> boolVal = e.Value as FENROBEXValue<bool>;
                        ShowHideBackupConfiguration(useBackupDirectory, useBackupDirectorySize, boolVal);
                    };
                    
                    ShowHideBackupConfiguration(useBackupDirectory, useBackupDirectorySize, backupFolderEnableConfig.Value as FENROBEXValue<bool>);
                }

                // Firmware settings are handled only when the map holds the transfer-type key and
                // the view is not for an investigation; otherwise the else branch drops those
                // keys.
                if (configurationMap.ContainsKey(new StandardConfiguration(StandardConfigurationEnum.FirmwareFTPOrSFTPType,FENROBEXType.STRING)) && !isInvestigation)
                {
                    if (!onlyRemoveFromMap)
                    {
                        AdvancedConfigurations.Add(new ConfigurationHeaderViewModel("Firmware upgrade and Configuration update"));
                    }
                    // For G5 Pure devices the transfer-type element is added first and limited to
                    // three choices: Disabled, FTP and SFTP.
                    if (isG5Pure)
                    {

                        List<BaseValue> values = new List<BaseValue>();
                        values.Add(new FENROBEXValue<string>(FetchTypeEnum.Disabled.ToString(), FENROBEXType.STRING));
                        values.Add(new FENROBEXValue<string>(FetchTypeEnum.FTP.ToString(), FENROBEXType.STRING));
                        values.Add(new FENROBEXValue<string>(FetchTypeEnum.SFTP.ToString(), FENROBEXType.STRING));
                        AddG5PureTestUpgradeConfiguration(configurationMap, StandardConfigurationEnum.G5PureFirmwareFTPOrSFTPType, shouldChangesBeIgnored, configurations, server, values);
                    }
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwareFTPOrSFTPType, shouldChangesBeIgnored, onlyRemoveFromMap);

                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwareFTPSAddress, shouldChangesBeIgnored, onlyRemoveFromMap);

                    // The returned element is kept so OnChangeFTPConectionType can later rewrite
                    // its path.
                    var fileSourceVM = AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwareFileSource, shouldChangesBeIgnored, onlyRemoveFromMap);
                    if (!onlyRemoveFromMap)
                        _fileSource = fileSourceVM;

                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwareFileName, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwareUsername, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.FirmwarePassword, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.G5PLMCOMM, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.G5PS2COMM, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.PreAcquisition, shouldChangesBeIgnored, onlyRemoveFromMap);
                    AddSimpleConfiguration(configurationMap, StandardConfigurationEnum.PostAcquisition, shouldChangesBeIgnored, onlyRemoveFromMap);
                }
                else
                {
                    //Remove All G5 Configurations from map, so I'll not send to DPU as unknown configuration
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwareFTPOrSFTPType));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwareFTPSAddress));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwareFileSource));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwareFileName));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwareUsername));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirmwarePassword));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.G5PLMCOMM));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.G5PS2COMM));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PreAcquisition));
                    configurationMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PostAcquisition));
                }

            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Sets the visibility of the backup folder and size elements from the enable value; a null
        /// value hides them, and nothing changes if either element is null.
        /// </summary>
        private static void ShowHideBackupConfiguration(ConfigurationParameterViewModel useBackupDirectory, ConfigurationParameterViewModel useBackupDirectorySize, FENROBEXValue<bool> val)
        {
            if (useBackupDirectory != null && useBackupDirectorySize != null)
            {
                if (val == null)
                {
                    useBackupDirectory.IsVisible = false;
                    useBackupDirectorySize.IsVisible = false;
                    return;
                }
                bool isEnbled = val.Value;
                useBackupDirectory.IsVisible = isEnbled;
                useBackupDirectorySize.IsVisible = isEnbled;
            }
        }
        private bool IsEditable { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Builds one element from an enable flag and its value parameter. Both keys must be in the
        /// map; if only one is present, nothing is added and neither key is removed.
        /// </summary>
        private void AddPair(StandardConfigurationEnum enable, StandardConfigurationEnum value, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, bool shouldChangesBeIgnored, bool onlyRemoveFromMap)
        {
            var enabledParam = StandardConfigurationMapping.Instance.GetParameterBase(enable);
            var valueparam = StandardConfigurationMapping.Instance.GetParameterBase(value);
            IClientConfigurationParameterAndValue enableConf, valueConf;
            if (configurationMap.TryGetValue(enabledParam, out enableConf) && configurationMap.TryGetValue(valueparam, out valueConf))
            {
                if (!onlyRemoveFromMap)
                {
                    // The value half must be non-null and is input-validated, while both halves
                    // report changes to the parent group.
                    PairedEnabledConfigurationViewModel vm = new PairedEnabledConfigurationViewModel(enableConf, valueConf, null, shouldChangesBeIgnored, IsEditable);
                    vm.EnableConfiguration.UpdateValueEvent += _parent.OnUpdateConfigurationValue;
                    vm.Configuration.UpdateValueEvent += _parent.OnUpdateConfigurationValue;

                    vm.Configuration.AllowNullValues = false;
                    vm.Configuration.SupportInputValidation = true;

                    AdvancedConfigurations.Add(vm);
                }
                configurationMap.Remove(enabledParam);
                configurationMap.Remove(valueparam);

            }
        }


        /// <summary>
        /// Creates an element for one parameter and removes its key. Returns null when the key is
        /// absent or onlyRemoveFromMap is true. Each element reports to the parent and to
        /// Vm_UpdateValueEvent, so its edits reach the upgrade test once that exists.
        /// </summary>
        private ConfigurationParameterViewModel AddSimpleConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, bool shouldChangesBeIgnored, bool onlyRemoveFromMap)
        {
            var confbase = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            IClientConfigurationParameterAndValue configvalue;
            if (configurationMap.TryGetValue(confbase, out configvalue))
            {
                ConfigurationParameterViewModel vm = null;
                if (!onlyRemoveFromMap)
                {
                    vm = ConfigurationParameterFactory.CreateParameter(configvalue, shouldChangesBeIgnored);
                    vm.IsEditable = IsEditable;
                    AdvancedConfigurations.Add(vm);
                    vm.UpdateValueEvent += _parent.OnUpdateConfigurationValue;
                    vm.UpdateValueEvent += Vm_UpdateValueEvent;
                }
                configurationMap.Remove(confbase);
                return vm;
            }
            return null;
        }

        /// <summary>
        /// Builds the G5 Pure transfer-type element with an attached upgrade connection test, only
        /// in the DataEditor application. Otherwise the key is removed and null is returned.
        /// </summary>
        private ConfigurationParameterViewModel AddG5PureTestUpgradeConfiguration(Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationMap, StandardConfigurationEnum configuration, bool shouldChangesBeIgnored, IEnumerable<IClientConfigurationParameterAndValue> configurations, ServerCompositeKey key, List<BaseValue> values)
        {
            var confbase = StandardConfigurationMapping.Instance.GetParameterBase(configuration);
            IClientConfigurationParameterAndValue configvalue;
            if (configurationMap.TryGetValue(confbase, out configvalue))
            {
                G5PureFetchDataMethodViewModel vm = null;
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.DataEditor)
                {
                    // Replaces the parameter's allowed values with the given list, creating the
                    // details object if needed.
                    if (values != null)
                    {
                        if (configvalue.ConfigurationParameter.Details == null)
                        {
                            configvalue.ConfigurationParameter.Details = new ConfigurationParameterDetails();
                        }
                        configvalue.ConfigurationParameter.Details.Values = values;
                    }
                    vm = new G5PureFetchDataMethodViewModel(configvalue);
                    _testUpgradeMethod = vm;
                    vm.IsEditable = IsEditable;
                    AdvancedConfigurations.Add(vm);
                    // The test works on a copy of all configurations without the PLM type entry;
                    // if no such entry exists, Remove finds nothing and the copy is unchanged.
                    var param = new List<IClientConfigurationParameterAndValue>(configurations);
                    var plmconfig = param.Find(p => p.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PLMType)));
                    param.Remove(plmconfig);

                    vm.TestVM = new TestFetchViewModel(this._type, key, param, Enums.TestConnectionType.Upgrade);

                    // The parent keeps the upgrade test so it can run it.
                    _parent.UpgradeTestMehtod = vm.TestVM;

                    vm.UpdateValueEvent += _parent.OnUpdateConfigurationValue;
                    vm.UpdateValueEvent += Vm_UpdateValueEvent;
                    // Handler order matters: the parent is notified first, then the value is
                    // mirrored into the test, then the file source path may change.
                    vm.UpdateValueEvent += OnChangeFTPConectionType;
                }
                configurationMap.Remove(confbase);
                return vm;
            }
            return null;
        }

        /// <summary>
        /// Reacts to a new transfer type. Only a string naming a FetchTypeEnum member, from
        /// Disabled to SFTP in enum order, is handled; SFTP selects the SFTP default path, and
        /// every other handled type selects the FTP one.
        /// </summary>
        private void OnChangeFTPConectionType(object sender, ConfigurationUpdateArgs e)
        {
            try
            {
                FENROBEXValue<string> fetchTypeString = e.Value as FENROBEXValue<string>;
                FetchTypeEnum currentFetchType;
                if (fetchTypeString != null && Enum.TryParse(fetchTypeString.Value, out currentFetchType))
                {
                    // Enum.TryParse also accepts numeric strings outside the defined members, so
                    // this range check filters them out.
                    if (currentFetchType >= FetchTypeEnum.Disabled && currentFetchType <= FetchTypeEnum.SFTP)
                    {
                        string defaultPath = currentFetchType == FetchTypeEnum.SFTP ? DEFAULT_SFTP_PATH : DEFAULT_FTP_PATH;
                        SetDataFetchPath(defaultPath, currentFetchType);
                    }
                }
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// Changes the file source only if it still holds the other protocol's default or has no
        /// string value. Example: with source "/PQZ/" and SFTP selected, the source becomes
        /// "/mnt/PQZ/"; a custom path such as "/data/" is left alone.
        /// </summary>
        private void SetDataFetchPath(string defaultPath, FetchTypeEnum currentFetchType)
        {
            try
            {
                bool isSecureFileTransferProtocol = currentFetchType == FetchTypeEnum.SFTP;
                if (_fileSource != null)
                {
                    if (_fileSource.Value is FENROBEXValue<string>)
                    {
                        FENROBEXValue<string> source  = _fileSource.Value as FENROBEXValue<string>;
                        bool matchByType = false;
                        if (isSecureFileTransferProtocol)
                        {
                            matchByType = source.Value == DEFAULT_FTP_PATH;
                        }
                        else
                        {
                            matchByType = source.Value == DEFAULT_SFTP_PATH;
                        }
                        if (matchByType)
                        {
                            // Passing true in both SetValue calls below treats this as a real
                            // change, unlike the backup default in the constructor, which passes
                            // false.
                            _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                        }
                    }
                    else
                    {
                         // No string value yet, so the default for the selected type is always
                         // written.
                         _fileSource.SetValue(new FENROBEXValue<string>(defaultPath, FENROBEXType.STRING), true);
                    }

                }
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Mirrors an edited value into the upgrade test's Values, keyed by parameter, so the test
        /// runs with the unsaved edits; a later edit to the same parameter overwrites the earlier
        /// one.
        /// </summary>
        private void Vm_UpdateValueEvent(object sender, ConfigurationUpdateArgs e)
        {
            if (_testUpgradeMethod != null)
            {
                if (_testUpgradeMethod.TestVM != null)
                {
                    _testUpgradeMethod.TestVM.Values[e.Parameter] = e.Value;
                }
            }
        }


        public ObservableCollection<IConfigurationElement> AdvancedConfigurations { get; set; }


        /// <summary>
        /// True when no element was added, for example in the Investigation application when no
        /// test or data-lifetime pair applies.
        /// </summary>
        public bool IsEmpty
        {
            get { return AdvancedConfigurations.Count == 0; }
        }

        public bool IsInvalid { get; set; }
    }
}
