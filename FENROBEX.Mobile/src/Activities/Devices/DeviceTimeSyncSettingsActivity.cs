/*
 * An Android screen that shows a connected device's clock and lets the user choose between
 * automatic and manual time sync. In manual mode the user sets a date, a time and, on G4 devices,
 * a time zone. OnCreate restores any saved state and fills the views through
 * LoadConfigurationIntoUI. Each user change writes a new ConfVal into a shared configuration map
 * and marks that entry with IsUpdated. The floating button runs UpdateDeviceConfs, which in
 * automatic mode fills the time from the phone's clock, sends the map through the gateway and
 * reloads the UI when the result is OK. While the screen is active, a timer refreshes the live
 * device clock text.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using System.Threading.Tasks;
using TelroLor;
using FENROBEX.Mobile.Core.Communication;
using Android.Graphics;
using FENROBEX.Mobile.Core;
using System.Timers;
using FENROBEX.Data.Configurations;
using static FENROBEX.Data.Configurations.StandardConfigurationMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.LocalizationSettings.DateTimeFormat;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Mobile.Dialogs;
using SharedApp.Data;

namespace FENROBEX.Mobile.Activities.Devices
{
    [Activity(Label = "DeviceTimeSyncSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class DeviceTimeSyncSettingsActivity : DeviceSettingConfBaseActivity, RadioGroup.IOnCheckedChangeListener
    {
        readonly TimeSpan REFRESH_DEVICE_TIME_PERIODICALLY = TimeSpan.FromSeconds(.84);

        /// <summary>
        /// Radio buttons are told apart by comparing their label text with this constant, so it
        /// must match the manual button's text exactly. Any other label counts as automatic.
        /// </summary>
        private const string SYNC_MANUALLY_STRING = "Sync manually";

        /// <summary>
        /// Cleared in OnStop. Nothing in this class sets it to true.
        /// </summary>
        public static bool IsRunning { get; set; }

        private DeviceConnectionGateway _deviceConnectionGateway;
        private ColorStateList _originalColors;
        private CoordinatorLayout _rootLayout;
        /// <summary>
        /// The same dictionary object that OnCreate assigns to GenericTextWatcher.ConfEditedMap.
        /// Handlers here edit its ConfValueAndState entries in place, setting ConfVal and
        /// IsUpdated, before SetTimeSyncSettingsWindowConfs is called.
        /// </summary>
        Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;

        private FloatingActionButton _updateConfFAB;
        private RadioGroup _radioSyncGroup;
        private TextView _dateTxtView, _timeTxtView,
            _timeZoneTxtView, _deviceTimeTxtView;
        /// <summary>
        /// The local date and time the user edits in manual mode. The date picker replaces only its
        /// date part and the time picker only its time part, so each keeps what the other set.
        /// </summary>
        DateTime _manualClientTimeSettings;
        bool _isAMPMFormat;

        RelativeLayout _dateSettingsLayout, _timeSettingsLayout, _timeZoneSettingsLayout;
        TextView _windowSettingsTxtView;
        string[] _timeZoneArray;
        View _view, _view2, _view3;
        bool _isSyncTimeManualy;
        private System.Timers.Timer _timer;
        bool _isCurrentlyUpdatingConfigurations;
        bool _isG4Device;
        string[] _timeZoneOffestInNumArray;
        /// <summary>
        /// Index into both _timeZoneArray and _timeZoneOffestInNumArray. The two arrays are read at
        /// the same position, so they must stay in the same order and have the same length.
        /// </summary>
        int _timeZonePosInArray;
        float _manualTimeZoneOffsetInHours;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DevicesTimeSyncSettingsActivity);

            RequestedOrientation = ScreenOrientation.Portrait;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            SupportActionBar.Title = "Settings - Sync Time";

            _rootLayout = FindViewById<CoordinatorLayout>(Resource.Id.rootLayout);
            _deviceConnectionGateway =
                (DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            // The base class keeps its own reference to the gateway, so it is set to the same
            // object here.
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;

            // Only G4 gateways show the time zone row and read or write the TimeZone
            // configuration.
            if (_deviceConnectionGateway is G4DeviceConnectionGateway)
                _isG4Device = true;
            else
                _isG4Device = false;

            _deviceTimeTxtView = FindViewById<TextView>(Resource.Id.deviceTimeTxtView);
            _radioSyncGroup = FindViewById<RadioGroup>(Resource.Id.radioSyncGroup);
            _windowSettingsTxtView = FindViewById<TextView>(Resource.Id.timeSettingsTxtView);
            _dateTxtView = FindViewById<TextView>(Resource.Id.dateTxtView);
            _timeTxtView = FindViewById<TextView>(Resource.Id.timeTxtView);
            _timeZoneTxtView = FindViewById<TextView>(Resource.Id.timeZoneTxtView);
            _deviceTimeTxtView.Visibility = ViewStates.Visible;

            _timeZoneArray = this.Resources.GetStringArray(Resource.Array.timeZoneArray);
            _timeZoneOffestInNumArray = this.Resources.GetStringArray(Resource.Array.timeZoneOffesSettingsArray);

            // Restored values are applied before LoadConfigurationIntoUI runs. Because the time
            // zone text is then non-empty, LoadConfigurationIntoUI skips reading device values and
            // keeps the restored ones.
            if (savedInstanceState != null)
            {
                var timeStr = savedInstanceState.GetString("timeSettings", DateTime.Now.ToString());
                // The saved string was written with TimeAndDateFormatString in
                // OnSaveInstanceState, so DateTime.Parse must be able to read that format. A
                // missing key falls back to the current time's text.
                _manualClientTimeSettings = DateTime.Parse(timeStr);
                _timeZonePosInArray = savedInstanceState.GetInt("timeZoneSettings", 0);
                _timeZoneTxtView.Text = _timeZoneArray[_timeZonePosInArray];
                _manualTimeZoneOffsetInHours = float.Parse(_timeZoneOffestInNumArray[_timeZonePosInArray]);

                _isSyncTimeManualy = savedInstanceState.GetBoolean("isSyncManually", false);
                _radioSyncGroup.ClearCheck();

                RadioButton _radioSync;
                if (_isSyncTimeManualy)
                    _radioSync = FindViewById<RadioButton>(Resource.Id.radioSyncManually);
                else
                    _radioSync = FindViewById<RadioButton>(Resource.Id.radioSyncAutomotically);

                // This runs before LoadConfigurationIntoUI attaches the checked-change listener,
                // so restoring the radio does not mark any configuration as updated.
                _radioSync.Checked = true;
            }

            else
                _isSyncTimeManualy = false;


            _dateSettingsLayout = FindViewById<RelativeLayout>(Resource.Id.settingDateRelativeLayout);
            _timeSettingsLayout = FindViewById<RelativeLayout>(Resource.Id.timeSettingsRelativeLayoutlayout);
            _timeZoneSettingsLayout = FindViewById<RelativeLayout>(Resource.Id.timeZoneSettingsRelativeLayout);

            _view = FindViewById<View>(Resource.Id.dateViewLeft);
            _view2 = FindViewById<View>(Resource.Id.dateViewRight);
            _view3 = FindViewById<View>(Resource.Id.timeZoneViewLeft);
            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.updateTimeSettingsConfFAB);
            _updateConfFAB.Click += OnFABClick;
            // Captured so ResetTextViewColors can undo the orange "pending changes" color later
            // applied to the title text.
            _originalColors = _dateTxtView.TextColors;

            if (!_isG4Device)
            {
                _view3.Visibility = ViewStates.Gone;
                _timeZoneSettingsLayout.Visibility = ViewStates.Gone;
            }

            // Text watchers and this activity share the static map, so edits from either side land
            // in the same entries.
            GenericTextWatcher.ConfEditedMap =
              _deviceConnectionGateway.GetTimeSyncSettingsWindowConfValState();
            _confEditedMap = GenericTextWatcher.ConfEditedMap;
            ManualDateTimeFormat manualDateTimeFormat =
                (ManualDateTimeFormat)LocalizationSettings.Instance.TimeFormatProvider;
            TimeFormatEnum timeFormatEnum = manualDateTimeFormat.GetTimeFormat();
            // The time picker receives the negation of this flag as its fourth argument.
            _isAMPMFormat = timeFormatEnum == TimeFormatEnum.AM_PM;

            LoadConfigurationIntoUI(false);
        }

        protected override void OnStop()
        {
            base.OnStop();
            IsRunning = false;

            // Detaches the refresh handler and stops the timer. UpdateDeviceConfs attaches it
            // again after each update.
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Click handler for the date, time and time zone rows. The handler is subscribed only
        /// while manual settings are shown. The sender is compared by reference with each row to
        /// choose a picker.
        /// </summary>
        private void OnSyncSectionClick(object sender, System.EventArgs e)
        {
            var settingsLayout = (RelativeLayout)sender;

            if (_timeSettingsLayout == settingsLayout)
            {
                var ft = SupportFragmentManager.BeginTransaction();
                var timePicker = TimePickerDialogFragment.NewInstance(
                            _manualClientTimeSettings.Hour,
                            _manualClientTimeSettings.Minute,
                            _manualClientTimeSettings.Second,
                            !_isAMPMFormat);
                // The picker reports the chosen time through this event, and TimeUIUpdate applies
                // it.
                timePicker.TimeInfoUpdate += TimeUIUpdate;
                timePicker.Show(ft, "loadTimeSettingsDialogFragment");
            }
            else if (_dateSettingsLayout == settingsLayout)
            {
                var ft = SupportFragmentManager.BeginTransaction();
                var datePicker = DatePickerDialogFragment.NewInstance(
                            _manualClientTimeSettings.Year,
                            _manualClientTimeSettings.Month,
                            _manualClientTimeSettings.Day);
                datePicker.DateInfoUpdate += DateUIUpdate;
                datePicker.Show(ft, "loadDateSettingsDialogFragment");
            }

            else if (_timeZoneSettingsLayout == settingsLayout)
            {
                var intent = new Intent(this, typeof(TimeZoneSettingsActivity));
                // Request code 80 must match the check in OnActivityResult.
                StartActivityForResult(intent, 80);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:

                    OnBackPressed();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Handles the time zone choice. The returned position indexes both arrays and, on G4
        /// devices, is stored as text in the TimeZone entry.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 80)
            {
                if (resultCode == Result.Ok)
                {
                    // A missing extra gives position 0.
                    var selectedPos = data.GetIntExtra("timeZoneSettings", 0);
                    _timeZonePosInArray = selectedPos;
                    var result = _timeZoneArray[selectedPos];
                    _manualTimeZoneOffsetInHours = float.Parse(_timeZoneOffestInNumArray[selectedPos]);
                    _timeZoneTxtView.Text = result;

                    if (_isG4Device)
                    {
                        ConfigurationParameterBase configurationParameterBase =
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.TimeZone);

                        if (_confEditedMap.TryGetValue(configurationParameterBase, out var confValueAndState))
                        {
                            confValueAndState.ConfVal = selectedPos.ToString();
                            confValueAndState.IsUpdated = true;
                            // Orange title text marks that the window has changes not yet sent.
                            _windowSettingsTxtView.SetTextColor(Android.Graphics.Color.Orange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. It awaits the device time and posts only the text update to the
        /// UI thread. Any status other than OK leaves the displayed clock unchanged.
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var deviceTime = await _deviceConnectionGateway.LoadDeviceTime();

            if (deviceTime.Item1 == PQZStatus.OK)
            {
                TelroLor.PQZDateTime deviceDateTime = deviceTime.Item2;

                var timeText = deviceDateTime.ToString(_deviceConnectionGateway.TimeAndDateFormatString, PQWordDataService.PrefixSuffixAccessPoint.Suffix);

                RunOnUiThread(() =>
                {
                    _deviceTimeTxtView.Text = timeText;
                });
            }
        }

        /// <summary>
        /// Keeps the date part of _manualClientTimeSettings and replaces hours, minutes and seconds
        /// with the picker's values.
        /// </summary>
        public void TimeUIUpdate(object sender, TimeInfoEventArgs e)
        {
            // Update time selected

            _manualClientTimeSettings = new DateTime(
                _manualClientTimeSettings.Year,
                _manualClientTimeSettings.Month,
                _manualClientTimeSettings.Day,
                e.CurTimeInfo.CurrentHour,
                e.CurTimeInfo.CurrentMinute,
                e.CurTimeInfo.CurrentSeconds);

            var time = _manualClientTimeSettings.ToString(_deviceConnectionGateway.TimeOnlyFormatString);
            _timeTxtView.Text = time;

            ConfigurationParameterBase cpb =
                StandardConfigurationMapping.Instance.GetParameterBase(
                    StandardConfigurationEnum.TIME);

            if (_confEditedMap.TryGetValue(cpb, out var confValueAndState))
            {
                // Stores the full DateTime ToString text, so a time edit also carries the
                // currently chosen date.
                confValueAndState.ConfVal = _manualClientTimeSettings.ToString();
                confValueAndState.IsUpdated = true;
                _windowSettingsTxtView.SetTextColor(Android.Graphics.Color.Orange);
            }
        }

        /// <summary>
        /// Keeps the time part of _manualClientTimeSettings and replaces year, month and day. It
        /// shares the TIME entry with TimeUIUpdate.
        /// </summary>
        public void DateUIUpdate(object sender, DateInfoEventArgs e)
        {
            var date = e.CurDateTime;

            _manualClientTimeSettings = new DateTime(
                date.Year,
                date.Month,
                date.Day,
                _manualClientTimeSettings.Hour,
                _manualClientTimeSettings.Minute,
                _manualClientTimeSettings.Second);

            // Formats the picker's date rather than the combined value. Only the date part is
            // shown here, so the displayed text matches.
            var time = date.ToString(_deviceConnectionGateway.DateOnlyFormatString);
            _dateTxtView.Text = time;

            ConfigurationParameterBase cpb =
                StandardConfigurationMapping.Instance.GetParameterBase(
                    StandardConfigurationEnum.TIME);

            if (_confEditedMap.TryGetValue(cpb, out var confValueAndState))
            {
                confValueAndState.ConfVal = _manualClientTimeSettings.ToString();
                confValueAndState.IsUpdated = true;
                _windowSettingsTxtView.SetTextColor(Android.Graphics.Color.Orange);
            }
        }

        /// <summary>
        /// With false, fills the screen once, either from the gateway's loaded values or from
        /// restored state. With true, used after a successful update, it only resets the map's edit
        /// state and the title color.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            if (!isRefreshingData)
            {
                // An empty time zone text means nothing was restored, so values are read from the
                // device configuration.
                if (string.IsNullOrEmpty(_timeZoneTxtView.Text))
                {
                    ConfigurationParameterBase possibleCpb =
                    new CustomConfiguration(
                    CustomConfigurationEnum.syncTimeMode,
                    FENROBEXType.UINT1);

                    // The sync mode is read as a one-byte value. A missing value becomes 0 before
                    // the cast.
                    if (!_deviceConnectionGateway.TimeSyncSettingsConfigurationParametersVal.TryGetConfigurationValue(possibleCpb, out byte possibleTimeModeMode))
                        possibleTimeModeMode = 0;

                    var syncTimeModeMode = (SyncTimeModeEnum)possibleTimeModeMode;

                    // A value that matches neither case leaves the radio group and
                    // _isSyncTimeManualy as they were.
                    switch (syncTimeModeMode)
                    {
                        case SyncTimeModeEnum.Automatic:
                            _isSyncTimeManualy = false;
                            _radioSyncGroup.Check(Resource.Id.radioSyncAutomotically);
                            break;
                        case SyncTimeModeEnum.Manually:
                            _isSyncTimeManualy = true;
                            _radioSyncGroup.Check(Resource.Id.radioSyncManually);
                            break;
                    }

                    ConfigurationParameterBase cpb =
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.TIME);

                    // When the device time is known, it fills the time, date and live clock views
                    // and seeds the manual value. Otherwise those fields are blanked and the
                    // phone's current time is used.
                    if (_deviceConnectionGateway.TimeSyncSettingsConfigurationParametersVal.TryGetConfigurationValue(cpb, out TelroLor.PQZDateTime deviceTime))
                    {
                        _timeTxtView.Text = deviceTime.ToString(_deviceConnectionGateway.TimeOnlyFormatString, PQWordDataService.PrefixSuffixAccessPoint.Suffix);
                        _dateTxtView.Text = deviceTime.ToString(_deviceConnectionGateway.DateOnlyFormatString, PQWordDataService.PrefixSuffixAccessPoint.Suffix);
                        _manualClientTimeSettings = deviceTime.DateTime;
                        _deviceTimeTxtView.Text = deviceTime.ToString(_deviceConnectionGateway.TimeAndDateFormatString, PQWordDataService.PrefixSuffixAccessPoint.Suffix);
                    }

                    else
                    {
                        _timeTxtView.Text = "";
                        _dateTxtView.Text = "";

                        _manualClientTimeSettings = DateTime.Now;
                    }

                    int timeZoneArrayPos = 0;

                    if (_isG4Device)
                    {
                        cpb =
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.TimeZone);

                        if (!_deviceConnectionGateway.TimeSyncSettingsConfigurationParametersVal.TryGetConfigurationValue(cpb, out string timeZonePos))
                            timeZonePos = "0";

                        // The stored time zone is a position in the arrays, kept as text. If it
                        // does not parse, TryParse leaves timeZoneArrayPos at 0.
                        int.TryParse(timeZonePos, out timeZoneArrayPos);
                    }

                    else
                    {

                        // Non-G4 devices always show the zero-offset entry. With the table below,
                        // that is position 15.
                        timeZoneArrayPos = FromUTCOffsetToTimeZoneArrayPosition(TelroLor.PQZTimeSpan.FromHours(0));
                    }

                    // A position at or beyond the array length falls back to position 0 for the
                    // text, index and offset.
                    if (timeZoneArrayPos < _timeZoneArray.Length)
                    {
                        _timeZoneTxtView.Text = _timeZoneArray[timeZoneArrayPos];
                        _timeZonePosInArray = timeZoneArrayPos;
                        _manualTimeZoneOffsetInHours = float.Parse(_timeZoneOffestInNumArray[timeZoneArrayPos]);
                    }
                    else
                    {
                        _timeZoneTxtView.Text = _timeZoneArray[0];
                        _timeZonePosInArray = 0;
                        _manualTimeZoneOffsetInHours = float.Parse(_timeZoneOffestInNumArray[0]);
                    }
                }

                else
                {
                    // Restored state: the views are rebuilt from the restored
                    // _manualClientTimeSettings.
                    _timeTxtView.Text = _manualClientTimeSettings.ToString(_deviceConnectionGateway.TimeOnlyFormatString);
                    _dateTxtView.Text = _manualClientTimeSettings.ToString(_deviceConnectionGateway.DateOnlyFormatString);
                }

                // Shows or hides the manual rows to match the selected mode. This also subscribes
                // or unsubscribes their click handler.
                if (_isSyncTimeManualy)
                    EnableManualSettings();
                else
                    DisableManualSettings();

                // The listener is attached only after the programmatic Check calls above. This
                // keeps initial loading from marking sync mode and time as edited.
                _radioSyncGroup.SetOnCheckedChangeListener(this);
            }

            else
            {
                ResetTxtViewValState(_confEditedMap);
                ResetTextViewColors();
            }
        }

        /// <summary>
        /// Sends the edited configuration. In automatic mode it first writes the phone's current
        /// time, and on G4 devices the phone's time zone, into the map. Manual edits were already
        /// written by the picker handlers.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            ProgressDialog progressDialog = ProgressDialog.Show
               (
                   context: this,
                   title: "Please wait...",
                   message: "Updating Configurations",
                   indeterminate: true,
                   cancelable: false
               );

            // If no button is checked, CheckedRadioButtonId does not match a button and this is
            // null. No time is filled in, but the map is still sent.
            var checkedRadioBtn = _radioSyncGroup.FindViewById<RadioButton>(_radioSyncGroup.CheckedRadioButtonId);

            if (checkedRadioBtn != null)
            {
                ConfigurationParameterBase cpb =
                                    StandardConfigurationMapping.Instance.GetParameterBase(
                                         StandardConfigurationEnum.TIME);
                if (checkedRadioBtn.Text != SYNC_MANUALLY_STRING)
                {
                    var curDateTime = Java.Util.Calendar.Instance;
                    var curYear = curDateTime.Get(Java.Util.CalendarField.Year);
                    // Java Calendar months start at 0, so March reads as 2 and becomes 3 for
                    // DateTime.
                    var curMonth = curDateTime.Get(Java.Util.CalendarField.Month) + 1;
                    var curDay = curDateTime.Get(Java.Util.CalendarField.DayOfMonth);
                    var curHours = curDateTime.Get(Java.Util.CalendarField.HourOfDay);
                    var curMinute = curDateTime.Get(Java.Util.CalendarField.Minute);
                    var curSeconds = curDateTime.Get(Java.Util.CalendarField.Second);

                    if (_confEditedMap.TryGetValue(cpb, out var confValueState))
                    {
                        DateTime dateTime = new DateTime(curYear, curMonth, curDay, curHours, curMinute, curSeconds);

                        if (_isG4Device)
                        {
                            // The phone's UTC offset comes from the app's localization settings.
                            // Its table position is stored as the device's TimeZone entry, the
                            // same form OnActivityResult writes.
                            PQZTimeSpan utcOffset = ((TimeZoneUtcOffsetSettings)LocalizationSettings.Instance.UtcOffset).GetUtcOffset();
                            var utcOffsetTimeZonePosition = FromUTCOffsetToTimeZoneArrayPosition(utcOffset);

                            ConfigurationParameterBase cpb1 =
                            StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.TimeZone);


                            if (_confEditedMap.TryGetValue(cpb1, out var confValueStateTimeZone))
                            {
                                confValueStateTimeZone.ConfVal = utcOffsetTimeZonePosition.ToString();
                                confValueStateTimeZone.IsUpdated = true;
                            }

                            // Converts local time to UTC before sending. For example, 14:30 with a
                            // +2 hour offset becomes 12:30. Non-G4 devices receive local time
                            // unchanged.
                            dateTime = dateTime.AddMinutes(-utcOffset.TotalMinutes);
                        }

                        // The format "HH" is the 24-hour clock, so 14:30:00 and 02:30:00 give
                        // different text. Any change to this format must match
                        // what SetTimeSyncSettingsWindowConfs and the device expect.
                        string timeToToUpdate = dateTime.ToString("dd/MM/yyyy HH:mm:ss");
                        confValueState.ConfVal = timeToToUpdate;
                        confValueState.IsUpdated = true;
                    }
                }
            }

            // The refresh timer is stopped while the configuration is sent, so device reads do not
            // overlap with the update.
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Enabled = false;
            var result = await _deviceConnectionGateway
                    .SetTimeSyncSettingsWindowConfs();

            // OK reloads the UI in refresh mode and shows the result. A missing authorization or
            // login opens the admin credentials dialog. Any other status is only shown in a
            // snackbar.
            if (result == PQZStatus.OK)
            {
                LoadConfigurationIntoUI(true);
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, result);
            }
            else if (result == PQZStatus.NotAuthorized || result == PQZStatus.UserLoginFirst)
            {
                AndroidX.Fragment.App.FragmentTransaction fragmentTransactionAdminConfirmation = SupportFragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment dialogEnterAdminCredentials = new AdminCredentialsDialogFragment();
                dialogEnterAdminCredentials.Show(fragmentTransactionAdminConfirmation, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, result);
            }

            // Removing before adding keeps exactly one subscription, whichever path was taken. The
            // timer restarts whatever the result was.
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Elapsed += Timer_Elapsed;
            _timer.Enabled = true;

            progressDialog.Dismiss();

            return result;
        }

        public override void OnRefresh()
        {
        }

        /// <summary>
        /// The flag blocks a second tap from starting another update while one is awaited. A
        /// successful update closes the screen through OnBackPressed.
        /// </summary>
        protected override async void OnFABClick(object sender, System.EventArgs e)
        {
            if (!_isCurrentlyUpdatingConfigurations)
            {
                _isCurrentlyUpdatingConfigurations = true;
                var result = await UpdateDeviceConfs();

                _isCurrentlyUpdatingConfigurations = false;

                if (result == PQZStatus.OK)
                {
                    OnBackPressed();
                }
            }
        }

        /// <summary>
        /// Maps a UTC offset in hours to its position in the time zone arrays by exact comparison.
        /// For example, +5.5 gives 23 and 0 gives 15. Any offset not listed, such as +8.75, returns
        /// 0, the same position as −12.
        /// </summary>
        private int FromUTCOffsetToTimeZoneArrayPosition(PQZTimeSpan UTCOffset)
        {
            if (UTCOffset.TotalHours == -12)
                return 0;
            else if (UTCOffset.TotalHours == -10)
                return 1;
            else if (UTCOffset.TotalHours == -11)
                return 2;
            else if (UTCOffset.TotalHours == -9)
                return 3;
            else if (UTCOffset.TotalHours == -8)
                return 4;
            else if (UTCOffset.TotalHours == -7)
                return 5;
            else if (UTCOffset.TotalHours == -6)
                return 6;
            else if (UTCOffset.TotalHours == -5)
                return 7;
            else if (UTCOffset.TotalHours == -4.5)
                return 8;
            else if (UTCOffset.TotalHours == -4)
                return 9;
            else if (UTCOffset.TotalHours == -3.5)
                return 10;
            else if (UTCOffset.TotalHours == -3)
                return 11;
            else if (UTCOffset.TotalHours == -2.5)
                return 12;
            else if (UTCOffset.TotalHours == -2)
                return 13;
            else if (UTCOffset.TotalHours == -1)
                return 14;
            else if (UTCOffset.TotalHours == 0)
                return 15;
            else if (UTCOffset.TotalHours == 1)
                return 16;
            else if (UTCOffset.TotalHours == 2)
                return 17;
            else if (UTCOffset.TotalHours == 3)
                return 18;
            else if (UTCOffset.TotalHours == 3.5)
                return 19;
            else if (UTCOffset.TotalHours == 4)
                return 20;
            else if (UTCOffset.TotalHours == 4.5)
                return 21;
            else if (UTCOffset.TotalHours == 5)
                return 22;
            else if (UTCOffset.TotalHours == 5.5)
                return 23;
            else if (UTCOffset.TotalHours == 5.75)
                return 24;
            else if (UTCOffset.TotalHours == 6)
                return 25;
            else if (UTCOffset.TotalHours == 6.5)
                return 26;
            else if (UTCOffset.TotalHours == 6.75)
                return 27;
            else if (UTCOffset.TotalHours == 7)
                return 28;
            else if (UTCOffset.TotalHours == 7.5)
                return 29;
            else if (UTCOffset.TotalHours == 8)
                return 30;
            else if (UTCOffset.TotalHours == 9)
                return 31;
            else if (UTCOffset.TotalHours == 9.5)
                return 32;
            else if (UTCOffset.TotalHours == 10)
                return 33;
            else if (UTCOffset.TotalHours == 10.5)
                return 34;
            else if (UTCOffset.TotalHours == 11)
                return 35;
            else if (UTCOffset.TotalHours == 12)
                return 36;
            else if (UTCOffset.TotalHours == 13)
                return 37;
            else if (UTCOffset.TotalHours == 14)
                return 38;
            else
                return 0;
        }

        protected override void OnSaveInstanceState(Bundle onSaveInstanceState)
        {
            var timeToLoad = _manualClientTimeSettings.ToString(_deviceConnectionGateway.TimeAndDateFormatString);

            // The mode is read again from the checked button rather than from the field, so the
            // saved value matches what is on screen.
            var selectedBtn = _radioSyncGroup.FindViewById<RadioButton>(_radioSyncGroup.CheckedRadioButtonId);

            if (selectedBtn != null && selectedBtn.Text == SYNC_MANUALLY_STRING)
                _isSyncTimeManualy = true;
            else
                _isSyncTimeManualy = false;

            // These three keys are the ones OnCreate reads back when restoring.
            onSaveInstanceState.PutString("timeSettings", timeToLoad);
            onSaveInstanceState.PutInt("timeZoneSettings", _timeZonePosInArray);
            onSaveInstanceState.PutBoolean("isSyncManually", _isSyncTimeManualy);
        }

        /// <summary>
        /// Each call adds one Click subscription per row and DisableManualSettings removes one. Two
        /// calls in a row without a disable would make one tap open the picker twice.
        /// </summary>
        private void EnableManualSettings()
        {
            _view.Visibility = ViewStates.Visible;
            _view2.Visibility = ViewStates.Visible;
            _dateSettingsLayout.Visibility = ViewStates.Visible;
            _timeSettingsLayout.Visibility = ViewStates.Visible;

            _dateSettingsLayout.Click += OnSyncSectionClick;
            _timeSettingsLayout.Click += OnSyncSectionClick;

            // The time zone row and its divider exist in the UI for G4 devices only.
            if (_isG4Device)
            {
                _view3.Visibility = ViewStates.Visible;
                _timeZoneSettingsLayout.Visibility = ViewStates.Visible;
                _timeZoneSettingsLayout.Click += OnSyncSectionClick;
            }
        }

        private void DisableManualSettings()
        {
            _view.Visibility = ViewStates.Gone;
            _view2.Visibility = ViewStates.Gone;
            _dateSettingsLayout.Visibility = ViewStates.Gone;
            _timeSettingsLayout.Visibility = ViewStates.Gone;

            _dateSettingsLayout.Click -= OnSyncSectionClick;
            _timeSettingsLayout.Click -= OnSyncSectionClick;

            if (_isG4Device)
            {
                _view3.Visibility = ViewStates.Gone;
                _timeZoneSettingsLayout.Visibility = ViewStates.Gone;
                _timeZoneSettingsLayout.Click -= OnSyncSectionClick;
            }
        }

        /// <summary>
        /// Clears the edit state of the shared map through the base class helper, without touching
        /// the title color.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetTxtViewValState(_confEditedMap);
        }
        private void ResetTextViewColors()
        {
            _windowSettingsTxtView.SetTextColor(_originalColors);
        }

        /// <summary>
        /// Called only for user changes, since the listener is attached after initial loading. It
        /// toggles the manual rows and records the new mode.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            SyncTimeModeEnum syncTimeModeEnum;

            ConfigurationParameterBase cpb1 =
                    new CustomConfiguration(
                    CustomConfigurationEnum.syncTimeMode,
                        FENROBEXType.UINT1);

            ConfigurationParameterBase cpb2 =
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.TIME);

            var checkedRadBtn = group.FindViewById<RadioButton>(checkedId);
            if (checkedRadBtn != null && checkedRadBtn.Text == SYNC_MANUALLY_STRING)
            {
                syncTimeModeEnum = SyncTimeModeEnum.Manually;
                EnableManualSettings();
            }

            else
            {
                syncTimeModeEnum = SyncTimeModeEnum.Automatic;
                DisableManualSettings();
            }

            // Both entries must exist. The sync mode is stored as its byte value in text, and the
            // time is written again with TimeAndDateFormatString. In automatic mode
            // UpdateDeviceConfs later overwrites this time with the phone's clock.
            if (_confEditedMap.TryGetValue(cpb2, out var timeConfValState)
                && _confEditedMap.TryGetValue(cpb1, out var syncConfValState))
            {
                syncConfValState.ConfVal = ((byte)syncTimeModeEnum).ToString();
                syncConfValState.IsUpdated = true;

                timeConfValState.ConfVal = _manualClientTimeSettings.ToString(_deviceConnectionGateway.TimeAndDateFormatString);
                timeConfValState.IsUpdated = true;

                _windowSettingsTxtView.SetTextColor(Android.Graphics.Color.Orange);
            }
        }
    }
}
