/*
 * Backs the advanced configuration panel of one unit and serves two purposes. It tracks user edits
 * to channel, network and feeder parameters and returns them as containers. For G5Pure and I5Pure
 * units it also reads and edits the device clock source and SNTP servers. The constructor resolves
 * the first component of the parent's configuration and fills the clock-source list. When the
 * server version and MAC address allow, it starts an async chain: StartRefreshTimeConfigurations
 * checks the device MAC, then StartRefreshTimeConfiguration polls time settings on a background
 * task until the shared token source is cancelled, writing results back through the parent's
 * dispatcher. Edits are compared against _old* baselines, which ApplyNewValues resets, and module
 * events cancel or restart polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Windows;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Client.Infrastructers.ViewModels.Preset;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using System.Threading;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.Enums.System;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using TelroLor;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class AdvancedComponentConfiguration : AdvancedConfigurationViewModuleBase, IDataErrorInfo
    {
        #region Constants

        /// <summary>
        /// Accepts four dot-separated decimal numbers, each 0 to 255 with no leading zero, so a
        /// part such as 256 or 07 makes the whole string fail.
        /// </summary>
        public const string MatchIPPattern = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
        /// <summary>
        /// Pause in milliseconds between two successful time-status polls, so a healthy device is
        /// queried roughly every two seconds plus the request time.
        /// </summary>
        public const int REFRESH_DELAY = 2000;
        /// <summary>
        /// Back-off in milliseconds (one minute) used after a failed status poll, an exception in
        /// the poll loop, or a failed MAC check before polling starts.
        /// </summary>
        public const int REFRESH_DELAY_AFTER_ERROR = 60000;
        /// <summary>
        /// Wait in milliseconds (twenty seconds) between the up to three attempts to read the SNTP
        /// and sync-source values when polling first starts.
        /// </summary>
        public const int CONNECTION_ERROR_DELAY = 20000;

        #endregion

        #region Fields

        /// <summary>
        /// Holds the same container instance that was passed to the constructor. Valid edits from
        /// pchVM_UpdateValueEvent and the values gathered by GetFullUpdatedConfiguration are
        /// written into it.
        /// </summary>
        private ConfigurationParameterAndValueContainer _presetConfigurations;  // Our configurations
        private ConfigurationParameterAndValueContainer _oldConfigurations;     // preset configurations before changing
        /// <summary>
        /// Filled by FireVirtualChanneChange when a channel reports ItemVisualState.None.
        /// GetFullUpdatedConfiguration later turns each entry into delete entries.
        /// </summary>
        private List<VirtualChannel> _deletedChannels;                          // all virtual channels which are deleted by user.
        /// <summary>
        /// Set by every parameter edit and channel change and cleared only by ApplyNewValues. While
        /// false, GetUnitUpdatedValues and GetFullUpdatedConfiguration return empty containers.
        /// </summary>
        public bool _isChanged;                                                  // information if something is changed by user
        /// <summary>
        /// A set, so a parameter reported invalid several times counts once. It is removed again as
        /// soon as a valid value arrives, and IsInvalid and GetInvalidMessage read its count.
        /// </summary>
        private HashSet<ConfigurationParameterBase> _invalidParameters;
        /// <summary>
        /// Five base sources from InitClockSource, plus four G5 entries appended only for G5Pure
        /// and G5Rack units.
        /// </summary>
        private List<UnitConfigurationClockSourceEnum> _clockSources;
        /// <summary>
        /// The _old value is the baseline that the current selection is compared with. It is set
        /// when the device value is first read, after a successful sync with the OS, and in
        /// ApplyNewValues.
        /// </summary>
        private UnitConfigurationClockSourceEnum _selectedSource, _oldselectedSource;
        private UnitConfigurationsGroupViewModel _parent;
        private bool _unitType;
        private string _oldclockSource;
        /// <summary>
        /// Current and baseline main SNTP address. A difference counts as a change only while the
        /// selected source shows the main field.
        /// </summary>
        private string _mainSNTP, _oldmainSNTP;
        private string _alternateSNTP, _oldalternateSNTP;
        /// <summary>
        /// Last device time read by the status poll. It is only assigned in
        /// UpdateTimeConfigurations.
        /// </summary>
        PQZDateTime _deviceTime;
        /// <summary>
        /// Server version below which the constructor does not start time polling and clears
        /// IsG5PureUnit.
        /// </summary>
        private readonly Version MINIMUM_SEVRER_VERSION_FOR_TIME_CONFIGURATION = new Version(1, 0, 4, 7);

        /// <summary>
        /// Taken from the parent, so the background poll loop can run UpdateTimeConfigurations on
        /// the parent's dispatcher thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// target component
        /// </summary>
        private Data.Component _cmp;
        /// <summary>
        /// Display text for the signal, without the translated prefix that the SignalStrength
        /// getter adds.
        /// </summary>
        private string _signalStrength;
        private UnitConfigurationClockSignalStrengthEnum _signalStatus;
        protected WizardVisualState _wizardVisualState;

        /// <summary>
        /// Shows connections visual state for time caqonfiguration
        /// </summary>
        protected WizardVisualState _visualStateForTimeConfiguration;

        /// <summary>
        /// Represents notification message to user.
        /// </summary>
        protected string _notificationMessage;

        /// <summary>
        /// Represents data is not avaliable
        /// </summary>
        private bool _dataNotAvailable;

        /// <summary>
        /// Sync mode last reported by the device. It is updated by the poll without touching
        /// SelectedSource, so the user's pending choice is kept.
        /// </summary>
        private UnitConfigurationClockSourceEnum _deviceSyncMode;

        /// <summary>
        /// Only the edits meant for the device. pchVM_UpdateValueEvent leaves out invalid values,
        /// flagged updates, HasPUSynchLabel, channel descriptions and the zero-DC flag. Clear
        /// empties it.
        /// </summary>
        private ConfigurationParameterAndValueContainer _changedConfigurations;
        /// <summary>
        /// Initialised from the preset in the constructor, or false if the preset has no value or
        /// the component is not found.
        /// </summary>
        private bool _zeroDCEnabled;
        private bool _isEditable;
        /// <summary>
        /// True only when the server version is at least
        /// MINIMUM_SEVRER_VERSION_FOR_TIME_CONFIGURATION. It is computed only for G5Pure and I5Pure
        /// units.
        /// </summary>
        private bool _minServerVersion;
        #endregion

        public bool IsEditable
        {
            get
            { return _isEditable; }
            set { _isEditable = value;  RaisePropertyChanged("IsEditable"); }
        }

        /// <summary>
        /// Refres cancel token source
        /// </summary>
        public CancellationTokenSource _refreshCancelTokenSource;
        /// <summary>
        /// Time configuration returned by the parent's server request in
        /// StartRefreshTimeConfigurations. It is stored only when that response is not null.
        /// </summary>
        private ConfigurationParameterAndValueContainer _clockSource;
        /// <summary>
        /// Remembered by StartRefreshTimeConfigurations so StartRefresh can restart polling with
        /// the same unit type after a module switch.
        /// </summary>
        private ComponentUnitTypeEnum _compType;
        private bool _connectionError;
        private string _connectionStatus;

        /// <summary>
        /// Requires a non-null parent whose Configuration is a ComponentDataSourceConfiguration
        /// with at least one component. Otherwise the dispatcher read, the cast or First() fails
        /// before any other work.
        /// </summary>
        public AdvancedComponentConfiguration(UnitConfigurationsGroupViewModel parent, ConfigurationParameterAndValueContainer presetConfigurations, bool isEditable, bool showAdvanceButton)
            :base(presetConfigurations, isEditable, showAdvanceButton)
        {
            // Read before the null check on _parent below, so parent must already be non-null
            // here.
            this._dispatcher = parent.Dispatcher;
            this._wizardVisualState = WizardVisualState.Connected;
            ConnectionStatus = "";
            this._parent = parent;
            this._invalidParameters = new HashSet<ConfigurationParameterBase>();
            this._deletedChannels = new List<VirtualChannel>();
            this._presetConfigurations = presetConfigurations;
            this._oldConfigurations = new ConfigurationParameterAndValueContainer(presetConfigurations);
            // The base list must exist before AddG5ClockSourcesIfNeeded appends to it further
            // down.
            InitClockSource();
            IsG5PureUnit = false;
            // Time data counts as unavailable until the poll loop has read both SNTP addresses,
            // which keeps G5PureUnitDataAvailable false until then.
            _dataNotAvailable = true;
            ConnectionError = false;
            SyncWithOSCommand = new RelayCommand(SyncWithOSCommandHandler);
            IsSupportAnalogInputVoltage = false;
            IsEditable = isEditable;

            // Both subscriptions route to handlers that cancel or restart the parent's refresh
            // depending on the module code.
            if (_parent != null)
            {
                _parent.EventAggregator.GetEvent<SwitchModuleEvent>().Subscribe(OnSwitchingModule);
                _parent.EventAggregator.GetEvent<ChangeModuleEvent>().Subscribe(OnChangingModule);
            }
            // Only the first component of the configuration is handled; any others are ignored
            // here.
            var componentId = ((_parent.Configuration as ComponentDataSourceConfiguration).Components.First());
            _changedConfigurations = new ConfigurationParameterAndValueContainer();

            Data.Component cmp;
            Data.Server srv = parent.ConfigurationService.GetServer(parent.Configuration.ServerKey);
            // When the component is missing, none of the unit-specific setup runs.
            // IsSupportAnalogInputVoltage then stays false, so the volt channel types are removed
            // below.
            if (srv.TryGetComponent(componentId, out cmp))
            {
                _cmp = cmp;
                // Must follow the assignment of _cmp, because the method reads the unit type from
                // it.
                AddG5ClockSourcesIfNeeded();
                ComponentUnitTypeEnum unitType;
                if (cmp.TryGetUnitType(out unitType))
                {
                    // Time configuration is only offered for G5Pure and I5Pure, and then only if
                    // the server version and a non-empty MAC address allow it. Otherwise
                    // IsG5PureUnit ends up false.
                    if (unitType == ComponentUnitTypeEnum.G5Pure ||
                        unitType == ComponentUnitTypeEnum.I5Pure)
                    {
                        _minServerVersion = srv.GetVersion() >= MINIMUM_SEVRER_VERSION_FOR_TIME_CONFIGURATION;
                        
                        IsG5PureUnit = true;
                        IsG5 = (unitType == ComponentUnitTypeEnum.G5Pure);
                        if (_minServerVersion)
                        {

                            // A missing or empty MAC address disables time configuration for this
                            // unit and no polling is started.
                            if (_cmp.TryGetConfigurationValue<string>(StandardConfigurationEnum.MACAddress, out string macAddress) &&
                                !string.IsNullOrEmpty(macAddress))
                            {
                                ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_TryToConnect", "Trying to connect to device...");
                                _visualStateForTimeConfiguration = WizardVisualState.Connecting;
                                // Not awaited: the async void method runs its first request and
                                // returns control to the constructor at its first await. It uses
                                // the parent's token source, so cancelling that source stops
                                // polling.
                                StartRefreshTimeConfigurations(parent, unitType, cmp, parent.RefreshCancelTokenSource);
                            }
                            else
                            {
                                IsG5PureUnit = false;
                            }
                        }
                        else
                        {
                            IsG5PureUnit = false;
                        }
                    }
                    // Unit types that support voltage analog channels. For example, G5Rack gets
                    // the G5 clock sources but no time polling, and falls to default here, so its
                    // volt channel types are removed.
                    switch (unitType)
                    {
                        case ComponentUnitTypeEnum.G5Pure:
                        case ComponentUnitTypeEnum.I5Pure:
                        case ComponentUnitTypeEnum.M6:
                        case ComponentUnitTypeEnum.M6F:
                        case ComponentUnitTypeEnum.M7:
                            IsSupportAnalogInputVoltage = true;
                            break;
                        default:
                            break;
                    }
                }

                bool zeroDCEnb = false;
                // Falls back to false when the preset has no zero-DC value.
                if (presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.PhysicalUnitPresetZeroDCEnabled, out zeroDCEnb))
                {
                    _zeroDCEnabled = zeroDCEnb;
                }
                else
                {
                    _zeroDCEnabled = false;
                }
            }
            // Strips volt types from both analog input and output channel lists so they cannot be
            // chosen for units that do not support them.
            if (!IsSupportAnalogInputVoltage)
            {
                RemoveVoltChannelUnits(AnalogInputChannels, ChannelTypeEnum.AIVolt);
                RemoveVoltChannelUnits(AnalogOutputChannels, ChannelTypeEnum.AOVolt);
            }
        }

        /// <summary>
        /// Removes every channel-type entry of the given volt type from each channel; channels
        /// without that type are left as they are.
        /// </summary>
        private void RemoveVoltChannelUnits(ObservableCollection<Preset.AnalogChannelViewModel> analogChannels, ChannelTypeEnum analogVoltType)
        {
            foreach (Preset.AnalogChannelViewModel analogChannel in analogChannels)
            {
                analogChannel.ChannelTypes.RemoveAll(x => x.ChannelType == analogVoltType);
            }
        }

        /// <summary>
        /// Initilizes all clock sources
        /// </summary>
        private void InitClockSource()
        {
            // Creates a new list each call, so calling this again drops any G5 entries added
            // before.
            _clockSources = new List<UnitConfigurationClockSourceEnum>();
            _clockSources.Add(UnitConfigurationClockSourceEnum.NA);
            _clockSources.Add(UnitConfigurationClockSourceEnum.Self);
            _clockSources.Add(UnitConfigurationClockSourceEnum.SNTP1);
            _clockSources.Add(UnitConfigurationClockSourceEnum.SNTP2);
            _clockSources.Add(UnitConfigurationClockSourceEnum.Auto);
        }

        /// <summary>
        /// Add G5 clock sources
        /// </summary>
        private void AddG5ClockSourcesIfNeeded()
        {
            // Does nothing when there is no component or its unit type cannot be read. Each call
            // appends again, so a second call would duplicate the four G5 entries.
            ComponentUnitTypeEnum unitType;
            if (_cmp != null)
            {
                if (_cmp.TryGetUnitType(out unitType))
                {
                    // Only G5 units get these four extra sources; I5Pure, although it supports
                    // time polling, keeps the five base sources.
                    if (unitType == ComponentUnitTypeEnum.G5Pure ||
                        unitType == ComponentUnitTypeEnum.G5Rack)
                    {
                        _clockSources.Add(UnitConfigurationClockSourceEnum.G5A);
                        _clockSources.Add(UnitConfigurationClockSourceEnum.G5B);
                        _clockSources.Add(UnitConfigurationClockSourceEnum.G5Ebyte);
                        _clockSources.Add(UnitConfigurationClockSourceEnum.G5EPPS);
                    }
                }
            }
        }

        /// <summary>
        /// Gets configuration for updating time.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetTimeUpdatedConfiguration()
        {
            // Builds a container holding only the time values that differ from their baselines; it
            // is empty when nothing changed.
            ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();

            // An SNTP address is sent only while the current source shows its field. For example,
            // with SNTP2 selected and both addresses edited, only SNTPAlternate is added.
            if (ShowAlternateSNTP)
            {
                if (_oldalternateSNTP != _alternateSNTP)
                {
                    ConfigurationParameterAndValue val = new ConfigurationParameterAndValue(
                    StandardConfigurationEnum.SNTPAlternate,
                    new FENROBEXValue<string>(_alternateSNTP, FENROBEXType.STRING));
                    conf.Add(val);
                }
            }
            if (ShowMainSNTP)
            {
                if (_oldmainSNTP != _mainSNTP)
                {
                    var val = new ConfigurationParameterAndValue(
                    StandardConfigurationEnum.SNTPMain,
                    new FENROBEXValue<string>(_mainSNTP, FENROBEXType.STRING));
                    conf.Add(val);
                }
            }

            if (_oldselectedSource != _selectedSource)
            {
                // The source is sent as its byte value with type UINT1, the same encoding the poll
                // reads back from SelectedSyncSourceMode.
                var valueVariable = (byte)_selectedSource;
                ConfigurationParameterAndValue val = new ConfigurationParameterAndValue(
                    StandardConfigurationEnum.SelectedSyncSourceMode, new FENROBEXValue<byte>(valueVariable, FENROBEXType.UINT1));
                conf.Add(val);
            }
            return conf;

        }

        /// <summary>
        /// Runs a background loop via Task.Run that lasts until the token is cancelled. The first
        /// phase reads SNTP values until they are available; the second polls device status on each
        /// pass.
        /// </summary>
        private void StartRefreshTimeConfiguration(Data.Component cmp, CancellationTokenSource tokenSource)
        {
            Task.Run(async () =>
            {
                // Cancellation is checked only here, so a running request or delay finishes before
                // the loop ends.
                while (!tokenSource.Token.IsCancellationRequested)
                {
                    int rp = 0;
                    Exception ex = null;
                    try
                    {
                        // Initial read. It makes up to three attempts for SNTPMain, SNTPAlternate
                        // and SelectedSyncSourceMode, waiting CONNECTION_ERROR_DELAY after each
                        // failed one.
                        if (_dataNotAvailable)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                ConfigurationParameterBase configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTPMain);
                                List<ConfigurationParameterBase> confParamsList = new List<ConfigurationParameterBase>();
                                confParamsList.Add(configuration);
                                configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTPAlternate);
                                confParamsList.Add(configuration);
                                configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SelectedSyncSourceMode);
                                confParamsList.Add(configuration);
                                // The parameter list is rebuilt on every attempt from the shared
                                // mapping; its content is the same each time.
                                var confPairResp = await _parent.ConfigurationService.GetInstantConfigurations(_parent.Configuration.ServerKey,
                                    cmp.ID,
                                    confParamsList);
                                // An empty response is treated like a failure, but only a non-OK
                                // status is logged.
                                if (confPairResp.ResponseStatus != PQZStatus.OK || confPairResp.Response.Count == 0)
                                {
                                    if (confPairResp.ResponseStatus != PQZStatus.OK)
                                    {
                                        UILoggerUtils.LogError(confPairResp.ResponseStatus.Description(), false);
                                    }

                                    ConnectionError = true;
                                    ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                                    await Task.Delay(CONNECTION_ERROR_DELAY);
                                    continue;
                                }
                                ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer(confPairResp.Response);
                                if (!container.TryGetConfigurationValue<string>(StandardConfigurationEnum.SNTPMain, out _mainSNTP))
                                {
                                    _mainSNTP = "0.0.0.0";
                                }

                                // Availability hinges on the alternate address. If it is missing,
                                // both addresses get their fallback, baselines stay untouched,
                                // _dataNotAvailable stays true and the attempt is retried after
                                // the delay.
                                if (!container.TryGetConfigurationValue<string>(StandardConfigurationEnum.SNTPAlternate, out _alternateSNTP))
                                {
                                    _alternateSNTP = "0.0.0.0";
                                }
                                else
                                {
                                    // Baselines are taken from the device values, so freshly read
                                    // addresses do not count as user changes.
                                    _oldmainSNTP = _mainSNTP;
                                    _oldalternateSNTP = _alternateSNTP;

                                    _dataNotAvailable = false;
                                    ConnectionError = false;
                                    byte selectedSyncSource;
                                    if (container.TryGetConfigurationValue<byte>(StandardConfigurationEnum.SelectedSyncSourceMode, out selectedSyncSource))
                                    {
                                        // The device's mode becomes both the selection and its
                                        // baseline, so TimeConfigurationChanged starts out false.
                                        _deviceSyncMode = (UnitConfigurationClockSourceEnum)selectedSyncSource;
                                        SelectedSource = _deviceSyncMode;
                                        _oldselectedSource = SelectedSource;
                                        RaisePropertyChanged("SyncWithOSEnabled");
                                    }
                                }
                                // Raised on every successful response, including one whose
                                // alternate address was missing, so bindings show the fallback
                                // values.
                                RaisePropertyChanged("MainSNTP", "AlternateSNTP", "G5PureUnitDataAvailable", "DataNotAvailable");
                                if (_dataNotAvailable)
                                {
                                    ConnectionError = true;
                                    ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                                    await Task.Delay(CONNECTION_ERROR_DELAY);
                                    continue;
                                }
                                else
                                {
                                    // On success the for loop is left and the status poll below
                                    // runs in the same pass, without an extra delay.
                                    VisualStateTimeConfiguration = WizardVisualState.Connected;
                                    break;
                                }
                            }
                        }

                        // After three failed initial attempts _dataNotAvailable is still true, and
                        // the else branch below cancels the token source.
                        if (!_dataNotAvailable)
                        {
                            // Set on every poll. This re-enables the time panel, which
                            // StartRefreshTimeConfigurations clears while the MAC check is
                            // failing.
                            IsG5PureUnit = true;
                            List<ConfigurationParameterBase> confParamsList = CreateTimeConfigStatusRequest();
                            var confPairResp = await _parent.ConfigurationService.GetInstantConfigurations(_parent.Configuration.ServerKey,
                                cmp.ID,
                                confParamsList);
                            var responce = confPairResp;
                            // A failed poll logs the whole response, waits
                            // REFRESH_DELAY_AFTER_ERROR and skips the normal REFRESH_DELAY at the
                            // bottom.
                            if (responce.ResponseStatus != PQZStatus.OK)
                            {
                                UILoggerUtils.LogError(responce.ToString(), false);
                                ConnectionError = true;
                                ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                                await Task.Delay(REFRESH_DELAY_AFTER_ERROR);
                                continue;
                            }

                            // The update runs synchronously on the parent's dispatcher, so this
                            // thread waits until the UI-side fields and notifications are done.
                            _dispatcher.Invoke(() =>
                            {
                                UpdateTimeConfigurations(responce);
                            });
                        }
                        else
                        {
                            ConnectionError = true;
                            ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                            // Cancels the shared source passed in. This ends the loop at its next
                            // check, after the delay below, and also signals anything else
                            // watching that source.
                            tokenSource.Cancel();
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is only recorded here; the switch below logs it and picks
                        // the longer back-off.
                        ex = e;
                        rp = 1;
                    }
                    // Example: a healthy pass costs one request plus 2000 ms, while a pass that
                    // threw costs 60000 ms before the token is checked again.
                    switch (rp)
                    {
                        case 1:
                            {
                                UILoggerUtils.LogException(ex, false);
                                ConnectionError = true;
                                ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                                await Task.Delay(REFRESH_DELAY_AFTER_ERROR);
                                break;
                            }
                        default:
                            {
                                ex = null;
                                await Task.Delay(REFRESH_DELAY);
                                break;
                            }
                    }
                }
            });
        }


        /// <summary>
        /// Builds the status request: device time, signal strength, sync mode, time-zone correction
        /// and daylight-saving offset. Only the first three are read back by
        /// UpdateTimeConfigurations.
        /// </summary>
        private static List<ConfigurationParameterBase> CreateTimeConfigStatusRequest()
        {
            ConfigurationParameterBase configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceSecondDateTime);
            List<ConfigurationParameterBase> confParamsList = new List<ConfigurationParameterBase>() { configuration };
            configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SelectedClockSignalStrength);
            confParamsList.Add(configuration);
            configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SelectedSyncSourceMode);
            confParamsList.Add(configuration);
            configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeZoneCorrectionFromUTC);
            confParamsList.Add(configuration);
            configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DaylightSavingTimeOffset);
            confParamsList.Add(configuration);
            return confParamsList;
        }
        /// <summary>
        /// Update Observables of time with new values from the server response
        /// </summary>
        private void UpdateTimeConfigurations(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responce)
        {
            // Called on the dispatcher thread from the poll loop. Exceptions are logged and
            // swallowed, so one bad response does not stop polling.
            try
            {
                ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer(responce.Response);
                // Device time is notified only when the response contains it; otherwise the
                // previous value stays.
                if(conf.TryGetConfigurationValue(StandardConfigurationEnum.DeviceSecondDateTime, out _deviceTime))
                {
                    RaisePropertyChanged("DeviceTime");
                }
                byte deviceSyncMode, signalStatus;
                if (conf.TryGetConfigurationValue(StandardConfigurationEnum.SelectedSyncSourceMode, out deviceSyncMode))
                {
                    // Stores the device's mode only, without changing SelectedSource, so a
                    // selection the user has not yet applied is not overwritten.
                    _deviceSyncMode = (UnitConfigurationClockSourceEnum)deviceSyncMode;

                    RaisePropertyChanged("SyncWithOSEnabled");
                }

                // A missing strength value is shown as NA.
                if (!conf.TryGetConfigurationValue(StandardConfigurationEnum.SelectedClockSignalStrength, out signalStatus))
                {
                    _signalStatus = UnitConfigurationClockSignalStrengthEnum.NA;
                }
                else
                {
                    _signalStatus = (UnitConfigurationClockSignalStrengthEnum)signalStatus;
                }
                _signalStrength = _signalStatus.Description();
                // Whatever the device reports, a selected source whose byte value is 0 forces the
                // text to NA.
                if ((byte)_selectedSource == 0)
                {
                    _signalStrength = UnitConfigurationClockSignalStrengthEnum.NA.Description();
                }
                RaisePropertyChanged("SignalStrength");


            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        /// <summary>
        /// Any module code other than "SystemModule" cancels the parent's refresh source, which
        /// stops the poll loop at its next check. Switching back to that code asks the parent to
        /// start refreshing again.
        /// </summary>
        private void OnSwitchingModule(SwitchModulesEventsArgs args)
        {
            if (args.ModuleCode != "SystemModule")
            {
                if (_parent.RefreshCancelTokenSource != null)
                {
                    _parent.RefreshCancelTokenSource.Cancel();
                }
            }
            else
            {
                _parent.StartRefresh();
            }
        }

        /// <summary>
        /// Same rule as OnSwitchingModule, for the change-module event.
        /// </summary>
        private void OnChangingModule(ChangeModulesEventsArgs args)
        {
            if (args.ModuleCode != "SystemModule")
            {
                if (_parent.RefreshCancelTokenSource != null)
                {
                    _parent.RefreshCancelTokenSource.Cancel();
                }
            }
            else
            {
                _parent.StartRefresh();
            }
        }

        /// <summary>
        /// Restarts polling only when IsG5PureUnit is still true, reusing the unit type and
        /// component remembered from the first start. A unit whose MAC check cleared the flag is
        /// not restarted.
        /// </summary>
        internal void StartRefresh(CancellationTokenSource cts)
        {
            if (IsG5PureUnit)
                StartRefreshTimeConfigurations(_parent, _compType, _cmp, cts);
        }

        /// <summary>
        /// Sends two requests in order: first it switches the device to the Self source, and only
        /// if that succeeds it sends the PC's date and time settings. VisualState and
        /// NotificationMessage report progress, and exceptions are logged.
        /// </summary>
        private async void SyncWithOSCommandHandler()
        {
            try
            {
                VisualState = WizardVisualState.Connecting;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                ConfigurationParameterAndValueContainer confParamsCont = new ConfigurationParameterAndValueContainer();
                // Changing SelectedSource also refreshes the SNTP field visibility. If either
                // request fails, the selection stays Self while the baseline does not, so
                // TimeConfigurationChanged reports a pending change.
                SelectedSource = UnitConfigurationClockSourceEnum.Self;
                byte valueVariable = (byte)SelectedSource;
                ConfigurationParameterAndValue val = new ConfigurationParameterAndValue(
                    StandardConfigurationEnum.SelectedSyncSourceMode, new FENROBEXValue<byte>(valueVariable, FENROBEXType.UINT1));
                confParamsCont.Add(val);
                // The result status decides between the second request and the failure state.
                var res = await _parent.ConfigurationService.SetInstantConfigurations(_parent.Configuration.ServerKey, _cmp.ID, confParamsCont);
                if (res.ResponseStatus == PQZStatus.OK)
                {
                    confParamsCont.Clear();
                    // DeviceDateTime is sent as the UTC reading. The zone correction is local
                    // minus UTC in minutes; the two clock reads happen at slightly different
                    // moments, so rounding removes the gap (e.g. 119.99 becomes 120). Daylight
                    // saving is sent as 0.
                    PQZDateTime deviceLocalTime = PQZDateTime.UtcNowTelroLor;
                    PQZTimeSpan timeZoneOffset = PQZDateTime.NowTelroLor - PQZDateTime.UtcNowTelroLor;
                    ConfigurationParameterAndValue valPair = new ConfigurationParameterAndValue(StandardConfigurationEnum.DeviceDateTime,
                        new FENROBEXValue<PQZDateTime>(deviceLocalTime, FENROBEXType.TIMESPAN));
                    confParamsCont.Add(valPair);
                    valPair = new ConfigurationParameterAndValue(StandardConfigurationEnum.TimeZoneCorrectionFromUTC,
                    new FENROBEXValue<int>((int)Math.Round(timeZoneOffset.TotalMinutes), FENROBEXType.INT4));
                    confParamsCont.Add(valPair);
                    valPair = new ConfigurationParameterAndValue(StandardConfigurationEnum.DaylightSavingTimeOffset,
                    new FENROBEXValue<int>(0, FENROBEXType.INT4));
                    confParamsCont.Add(valPair);
                    res = await _parent.ConfigurationService.SetInstantConfigurations(_parent.Configuration.ServerKey, _cmp.ID, confParamsCont);
                    if (res.ResponseStatus == PQZStatus.OK)
                    {
                        VisualState = WizardVisualState.ApplyingSucceed;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                        // After both requests succeed, the baseline matches Self, so the sync is
                        // not reported as a pending change.
                        _oldselectedSource = _selectedSource;
                    }
                    else
                    {
                        VisualState = WizardVisualState.ApplyingFailed;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_OperationFailed", "Operation failed.");
                    }
                }
                else
                {
                    VisualState = WizardVisualState.ApplyingFailed;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_OperationFailed", "Operation failed.");
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        public WizardVisualState VisualState
        {
            get
            {
                return _wizardVisualState;
            }
            set
            {
                _wizardVisualState = value;
                this.RaisePropertyChanged("VisualState");
            }
        }

        public WizardVisualState VisualStateTimeConfiguration
        {
            get
            {
                return _visualStateForTimeConfiguration;
            }
            set
            {
                _visualStateForTimeConfiguration = value;
                this.RaisePropertyChanged("VisualStateTimeConfiguration");
            }
        }

        public bool DataNotAvailable
        {
            get
            {
                return _dataNotAvailable;
            }
            set
            {
                _dataNotAvailable = value;
                RaisePropertyChanged("DataNotAvailable");
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _notificationMessage;
            }
            set
            {
                _notificationMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }
        /// <summary>
        /// Time settings count toward validity only while G5PureUnitDataAvailable is true, so their
        /// validity is not checked until SNTP data has been read.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                //G5PureUnit
                if (G5PureUnitDataAvailable)
                {
                    return _invalidParameters.Count > 0 || !IsChannelConfigurationValid() || !IsTimeConfigurationValid();
                }
                else
                {
                    return _invalidParameters.Count > 0 || !IsChannelConfigurationValid();
                }
            }
        }

        /// <summary>
        /// Enabled when the selected source's byte value is 0 or it is Auto; it is raised whenever
        /// SelectedSource or the device mode changes.
        /// </summary>
        public bool SyncWithOSEnabled
        {
            get
            {
                return (byte)_selectedSource == 0 || _selectedSource == UnitConfigurationClockSourceEnum.Auto;
            }
        }

        /// <summary>
        /// True only when the unit flag is set and time data has been read. The setter writes the
        /// same _unitType flag that IsG5PureUnit uses.
        /// </summary>
        public bool G5PureUnitDataAvailable
        {
            get
            {
                return _unitType && !_dataNotAvailable;
            }
            set
            {
                _unitType = value;
            }
        }

        /// <summary>
        /// Backed by _unitType, shared with G5PureUnitDataAvailable. It has no change notification
        /// of its own.
        /// </summary>
        public bool IsG5PureUnit
        {
            get
            {
                return _unitType;
            }
            set
            {
                _unitType = value;
            }
        }

        public bool IsSupportAnalogInputVoltage { get; set; }

        /// <summary>
        /// The getter adds the translated label in front of the stored text. For example, after the
        /// setter receives "x" the getter returns the label followed by "x".
        /// </summary>
        public string SignalStrength
        {
            get
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_SignalStrength", "Signal strength: ") + _signalStrength;
            }
            set
            {
                _signalStrength = value;
                RaisePropertyChanged("SignalStrength");
            }
        }


        /// <summary>
        /// Combines structural edits flagged by _isChanged with time edits compared against the
        /// baselines.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return _isChanged || TimeConfigurationChanged();
            }
        }
        /// <summary>
        /// The sync-source difference always counts; SNTP differences count only while their field
        /// is shown.
        /// </summary>
        private bool TimeConfigurationChanged()
        {
            if (_oldselectedSource != _selectedSource)
                return true;

            // Example: with SNTP1 selected, an edited alternate address alone returns false,
            // because only the main field is shown.
            if ((ShowMainSNTP && _oldmainSNTP != _mainSNTP) ||
                (ShowAlternateSNTP && _oldalternateSNTP != _alternateSNTP))
            {
                return true;
            }
            return false;
        }

        #region properties for device timesetting

        /// <summary>
        /// The Show* and SyncWithOSEnabled values are computed from the selection, so they are
        /// raised together with it.
        /// </summary>
        public UnitConfigurationClockSourceEnum SelectedSource
        {
            get
            {
                return _selectedSource;
            }
            set
            {
                _selectedSource = value;
                RaisePropertyChanged("SelectedSource", "ShowMainSNTP", "ShowAlternateSNTP", "SyncWithOSEnabled");
            }
        }
        /// <summary>
        /// All avaliable clock sources
        /// </summary>
        public List<UnitConfigurationClockSourceEnum> ClockSources
        {
            get
            {
                return _clockSources;
            }
            set
            {
                _clockSources = value;
            }

        }

        /// <summary>
        /// The main address is used by SNTP1 and Auto; Auto is the only source that shows both
        /// fields.
        /// </summary>
        public bool ShowMainSNTP
        {
            get
            {
                if (SelectedSource == UnitConfigurationClockSourceEnum.SNTP1 || SelectedSource == UnitConfigurationClockSourceEnum.Auto)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// The setter sends no notification; UpdateTimeConfigurations raises DeviceTime after
        /// writing the field.
        /// </summary>
        public PQZDateTime DeviceTime
        {
            get
            {
                return _deviceTime;
            }
            set
            {
                _deviceTime = value;
            }
        }

        /// <summary>
        /// The alternate address is used by SNTP2 and Auto.
        /// </summary>
        public bool ShowAlternateSNTP
        {
            get
            {
                if (SelectedSource == UnitConfigurationClockSourceEnum.SNTP2 || SelectedSource == UnitConfigurationClockSourceEnum.Auto)
                    return true;
                else
                    return false;
            }
        }

        public string MainSNTP
        {
            get
            {
                return _mainSNTP;
            }
            set
            {
                _mainSNTP = value;
                RaisePropertyChanged("MainSNTP");
            }
        }

        public string AlternateSNTP
        {
            get
            {
                return _alternateSNTP;
            }
            set
            {
                _alternateSNTP = value;
                RaisePropertyChanged("AlternateSNTP");
            }
        }

        public RelayCommand SyncWithOSCommand { get; private set; }

        #endregion

        #region IDataErrorInfo
        public string Error
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Returns a message only for MainSNTP or AlternateSNTP when the value is null or empty.
        /// Any other name or a non-empty value gives null, meaning no error.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string result = null;
                if(name == "MainSNTP")
                {
                    if (string.IsNullOrEmpty(MainSNTP))
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfigurationMainSNTP_IP", "Main SNTP must contain a value");
                    }
                }
                if (name == "AlternateSNTP")
                {
                    if (string.IsNullOrEmpty(AlternateSNTP))
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfigurationAlternateSNTP_IP", "Alternate SNTP must contain a value");
                    }
                }
                return result;
            }
        }


        #endregion
        #region methods




        /// <summary>
        /// Every call marks the configuration as changed. Only ItemVisualState.None records the
        /// channel for deletion; other states add nothing.
        /// </summary>
        public override void FireVirtualChanneChange(VirtualChannel channel, ItemVisualState state)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            _isChanged = true;
            switch (state)
            {
                case ItemVisualState.None:
                    _deletedChannels.Add(channel);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reports only the first failing category, in this order: invalid parameters, channel
        /// configuration, time configuration. It returns an empty string when all pass.
        /// </summary>
        internal string GetInvalidMessage()
        {
            if (_invalidParameters.Count > 0)
            {
                // Builds "title:A,B," and then drops the final comma, giving "title:A,B" for two
                // invalid parameters.
                StringBuilder sb = new StringBuilder(100);
                sb.Append(TranslationManager.Instance.TranslateOrSetDefault("System_InvalidValues_Title", null));
                sb.Append(":");
                foreach (var param in _invalidParameters)
                {
                    sb.Append(Common.TranslateConfiguration(param, _eMap));
                    sb.Append(",");
                }
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
            else if (!IsChannelConfigurationValid())
            {
                return GetChannelConfigurationErrorMessage();
            }
            else if (!IsTimeConfigurationValid())
            {
                return GetTimeConfigurationErrorMessage();
            }
            return "";
        }


        /// <summary>
        /// Can return both messages joined by a newline, e.g. with Auto selected and both addresses
        /// empty.
        /// </summary>
        private string GetTimeConfigurationErrorMessage()
        {
            string str = "";
            if (_selectedSource == UnitConfigurationClockSourceEnum.SNTP1 || _selectedSource == UnitConfigurationClockSourceEnum.Auto)
            {
                if(string.IsNullOrEmpty(MainSNTP))
                {
                    str += TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfigurationMainSNTP_IP", "Main SNTP must contain a value") + "\n";
                }
            }
            if (_selectedSource == UnitConfigurationClockSourceEnum.SNTP2 || _selectedSource == UnitConfigurationClockSourceEnum.Auto)
            {
                if (string.IsNullOrEmpty(AlternateSNTP))
                {
                    str += TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfigurationAlternateSNTP_IP", "Alternate SNTP must contain a value");
                }
            }
            return str;
        }

        /// <summary>
        /// Returns true while time data is not available, so empty addresses do not block saving in
        /// that state.
        /// </summary>
        private bool IsTimeConfigurationValid()
        {
            if (G5PureUnitDataAvailable)
            {
                // && binds tighter than ||, so this reads as (SNTP1 or Auto with an empty main) or
                // (SNTP2 or Auto with an empty alternate).
                if ((_selectedSource == UnitConfigurationClockSourceEnum.SNTP1 || _selectedSource == UnitConfigurationClockSourceEnum.Auto) &&
                    string.IsNullOrEmpty(MainSNTP) ||
                    ((_selectedSource == UnitConfigurationClockSourceEnum.SNTP2 || _selectedSource == UnitConfigurationClockSourceEnum.Auto) &&
                    string.IsNullOrEmpty(AlternateSNTP)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles each parameter edit: it tracks invalid values and stores valid ones in the
        /// preset, and device-bound ones in _changedConfigurations.
        /// </summary>
        protected override void pchVM_UpdateValueEvent(object sender, ConfigurationUpdateArgs e)
        {
            // Updates raised while _inBuild is set are ignored and do not mark anything as
            // changed.
            if (_inBuild)
                return;
            _isChanged = true;
            // An invalid value is only recorded, not stored, so the preset keeps its last valid
            // value for that parameter.
            if (e.IsInvalid)
            {
                _invalidParameters.Add(e.Parameter);
            }
            else
            {
                _invalidParameters.Remove(e.Parameter);
                // Valid values always go into the preset, even those kept out of the device change
                // set below.
                _presetConfigurations.Add(e.Parameter, e.Value);
                // Parameters reaching here are read as StandardConfiguration, since ParameterEnum
                // comes from that cast.
                if (!e.IgnoreUpdateForDevice && !e.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HasPUSynchLabel)))
                {
                    StandardConfiguration stdConfig = e.Parameter as StandardConfiguration;
                    // Channel parameters are sent except their description; other parameters are
                    // sent except the zero-DC flag.
                    if (stdConfig is ChannelConfiguration)
                    {
                        if(stdConfig.ParameterEnum != StandardConfigurationEnum.Channel_Description)
                            _changedConfigurations.Add(e.Parameter, e.Value);
                    }
                    else
                    {
                        if (stdConfig.ParameterEnum != StandardConfigurationEnum.PhysicalUnitPresetZeroDCEnabled)
                            _changedConfigurations.Add(e.Parameter, e.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes straight into the shared preset container.
        /// </summary>
        private void AddValue<T>(ConfigurationParameterBase configuration, T value)
        {
            _presetConfigurations.AddParamWithValue<T>(configuration, value);
        }


        /// <summary>
        /// Builds a channel-scoped key from the parameter, its type and the channel ID, so the same
        /// parameter is stored separately per channel.
        /// </summary>
        private void AddValue<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, uint id)
        {
            ChannelConfiguration conf = new ChannelConfiguration(configuration, type, id);
            AddValue<T>(conf, value);
        }

        internal void RestoreOldValues()
        {
        }

        /// <summary>
        /// Returns the live _changedConfigurations instance, not a new one, so later edits appear
        /// in it until Clear runs.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetUnitUpdatedValues()
        {
            if (!_isChanged)
                return new ConfigurationParameterAndValueContainer();
            // Not emptied by ApplyNewValues; Clear empties it.
            return _changedConfigurations;
        }

        /// <summary>
        /// Writes the channel, deletion, network, feeder, sync-label and frequency values into the
        /// preset container first, then builds the result from it. The preset keeps these values
        /// after the call.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetFullUpdatedConfiguration()
        {
            if (!_isChanged)
                return new ConfigurationParameterAndValueContainer();

            // Only values that are set are written; a channel with no DCOffset, for example, gets
            // no DCOffset entry.
            foreach (PhysicalChannelViewModel physicalChannel in PhysicalChannels)
            {
                if (physicalChannel.Primary.HasValue)
                    AddValue<float>(StandardConfigurationEnum.ChannelPrimary, FENROBEXType.REAL4, physicalChannel.Primary.Value, physicalChannel.ID);
                if (physicalChannel.Secondary.HasValue)
                    AddValue<float>(StandardConfigurationEnum.ChannelSecondary, FENROBEXType.REAL4, physicalChannel.Secondary.Value, physicalChannel.ID);
                if (physicalChannel.PhaseShift.HasValue)
                    AddValue<float>(StandardConfigurationEnum.ChannelPhaseShift, FENROBEXType.REAL4, physicalChannel.PhaseShift.Value, physicalChannel.ID);
                if (physicalChannel.DCOffset.HasValue)
                    AddValue<float>(StandardConfigurationEnum.ChannelDCOffset, FENROBEXType.REAL4, physicalChannel.DCOffset.Value, physicalChannel.ID);
            }

            // Deleted channels are written before the network loops below refill the channels that
            // still exist.
            foreach (VirtualChannel deletedChannel in _deletedChannels)
            {
                Preset.PresetUtils.FillDeleteVirtualChannelConfiguration(deletedChannel, _presetConfigurations, false, false);
            }

            // Network names use the node flag true and feeder names use false on the same ItemName
            // parameter, which keeps the two kinds of entries apart.
            foreach (NetworkNodeViewModel network in Networks)
            {
                NetworkFeederConfiguration networkConf = new NetworkFeederConfiguration(StandardConfigurationEnum.ItemName, FENROBEXType.STRING, network.ID, true);
                AddValue<string>(networkConf, network.NetworkName);
                foreach (VirtualChannel logicalChannel in network.LogicalChannels)
                {
                    Preset.PresetUtils.FillVirtualChannelConfiguration(logicalChannel, _presetConfigurations, logicalChannel.Topology, false);
                }
                foreach (FeederNodeViewModel feeder in network.Feeders)
                {
                    NetworkFeederConfiguration feederConf = new NetworkFeederConfiguration(StandardConfigurationEnum.ItemName, FENROBEXType.STRING, feeder.ID, false);
                    AddValue<string>(feederConf, feeder.FeederName);
                    foreach (VirtualChannel feederChannel in feeder.Channels)
                    {
                        Preset.PresetUtils.FillVirtualChannelConfiguration(feederChannel, _presetConfigurations, feeder.Topology, false);
                    }
                }
            }

            // The sync label is always written; the nominal frequency only when a Frequency object
            // exists.
            _presetConfigurations.AddParamWithValue<bool>(StandardConfigurationEnum.HasPUSynchLabel, IsSinchronizedWithUnit);
            if (Frequency != null)
            {
                _presetConfigurations.AddParamWithValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, Frequency.Frequency);
            }
            // The strip step runs on the result, not on the preset container itself.
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer(_presetConfigurations);
            RemoveNotNeededParameters(ref result);
            return result;
        }

        /// <summary>
        /// Removes the ItemName entry of every physical channel, so their names are not part of the
        /// returned configuration.
        /// </summary>
        private void RemoveNotNeededParameters(ref ConfigurationParameterAndValueContainer cnt)
        {
            foreach (PhysicalChannelViewModel physicalChannel in PhysicalChannels)
            {
                ChannelConfiguration conf = new ChannelConfiguration(StandardConfigurationEnum.ItemName, FENROBEXType.STRING, physicalChannel.ID);
                cnt.Remove(conf);
            }
        }

        /// <summary>
        /// Makes the current time values the new baselines and clears _isChanged, so IsChanged
        /// becomes false until the next edit.
        /// </summary>
        internal void ApplyNewValues()
        {
            _oldalternateSNTP = _alternateSNTP;
            _oldmainSNTP = _mainSNTP;
            _oldselectedSource = _selectedSource;
            _isChanged = false;
        }

        /// <summary>
        /// Clears the base state and then the device change set, so a later GetUnitUpdatedValues
        /// starts empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _changedConfigurations.Clear();
        }
        #endregion

        /// <summary>
        /// Changing the flag goes through UpdateValues as a valid edit.
        /// PhysicalUnitPresetZeroDCEnabled is one of the parameters pchVM_UpdateValueEvent keeps
        /// out of the device change set.
        /// </summary>
        public bool ZeroDCEnabled
        {
            get
            {
                return _zeroDCEnabled;
            }
            set
            {
                _zeroDCEnabled = value;

                ConfigurationUpdateArgs e = new ConfigurationUpdateArgs(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhysicalUnitPresetZeroDCEnabled),
                    new FENROBEXValue<bool>(_zeroDCEnabled, FENROBEXType.BOOL), false);

                e.IsInvalid = false;
                UpdateValues(this, e);
            }
        }


        /// <summary>
        /// Async void, so the constructor and StartRefresh do not wait for it; exceptions are
        /// logged here. It first checks that the device reports a MAC address, then starts the poll
        /// loop with the same token source.
        /// </summary>
        private async void StartRefreshTimeConfigurations(UnitConfigurationsGroupViewModel parent, ComponentUnitTypeEnum compType, Data.Component comp, CancellationTokenSource cts)
        {
            _compType = compType;
            try
            {
                // The server's time configuration is kept only when the response is not null.
                var srvTmCfgPair = await parent.RequestTimeConfigurationFromServer(comp.ID);
                if (srvTmCfgPair.Response != null)
                {
                    _clockSource = new ConfigurationParameterAndValueContainer(srvTmCfgPair.Response);
                }
                var componentId = ((_parent.Configuration as ComponentDataSourceConfiguration).Components.First());

                ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_RetrieveTimeConfigurations", "Trying to retrieve time configurations from device...");
                List<ConfigurationParameterBase> confParamsList = CreateTimeConfigRequest();
                var confPairResp = await _parent.ConfigurationService.GetInstantConfigurations(_parent.Configuration.ServerKey,
                    comp.ID,
                    confParamsList);

                // A failed connection on the first request ends here without starting polling and
                // without changing the status text.
                if (confPairResp.ResponseStatus == PQZStatus.FAILED_TO_CONNECT)
                {
                    return;
                }
                // || stops early, so the MAC is only read from an OK response. An OK response
                // without a MAC, or with an empty one, also keeps the loop retrying.
                while (confPairResp.ResponseStatus != PQZStatus.OK ||
                 confPairResp.Response.TryGetConfigurationValue(StandardConfigurationEnum.MACAddress, out string macAddress) == false || string.IsNullOrEmpty(macAddress))
                {
                    ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorTimeConfigurations", "Error in retrieving time configurations, check connection configurations. trying again...");
                    if (confPairResp.ResponseStatus != PQZStatus.OK)
                    {
                        UILoggerUtils.LogError(confPairResp.ResponseStatus.Description(), false);
                    }
                    // A failed connection during retries cancels the shared token source and stops
                    // for good.
                    if (confPairResp.ResponseStatus == PQZStatus.FAILED_TO_CONNECT)
                    {
                        ConnectionStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_UnitConfiguration_ErrorRetrieveTimeConfigurations", "Could not retrieve time configurations.");
                        cts.Cancel();
                        return;
                    }
                    ConnectionError = true;
                    // Hides the time panel while retrying; the poll loop sets it back to true once
                    // polling succeeds.
                    IsG5PureUnit = false;
                    await Task.Delay(REFRESH_DELAY_AFTER_ERROR);
                    confPairResp = await _parent.ConfigurationService.GetInstantConfigurations(_parent.Configuration.ServerKey,
                    comp.ID,
                    confParamsList);
                }
                ConnectionError = false;
                // Reached only after an OK response with a non-empty MAC. Any retry wait was
                // REFRESH_DELAY_AFTER_ERROR.
                StartRefreshTimeConfiguration(comp, cts);

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Creates list of time configurations for requesting.
        /// </summary>
        private static List<ConfigurationParameterBase> CreateTimeConfigRequest()
        {
            // Only the MAC address is requested; its presence is what
            // StartRefreshTimeConfigurations takes as a reachable device.
            List<ConfigurationParameterBase> confParamsList = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase configuration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MACAddress);
            confParamsList.Add(configuration);
            return confParamsList;
        }
        /// <summary>
        /// Set from the background poll loop as well as the UI thread, each time raising
        /// ConnectionError.
        /// </summary>
        public bool ConnectionError
        {
            get
            {
                return _connectionError;
            }
            set
            {
                _connectionError = value;
                RaisePropertyChanged("ConnectionError");
            }
        }

        /// <summary>
        /// Holds the translated progress or error text written by the constructor and the refresh
        /// methods.
        /// </summary>
        public string ConnectionStatus
        {
            get
            {
                return _connectionStatus;
            }
            set
            {
                _connectionStatus = value;
                RaisePropertyChanged("ConnectionStatus");
            }
        }
    }
}
