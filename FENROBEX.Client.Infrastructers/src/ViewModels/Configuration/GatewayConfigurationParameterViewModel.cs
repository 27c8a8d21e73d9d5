/*
 * Edits a gateway configuration value and, for one gateway code, lets the user search for G3
 * devices and copy a chosen device's details into sibling parameters. The full constructor starts
 * LoadData, which asks the configuration service for the gateway's configuration. It adds the
 * returned parameters to the container and records their view models in _valuesMap. Opening the
 * device list (IsOpened = true) starts ScanG3Devices, which fills Devices and drives VisualState
 * and NotificationMessage. OKCommand or Select then close the list and pass a device to
 * SetG3Values, which writes only into parameters found in _valuesMap.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Security;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class GatewayConfigurationParameterViewModel : ConfigurationParameterViewModel, ConfigurationGroup.ISelectItem
    {
        #region Fields

        private IConfigurationService _service;
        private ServerCompositeKey _serverKey;
        private IEnumerable<Guid> _components;
        private ISupportParameterAddingDynamicly _container;
        private Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> _valuesMap;
        private string _deviceType;
        private bool _isOpen;
        private WizardVisualState _vState;
        private string _notificationMessage;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the context that LoadData and ScanG3Devices use, builds the three commands and
        /// then starts LoadData. LoadData is async void, so the constructor returns before the
        /// gateway configuration arrives.
        /// </summary>
        public GatewayConfigurationParameterViewModel(ISupportParameterAddingDynamicly container, IClientConfigurationParameterAndValue paramValue, ServerCompositeKey serverKey ,IEnumerable<Guid> components, string deviceType, bool shouldChangedBeIgnored = false, bool isEnabledDeviceSeach = true)
                : base(paramValue, shouldChangedBeIgnored)
        {
            _service = ServiceLocator.Current.GetInstance<IConfigurationService>();
            _serverKey = serverKey;
            _components = components;
            _container = container;
            Devices = new ObservableCollection<G3DeviceInfo>();
            _valuesMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
            _deviceType = deviceType;
            IsDeviceSearchEnabled = isEnabledDeviceSeach;

            ScanDevicesCommand = new DelegateCommand(() =>
            {
                ScanG3Devices();
            });

            // The IsOpened setter raises no change notification, so the command raises it by hand
            // after closing.
            CancelCommand = new DelegateCommand(() =>
            {
                IsOpened = false;
                RaisePropertyChanged("IsOpened");
            });

            OKCommand = new DelegateCommand(() =>
            {
                IsOpened = false;
                RaisePropertyChanged("IsOpened");
                // Closes the list before applying the device; a null SelectedDevice leaves every
                // parameter unchanged.
                SetG3Values(SelectedDevice);
            });

            LoadData();
        }

        
        /// <summary>
        /// Builds the commands but sets no container, server key, components or device type, and
        /// does not call LoadData. ScanG3Devices then passes whatever ServerKey and DeviceType
        /// hold, which keep their defaults unless assigned through the setters.
        /// </summary>
        public GatewayConfigurationParameterViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool isEnabledDeviceSeach = true)
                : base(paramValue, shouldChangedBeIgnored)
        {
            _service = ServiceLocator.Current.GetInstance<IConfigurationService>();
            Devices = new ObservableCollection<G3DeviceInfo>();
            _valuesMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
            IsDeviceSearchEnabled = isEnabledDeviceSeach;
            ScanDevicesCommand = new DelegateCommand(() =>
            {
                ScanG3Devices();
            });

            CancelCommand = new DelegateCommand(() =>
            {
                IsOpened = false;
                RaisePropertyChanged("IsOpened");
            });

            OKCommand = new DelegateCommand(() =>
            {
                IsOpened = false;
                RaisePropertyChanged("IsOpened");
                SetG3Values(SelectedDevice);
            });
        }

        public bool IsDeviceSearchEnabled { get; set; }

        /// <summary>
        /// Each target parameter is looked up in _valuesMap, which LoadData fills only with the
        /// parameters the container added. A missing key skips that field, so with an empty map
        /// nothing changes.
        /// </summary>
        private void SetG3Values(G3DeviceInfo selectedDevice)
        {
            if (selectedDevice == null)
            {
                return;
            }

            ConfigurationParameterBase parameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhysicalDevicePortName);
            ConfigurationParameterViewModel viewmodelParameter;
            if (_valuesMap.TryGetValue(parameter, out viewmodelParameter))
            {
                viewmodelParameter.SetNewValue(new FENROBEXValue<string>(selectedDevice.Com, FENROBEXType.STRING));
            }

            parameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhysicalDevicePortBaudRate);
            if (_valuesMap.TryGetValue(parameter, out viewmodelParameter))
            {
                viewmodelParameter.SetNewValue(new FENROBEXValue<int>(selectedDevice.Baudrate, FENROBEXType.INT4));
            }

            // This key is a newly built CustomConfiguration, so the lookup finds an entry only if
            // ConfigurationParameterBase equality and hash code compare by content. The gateway
            // URL parameter receives the device's model code.
            parameter = new CustomConfiguration(CustomConfigurationEnum.GatewayURL, FENROBEXType.STRING);
            if (_valuesMap.TryGetValue(parameter, out viewmodelParameter))
            {
                viewmodelParameter.SetNewValue(new FENROBEXValue<string>(selectedDevice.ModelCode, FENROBEXType.STRING));
            }

            parameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhysicalDevicePortHDLCAddress);
            if (_valuesMap.TryGetValue(parameter, out viewmodelParameter))
            {
                // BoxCode is wrapped as an unsigned 2-byte value to match the UINT2 type.
                viewmodelParameter.SetNewValue(new FENROBEXValue<ushort>(selectedDevice.BoxCode, FENROBEXType.UINT2));
            }

            parameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GateWaySerialNumber);
            if (_valuesMap.TryGetValue(parameter, out viewmodelParameter))
            {
                viewmodelParameter.SetNewValue(new FENROBEXValue<string>(selectedDevice.SerialNumber, FENROBEXType.STRING));
            }
        }

        /// <summary>
        /// Has no notification of its own; LoadData raises ShowTelbetecDeviceSearchButton after
        /// assigning it.
        /// </summary>
        public bool ShowTelbetecDeviceSearchButton
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Setting true starts a new scan every time, even when the list is already open; setting
        /// false only stores the flag. No PropertyChanged is raised here, so callers raise IsOpened
        /// themselves.
        /// </summary>
        public bool IsOpened
        {
            get 
            { 
                return _isOpen; 
            }
            set 
            { 
                _isOpen = value;
                if(_isOpen == true)
                {
                    ScanG3Devices();
                }
            }
        }

        public WizardVisualState VisualState
        { 
            get 
            { 
                return _vState; 
            }
            set
            {
                _vState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// Has no change notification; ScanG3Devices raises IsListOfDevicesShown after each
        /// assignment.
        /// </summary>
        public bool IsListOfDevicesShown
        {
            get;
            set;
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

        #endregion

        public ICommand ScanDevicesCommand
        { get; set; }
        public ICommand CancelCommand
        { get; set; }
        public ICommand OKCommand
        { get; set; }


        public string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }
        /// <summary>
        /// Exposes the same dictionary that SetG3Values reads. Assigning a new one replaces the
        /// map, and LoadData then clears and fills whichever map is current.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> ConfigurationMap
        {
            get { return _valuesMap; }
            set { _valuesMap = value; }
        }
        public ServerCompositeKey ServerKey
        { set { _serverKey = value; } }
        public IEnumerable<Guid> Components
        { set { _components = value; } }
        public G3DeviceInfo SelectedDevice 
        { get; set; }

        /// <summary>
        /// Empty override, so this view model does nothing when the base class calls
        /// NotifyOnChange.
        /// </summary>
        protected override void NotifyOnChange()
        {
        }

        /// <summary>
        /// This is async void, so an exception thrown by GetG3Devices is caught here and shown as a
        /// failed scan. The list is cleared and hidden first so results from an earlier scan never
        /// show while this one runs.
        /// </summary>
        protected async void ScanG3Devices()
        {
            Devices.Clear();
            IsListOfDevicesShown = false;
            RaisePropertyChanged("IsListOfDevicesShown");
            VisualState = WizardVisualState.Search;

            FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>> devices;
            try
            {
                // Uses the server key and device type held at the time of the call.
                devices = await _service.GetG3Devices(_serverKey, _deviceType);
            }
            catch (Exception ex)
            {
                VisualState = WizardVisualState.Failed;
                NotificationMessage = ex.Message;
                return;
            }

            // Devices are added only on an OK status. Any other status shows the failed state with
            // the status description and leaves the list hidden and empty.
            if (devices.ResponseStatus == PQZStatus.OK)
            {
                foreach (G3DeviceInfo device in devices.Response)
                {
                    Devices.Add(device);
                }

                VisualState = WizardVisualState.Normal;
                IsListOfDevicesShown = true;
                RaisePropertyChanged("IsListOfDevicesShown");
            }
            else
            {
                VisualState = WizardVisualState.Failed;
                NotificationMessage = devices.ResponseStatus.Description();
            }
        }

        private async void LoadData()
        {
            // Skips the load when there is no value or the value equals a NoValue of the
            // parameter's type, leaving the map and the container untouched.
            if (_value != null && !_value.Equals(new NoValue(Parameter.ParameterType)))
            {
                try
                {
                    if(_container != null)
                    {
                        _container.ClearDynamiclyAddedParametersParameter(this);
                    }
                    _valuesMap.Clear();

                    // Expects a string value; the gateway code read here later decides whether the
                    // search button shows.
                    var fenrobexValue = _value as FENROBEXValue<string>;
                    string gatewayCode = fenrobexValue.Value;

                    // Sends the current parameter and value with an OK status, and an empty string
                    // as the last argument.
                    var configs = await _service.GetConfigurationOfGateway(_serverKey, _components, new ClientConfigurationParameterAndValue(base.Parameter, base.Value, PQZStatus.OK), "");

                    if(configs.ResponseStatus == PQZStatus.OK)
                    {
                        if(_container != null)
                        {
                            // Clearing again after the await removes anything added to the
                            // container for this parameter while the request was pending, so only
                            // this response's parameters remain.
                            _container.ClearDynamiclyAddedParametersParameter(this);
                            var newVms = _container.AddParameters(this, configs.Response);
                            foreach(var vm in newVms)
                            {
                                // Keys each view model by its parameter; a repeated parameter
                                // overwrites the earlier entry.
                                _valuesMap[vm.Parameter] = vm;
                            }
                        }
                    }

                    // The search button shows only for the "Telbetec" gateway code and only when
                    // search is enabled. It is updated only when the load does not throw.
                    ShowTelbetecDeviceSearchButton = IsTelbetec(gatewayCode) && IsDeviceSearchEnabled;
                    RaisePropertyChanged("ShowTelbetecDeviceSearchButton");
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the service call, is logged, and the
                    // search button keeps its earlier state.
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        private bool IsTelbetec(string gatewayCode)
        {
            // Uses an exact, case-sensitive comparison; null and empty codes give false.
            return !string.IsNullOrEmpty(gatewayCode) && gatewayCode == "Telbetec";
        }

        public ObservableCollection<G3DeviceInfo> Devices
        {
            get;
            set;
        }

        /// <summary>
        /// Called through ConfigurationGroup.ISelectItem with the picked item. Closes the list
        /// first, applies only G3DeviceInfo items and ignores anything else.
        /// </summary>
        public void Select(object o)
        {
            try
            {
                IsOpened = false;
                RaisePropertyChanged("IsOpened");

                var gateway = o as G3DeviceInfo;
                if (gateway != null)
                {
                    SetG3Values(gateway);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
    }
}
