/*
 * A view model for a device-IP configuration parameter that lets the user pick a device from a
 * scanned list. A scan asks IConfigurationService for the devices of DeviceType on ServerKey and
 * parses each entry into a PhysicalDeviceViewModule. It preselects the one whose IP equals the
 * current string Value. While VisualState is LoadingData, the scan, cancel, OK and configure
 * commands and CanClose are all disabled. The first opening triggers a scan. OK writes the
 * selected IP into Value and raises DeviceSelected. Cancel resets the selection from Value. For
 * the Pure_3_Phase device type, configure commands open device special settings through the dialog
 * controller.
 */
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DeviceIPConfigurationParameterViewModel : ConfigurationParameterViewModel,
        ICloseViewModel, ISelectItem
    {
        #region Constants
        /// <summary>
        /// Turns on the configure buttons and is also one of the scan-supported device types.
        /// </summary>
        private const string  PURE3PHASE = "Pure_3_Phase";
        #endregion

        private IConfigurationService _service;
        private IDialogController _dController;

        private MessageWindowVisualState _vState;

        private string _nMessage;

        private bool _isOpend;

        /// <summary>
        /// True while the SelectedDevice setter marks a device as selected. dvm_SelectionChanged
        /// returns early while it is set, so a SelectionChanged raised by that marking does not
        /// re-enter the setter.
        /// </summary>
        private bool _inSelection;

        /// <summary>
        /// Makes sure only the first opening starts a scan automatically.
        /// </summary>
        private bool isInitialized = false;

        private PhysicalDeviceViewModule _selectedDevice;

        private string _deviceType = string.Empty;

        /// <summary>
        /// DeviceType must match one of these strings exactly for IsDeviceScanSupported to be true.
        /// </summary>
        private HashSet<string> _supportedForScanDevices;

        public DeviceIPConfigurationParameterViewModel(IClientConfigurationParameterAndValue paramValue, string deviceType, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored)
        {
            DeviceType = deviceType;

            ConfigureCommand = new DelegateCommand(ConfigurePure, CanConfigure);
            ConfigurePureForOtherNetworkCommand = new RelayCommand(ConfigurePureForOtherNetwork, CanConfigurePureOfOtherNetwork);

            InitSupportedByScanDevices();

            ScanDevicesCommand = new DelegateCommand(StartScanDEvices, CanScan);
            AvailableDevices = new ObservableCollection<PhysicalDeviceViewModule>();
            CancelCommand = new DelegateCommand(Cancel, CanScan);
            // OK is enabled only when no scan is loading and a device is selected.
            OKCommand = new DelegateCommand(() => { CloseDeviceList(true); }, CanSaveSelectedDevice);

            // Both constructors resolve their services from the global locator, so these must be
            // registered before any instance is built.
            IServiceLocator l = ServiceLocator.Current;
            this._service = l.GetInstance<IConfigurationService>();
            this._dController = l.GetInstance<IDialogController>();
        }

        private void InitSupportedByScanDevices()
        {
            this._supportedForScanDevices = new HashSet<string>();

            _supportedForScanDevices.Add("G4_Fix");
            _supportedForScanDevices.Add("G4_Portable");
            _supportedForScanDevices.Add("G5");
            _supportedForScanDevices.Add("G3");
            _supportedForScanDevices.Add(PURE3PHASE);
        }

        /// <summary>
        /// This constructor leaves DeviceType empty. The empty string is not in the supported set,
        /// so IsDeviceScanSupported stays false until DeviceType is assigned.
        /// </summary>
        public DeviceIPConfigurationParameterViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored)
        {
            InitSupportedByScanDevices();

            ConfigureCommand = new DelegateCommand(ConfigurePure, CanConfigure);
            ScanDevicesCommand = new DelegateCommand(StartScanDEvices, CanScan);
            AvailableDevices = new ObservableCollection<PhysicalDeviceViewModule>();
            CancelCommand = new DelegateCommand(Cancel, CanScan);
            OKCommand = new DelegateCommand(() => { CloseDeviceList(true); }, CanSaveSelectedDevice);

            IServiceLocator l = ServiceLocator.Current;
            this._service = l.GetInstance<IConfigurationService>();
            this._dController = l.GetInstance<IDialogController>();
        }

        private bool CanConfigure()
        {
            return this.SelectedDevice != null && VisualState != MessageWindowVisualState.LoadingData;
        }

        /// <summary>
        /// Opens special settings for the selected device's IP. Only an OK status clears the
        /// selection and rescans, so the list reflects the device afterwards. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void ConfigurePure()
        {
            try
            {
                bool restart = this._dController.OpenDeviceSpecialSettings(ServerKey, SelectedDevice.IPAddress, DeviceType, true) == PQZStatus.OK;

                if (restart)
                {
                    SelectedDevice = null;
                    StartScanDEvices();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Enabled only when Value already holds a non-empty string IP.
        /// </summary>
        private bool CanConfigurePureOfOtherNetwork()
        {
            return !string.IsNullOrEmpty(GetSelectedIP());
        }

        public bool ShowConfigureButtonForOtherNetwork
        {
            get
            {
                return !string.IsNullOrEmpty(DeviceType) && DeviceType.Equals(PURE3PHASE);
            }
        }

        /// <summary>
        /// Uses the IP stored in Value instead of a scanned device, with false as the last
        /// argument. The dialog's result is ignored.
        /// </summary>
        private void ConfigurePureForOtherNetwork()
        {
            try
            {
                this._dController.OpenDeviceSpecialSettings(ServerKey, GetSelectedIP(), DeviceType, false);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public DelegateCommand ConfigureCommand { get; set; }

        public RelayCommand ConfigurePureForOtherNetworkCommand { get; set; }

        public DelegateCommand ScanDevicesCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand OKCommand { get; set; }

        /// <summary>
        /// The setter notifies ShowConfigPureButton because that property depends on the type.
        /// </summary>
        public string DeviceType
        {
            set
            {
                _deviceType = value;
                RaisePropertyChanged("ShowConfigPureButton");
            }
            get
            {
                return _deviceType;
            }
        }

        private bool CanSaveSelectedDevice()
        {
            return CanScan() && _selectedDevice != null;
        }

        public bool ShowConfigPureButton
        {
            get
            {
                return !string.IsNullOrEmpty(DeviceType) && DeviceType == PURE3PHASE;
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _nMessage;
            }
            set
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public MessageWindowVisualState VisualState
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

        public ServerCompositeKey ServerKey { get; set; }

        /// <summary>
        /// Example: DeviceType "G5" with IsEditable true gives true. "Pure_3_Phase" with IsEditable
        /// false gives false. Assigning to this property has no effect.
        /// </summary>
        public bool IsDeviceScanSupported
        {
            get
            {
                return IsEditable && SupportDeviceScan();
            }
            set
            {
            }
        }

        /// <summary>
        /// Raises IsDeviceScanSupported because that property depends on IsEditable.
        /// </summary>
        public override bool IsEditable
        {
            get
            {
                return base.IsEditable;
            }
            set
            {
                base.IsEditable = value;
                this.RaisePropertyChanged("IsDeviceScanSupported");
            }
        }

        /// <summary>
        /// Checks if the device allowes scan for devices
        /// </summary>
        /// <returns>True if the device allowes scan for devices otherwise false.</returns>
        private bool SupportDeviceScan()
        {
            return this._supportedForScanDevices.Contains(DeviceType);
        }

        public bool IsListOfDevicesShown { set; get; }

        /// <summary>
        /// The first assignment of true starts a scan. Later openings reuse the existing list, and
        /// the scan command rescans.
        /// </summary>
        public bool IsOpened
        {
            set
            {
                _isOpend = value;

                if (!isInitialized
                    && _isOpend)
                {
                    isInitialized = true;

                    StartScanDEvices();
                }
            }
            get { return _isOpend; }
        }

        public ObservableCollection<PhysicalDeviceViewModule> AvailableDevices { set; get; }

        /// <summary>
        /// A null value clears the selection and still notifies. A non-null device is marked
        /// selected and the OK and configure commands re-query their enabled state.
        /// </summary>
        public PhysicalDeviceViewModule SelectedDevice
        {
            set
            {
                _selectedDevice = value;

                if (value != null)
                {
                    _inSelection = true;

                    _selectedDevice = value;
                    _selectedDevice.IsSelected = true;
                    OKCommand.RaiseCanExecuteChanged();

                    _inSelection = false;
                }
                RaisePropertyChanged("SelectedDevice");
                this.ConfigureCommand.RaiseCanExecuteChanged();
            }
            get
            {
                return _selectedDevice;
            }
        }

        /// <summary>
        /// Async void, so a failed service call or response handling is caught by the try below
        /// and shown as a failed scan.
        /// </summary>
        private async void StartScanDEvices()
        {
            // Setting LoadingData first makes CanScan, CanConfigure and CanClose return false
            // while the request runs. The CanExecuteChanged calls push that to the bound buttons.
            VisualState = MessageWindowVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Msg_StartScanForDevices", "Start scan devices...");
            if (ScanDevicesCommand != null)
            {
                ScanDevicesCommand.RaiseCanExecuteChanged();
            }
            if (ConfigureCommand != null)
            {
                ConfigureCommand.RaiseCanExecuteChanged();
            }
            IsListOfDevicesShown = false;
            RaisePropertyChanged("IsListOfDevicesShown");

            try
            {
                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> r = await _service.GetListOfDevicesAsync(ServerKey, DeviceType);
                // On a non-OK status, the translated status is shown and the list stays hidden.
                if (r.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = MessageWindowVisualState.Fail;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(r.ResponseStatus);

                    return;
                }

                VisualState = MessageWindowVisualState.NotificationsHidden;
                this.ScanDevicesCommand.RaiseCanExecuteChanged();
                // The previous results are cleared before refilling so a rescan does not duplicate
                // entries.
                AvailableDevices.Clear();

                // A missing device list leaves an empty list, which is still shown.
                ListValuesContainer<string> devices = r.Response.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ACQ_LIST_OF_DEVICES);
                // The IP already stored in Value is used to preselect the matching scanned device.
                string selectedIP = GetSelectedIP();

                if (devices != null)
                {
                    FillDevices(devices, selectedIP);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception message is shown as is, and the list stays hidden.
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = ex.Message;
                return;
            }
            // Reached only after a successful response.
            IsListOfDevicesShown = true;
            RaisePropertyChanged("IsListOfDevicesShown");
            ScanDevicesCommand.RaiseCanExecuteChanged();

            if (ConfigureCommand != null)
            {
                ConfigureCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Returns the empty string when Value is null or not a string value. Callers treat that as
        /// "no IP".
        /// </summary>
        private string GetSelectedIP()
        {
            string selectedIP = string.Empty;

            if (this.Value != null)
            {
                FENROBEXValue<string> val = this.Value as FENROBEXValue<string>;

                if (val != null)
                {
                    selectedIP = val.Value;
                }
            }
            return selectedIP;
        }

        /// <summary>
        /// Entries that TryParseDevice rejects are skipped. Each device that matches deviceIP
        /// becomes SelectedDevice, so if several share the IP the last one wins. Every added device
        /// is subscribed so clicks in the list update SelectedDevice.
        /// </summary>
        private void FillDevices(ListValuesContainer<string> devices, string deviceIP)
        {
            PhysicalDevice device;
            foreach (string dev in devices)
            {
                if (PhysicalDevice.TryParseDevice(dev, out device))
                {
                    PhysicalDeviceViewModule pdvm = new PhysicalDeviceViewModule(device);

                    pdvm.SelectionChanged += this.dvm_SelectionChanged;

                    if (pdvm.IPAddress == deviceIP)
                    {
                        SelectedDevice = pdvm;
                    }

                    AvailableDevices.Add(pdvm);
                }
            }
        }

        /// <summary>
        /// Only a device becoming selected changes SelectedDevice. Deselection events are ignored.
        /// </summary>
        private void dvm_SelectionChanged(object sender, EventArgs e)
        {
            if (_inSelection)
                return;

            PhysicalDeviceViewModule pd = sender as PhysicalDeviceViewModule;

            if (pd != null
                && pd.IsSelected)
            {
                SelectedDevice = pd;
            }
        }

        private bool CanScan()
        {
            return _vState != MessageWindowVisualState.LoadingData;
        }

        /// <summary>
        /// Saving writes the selected device's IP into Value and raises DeviceSelected. The value
        /// change is raised even when nothing is selected. Cancelling resets the selection to the
        /// device matching Value: a null Value clears it, and no match keeps the current selection.
        /// Any exception is logged, and the list is closed in every case.
        /// </summary>
        public void CloseDeviceList(bool saveSelected = false)
        {
            try
            {
                if (saveSelected)
                {
                    if (_selectedDevice != null)
                    {
                        this.Value = new FENROBEXValue<string>(_selectedDevice.IPAddress, FENROBEXType.STRING);

                        if (this.DeviceSelected != null)
                        {
                            this.DeviceSelected(this, this._selectedDevice);
                        }
                    }
                    RaisePropertyChanged(VALUE_FIELD_NAME);
                }
                else
                {
                    if(this.Value == null)
                    {
                        SelectedDevice = null;
                    }
                    else
                    {
                        FENROBEXValue<string> val = this.Value as FENROBEXValue<string>;

                        for (int i = 0; i < this.AvailableDevices.Count; i++)
                        {
                            if (this.AvailableDevices[i].IPAddress == val.Value)
                            {
                                this.SelectedDevice = this.AvailableDevices[i];
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            // Setting false never triggers a scan. Only the first true does.
            IsOpened = false;
            RaisePropertyChanged("IsOpened");
        }

        public event EventHandler RequestClose;

        /// <summary>
        /// Closing is blocked while a scan is loading.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return _vState != MessageWindowVisualState.LoadingData;
            }
        }

        public void Cancel()
        {
            CloseDeviceList(false);
        }

        /// <summary>
        /// Selecting an item from the list commits its IP at once, without the OK step. A
        /// non-device argument leaves Value unchanged, but the list still closes and the change
        /// events still fire. FireChange is called here, while CloseDeviceList does not call it.
        /// </summary>
        public void Select(object o)
        {
            PhysicalDeviceViewModule pdViewModel = o as PhysicalDeviceViewModule;

            // if selected is recieved from the list 
            // configure the parameter directly
            if (pdViewModel != null)
            {
                this.Value = new FENROBEXValue<string>(pdViewModel.IPAddress, FENROBEXType.STRING);
            }

            RaisePropertyChanged(VALUE_FIELD_NAME);
            IsOpened = false;
            RaisePropertyChanged("IsOpened");

            this.FireChange();

            if (this.DeviceSelected != null)
            {
                this.DeviceSelected(this, pdViewModel);
            }
        }

        /// <summary>
        /// Raised by the OK path with the selected device and by Select with its argument, which
        /// may be null.
        /// </summary>
        public event EventHandler<PhysicalDeviceViewModule> DeviceSelected;
    }
}
