/*
 * Shows and edits the device's PQZIP mode settings: a file-capacity spinner, a PQZIP-mode spinner,
 * and a child fragment that changes with the chosen mode. Values come from the G4 connection
 * gateway's PQZipModeConfigurationParametersVal and are mapped to spinner positions. User edits
 * are recorded in a dictionary shared with GenericTextWatcher and the spinner listeners.
 * UpdateDeviceConfs sends that dictionary to the device and reloads. A static flag set by the
 * touch listener separates user picks from SetSelection calls, so only real choices mark a setting
 * as edited.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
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
using FENROBEX.Mobile.Fragments.Device;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Collections.Generic;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace FENROBEX.Mobile.Activities.Devices
{
    [Activity(Label = "DevicePQZipSettingsActivity", ParentActivity = typeof(MainActivity), Theme = "@style/Theme.SapphireApp")]
    public class DevicePQZipSettingsActivity : DeviceSettingConfBaseActivity, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// True only between OnStart and OnStop, so other code can tell whether this screen is
        /// currently started.
        /// </summary>
        public static bool IsRunning { get; set; }
        private CoordinatorLayout _rootLayout;
        private G4DeviceConnectionGateway _deviceConnectionGateway;
        private Spinner _fileCapacitySpinner;
        private Spinner _pqzipModeSpinner;
        private TextView _fileCapacityTxtView;
        private TextView _pqzipModeTxtView;
        /// <summary>
        /// Static and shared by both spinners. The touch listener sets it, and the next
        /// OnItemSelected consumes it.
        /// </summary>
        private static bool _isUserClickedSpinner;
        /// <summary>
        /// Maps each configuration to its pending value and updated flag. It is the same dictionary
        /// object given to GenericTextWatcher and SpinnerOnItemSelectedListener.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;
        /// <summary>
        /// Taken from the file-capacity label before any edit turns it orange, and used to restore
        /// both labels.
        /// </summary>
        private ColorStateList _originalColors;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private SpinnerOnItemSelectedListener _fileCapacitynItemSelectedListener;
        private SpinnerOnItemSelectedListener _pqzipModeItemSelectedListener;
        /// <summary>
        /// Static so the static ChangeFragment can track which mode fragment is showing across
        /// calls.
        /// </summary>
        private static DeviceMainSettingsFragment _currentPQZipSettingsFragment;
        private FloatingActionButton _updateConfFAB;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.G4PQZipModeSettingsActivity);
            RequestedOrientation = ScreenOrientation.Portrait;

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            SupportActionBar.Title = "Settings - PQZIP Mode";

            _rootLayout = FindViewById<CoordinatorLayout>(Resource.Id.content_main);

            // The cast throws InvalidCastException if the application's gateway is not a
            // G4DeviceConnectionGateway. The same object is also stored in the base-class field.
            _deviceConnectionGateway = (G4DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;

            _fileCapacityTxtView = FindViewById<TextView>(Resource.Id.PqZipModeFileCapacityView);
            _pqzipModeTxtView = FindViewById<TextView>(Resource.Id.PqZipModeSettingView);

            _fileCapacitySpinner = FindViewById<Spinner>(Resource.Id.PqZipModeFileCapacitySpinner);
            _pqzipModeSpinner = FindViewById<Spinner>(Resource.Id.PqZipModeSettingSpinner);

            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.PQZipModeSetting_swipe_refresh);
            _originalColors = _fileCapacityTxtView.TextColors;

            _swipeRefreshLayout.SetOnRefreshListener(this);
            // The shared edit map must be set before any listener can fire, because the listeners
            // write into it by key.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetPQZipModeWindowConfValState();
            _confEditedMap = GenericTextWatcher.ConfEditedMap;

            SpinnerOnItemSelectedListener.ConfEditedMap = _confEditedMap;

            // One touch listener instance serves both spinners, because it only raises the shared
            // static flag.
            G4PQOnTouchListener g4SpinnerOnTouchListener = new G4PQOnTouchListener();
            _fileCapacitySpinner.SetOnTouchListener(g4SpinnerOnTouchListener);
            _pqzipModeSpinner.SetOnTouchListener(g4SpinnerOnTouchListener);

            NumberPicker test = new NumberPicker(this);

            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.PqZipModeFloatActionButton);
            _updateConfFAB.Click += OnFABClick;

            // Runs after every view is found, because it sets spinner selections and attaches the
            // selection listeners.
            LoadConfigurationIntoUI(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            IsRunning = true;
        }
        protected override void OnStop()
        {
            base.OnStop();
            IsRunning = false;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            int id = item.ItemId;
            // The action-bar Up button behaves like the Back button.
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Reads both values from the gateway's cached parameters and selects matching spinner
        /// positions. The mode position then picks the child fragment. On the first load the
        /// selection listeners are attached after SetSelection. On a refresh the label colours and
        /// edit flags are reset instead.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            byte fileCapacity;
            ConfigurationParameterBase fileCapacityConf = new CustomConfiguration(CustomConfigurationEnum.G4PQZipModeFileCapacity, FENROBEXType.WILDCARD);
            // A missing value falls back to 0 and is then mapped to a spinner position like any
            // other value.
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue(fileCapacityConf, out fileCapacity))
                fileCapacity = 0;

            int spinnerPos = DeviceConnectionGateway.FromConfFileCapacityValToSpinnerPos(fileCapacity);
            _fileCapacitySpinner.SetSelection(spinnerPos);

            byte pqzipMode;
            ConfigurationParameterBase pqzipModeConf = new CustomConfiguration(CustomConfigurationEnum.G4PQZipModePQModeValue, FENROBEXType.WILDCARD);
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue(pqzipModeConf, out pqzipMode))
                pqzipMode = 0;

            spinnerPos = DeviceConnectionGateway.FromConfPQZipModeValToSpinnerPos(pqzipMode);
            _pqzipModeSpinner.SetSelection(spinnerPos);

            // Uses the mode spinner's position, because spinnerPos was reassigned just above. For
            // example, position 0 shows the fixed-quality fragment.
            bool isChanged = ChangeFragment(spinnerPos, this, true);

            if (!isRefreshingData)
            {
                _fileCapacitynItemSelectedListener = new SpinnerOnItemSelectedListener(fileCapacityConf, _fileCapacityTxtView, this);
                _fileCapacitySpinner.OnItemSelectedListener = _fileCapacitynItemSelectedListener;
                _pqzipModeItemSelectedListener = new SpinnerOnItemSelectedListener(pqzipModeConf, _pqzipModeTxtView, this);
                _pqzipModeSpinner.OnItemSelectedListener = _pqzipModeItemSelectedListener;
            }
            else
            {
                // A fragment that was reused rather than newly created still shows old values, so
                // it is told to reload in refresh mode.
                if (!isChanged)
                    _currentPQZipSettingsFragment.LoadConfigurationIntoUI(true);

                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }

        }

        /// <summary>
        /// Position 0 selects G4PQZipFixQualitySettingsFragment and any other position selects
        /// G4PQZipFixRatioSettingsFragment. Each fragment is looked up by tag. If it is already
        /// attached, it is simply made current and false is returned. Otherwise a new one replaces
        /// the container with a slide animation and true is returned. For example, switching from
        /// position 0 to 1 creates the ratio fragment and returns true.
        /// </summary>
        private static bool ChangeFragment(int pos, FragmentActivity context, bool isResetConfState)
        {
            bool isChanged = false;
            if (pos == 0)
            {
                Fragment tmp = (G4PQZipFixQualitySettingsFragment)context.SupportFragmentManager.FindFragmentByTag(
                    "PQZIPfIXEDqUALITYsETTINGS".ToString());
                if (tmp == null)
                {
                    G4PQZipFixQualitySettingsFragment secondFragment =
                               G4PQZipFixQualitySettingsFragment.NewInstance();
                    // Before the current fragment is replaced, its pending edits are cleared when
                    // requested, so values from the outgoing mode are not kept as edits.
                    if (isResetConfState && (_currentPQZipSettingsFragment != null))
                        _currentPQZipSettingsFragment.ResetTxtViewValState();

                    _currentPQZipSettingsFragment = secondFragment;
                    FragmentTransaction fragmentTransaction = context.SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.SetCustomAnimations(Resource.Animation.side_slide_in_anim, Resource.Animation.side_slide_out_anim);
                    fragmentTransaction.Replace(Resource.Id.pq_zip_settings_arm_window_fragment,
                        secondFragment, "PQZIPfIXEDqUALITYsETTINGS");
                    fragmentTransaction.Commit();
                    isChanged = true;
                }
                else
                    _currentPQZipSettingsFragment = (DeviceMainSettingsFragment)tmp;
            }
            else
            {
                Fragment tmp = (G4PQZipFixRatioSettingsFragment)context.SupportFragmentManager.FindFragmentByTag(
                    "PQZIPFixedRationSettings".ToString());
                if (tmp == null)
                {
                    G4PQZipFixRatioSettingsFragment secondFragment =
                        G4PQZipFixRatioSettingsFragment.NewInstance();
                    // Same clearing as the quality branch, applied to the fragment being replaced.
                    if (isResetConfState && (_currentPQZipSettingsFragment != null))
                        _currentPQZipSettingsFragment.ResetTxtViewValState();

                    _currentPQZipSettingsFragment = secondFragment;
                    FragmentTransaction fragmentTransaction = context.SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.SetCustomAnimations(Resource.Animation.side_slide_in_anim, Resource.Animation.side_slide_out_anim);
                    fragmentTransaction.Replace(Resource.Id.pq_zip_settings_arm_window_fragment,
                        secondFragment, "PQZIPFixedRationSettings");
                    fragmentTransaction.Commit();
                    isChanged = true;
                }
                else
                    _currentPQZipSettingsFragment = (DeviceMainSettingsFragment)tmp;
            }

            return isChanged;
        }
        /// <summary>
        /// Shows a progress dialog that cannot be cancelled while the edited values are sent. On
        /// success it reloads the device settings and refreshes the UI, and the snackbar then
        /// reports the reload status. Status 357 or AccessDeniedToOperation opens the admin
        /// credentials dialog. Any other failure shows a snackbar. The dialog is dismissed on every
        /// path that returns normally.
        /// </summary>
        public override async System.Threading.Tasks.Task<PQZStatus> UpdateDeviceConfs()
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating Configurations", true, false);

            PQZStatus status = await _deviceConnectionGateway.SetPQZipModeWindowConfs();
            if (status == PQZStatus.OK)
            {
                // The reload status overwrites the set status, so the value returned and shown is
                // the reload result.
                status = await _deviceConnectionGateway.LoadPQZipModeConfsSettings();
                LoadConfigurationIntoUI(true);
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, connectionEnum: ConnectionEnum.DeviceConnected);
            }
            else
            {
                if (((int)status == 357) || (status == PQZStatus.AccessDeniedToOperation))
                {
                    FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

                    AdminCredentialsDialogFragment dialog = new AdminCredentialsDialogFragment();
                    dialog.Show(transaction, "loadLoginAsAdminDialogFragment");
                }
                else
                    FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, connectionEnum: ConnectionEnum.DeviceConnected);
            }

            progressDialog.Dismiss();
            return status;
        }

        /// <summary>
        /// If nothing is edited, it reloads from the device and refreshes the UI only on OK, but
        /// shows the status either way. If there are unsaved edits, it opens
        /// SetOrRefreshDialogFragment instead. The refresh indicator is cleared after the awaited
        /// load or right after the dialog is shown.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            if (!_deviceConnectionGateway.IsConfChanged(_confEditedMap))
            {
                PQZStatus status = await _deviceConnectionGateway.LoadPQZipModeConfsSettings();
                if (status == PQZStatus.OK)
                    LoadConfigurationIntoUI(true);

                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status, connectionEnum: ConnectionEnum.DeviceConnected);
            }
            else
            {
                FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

                SetOrRefreshDialogFragment dialog = SetOrRefreshDialogFragment.NewInstance(isFromFragment: false);
                // The dialog's choice is handed to OnSetOrRefresh.
                dialog.SaveOrRefresh += OnSetOrRefresh;
                dialog.Show(transaction, "loadSetOrRefreshDialogFragment");
            }
            _swipeRefreshLayout.Refreshing = false;
        }

        public override void ResetWindowState()
        {
            ResetTxtViewValState();
            ResetMandatoryTextViewColors();
        }
        /// <summary>
        /// Both listeners are created only on the first LoadConfigurationIntoUI call, so this
        /// relies on that call having run.
        /// </summary>
        private void ResetTxtViewValState()
        {
            _fileCapacitynItemSelectedListener.ResetEditedState();
            _pqzipModeItemSelectedListener.ResetEditedState();
        }
        private void ResetMandatoryTextViewColors()
        {
            _fileCapacityTxtView.SetTextColor(_originalColors);
            _pqzipModeTxtView.SetTextColor(_originalColors);
        }

        /// <summary>
        /// Each instance is bound to one configuration and one label. The map is static, so every
        /// instance writes into the dictionary that OnCreate assigned.
        /// </summary>
        public class SpinnerOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            private TextView _txtView;
            private ConfigurationParameterBase _conf;
            public static Dictionary<ConfigurationParameterBase, ConfValueAndState> ConfEditedMap;
            private FragmentActivity _context;

            public SpinnerOnItemSelectedListener(ConfigurationParameterBase conf, TextView view, FragmentActivity context)
            {
                _txtView = view;
                _conf = conf;
                _context = context;
            }


            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                // Selection events with no preceding touch, such as those from SetSelection, are
                // ignored. The flag is cleared at once, so one touch allows one recorded change.
                if (_isUserClickedSpinner)
                {
                    _isUserClickedSpinner = false;
                    _txtView.SetTextColor(Color.Orange);
                    // Only the PQZIP-mode spinner swaps the child fragment. The file-capacity
                    // spinner just records its value.
                    if (_conf is CustomConfiguration)
                        if ((_conf as CustomConfiguration).ParameterEnum == CustomConfigurationEnum.G4PQZipModePQModeValue)
                            ChangeFragment(position, _context, true);
                    ConfValueAndState confToChange;
                    // A configuration not present in the map has its label coloured, but no value
                    // is recorded.
                    if (ConfEditedMap.TryGetValue(_conf, out confToChange))
                    {
                        confToChange.IsUpdated = true;
                        // The spinner position is converted back to a configuration value with a
                        // single helper that both spinners share.
                        confToChange.ConfVal = DeviceConnectionGateway.FromSpinnerPosToConfVal(position);
                    }
                }

            }
            /// <summary>
            /// Marks the setting as not updated and drops its pending value. A key missing from the
            /// map is ignored.
            /// </summary>
            public void ResetEditedState()
            {
                ConfValueAndState confToChange;
                if (ConfEditedMap.TryGetValue(_conf, out confToChange))
                {
                    confToChange.IsUpdated = false;
                    confToChange.ConfVal = null;
                }
            }

            public void OnNothingSelected(AdapterView parent)
            {
            }
        }

        public class G4PQOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            /// <summary>
            /// Raises the shared flag so the next selection counts as a user edit. The event is not
            /// consumed, so the spinner still opens.
            /// </summary>
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;
                return false; // the listener has not consumed the event
            }
        }
    }
}
