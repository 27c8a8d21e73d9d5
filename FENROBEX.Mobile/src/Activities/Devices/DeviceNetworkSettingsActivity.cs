/*
 * Shows and edits a connected device's network settings for two interfaces, each with a DHCP
 * switch, an IP address and a subnet mask. OnCreate binds the views, takes the device gateway from
 * the application, and stores the gateway's edit-state dictionary in GenericTextWatcher's static
 * ConfEditedMap so that every watcher and switch handler records changes into it. It then fills
 * the UI from the gateway's cached values. Pull-to-refresh and UpdateDeviceConfs later reload
 * those values through the gateway and reset label colours and edit state. When DHCP is on for an
 * interface, that interface's address and mask controls are disabled.
 */
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Activities.Devices;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using FENROBEX.Mobile.Dialogs;

using System.Threading.Tasks;
using FENROBEX.Data.Common;
using AndroidX.SwipeRefreshLayout.Widget;
using FENROBEX.Mobile.Fragments.Device;
using Android.Runtime;
using System;
using FENROBEX.Mobile.Core.Communication;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.Snackbar;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;



namespace FENROBEX.Mobile.Activities.Devices
{
    /// <summary>
    /// ParentActivity makes the toolbar's up arrow lead back to MainActivity; OnOptionsItemSelected
    /// routes that arrow through OnBackPressed.
    /// </summary>
    [Activity(Label = "DeviceNetworkSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class DeviceNetworkSettingsActivity : DeviceSettingConfBaseActivity, SwipeRefreshLayout.IOnRefreshListener
    {

        /// <summary>
        /// The same gateway object is also stored in the inherited
        /// _generalDeviceTypeConnectionGateway field in OnCreate, so this activity and its base act
        /// on one connection.
        /// </summary>
        private G4DeviceConnectionGateway _deviceConnectionGateway;

        //All views defined in the gui layout
        private TextView _DHCPTxtView1;
        private TextView _DHCPTxtView2;
        private TextView _ipAddressView1;
        private TextView _ipAddressView2;
        private TextView _subnetmaskTxtView1;
        private TextView _subnetmaskTxtView2;
        private EditText _ipAddressField1;
        private EditText _subnetField1;
        private EditText _ipAddressField2;
        private EditText _subnetField2;
        private Switch _DHCPSwitch1;
        private Switch _DHCPSwitch2;
        private SwipeRefreshLayout _swipeRefreshLayout;

        //The original text colors, used to reset the labels
        private ColorStateList _originalColors;

        //To show snackbar
        private CoordinatorLayout _rootLayout;

        //Edited configuration values and their state
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;
        /// <summary>
        /// Its Click is wired to the inherited OnFABClick handler.
        /// </summary>
        private FloatingActionButton _updateConfFAB;

        public static bool IsRunning { get; set; } = false;



        protected override void OnCreate(Bundle savedInstanceState)
        {

 


            base.OnCreate(savedInstanceState);
            // The layout must be set before any FindViewById call below, or those lookups find
            // nothing.
            SetContentView(FENROBEX.Mobile.Resource.Layout.DeviceNetworkSettingsLayout);

            RequestedOrientation = ScreenOrientation.Portrait;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(FENROBEX.Mobile.Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            SupportActionBar.Title = "Settings - Network";

            _rootLayout = FindViewById<CoordinatorLayout>(FENROBEX.Mobile.Resource.Id.coordinatorLayout);
            // The cast throws InvalidCastException if the application's gateway is not a
            // G4DeviceConnectionGateway.
            _deviceConnectionGateway = (G4DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;

            _DHCPTxtView1 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.dHCPTxtView);
            _DHCPTxtView2 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.dHCPTxtView2);
            _ipAddressView1 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.ipadressTxtView);
            _ipAddressView2 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.ipadressTxtView2);
            _subnetmaskTxtView1 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.subnetmaskTxtView);
            _subnetmaskTxtView2 = FindViewById<TextView>(FENROBEX.Mobile.Resource.Id.subnetmaskTxtView2);

            _ipAddressField1 = FindViewById<EditText>(FENROBEX.Mobile.Resource.Id.ipadressEditTxtView);
            _subnetField1 = FindViewById<EditText>(FENROBEX.Mobile.Resource.Id.subnetmaskEditTxtView);
            _ipAddressField2 = FindViewById<EditText>(FENROBEX.Mobile.Resource.Id.ipadressEditTxtView2);
            _subnetField2 = FindViewById<EditText>(FENROBEX.Mobile.Resource.Id.subnetmaskEditTxtView2);

            _DHCPSwitch1 = FindViewById<Switch>(FENROBEX.Mobile.Resource.Id.dHCPSwitchButton);
            _DHCPSwitch2 = FindViewById<Switch>(FENROBEX.Mobile.Resource.Id.dHCPSwitchButton2);

            _updateConfFAB = FindViewById<FloatingActionButton>(FENROBEX.Mobile.Resource.Id.fabSaveConf);
            _updateConfFAB.Click += OnFABClick;

            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(FENROBEX.Mobile.Resource.Id.swipeRefreshLayout);

            // Captured before any label is recoloured, so ResetMandatoryTextViewColors can restore
            // the untouched look.
            _originalColors = _ipAddressView1.TextColors;

            _swipeRefreshLayout.SetOnRefreshListener(this);

            // The static map must be assigned before LoadConfigurationIntoUI creates the watchers
            // and before any switch click, because both read GenericTextWatcher.ConfEditedMap.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetNetworkWindowConfValState();
            _confEditedMap = GenericTextWatcher.ConfEditedMap;

            // Both switches share one handler, which tells them apart by comparing the sender
            // reference.
            _DHCPSwitch1.Click += OnSwitchClick;
            _DHCPSwitch2.Click += OnSwitchClick;


            // Passing false marks the first load, so the DHCP enable state is applied and the text
            // watchers are attached exactly once.
            LoadConfigurationIntoUI(false);
        }

