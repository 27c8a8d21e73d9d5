/*
 * Holds one component's live status for a dynamic grid row. AssignData takes a container of
 * configuration values and refreshes the name, the IP, the download, processing, historical and
 * deletion flags and the connection status. It also keeps one configuration view model per
 * selected dynamic configuration in _configurationMap. GetValue and TryGetDynamicValue read those
 * view models back per column, and GetUpdatableConfigurations collects their editable values for
 * the edit dialog. The hideIP flag set at construction keeps the IP value out of editing and turns
 * off data acquisition. Details is refreshed by AssignData only while ShowDetails is true.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.FileProcess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DynamicComponentStatusViewModel : NotificationObject, IDynamicConfigurationContainer
    {
        /// <summary>
        /// Keyed by the selected dynamic configurations, so lookups rely on their Equals and
        /// GetHashCode. SimpleConfiguration compares by its wrapped parameter, so a newly parsed
        /// but equal configuration still finds the existing view model.
        /// </summary>
        private Dictionary<IDynamicConfiguration, IConfigurationViewModel> _configurationMap;
        private bool _hideIP;
        private bool _showDetails;
        private bool _isReadOnly;

        /// <summary>
        /// The constructor always replaces this initial true, setting it only when the application
        /// type is ServerStore.
        /// </summary>
        public bool ShowHistorical { get; private set; } = true;

        public DynamicComponentStatusViewModel(Guid componentID, bool hideIP, ComponentUnitTypeEnum unitType)
        {
            ComponentID = componentID;

            _configurationMap = new Dictionary<IDynamicConfiguration, IConfigurationViewModel>();
            ConnectionState = new ConnectionStatusViewModel();
            Details = new ComponentStatusDetailsViewModel();

            _hideIP = hideIP;
            // SupportDataAcquisition starts as the inverse of hideIP, and a GenericServer unit
            // then forces it to false. For example, hideIP false with GenericServer gives false,
            // while hideIP false with any other unit gives true.
            SupportDataAcquisition = !hideIP;
            ShowHistorical = FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.ServerStore;

            if(unitType == ComponentUnitTypeEnum.GenericServer)
            {
                SupportDataAcquisition = false;
            }
        }

        /// <summary>
        /// Cannot use UpdatableConfigurations because of the hideIP logic
        /// </summary>
        internal IEnumerable<ConfigurationParameterAndValue> GetUpdatableConfigurations()
        {
            List<ConfigurationParameterAndValue> result = new List<ConfigurationParameterAndValue>();

            // Only simple value view models and progress view models contribute here; any other
            // kind of view model in the map is skipped.
            foreach (var viewModel in _configurationMap.Values)
            {
                if (viewModel is SimpleConfigurationValueViewModel)
                {
                    // A DeviceIPValueViewModel is left out only when _hideIP is set; every other
                    // simple view model is always included.
                    if(!(viewModel is DeviceIPValueViewModel) || !_hideIP)
                    {
                        var config = viewModel as SimpleConfigurationValueViewModel;

                        result.Add(config.GetConfigurationAndValue());
                    }
                }
                else if (viewModel is BaseProgressValueViewModel)
                {
                    ConfigurationParameterAndValue config = (viewModel as BaseProgressValueViewModel).GetConfigurationAndValue();
                    
                    // A progress view model may return no configuration value, and such null
                    // entries are left out of the result.
                    if (config != null)
                    {
                        result.Add(config);
                    }
                }
            }

            return result;
        }

        public Guid ComponentID { get; internal set; }

        public bool IsDataBeingDeleted { get; internal set; }

        /// <summary>
        /// Reads and writes the _isReadOnly field, and raises IsEditable on every set, even when
        /// the value is unchanged.
        /// </summary>
        public bool IsEditable
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        public bool ShowDetails
        {
            get { return _showDetails; }
            // Setting true also expands Details. Setting false leaves Details in its current
            // visual state, and no change notification is raised for ShowDetails itself.
            internal set
            {
                _showDetails = value;
                if (value)
                {
                    Details.VisualState = WizardVisualState.Expanded;
                }
            }
        }

        public ConnectionStatusViewModel ConnectionState { get; set; }

        public string DisplayName { get; set; }
        
        public string DeviceIP { get; set; }

        internal void AssignData(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, List<IDynamicConfiguration> selectedConfiguration)
        {
            byte isCommEnabled;

            // Every update below happens only when the container holds IsCommunicationsEnabled and
            // its byte is 0x00. If the value is missing or non-zero, the call returns without
            // touching any state.
            if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.IsCommunicationsEnabled, out isCommEnabled) && isCommEnabled == 0x00)
            {
                string deviceName = configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.SysName);
                string deviceIP = configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.IP_ADDRESS);

                bool isDownloadEnabled;
                // The download, processing and historical flags change only when their values are
                // present, so a container without them keeps the previous state. The processing
                // and historical values are stored inverted.
                if(configurationParameterAndValueContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DownloadEnabled, out isDownloadEnabled))
                {
                    IsDownloadEnabled = isDownloadEnabled;
                }

                bool isProcessingEnabled;
                if (configurationParameterAndValueContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsProcessingEnabled, out isProcessingEnabled))
                {
                    IsProcessingDisabled = !isProcessingEnabled;
                }

                bool historicalEnabled;
                if (configurationParameterAndValueContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalAllowed, out historicalEnabled))
                {
                    IsHistoricalDataDisabled = !historicalEnabled;
                }

                // Notifications for DisplayName and DeviceIP are raised only when the value
                // actually differs, so repeated refreshes with the same values raise nothing.
                if (DisplayName != deviceName)
                {
                    DisplayName = deviceName;
                    RaisePropertyChanged("DisplayName");
                }
                if (DeviceIP != deviceIP)
                {
                    DeviceIP = deviceIP;
                    RaisePropertyChanged("DeviceIP");
                }

                byte dataRetrivalStatusID;
                byte fetchStatus;
                // DownloadState and the connection status are updated only when both
                // DataRetrivalStatusID and FetchStatus are present. The bytes are cast straight to
                // their enums, and StatusesUtils combines the two into one
                // DeviceConnectionStatusEnum.
                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataRetrivalStatusID, out dataRetrivalStatusID) &&
                    configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.FetchStatus, out fetchStatus))
                {
                    FetchingDataStatusEnum fetchStatusEnum = (FetchingDataStatusEnum)fetchStatus;
                    FileFetcherStatusEnum downloadState = (FileFetcherStatusEnum)dataRetrivalStatusID;
                    DownloadState = downloadState;

                    DeviceConnectionStatusEnum state = StatusesUtils.SetDeviceConnectionStatus(fetchStatusEnum, downloadState);
                    ConnectionState.ConnectionStatus = state;
                }

                bool status;
                // Unlike the flags above, a missing DataDeletionRequested value resets
                // IsDataBeingDeleted to false rather than keeping the old value.
                if (configurationParameterAndValueContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataDeletionRequested, out status))
                {
                    IsDataBeingDeleted = status;
                }
                else
                {
                    IsDataBeingDeleted = false;
                }

                // The first call, made while the map is empty, creates a view model for every
                // selected configuration through the factory.
                if (_configurationMap.Count == 0)
                {
                    foreach (var sc in selectedConfiguration)
                    {
                        _configurationMap[sc] = ConfigurationValueFactory.CreateValueViewModel(sc, configurationParameterAndValueContainer);
                    }
                }
                else
                {
                    // ToList copies the keys first, so removing entries while enumerating this
                    // lazy Except result does not change the collection being enumerated. Any
                    // configuration that is no longer selected loses its view model.
                    var toRemove = _configurationMap.Keys.ToList().Except(selectedConfiguration);

                    foreach (var t in toRemove)
                    {
                        _configurationMap.Remove(t);
                    }

                    // Configurations that remain selected reuse their view model through Update,
                    // and newly selected ones get a fresh view model. For example, a map holding
                    // {A,B} with selection [B,C] removes A, updates B and creates C.
                    foreach (var sc in selectedConfiguration)
                    {
                        IConfigurationViewModel viewModel;

                        if (_configurationMap.TryGetValue(sc, out viewModel))
                        {
                            viewModel.Update(configurationParameterAndValueContainer);
                        }
                        else
                        {
                            _configurationMap[sc] = ConfigurationValueFactory.CreateValueViewModel(sc, configurationParameterAndValueContainer);
                        }
                    }
                }

                // Details are refreshed only while expanded, so a call made while collapsed leaves
                // them stale until a later call with ShowDetails true.
                if (ShowDetails)
                {
                    Details.UpdateDetails(configurationParameterAndValueContainer);
                }
            }
        }

        /// <summary>
        /// Returns the view model itself as the cell value, or null when the configuration has no
        /// entry in the map.
        /// </summary>
        public object GetValue(IDynamicConfiguration selectedConfiguration)
        {
            IConfigurationViewModel viewModel = null;
            _configurationMap.TryGetValue(selectedConfiguration, out viewModel);

            return viewModel;
        }

        public ComponentStatusDetailsViewModel Details { get; set; }

        public ServerCompositeKey ServerKey { get; internal set; }

        public FileFetcherStatusEnum DownloadState { get; internal set; }

        public bool IsProcessingDisabled { get; private set; }

        public bool IsHistoricalDataDisabled { get; private set; }

        public bool SupportDataAcquisition { get; private set; }

        internal bool IsDownloadEnabled { get; set; }

        /// <summary>
        /// True when DeviceIP is neither null nor empty, based on the last value stored by
        /// AssignData.
        /// </summary>
        internal bool IsIPDefined()
        {
            return !string.IsNullOrEmpty(DeviceIP);
        }

        /// <summary>
        /// On a miss, value stays string.Empty and the method returns false; on a hit, the text
        /// comes from the view model's GetValue.
        /// </summary>
        public bool TryGetDynamicValue(IDynamicConfiguration configuration, out string value)
        {
            value = string.Empty;

            IConfigurationViewModel vm;
            
            if(_configurationMap.TryGetValue(configuration, out vm)) 
            {
                value = vm.GetValue();
                return true;
            }

            return false;
        }
    }
}
