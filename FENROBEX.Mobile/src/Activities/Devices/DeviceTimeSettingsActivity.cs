/*
 * Shows and edits a device's time settings: the clock source, a main and an alternate SNTP
 * address, and a live readout of the device clock. OnCreate binds the views and fills them once
 * from the gateway's cached time settings. OnStart attaches a timer that polls the device clock,
 * and OnStop detaches it. Edits are recorded in a map of values and states that is shared through
 * the static GenericTextWatcher.ConfEditedMap. The floating button, swipe refresh and sync section
 * then push those edits, reload from the device, or open the sync settings screen, pausing the
 * timer around each device call.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.FloatingActionButton;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Dialogs;
using FENROBEX.Mobile.Fragments.Device;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using TelroLor;

namespace FENROBEX.Mobile.Activities.Devices
{
    [Activity(
        Label = "DeviceTimeSettingsActivity",
        Theme = "@style/Theme.SapphireApp",
        ParentActivity = typeof(MainActivity)
        )]
    public class DeviceTimeSettingsActivity : DeviceSettingConfBaseActivity, AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Poll interval for the device clock readout: 0.84 s, which the timer receives as 840 ms.
        /// </summary>
        private readonly TimeSpan
            REFRESH_DEVICE_TIME_PERIODICALLY = TimeSpan.FromSeconds(.84);

        private DeviceConnectionGateway
            _deviceConnectionGateway;

        private TextView _clockSourceTxtView, _mainSNTPTxtView, _alternateSNTPTxtView;
        private Spinner _clockSourceSpinner;
        private EditText _mainSNTPField, _alternateSNTPField;
        private View       _view, _view2;
        private bool       _isConfSelf;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private ColorStateList _originalColors;
        /// <summary>
        /// Static so that other code can tell whether this screen is between OnStart and OnStop.
        /// </summary>
        public static bool IsRunning { get; set; }
        private CoordinatorLayout _rootLayout;
        /// <summary>
        /// Alias of GenericTextWatcher.ConfEditedMap. It is assigned only in OnStart, so handlers
        /// that read it expect OnStart to have run.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;
        private FloatingActionButton _updateConfFAB;
        private TextView _syncDateSettingTxtView;
        private TextView _deviceTimeTxtView;
        /// <summary>
        /// Static so the nested ClockSourceOnTouchListener can set it. It separates selections made
        /// by a user touch from programmatic SetSelection calls.
        /// </summary>
        private static bool _isUserClickedSpinner = false;
        private GenericTextWatcher _mainSNTPTxtWatcher, _alternateSNTPTxtWatcher;
        private RelativeLayout _syncDateSettingLayout;
        private bool _isG4Device;
        private ConfigurationParameterBase _clockSourceConf;
        private System.Timers.Timer _timer;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DeviceTimeSettingsActivity);
            // Assumes the application's gateway is a DeviceConnectionGateway; the cast throws
            // InvalidCastException otherwise. The same object is also stored in the base class
            // field.
            _deviceConnectionGateway = (DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;
            // G4 gateways store the clock source as the spinner position itself. Other gateways go
            // through conversion helpers in both directions.
            _isG4Device = _deviceConnectionGateway is G4DeviceConnectionGateway;
            _clockSourceConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ClockSource);
            // Created disabled and without a handler; OnStart wires it up.
            _timer = new System.Timers.Timer(REFRESH_DEVICE_TIME_PERIODICALLY.TotalMilliseconds);
            _rootLayout = FindViewById<CoordinatorLayout>(Resource.Id.rootLayout);
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            _swipeRefreshLayout.SetOnRefreshListener(this);
            _deviceTimeTxtView = FindViewById<TextView>(Resource.Id.deviceTimeTxtView);
            _clockSourceTxtView = FindViewById<TextView>(Resource.Id.clockSourceTxtView);
            _clockSourceSpinner = FindViewById<Spinner>(Resource.Id.clockSourceSpinner);
            _clockSourceSpinner.SetOnTouchListener(new ClockSourceOnTouchListener());
            _mainSNTPTxtView = FindViewById<TextView>(Resource.Id.mainSNTPTxtView);
            _mainSNTPField = FindViewById<EditText>(Resource.Id.mainSNTPField);
            _alternateSNTPTxtView = FindViewById<TextView>(Resource.Id.alternateSNTPTxtView);
            _alternateSNTPField = FindViewById<EditText>(Resource.Id.alternateSNTPField);
            _view = FindViewById<View>(Resource.Id.syncViewTop);
            _view2 = FindViewById<View>(Resource.Id.syncViewBottom);
            _syncDateSettingLayout = FindViewById<RelativeLayout>(Resource.Id.syncDateSettingLayout);
            _syncDateSettingLayout.Click += OnSyncSectionClick;
            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.updateConfFAB);
            _updateConfFAB.Click += OnFABClick;
            // Captured before any label is turned orange, so ResetMandatoryTextViewColors can
            // restore the default colours.
            _originalColors = _clockSourceTxtView.TextColors;
            // The watchers created in LoadConfigurationIntoUI read this static map, so it must be
            // set before that call.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetTimeSettingsWindowConfValState();
            LoadConfigurationIntoUI(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            IsRunning = true;
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetTimeSettingsWindowConfValState();
            _confEditedMap = GenericTextWatcher.ConfEditedMap;
            // Subscribed here and unsubscribed in OnStop, so the device is polled only while the
            // screen is visible.
            _timer.Elapsed += Timer_Elapsed;
            _timer.Enabled = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            IsRunning = false;
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Enabled = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread because it is raised by System.Timers.Timer. The TextView
        /// is therefore written through RunOnUiThread. A status other than OK leaves the last shown
        /// time in place.
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            (PQZStatus status, PQZDateTime deviceTime ) = await _deviceConnectionGateway.LoadDeviceTime();
            if (status == PQZStatus.OK)
            {

                        string deviceTimeString = deviceTime.ToString(_deviceConnectionGateway.TimeAndDateFormatString);
                        RunOnUiThread(() =>
                        {
                            _deviceTimeTxtView.Text = $"{deviceTimeString}";
                        });
            }
        }

        /// <summary>
        /// Pushes pending edits first and loads the sync settings only if that push succeeded. It
        /// opens DeviceTimeSyncSettingsActivity only when both steps return OK.
        /// </summary>
        private async void OnSyncSectionClick(object sender, EventArgs e)
        {
            var layout = (RelativeLayout)sender;
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Load Configurations Data", true, false);
            // Stops clock polling so that no device reads run during the update and the load.
            _timer.Enabled = false;
            _timer.Elapsed -= Timer_Elapsed;
            PQZStatus status = await UpdateDeviceConfs();
            if (status == PQZStatus.OK)
            {
                status = await _deviceConnectionGateway.LoadTimeSyncConfsSettings();
            }
            progressDialog.Dismiss();
            // Removing the handler before adding it keeps exactly one subscription, even though
            // UpdateDeviceConfs has already re-subscribed it.
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Elapsed += Timer_Elapsed;
            _timer.Enabled = true;

            if (status == PQZStatus.OK)
            {
                var intent = new Intent(this, typeof(DeviceTimeSyncSettingsActivity));
                StartActivity(intent);
            }
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar Up arrow behaves like the back button.
                case (int)Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Fills the views from the gateway's cached TimeSettingsConfigurationParametersVal. With
        /// isRefreshingData false it also attaches the text watchers and the spinner listener. With
        /// true it instead resets label colours and edited states, which avoids attaching the
        /// listeners a second time.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            int spinnerPosToShow;
            var standardConfigurationEnum = StandardConfigurationEnum.ClockSource;
            var clockSourceConf = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum);



            // A missing clock source is treated as 0.
            if (!_deviceConnectionGateway.TimeSettingsConfigurationParametersVal.TryGetConfigurationValue(clockSourceConf, out byte clockSourceVal))
            {
                clockSourceVal = (byte)0;
            }


            if (_isG4Device)
            {
                // On G4, a spinner already at position 3 stays there whatever the stored value is.
                // For example, stored 1 with the spinner at 3 still shows 3, and the field states
                // are left unchanged.
                if (_clockSourceSpinner.SelectedItemPosition == 3)
                {
                    spinnerPosToShow = 3;
                }
                else
                {
                    spinnerPosToShow = clockSourceVal;
                    ChangeG4UIOnTimeSourceSpinnerChange(spinnerPosToShow);
                }
            }
            else
            {
                // For example, a stored value is mapped to a position from 0 to 3, and the
                // matching SNTP fields and sync section are then enabled or shown.
                spinnerPosToShow = DeviceConnectionGateway.FromPQZConfTimeSourceToSpinnerPos(clockSourceVal);
                ChangePQZUIOnTimeSourceSpinnerChange(spinnerPosToShow);
            }
            
            // Programmatic selection. OnItemSelected ignores it because no touch has set
            // _isUserClickedSpinner.
            _clockSourceSpinner.SetSelection(spinnerPosToShow);



            var standardConfigurationEnumMainSNTP = StandardConfigurationEnum.MainSNTPAddr;
            var mainSNTPConf = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnumMainSNTP);

            // A missing address shows as an empty field.
            if (!_deviceConnectionGateway.TimeSettingsConfigurationParametersVal.TryGetConfigurationValue(mainSNTPConf, out string mainSNTPAddressVal))
            {
                mainSNTPAddressVal = "";
            }


            _mainSNTPField.Text = mainSNTPAddressVal;


            var standardConfigurationEnumAlternateSNTP = StandardConfigurationEnum.AlternateSNTPAddr;
            var alternateSNTPConf = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnumAlternateSNTP);

            if (!_deviceConnectionGateway.TimeSettingsConfigurationParametersVal.TryGetConfigurationValue(alternateSNTPConf, out string alternateSNTPAddressVal))
            {
                alternateSNTPAddressVal = "";
            }

            _alternateSNTPField.Text = alternateSNTPAddressVal;
           

            

            if (!isRefreshingData)
            {
                var standardConfigurationEnumDateTime = StandardConfigurationEnum.DateTime;
                var deviceDateTimeConf = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnumDateTime);
                // Fills the time once from cached data, only while the timer has not yet written
                // anything there.
                if (string.IsNullOrEmpty(_deviceTimeTxtView.Text) && _deviceConnectionGateway.TimeSettingsConfigurationParametersVal.TryGetConfigurationValue(deviceDateTimeConf, out PQZDateTime deviceTimeVal))
                {
                    _deviceTimeTxtView.Text = deviceTimeVal.ToString(_deviceConnectionGateway.TimeAndDateFormatString);
                }
                // Each watcher receives the field's current text as its starting value. These
                // watchers are created only on the first load.
                _mainSNTPTxtWatcher = new GenericTextWatcher(_mainSNTPTxtView, mainSNTPConf, _mainSNTPField.Text);
                _alternateSNTPTxtWatcher = new GenericTextWatcher(_alternateSNTPTxtView, alternateSNTPConf, _alternateSNTPField.Text);
                _mainSNTPField.AddTextChangedListener(_mainSNTPTxtWatcher);
                _alternateSNTPField.AddTextChangedListener(_alternateSNTPTxtWatcher);

                // Assigned last, after the initial SetSelection above.
                _clockSourceSpinner.OnItemSelectedListener = this;
                return;
            }

            // A refresh discards the orange edit markers, because the fields now hold the device's
            // values.
            ResetMandatoryTextViewColors();
            ResetTxtViewValState(_confEditedMap);
            
        }

        /// <summary>
        /// If no edits are pending, reloads from the device and redraws. Otherwise it shows
        /// SetOrRefreshDialogFragment and leaves the choice to OnSetOrRefresh. The snackbar reports
        /// the load status whether or not it succeeded.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            if (!_deviceConnectionGateway.IsConfChanged(_confEditedMap))
            {
                PQZStatus status = await _deviceConnectionGateway.LoadTimeConfsSettings();
                if (status == PQZStatus.OK)
                {
                    LoadConfigurationIntoUI(true);
                }

                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status);
            }
            else
            {
                FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
                var savesetOrRefreshDialog = SetOrRefreshDialogFragment.NewInstance(false);
                savesetOrRefreshDialog.SaveOrRefresh += OnSetOrRefresh;
                savesetOrRefreshDialog.Show(fragmentTransaction, "loadSetOrRefreshDialogFragment");
            }

            // Cleared as soon as the reload finishes or the dialog is shown; it does not wait for
            // the user's choice.
            _swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Writes the edited time settings to the device. On OK it reloads them and redraws the
        /// views. On status 357 or NotPQortBadCredentials it asks for admin credentials instead of
        /// showing a snackbar. The status is returned so that OnSyncSectionClick can stop on
        /// failure.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            _timer.Enabled = false;
            _timer.Elapsed -= Timer_Elapsed;
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating Configurations", true, false);
            PQZStatus status = await _deviceConnectionGateway.SetTimeSettingsWindowConfs();
            _timer.Enabled = true;
            if (status == PQZStatus.OK)
            {
                // The returned status becomes the load status, so a successful write followed by a
                // failed reload is reported as the failure.
                status = await _deviceConnectionGateway.LoadTimeConfsSettings();
                LoadConfigurationIntoUI(true);
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status);
            }
            else if ((int)status == 357 ||  status == PQZStatus.NotPQortBadCredentials)
            {
                FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment dialog = new AdminCredentialsDialogFragment();
                dialog.Show(fragmentTransaction, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, status);
            }
            progressDialog.Dismiss();
            // Guards against a duplicate handler before the timer is re-armed.
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Elapsed += Timer_Elapsed;
            _timer.Enabled = true;
            return status;
                
        }

        private void ResetMandatoryTextViewColors()
        {
            _clockSourceTxtView.SetTextColor(_originalColors);
            _mainSNTPTxtView.SetTextColor(_originalColors);
            _alternateSNTPTxtView.SetTextColor(_originalColors);
           
        }
        /// <summary>
        /// Same reset as the refresh path of LoadConfigurationIntoUI, without reloading any values.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetMandatoryTextViewColors();
            ResetTxtViewValState(_confEditedMap);
        }

        #region Interface Implementation
        /// <summary>
        /// Acts only on selections that follow a touch, and consumes the flag so the next
        /// programmatic selection is ignored. It marks the clock source as updated, turns its label
        /// orange, and stores the new value. G4 stores the raw position; other devices store the
        /// converted configuration value, the reverse of the mapping used when loading.
        /// </summary>
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            if (_isUserClickedSpinner)
            {
                _isUserClickedSpinner = false;
                // If the map has no clock source entry, the touch is consumed and nothing is
                // recorded.
                if (_confEditedMap.TryGetValue(_clockSourceConf, out ConfValueAndState cVal))
                {
                    
                    {
                        cVal.IsUpdated = true;
                        var clcokSourceConf = (StandardConfiguration)_clockSourceConf;
                        _clockSourceTxtView.SetTextColor(Color.Orange);
                        if (clcokSourceConf.ParameterEnum == StandardConfigurationEnum.ClockSource)
                        {
                            if (_isG4Device)
                            {
                                cVal.ConfVal = position.ToString();
                                ChangeG4UIOnTimeSourceSpinnerChange(position);
                            }
                            else
                            {
                                cVal.ConfVal = DeviceConnectionGateway.FromSpinnerPosToPQZConfTimeSourceVal(position).ToString();
                                ChangePQZUIOnTimeSourceSpinnerChange(position);
                            }

                        }
                        
                    }
                }
            }
        }

       

        public void OnNothingSelected(AdapterView parent)
        {

        }
        /// <summary>
        /// G4 positions: 0 and 2 enable both SNTP fields, 1 disables both, and 3 enables both and
        /// shows the sync section. No G4 position hides the sync section, and other positions
        /// change nothing.
        /// </summary>
        private void ChangeG4UIOnTimeSourceSpinnerChange(int position)
        {
            switch(position)
            {

                case 0:
                case 2:
                    {
                        _mainSNTPField.Enabled = true;
                        _alternateSNTPField.Enabled = true;
                        return;
                    }
                case 1:
                    {
                        _mainSNTPField.Enabled = false;
                        _alternateSNTPField.Enabled = false;
                        break;
                    }
                case 3:
                    {
                        _mainSNTPField.Enabled = true;
                        _alternateSNTPField.Enabled = true;
                        ShowSyncTimeLayout();
                        break;
                    }


            }
                
        }
        /// <summary>
        /// Non-G4 positions: 0 enables both fields, 2 enables only the main field, and 3 enables
        /// only the alternate field. Position 1 disables both and is the only one that shows the
        /// sync section.
        /// </summary>
        private void ChangePQZUIOnTimeSourceSpinnerChange(int position)
        {
            switch (position)
            {

                case 0:
                    {
                        _mainSNTPField.Enabled = true;
                        _alternateSNTPField.Enabled = true;
                        HideSyncTimeLayout();
                        break;
                    }
                case 1:
                    {
                        _mainSNTPField.Enabled = false;
                        _alternateSNTPField.Enabled = false;
                        ShowSyncTimeLayout();
                        break;
                    }
                case 2:
                    {
                        _mainSNTPField.Enabled = true;
                        _alternateSNTPField.Enabled = false;
                        HideSyncTimeLayout();
                        break;
                    }
                case 3:
                    {
                        _mainSNTPField.Enabled = false;
                        _alternateSNTPField.Enabled = true;
                        HideSyncTimeLayout();
                        break;
                    }

            }
        }
        /// <summary>
        /// The sync row and its two divider views are always shown or hidden together.
        /// </summary>
        private void ShowSyncTimeLayout()
        {
            _view.Visibility = ViewStates.Visible;
            _syncDateSettingLayout.Visibility = ViewStates.Visible;
            _view2.Visibility = ViewStates.Visible;
        }
        private void HideSyncTimeLayout()
        {
            _view.Visibility = ViewStates.Gone;
            _syncDateSettingLayout.Visibility = ViewStates.Gone;
            _view2.Visibility = ViewStates.Gone;
        }
        #endregion

        #region Inner Classes
        public class ClockSourceOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {

            /// <summary>
            /// Returns false so the spinner still handles the touch and opens its list. The flag
            /// only marks the selection that follows as user-made.
            /// </summary>
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;
                return false;
            }

        }
        #endregion
    }
}