        private void OnSwitchClick(object? sender, EventArgs e)
        {
            // The cast holds because this handler is only attached to the two switches.
            Switch mySwitch = (Switch)sender;

            if (mySwitch == _DHCPSwitch1)
            {
                ConfigurationParameterBase conf = new CustomConfiguration(CustomConfigurationEnum.dhcpEnabled, FENROBEXType.PQTYPE_UINT);
                // Checked.ToString() yields "True" or "False". That string is handed to the
                // gateway together with the DHCP label, so the change is recorded in the shared
                // map against the dhcpEnabled key.
                _deviceConnectionGateway.ChangeToUpdatedStatus(GenericTextWatcher.ConfEditedMap, conf, mySwitch.Checked.ToString(), _DHCPTxtView1);

                // Runs after the change is recorded, so the interface 1 address and mask inputs
                // follow the new switch position straight away.
                ChangeEnableStatusOnDHCPSwitchClick(mySwitch.Checked);
            }
            else if (mySwitch == _DHCPSwitch2)
            {
                ConfigurationParameterBase conf = new CustomConfiguration(CustomConfigurationEnum.dhcpEnabled2, FENROBEXType.PQTYPE_UINT);
                _deviceConnectionGateway.ChangeToUpdatedStatus(GenericTextWatcher.ConfEditedMap, conf, mySwitch.Checked.ToString(), _DHCPTxtView2);

                ChangeEnableStatusOnDHCPSwitchClick2(mySwitch.Checked);
            }

          

        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Android.Resource.Id.Home is the toolbar's up arrow; returning true stops further
            // menu handling.
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }



        /// <summary>
        /// Reads six values from the gateway's NetConfigurationParametersVal, two DHCP flags and an
        /// address and mask for each interface, and writes them into the switches and fields. When
        /// a value is missing, DHCP falls back to off and text falls back to an empty string.
        /// isRefreshingData picks between first-time setup, which attaches watchers, and a refresh,
        /// which resets colours and edit state.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {

