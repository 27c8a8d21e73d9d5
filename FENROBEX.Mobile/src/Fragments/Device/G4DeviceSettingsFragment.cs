/*
 * Shows and edits a G4 device's main-window settings: the site name and the PQZIP record switch,
 * plus section rows that open the PQZIP-mode, power quality, network and time settings screens.
 * OnCreate takes the shared connection gateway and its main-window map of values and edited flags.
 * OnCreateView fills the controls from the gateway's stored values, then attaches a watcher and
 * click handlers that mark entries of that map as updated. A swipe refresh reloads from the device
 * only when nothing is pending. UpdateDeviceConfs writes the map to the device, reloads it and
 * redraws the window, and opens an admin credentials dialog on a DeviceIsSettings or
 * PERMISSION_DENIED status.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Dialogs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Fragments.Device
{
    /// <summary>
    /// Main Window of a specific device.
    /// </summary>
    public class G4DeviceSettingsFragment : DeviceMainSettingsFragment
    {
        #region Fields

        private View _rootLayout;
        private RelativeLayout _pqzipRecordSectionLayout;

        private RelativeLayout _siteNameSectionLayout;
        private RelativeLayout _pqzipModeSectionLayout;
        private RelativeLayout _pqSectionLayout;
        private RelativeLayout _networkSectionLayout;
        private RelativeLayout _timeSectionLayout;

        private Switch _pqzipRecSwitch;

        private G4DeviceConnectionGateway _deviceConnectionGateway;

        private EditText _siteNameField;

        private TextView _pqzipRecSwitchTxtView;

        private TextView _siteNameTxtView;

        /// <summary>
        /// Label colors captured from the site name label after the first load;
        /// ResetMandatoryTextViewColors puts both labels back to them, undoing any color applied to
        /// an edited label.
        /// </summary>
        private ColorStateList _originalColors;

        private Button _rebootBtn;

        private SwipeRefreshLayout _swipeRefreshLayout;

        /// <summary>
        /// Main-window map from configuration parameter to its value and edited flag. It is
        /// obtained from the gateway in OnCreate and again in OnStart, and is passed to the gateway
        /// when switch edits are recorded or pending changes are checked.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confValStateMap = null;

        private FloatingActionButton _updateConfFAB;
        /// <summary>
        /// Host activity captured in OnAttach; the cast there requires the fragment to be hosted by
        /// a DeviceConfDataActivity, whose action bar shows the site name.
        /// </summary>
        private DeviceConfDataActivity _baseActivity;
        /// <summary>
        /// True from OnCreate until OnCreateView finishes.
        /// </summary>
        private bool _isOnCreate;
        #endregion

        #region Public Functions

        /// <summary>
        /// When the Window is attached to the G4 Main Activity - initialize the object for the Main activity in the main thread
        /// </summary>
        /// <param name="context"></param>
        public override void OnAttach(Context context)
        {
            _baseActivity = (DeviceConfDataActivity)context;
            base.OnAttach(context);
        }

        /// <summary>
        /// Create the window
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The portable gateway is also stored in the G4 gateway field; the PQ section tests
            // its type again to choose the portable PQ screen. A gateway of any other type leaves
            // the field null, so the calls below require a G4 gateway.
            if (FENROBEXApplication.Instance.GeneralConnectionGateway is PortableDeviceConnectionGateway)
            {
                _deviceConnectionGateway = (PortableDeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            }
            else
            {
                _deviceConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as G4DeviceConnectionGateway;
            }
            _confValStateMap = _deviceConnectionGateway.GetMainWindowConfValState();
            // GenericTextWatcher.ConfEditedMap is static and shared with other settings fragments,
            // so it is pointed at this window's map here and again in OnStart.
            GenericTextWatcher.ConfEditedMap = _confValStateMap;
            // Also hands the gateway to the base fragment.
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;
            _isOnCreate = true;
        }

        /// <summary>
        /// Inflate the layout of the main window.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootLayout = inflater.Inflate(Resource.Layout.fragment_g4_device_settings, container, false);

            _pqzipRecSwitch = (Switch)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_pqzip_rec_on_off_switch);

            _siteNameField = (EditText)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_site_name_txt_field);

            _pqzipRecSwitchTxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_pqzip_rec_on_off_label);

            _siteNameTxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_site_name_txt_view);

            // Runs with isRefreshingData false, which attaches the site-name watcher once. It
            // needs the three controls found above and _baseActivity, but not _originalColors,
            // which is captured only afterwards.
            LoadConfigurationIntoUI(false);

            _swipeRefreshLayout = _rootLayout.FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);

            // Every label in this window uses the site name label's colors as its baseline.
            _originalColors = _siteNameTxtView.TextColors;

            _rebootBtn = (Button)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_device_settings_reboot_btn);

            // Detached again in OnDestroyView, so each new view gets exactly one reboot handler.
            _rebootBtn.Click += RebootDevice;

            // This fragment is the refresh listener, so a swipe calls OnRefresh.
            _swipeRefreshLayout.SetOnRefreshListener(this);


            SetSectionClick();

            // Starts with baseline colors and no edited flags, after the loaded values have been
            // written into the controls.
            ResetMandatoryTextViewColors();

            ResetTxtViewValState();

            _isOnCreate = false;
            return _rootLayout;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Another settings fragment may have repointed the static watcher map
            // (G4PQZipFixQualitySettingsFragment sets it to its PQZIP-mode map). So on every start
            // the map is fetched again from the gateway, and the field follows it.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetMainWindowConfValState();
            _confValStateMap = GenericTextWatcher.ConfEditedMap;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The other click handlers stay attached; only the reboot handler is removed, and
            // OnCreateView adds it again for the next view.
            _rebootBtn.Click -= RebootDevice;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Sets the click functionality in all sections.
        /// </summary>
        private void SetSectionClick()
        {
            _pqzipRecordSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_pqzip_rec_on_off_relative_layout);

            _siteNameSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_site_name_relative_layout);

            _pqzipModeSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_pqzip_settings_relative_layout);

            _pqSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_pq_settings_relative_layout);

            _networkSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_network_settings_relative_layout);

            _timeSectionLayout = (RelativeLayout)_rootLayout.FindViewById(Resource.Id.g4_device_settings_frgmnt_time_settings_relative_layout);

            // The switch and five section rows share OnImageClick, which tells them apart by
            // sender type and identity. The site name row found above gets no handler.
            _pqzipRecSwitch.Click += OnImageClick;

            _pqzipRecordSectionLayout.Click += OnImageClick;

            _pqzipModeSectionLayout.Click += OnImageClick;

            _pqSectionLayout.Click += OnImageClick;

            _networkSectionLayout.Click += OnImageClick;

            _timeSectionLayout.Click += OnImageClick;




        }

        /// <summary>
        /// Called when image has been clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnImageClick(object sender, System.EventArgs e)
        {
            PQZStatus loadStatus;
            ProgressDialog loadSettingsDialog;

            // A click on a row arrives as a RelativeLayout and a direct tap on the switch as a
            // Switch; for the switch this as-cast yields null and control goes to the else branch.
            RelativeLayout senderLayout = (sender as RelativeLayout);

            if (senderLayout != null)
            {

                // Tapping the record row flips the switch in code. Setting Checked does not raise
                // Click, so the switch branch below does not also run, and the new value is
                // recorded here as "True" or "False".
                if (senderLayout == _pqzipRecordSectionLayout)
                {
                    if (_pqzipRecSwitch.Checked)
                    {
                        _pqzipRecSwitch.Checked = false;
                    }
                    else
                    {
                        _pqzipRecSwitch.Checked = true;
                    }
                    ConfigurationParameterBase confPrmBase = new CustomConfiguration(CustomConfigurationEnum.PQZIP_REC_ON_OFF_SWITCH, FENROBEXType.BOOL);
                    _deviceConnectionGateway.ChangeToUpdatedStatus(_confValStateMap, confPrmBase, _pqzipRecSwitch.Checked.ToString(), _pqzipRecSwitchTxtView);
                }
                else
                {
                    // Modal, non-cancelable spinner held over whichever load runs below. It is
                    // dismissed after the chosen screen has been started or the error snackbar has
                    // been shown.
                    loadSettingsDialog = ProgressDialog.Show(Activity, "Please wait...", "Load Configurations Data", true, false);
                    if (senderLayout == _pqzipModeSectionLayout)
                    {
                        // Each section first loads its own configuration group from the device and
                        // opens its screen only on PQZStatus.OK; any other status is reported in a
                        // snackbar and no screen opens.
                        loadStatus = await _deviceConnectionGateway.LoadPQZipModeConfsSettings();

                        if (loadStatus == PQZStatus.OK)
                        {
                            Intent intent = new Intent(Activity, typeof(DevicePQZipSettingsActivity));
                            Activity.StartActivity(intent);
                        }
                        else
                        {
                            FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, loadStatus, 0, ConnectionEnum.DeviceConnected);
                        }

                    }
                    else if (senderLayout == _pqSectionLayout)
                    {
                        loadStatus = await _deviceConnectionGateway.LoadPowerQualityConfs();

                        if (loadStatus == PQZStatus.OK)
                        {
                            // One power quality load feeds two screens: the portable gateway opens
                            // the portable PQ activity, and any other G4 gateway opens the
                            // fixed-device one.
                            if (_deviceConnectionGateway is PortableDeviceConnectionGateway)
                            {
                                Intent intent = new Intent(Activity, typeof(PortablePQDeviceSettingsActivity));
                                Activity.StartActivity(intent);
                            }
                            else
                            {
                                Intent intent = new Intent(Activity, typeof(G4FixDevicePQSettingsActivity));
                                Activity.StartActivity(intent);
                            }
                        }
                        else
                        {
                            FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, loadStatus, 0, ConnectionEnum.DeviceConnected);
                        }
                    }
                    else if (senderLayout == _networkSectionLayout)
                    {
                        loadStatus = await _deviceConnectionGateway.LoadNetworkConfsSettings();

                        if (loadStatus == PQZStatus.OK)
                        {
                            Intent intent = new Intent(Activity, typeof(DeviceNetworkSettingsActivity));
                            Activity.StartActivity(intent);
                        }
                        else
                        {
                            FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, loadStatus, 0, ConnectionEnum.DeviceConnected);
                        }

                    }
                    else if (senderLayout == _timeSectionLayout)
                    {
                        loadStatus = await _deviceConnectionGateway.LoadTimeConfsSettings();

                        if (loadStatus == PQZStatus.OK)
                        {
                            Intent intent = new Intent(Activity, typeof(DeviceTimeSettingsActivity));
                            Activity.StartActivity(intent);
                        }
                        else
                        {
                            FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, loadStatus, 0, ConnectionEnum.DeviceConnected);
                        }
                    }
                    loadSettingsDialog.Dismiss();
                }
            }
            else // if sender is a switch
            {
                // Only _pqzipRecSwitch is wired as a Switch. By the time Click fires, the user's
                // tap has already toggled it, so its current Checked value is the new setting.
                Switch senderSwitch = (sender as Switch);
                if (senderSwitch != null)
                {
                    // We already know it's _pqzipRecSwitch (we have sent it before)
                    ConfigurationParameterBase confPrmBase = new CustomConfiguration(CustomConfigurationEnum.PQZIP_REC_ON_OFF_SWITCH, FENROBEXType.BOOL);
                    _deviceConnectionGateway.ChangeToUpdatedStatus(_confValStateMap, confPrmBase, senderSwitch.Checked.ToString(), _pqzipRecSwitchTxtView);
                    return;
                }
                else
                {
                    ConfigurationParameterBase siteNameconfPrmBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SITE_NAME);
                    _pqzipRecSwitchTxtView.SetTextColor(Android.Graphics.Color.Orange);
                    ConfValueAndState confValueAndState;
                    if (GenericTextWatcher.ConfEditedMap.TryGetValue(siteNameconfPrmBase, out confValueAndState))
                    {
                        confValueAndState.ConfVal = _pqzipRecSwitch.Checked.ToString();
                        confValueAndState.IsUpdated = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the device configuration into the UI of the window.
        /// </summary>
        public override void LoadConfigurationIntoUI(bool isRefreshingData)
        {

            // Site Name

            ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SITE_NAME);

            string siteName;
            // A site name missing from the gateway's main-window values shows as an empty field
            // and an empty title.
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue<string>(configurationParameterBase, out siteName))
            {
                siteName = "";
            }
            _siteNameField.Text = siteName;
            if (!_baseActivity.SupportActionBar.Title.Equals(siteName))
            {
                _baseActivity.SupportActionBar.Title = siteName;
            }

            // start pq rec 

            bool startPQRecord;
            ConfigurationParameterBase startPQRecordConfigurationParameterBase = new CustomConfiguration(CustomConfigurationEnum.PQZIP_REC_ON_OFF_SWITCH, FENROBEXType.BOOL);
            // A missing record value leaves the switch off.
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue<bool>(startPQRecordConfigurationParameterBase, out startPQRecord))
            {
                startPQRecord = false;
            }
            _pqzipRecSwitch.Checked = startPQRecord;


            // The watcher is attached only on the first load; refreshes reuse it, so repeated
            // loads do not stack listeners. Writing Text above also reaches that watcher on a
            // refresh, so colors and edited flags are reset after the values are written.
            if (!isRefreshingData)
            {
                GenericTextWatcher textWatcher = new GenericTextWatcher(_siteNameTxtView, configurationParameterBase, _siteNameField.Text);

                _siteNameField.AddTextChangedListener(textWatcher);
            }
            else
            {
                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }
        }

        /// <summary>
        /// Reloading from the device overwrites the controls and resets edited state. So it runs
        /// only when the gateway reports no change in _confValStateMap; otherwise
        /// SetOrRefreshDialogFragment is shown with this fragment as target. On reload, the
        /// snackbar reports the main load status, or the map refresh status when the load
        /// succeeded.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            if (!_deviceConnectionGateway.IsConfChanged(_confValStateMap))
            {
                PQZStatus loadStatus;
                loadStatus = await _deviceConnectionGateway.LoadMainConfsSettings();

                if (loadStatus == PQZStatus.OK)
                {
                    loadStatus = await _deviceConnectionGateway.RefreshConfMap(true);
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, loadStatus, 0, ConnectionEnum.DeviceConnected);
            }
            else
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                SetOrRefreshDialogFragment setOrRefreshDialogFragment = SetOrRefreshDialogFragment.NewInstance(true);
                setOrRefreshDialogFragment.SetTargetFragment(this, 0);
                setOrRefreshDialogFragment.Show(transaction, "loadSetOrRefreshDialogFragment");
            }
            // Reached after the awaits complete, or right after the dialog is shown, so the
            // spinner stops in both paths.
            _swipeRefreshLayout.Refreshing = false;


        }

        /// <summary>
        /// Sends the main-window map to the device, then reloads and redraws on success. The
        /// returned status is the last one obtained: for example, a successful set followed by a
        /// failed reload returns the reload's status. DeviceIsSettings and PERMISSION_DENIED open
        /// the admin credentials dialog instead of a snackbar.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs(bool isRefresh)
        {
            ProgressDialog pqzIPModeSetDialog = ProgressDialog.Show(Activity, "Please wait...", "Updating Configurations", true, false);

            PQZStatus pqzStatus;
            pqzStatus = await _deviceConnectionGateway.SetMainWindowConfs(true);

            #region Security handling
            if (pqzStatus == PQZStatus.OK)
            {
                // Reload the conf data from the device (this will be the regular setting when accepting from the ok action).
                pqzStatus = await _deviceConnectionGateway.LoadMainConfsSettings();

                if (pqzStatus == PQZStatus.OK)
                {
                    pqzStatus = await _deviceConnectionGateway.RefreshConfMap(true);
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, pqzStatus, 0, ConnectionEnum.DeviceConnected);

            }
            else if (pqzStatus == PQZStatus.DeviceIsSettings || pqzStatus == PQZStatus.PERMISSION_DENIED)
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment adminCredentialsDialogFragment = new AdminCredentialsDialogFragment();
                adminCredentialsDialogFragment.Show(transaction, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, pqzStatus, 0, ConnectionEnum.DeviceConnected);
            }
            #endregion
            
            // Dismissed after every branch, including the one that opens the credentials dialog.
            pqzIPModeSetDialog.Dismiss();
            return pqzStatus;
        }
        /// <summary>
        /// Resets the mandatory colors
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            // Both labels take the captured site name label colors, so this relies on OnCreateView
            // having set _originalColors first.
            _pqzipRecSwitchTxtView.SetTextColor(_originalColors);

            _siteNameTxtView.SetTextColor(_originalColors);
        }


        /// <summary>
        /// Resets the current window (after setting to the device)
        /// </summary>
        public override void ResetWindow()
        {
            // Redraws the controls from the gateway's stored values without contacting the device;
            // the refresh flag also resets colors and edited state.
            LoadConfigurationIntoUI(true);
        }

        public override void ResetWindowState()
        {
            // Unlike ResetWindow, this leaves the control values as they are and only clears label
            // colors and edited flags.
            ResetMandatoryTextViewColors();
            ResetTxtViewValState();
        }


        #endregion
    }
}