            //DHCP
            ConfigurationParameterBase conf = new CustomConfiguration(CustomConfigurationEnum.dhcpEnabled, FENROBEXType.PQTYPE_UINT);
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(conf, out bool dhcpEnabled))
            {
                dhcpEnabled = false;                   //By default it is Off
            }
            _DHCPSwitch1.Checked = dhcpEnabled;



            //DHCP2
            ConfigurationParameterBase netConf = new CustomConfiguration(CustomConfigurationEnum.dhcpEnabled2, FENROBEXType.PQTYPE_UINT);
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(netConf, out bool dhcpEnabled2))
            {
                dhcpEnabled2 = false;                   //By default it is Off
            }
            _DHCPSwitch2.Checked = dhcpEnabled2;


            //IP 1
            ConfigurationParameterBase wan1ConfParam = new CustomConfiguration(CustomConfigurationEnum.wan1Address, FENROBEXType.PQTYPE_IPV4);
            // If the device reported no wan1 address, TryGetConfigurationValue returns false and
            // the field is set to "".
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(wan1ConfParam, out string ip1))
            {
                ip1 = "";
            }
            // On a refresh the watchers from the first load are already attached, so assigning
            // Text here can fire them. This is why the resets in the else branch run only after
            // all six fields are set.
            _ipAddressField1.Text = ip1;



            //IP2 
            ConfigurationParameterBase wan2ConfParam = new CustomConfiguration(CustomConfigurationEnum.wan2Address, FENROBEXType.PQTYPE_IPV4);
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(wan2ConfParam, out string ip2))
            {
                ip2 = "";
            }
            _ipAddressField2.Text = ip2;


            //SUBNET 
            ConfigurationParameterBase subnet1ConfParam = new CustomConfiguration(CustomConfigurationEnum.wan1Mask, FENROBEXType.PQTYPE_IPV4);
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(subnet1ConfParam, out string subnet1))
            {
                subnet1 = "";
            }
            _subnetField1.Text = subnet1;


            //SUBNET2
            ConfigurationParameterBase subnet2ConfParam = new CustomConfiguration(CustomConfigurationEnum.wan2Mask, FENROBEXType.PQTYPE_IPV4);
            if (!_deviceConnectionGateway.NetConfigurationParametersVal.TryGetConfigurationValue(subnet2ConfParam, out string subnet2))
            {
                subnet2 = "";
            }
            _subnetField2.Text = subnet2;

            // Watchers are added only on the first load; adding them on every refresh would stack
            // duplicate listeners on each field.
            if (!isRefreshingData)
            {
                ChangeEnableStatusOnDHCPSwitchClick(dhcpEnabled);
                ChangeEnableStatusOnDHCPSwitchClick2(dhcpEnabled2);
                // Each watcher gets the label to mark, the configuration key, and the field's text
                // as just loaded, which is the starting value for its change tracking.
                _ipAddressField1.AddTextChangedListener(new GenericTextWatcher(_ipAddressView1, wan1ConfParam, _ipAddressField1.Text));
                _ipAddressField2.AddTextChangedListener(new GenericTextWatcher(_ipAddressView2, wan2ConfParam, _ipAddressField2.Text));
                _subnetField1.AddTextChangedListener(new GenericTextWatcher(_subnetmaskTxtView1, subnet1ConfParam, _subnetField1.Text));
                _subnetField2.AddTextChangedListener(new GenericTextWatcher(_subnetmaskTxtView2, subnet2ConfParam, _subnetField2.Text));
            }
            else
            {
                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }

           
        }



        /// <summary>
        /// Shows a progress dialog that cannot be cancelled, then sends the edited values through
        /// SetNetworkWindowConfs. On OK it reloads every network setting and redraws the UI. On
        /// NOT_ENOUGH_PRIVILEGES or BAD_CRC it opens the admin credentials dialog instead of a
        /// snackbar. Any other status only shows a snackbar.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            var dialog = ProgressDialog.Show(this, "Please wait...", "Updating Configurations", true, false);

            var setResult = await _deviceConnectionGateway.SetNetworkWindowConfs();
            var status = setResult;

            if (status == PQZStatus.OK)     //Now load all network confs to reflect in UI; i.e, in case some of them were not found in the network window
            {

                var result = await _deviceConnectionGateway.LoadNetworkConfsSettings();
                // The reload result replaces the set result, so a successful write followed by a
                // failed reload returns and shows the reload status.
                status = result;
                LoadConfigurationIntoUI(true);

                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);

            }
            else if (status == PQZStatus.NOT_ENOUGH_PRIVILEGES || status == PQZStatus.BAD_CRC)
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment fragment = new AdminCredentialsDialogFragment();
                fragment.Show(transaction, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }

            // Reached on all three status branches, after the awaited calls finish.
            dialog.Dismiss();

            return status;
        }


        /// <summary>
        /// If no edits are pending, it reloads from the device and always shows a snackbar with the
        /// status, but only redraws the UI on OK. If edits are pending, it opens
        /// SetOrRefreshDialogFragment and lets the inherited OnSetOrRefresh handler act on the
        /// choice.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            if (!_deviceConnectionGateway.IsConfChanged(GenericTextWatcher.ConfEditedMap))
            {
                var result = await _deviceConnectionGateway.LoadNetworkConfsSettings();
                var status = result;
                if (status == PQZStatus.OK)
                {
                    // true keeps the watchers attached in OnCreate and resets labels and edit
                    // state instead.
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }
            else
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                SetOrRefreshDialogFragment fragment = SetOrRefreshDialogFragment.NewInstance(false);

                fragment.SaveOrRefresh += OnSetOrRefresh;
                fragment.Show(transaction, "loadSetOrRefreshDialogFragment");
            }

            // In the pending-edits branch the dialog has only been shown, not answered, so the
            // spinner stops before the user chooses.
            _swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Clears the recorded edit state and restores every label to its captured original colour.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetTxtViewValState();
            ResetMandatoryTextViewColors();
        }

        private void ResetTxtViewValState()
        {
            // A fresh dictionary is taken from the gateway and passed to the inherited overload
            // that takes the dictionary.
            var allConfParams = _deviceConnectionGateway.GetNetworkWindowConfValState();      //Save all conf here in the Dictionary
            ResetTxtViewValState(allConfParams);
        }


        private void ResetMandatoryTextViewColors()        //The ColorStateList saved in the Activity is used here to restore the text view colors
        {
            //DHCP
            _DHCPTxtView1.SetTextColor(_originalColors);
            _DHCPTxtView2.SetTextColor(_originalColors);

            //IP address
            _ipAddressView1.SetTextColor(_originalColors);
            _ipAddressView2.SetTextColor(_originalColors);

            //Subnet
            _subnetmaskTxtView1.SetTextColor(_originalColors);
            _subnetmaskTxtView2.SetTextColor(_originalColors);
        }


        /// <summary>
        /// DHCP on disables interface 1's address and mask fields and their labels; off enables all
        /// four. For example, a checked switch leaves _ipAddressField1 and _subnetField1
        /// uneditable.
        /// </summary>
        private void ChangeEnableStatusOnDHCPSwitchClick(bool dhcpEnabled)
        {
            if (dhcpEnabled)
            {
                _ipAddressField1.Enabled = false;
                _subnetField1.Enabled = false;
                _ipAddressView1.Enabled = false;
                _subnetmaskTxtView1.Enabled = false;
            }
            else
            {
                _ipAddressField1.Enabled = true;
                _subnetField1.Enabled = true;
                _ipAddressView1.Enabled = true;
                _subnetmaskTxtView1.Enabled = true;
            }
        }

        /// <summary>
        /// The same rule for interface 2, driven by the second DHCP switch and by dhcpEnabled2 on
        /// the first load.
        /// </summary>
        private void ChangeEnableStatusOnDHCPSwitchClick2(bool dhcpEnabled2)
        {
            if (dhcpEnabled2)
            {
                _ipAddressField2.Enabled = false;
                _subnetField2.Enabled = false;
                _ipAddressView2.Enabled = false;
                _subnetmaskTxtView2.Enabled = false;
            }
            else
            {
                _ipAddressField2.Enabled = true;
                _subnetField2.Enabled = true;
                _ipAddressView2.Enabled = true;
                _subnetmaskTxtView2.Enabled = true;
            }
        }
    }
}
