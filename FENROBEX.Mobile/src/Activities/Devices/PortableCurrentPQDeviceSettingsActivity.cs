/*
 * Shows and edits the power-quality settings of one current channel of a portable device, where
 * the channel number (5 to 9) comes from the "currentNum" intent extra. OnCreate binds the views,
 * points GenericTextWatcher.ConfEditedMap and _confEdited at the gateway's edited-configuration
 * map, and calls LoadConfigurationIntoUI, which fills fields and spinners from the gateway's
 * PQCurrentConfigurationParametersVal cache. Text watchers and spinner listeners are tied to
 * entries of that shared map, and the spinner listeners react only after G4PQOnTouchListener has
 * set a static touch flag. UpdateDeviceConfs sends the edits to the device, reloads the channel
 * and repaints the screen. OnRefresh reloads only when no edit is pending and otherwise asks the
 * user through a dialog.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G4.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Content.Res;
using Android.Content;
using System.Threading.Tasks;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace FENROBEX.Mobile.Activities.Devices
{
    /// <summary>
    /// Settings screen for a single current channel; Up navigation leads to MainActivity, and it
    /// fills in the base activity's hooks LoadConfigurationIntoUI, OnRefresh, UpdateDeviceConfs and
    /// ResetWindowState.
    /// </summary>
    [Activity(Label = "G4FixDevicePQActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]

    public class PortableCurrentPQDeviceSettingsActivity : DeviceSettingConfBaseActivity
    {
        /// <summary>
        /// Obtained with an 'as' cast of the application's general gateway and also stored in the
        /// inherited _generalDeviceTypeConnectionGateway; every read, set and reload on this screen
        /// goes through it.
        /// </summary>
        private PortableDeviceConnectionGateway _deviceConnectionGateway;
        /// <summary>
        /// Anchor view for every snackbar this screen shows.
        /// </summary>
        private CoordinatorLayout _rootLayout;

        private Spinner _polaritySpinner, _simulationSpinner;
        /// <summary>
        /// Labels named for a setting get the channel prefix in OnCreate, except _VRatioTxtView and
        /// _IRatioTxtView; _clampInfoViewDetails holds the clamp description and its red or green
        /// color.
        /// </summary>
        private TextView _behaviorSimulationTxtView, _polarityTxtView, _primaryTxtView, _secondaryTxtView, _nominalTxtView, _VIRatioTxtView, _hardwareRangeTxtView, _ClampInfoTxtView, _clampInfoViewDetails, _VRatioTxtView, _IRatioTxtView;
        private EditText _primaryField, _secondaryField,  _nominalField, _VRatioField, _IRatioField;
        private Spinner _hardwareRangeSpinner;
        private SwipeRefreshLayout _swipeRefreshLayout;
        /// <summary>
        /// Static, so the colors taken from _primaryTxtView in the latest OnCreate are also
        /// reachable from the nested listener, which restores a label with them when a polarity
        /// choice is rejected.
        /// </summary>
        private static ColorStateList _originalColors;
        /// <summary>
        /// Channel number from the intent; 5 to 9 pick a channel prefix and channel-specific custom
        /// keys, and any other value gets no prefix and the I1 custom keys.
        /// </summary>
        private uint _currentChNum;

        private AdapterView.IOnItemSelectedListener _polaritySelectionListener;

        /// <summary>
        /// Static flag that is true between OnStart and OnStop, so code outside the activity can
        /// ask whether this screen is visible.
        /// </summary>
        public static bool IsRunning { get; set; }

        private GenericTextWatcher _nominalTxtWatcher;
        private GenericTextWatcher _secondaryTxtWatcher, _primaryTxtWatcher;

        FloatingActionButton _updateConfFAB;
        /// <summary>
        /// Static and shared by every spinner listener. The touch listener sets it and the first
        /// OnItemSelected that follows clears it, so selections made in code through SetSelection
        /// are not recorded as user edits.
        /// </summary>
        private static bool _isUserClickedSpinner;
        private GenericTextWatcher _VRatioTxtWatcher, _IRatioTxtWatcher;
        private PortableCurrentOnItemSelectedListener _simulationSelectionListener, _hwRangeSelectionListener;
        /// <summary>
        /// Same dictionary object as GenericTextWatcher.ConfEditedMap; the spinner listeners,
        /// IsConfChanged and ResetTxtViewValState all work on this one instance.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEdited;

        /// <summary>
        /// Order matters: views must be found before LoadConfigurationIntoUI writes to them, and
        /// the edited map must be set before the listeners it builds receive _confEdited.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_standard_I_settings);
            RequestedOrientation = ScreenOrientation.Portrait;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.action_bar_id_G4PQStandardSettingsActivity);

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // A missing extra yields 0, which falls through to the default cases below.
            _currentChNum = (uint)Intent.GetIntExtra("currentNum", 0);

            string channel = "";

            // Example: currentNum 7 gives the prefix "I3 " and, later, the CLAMP_TYPE_I3,
            // SIMU_BEHAVIOR_I3 and HAD_RANGE_I3 keys.
            switch (_currentChNum)
            {
                case 5:
                    channel = "I1 ";
                    break;

                case 6:
                    channel = "I2 ";
                    break;

                case 7:
                    channel = "I3 ";
                    break;

                case 8:
                    channel = "In ";
                    break;

                case 9:
                    channel = "I5 ";
                    break;

                default:
                    break;
            }

            // The title is the same for every channel; the channel shows only in the label
            // prefixes.
            SupportActionBar.Title = "Settings - Current";

            _deviceConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as PortableDeviceConnectionGateway;
            // Shares the gateway with the base activity.
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;

            _rootLayout = FindViewById<CoordinatorLayout>(Resource.Id.snackbarLocation);
            _polaritySpinner = FindViewById<Spinner>(Resource.Id.polaritySpinner);
            _simulationSpinner = FindViewById<Spinner>(Resource.Id.simulationSpinner);
            _behaviorSimulationTxtView = FindViewById<TextView>(Resource.Id.behaviorSimulationTxtView);
            // Insert(0, ...) prepends the prefix to the layout text, so a label reading "Polarity"
            // becomes "I2 Polarity" for channel 6; with an empty prefix the text stays as it is.
            _behaviorSimulationTxtView.Text = _behaviorSimulationTxtView.Text.Insert(0, channel);
            _polarityTxtView = FindViewById<TextView>(Resource.Id.polarityTxtView);
            _polarityTxtView.Text = _polarityTxtView.Text.Insert(0, channel);
            _primaryTxtView = FindViewById<TextView>(Resource.Id.primaryTxtView);
            _primaryTxtView.Text = _primaryTxtView.Text.Insert(0, channel);
            _secondaryTxtView = FindViewById<TextView>(Resource.Id.secondaryTxtView);
            _secondaryTxtView.Text = _secondaryTxtView.Text.Insert(0, channel);
            _nominalTxtView = FindViewById<TextView>(Resource.Id.nominalTxtView);
            _nominalTxtView.Text = _nominalTxtView.Text.Insert(0, channel);
            _VIRatioTxtView = FindViewById<TextView>(Resource.Id.VIRatioTxtView);
            _VIRatioTxtView.Text = _VIRatioTxtView.Text.Insert(0, channel);
            _VRatioTxtView = FindViewById<TextView>(Resource.Id.VRatioTxtView);
            _IRatioTxtView = FindViewById<TextView>(Resource.Id.IRatioTxtView);
            _hardwareRangeTxtView = FindViewById<TextView>(Resource.Id.hardwareRangeTxtView);
            _hardwareRangeTxtView.Text = _hardwareRangeTxtView.Text.Insert(0, channel);
            _ClampInfoTxtView = FindViewById<TextView>(Resource.Id.clampInfoTxtView);
            _ClampInfoTxtView.Text = _ClampInfoTxtView.Text.Insert(0, channel);
            _clampInfoViewDetails = FindViewById<TextView>(Resource.Id.clampInfoViewDetails);
            _primaryField = FindViewById<EditText>(Resource.Id.primaryField);
            _secondaryField = FindViewById<EditText>(Resource.Id.secondaryField);
            _nominalField = FindViewById<EditText>(Resource.Id.nominalField);
            _VRatioField = FindViewById<EditText>(Resource.Id.VRatioField);
            _IRatioField = FindViewById<EditText>(Resource.Id.IRatioField);
            _hardwareRangeSpinner = FindViewById<Spinner>(Resource.Id.hardwareRangeSpinner);
            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.updateConfFAB);
            _updateConfFAB.Click += OnFABClick;
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout_device_pqconf);
            // Captured before any label is recolored, so it holds the layout's default colors.
            _originalColors = _primaryTxtView.TextColors;

            // One touch listener instance serves all three spinners, because it only sets the
            // shared static flag.
            G4PQOnTouchListener OnTouchListener = new G4PQOnTouchListener();

            _polaritySpinner.SetOnTouchListener(OnTouchListener);
            _simulationSpinner.SetOnTouchListener(OnTouchListener);
            _hardwareRangeSpinner.SetOnTouchListener(OnTouchListener);
            // According to the existing note, only configurations that were loaded get an entry,
            // and the spinner listener skips positions whose entry is missing.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetCurrentConfValState(); //only loaded conf are paired with controls
            _confEdited = GenericTextWatcher.ConfEditedMap;

            // The activity itself handles the swipe gesture through OnRefresh.
            _swipeRefreshLayout.SetOnRefreshListener(this);

            // false means a first load: watchers and listeners are created and attached only on
            // this call, so later refreshes do not stack duplicate listeners.
            LoadConfigurationIntoUI(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Paired with OnStop so IsRunning follows visibility rather than the activity's
            // lifetime.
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

            // The toolbar's Up arrow acts like the back button, not like parent-activity
            // navigation.
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Fills every control from the gateway's cached configuration. A true isRefreshingData
        /// repaints values and clears edit marks only, and false also builds and attaches the
        /// watchers and listeners. Each value missing from the cache has its own fallback: an
        /// empty, disabled field, polarity 0, a default clamp type, the NONE simulation behavior,
        /// or a one-item disabled spinner.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            StandardConfiguration primaryConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CH_NOMINAL_PRIMARY);
            StandardConfiguration secondaryConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CH_NOMINAL_SECONDARY);
            StandardConfiguration VIRatioConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CH_NOMINAL);
            StandardConfiguration polarityConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.POLARITY);
            StandardConfiguration VConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VRatio);
            StandardConfiguration IConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IRatio);
            // Standard parameters are keyed per channel by wrapping them with _currentChNum, so
            // the same lookup code serves I1 to I5.
            ChannelConfiguration primaryChannelConf = new ChannelConfiguration(primaryConf, _currentChNum);
            ChannelConfiguration secondaryChannelConf = new ChannelConfiguration(secondaryConf, _currentChNum);
            ChannelConfiguration VIRatioChannelConf = new ChannelConfiguration(VIRatioConf, _currentChNum);
            ChannelConfiguration polarityChannelConf = new ChannelConfiguration(polarityConf, _currentChNum);
            ChannelConfiguration VChannelConf = new ChannelConfiguration(VConf, _currentChNum);
            ChannelConfiguration IChannelConf = new ChannelConfiguration(IConf, _currentChNum);

            //configuration loaded previously
            if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(primaryChannelConf, out double primaryConfValue))
            {
                // Presence in the cache decides whether the field can be edited; a missing value
                // leaves it blank and disabled.
                _primaryField.Text = primaryConfValue.ToString();
            }
            else
            {
                _primaryField.Text = "";
                _primaryField.Enabled = false;
            }

            if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(secondaryChannelConf, out double secondaryConfValue))
            {
                _secondaryField.Text = secondaryConfValue.ToString();
            }
            else
            {
                _secondaryField.Text = "";
                _secondaryField.Enabled = false;
            }
            if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(VIRatioChannelConf, out double VIRatioConfValue))
            {
                _nominalField.Text = VIRatioConfValue.ToString();
            }
            else
            {
                _nominalField.Text = "";
                _nominalField.Enabled = false;
            }
            // Polarity is read as a float, and a missing value falls back to 0 before being turned
            // into a spinner position.
            if (!_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(polarityChannelConf, out float polarityConfValue))
            {
                polarityConfValue = 0; //initial default value
            }

            // Converts the stored polarity value to the matching spinner row.
            int spinnerPos = DeviceConnectionGateway.FromConfPolarityValToSpinnerPos(polarityConfValue);

            _polaritySpinner.SetSelection(spinnerPos);

            ConfigurationParameterBase ClampTypeCustomConf;
            ConfigurationParameterBase HardwareRangeCustomConf;
            ConfigurationParameterBase HardwareRangeAllowedValsCustomConf;
            ConfigurationParameterBase SimuBehaviorCustomConf;
            ConfigurationParameterBase SimulationBehaviorAllowedInputsCustomConf;

            // Custom parameters have a separate enum member per channel, so the keys are picked
            // here; an unknown channel number gets the I1 keys.
            switch (_currentChNum)
            {
                case 5:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_I1, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_I1, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_I1, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_I1, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_I1, FENROBEXType._LIST_INT32);
                    break;
                case 6:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_I2, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_I2, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_I2, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_I2, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_I2, FENROBEXType._LIST_INT32);
                    break;
                case 7:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_I3, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_I3, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_I3, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_I3, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_I3, FENROBEXType._LIST_INT32);
                    break;
                case 8:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_IN, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_IN, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_IN, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_IN, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_IN, FENROBEXType._LIST_INT32);
                    break;
                case 9:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_I5, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_I5, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_I5, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_I5, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_I5, FENROBEXType._LIST_INT32);
                    break;
                default:
                    ClampTypeCustomConf = new CustomConfiguration(CustomConfigurationEnum.CLAMP_TYPE_I1, FENROBEXType.int32);
                    SimuBehaviorCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_I1, FENROBEXType.int32);
                    HardwareRangeCustomConf = new CustomConfiguration(CustomConfigurationEnum.HAD_RANGE_I1, FENROBEXType._DOUBLE);
                    HardwareRangeAllowedValsCustomConf = new CustomConfiguration(CustomConfigurationEnum.HARDWARE_RANGE_ALLOWED_VAL_I1, FENROBEXType._LIST_DOUBLE);
                    SimulationBehaviorAllowedInputsCustomConf = new CustomConfiguration(CustomConfigurationEnum.SIMU_BEHAVIOR_ALLOWED_INPUT_I1, FENROBEXType._LIST_INT32);
                    break;
            }

            ClampTypeEnum clampType;
            // A missing clamp type is treated as HAND_HELD_429_6_V, which also puts it in the
            // group that hides the ratio and range controls.
            if (!_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(ClampTypeCustomConf, out int clampTypeInt))
            {
                clampType = ClampTypeEnum.HAND_HELD_429_6_V;
            }
            else
            {
                clampType = (ClampTypeEnum)clampTypeInt;
            }
            _clampInfoViewDetails.Text = clampType.Description();

            // HAND_HELD_429_6_V, whether it was read or used as the fallback, is shown in red, and
            // every other clamp type in green.
            if (clampType != ClampTypeEnum.HAND_HELD_429_6_V)
            {
                _clampInfoViewDetails.SetTextColor(Color.Green);
            }
            else
            {
                _clampInfoViewDetails.SetTextColor(Color.Red);
            }

            // The clamp type decides which extra controls apply. The first group hides the ratio
            // and hardware range views, the second fills them, and any other type leaves their
            // visibility as it is.
            switch (clampType)
            {
                case ClampTypeEnum.HAND_HELD_429_6_V:
                case ClampTypeEnum.DEVICE_V:
                case ClampTypeEnum.HAND_HELD_100_5_LEM_2:
                case ClampTypeEnum.HAND_HELD_420_5_I:
                case ClampTypeEnum.HAND_HELD_10_3_V:
                case ClampTypeEnum.HAND_HELD_2000_10_I:
                case ClampTypeEnum.HAND_HELD_1_1_V:
                case ClampTypeEnum.HAND_HELD_6000_10_LEM_2:
                case ClampTypeEnum.HAND_HELD_1_1_V_60MHZ_NOHP:
                case ClampTypeEnum.HAND_HELD_2000_10_I_60MHZ_NOHP:
                case ClampTypeEnum.DDC_I_1MV:
                case ClampTypeEnum.DDC_I_100MV:
                    _VIRatioTxtView.Visibility = ViewStates.Gone;
                    _VRatioField.Visibility = ViewStates.Gone;
                    _IRatioField.Visibility = ViewStates.Gone;
                    _VRatioTxtView.Visibility = ViewStates.Gone;
                    _IRatioTxtView.Visibility = ViewStates.Gone;
                    _hardwareRangeTxtView.Visibility = ViewStates.Gone;
                    _hardwareRangeSpinner.Visibility = ViewStates.Gone;
                    break;

                case ClampTypeEnum.HAND_HELD_150_1_V_LEM1:
                case ClampTypeEnum.HAND_HELD_150_1_V_LEM2:
                case ClampTypeEnum.DEVICE:
                case ClampTypeEnum.HAND_HELD_150_5_LEM_1:
                case ClampTypeEnum.HAND_HELD_1000_10_LEM_2:
                    //the first value will be -1 and from the second it will be considered a power of 2
                    int spinnerIndex = 0;
                    List<string> items = new List<string>();

                    // Without a stored range the index stays 0.
                    if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(HardwareRangeCustomConf, out double seriesOfHardwareRangeVal))
                    {
                        if (seriesOfHardwareRangeVal == -1)
                        {
                            spinnerIndex = 0;
                        }
                        else
                        {
                            // Example: a stored 8 gives row 3, and selecting row 3 writes back 2^3
                            // = 8. The int cast truncates, so a stored 6 (log2 ≈ 2.58) gives row
                            // 2.
                            spinnerIndex = (int)Math.Log(seriesOfHardwareRangeVal, 2);
                        }
                    }

                    // The spinner rows are the allowed values in device order, so the row index
                    // must match the power-of-two scheme the listener uses.
                    if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(HardwareRangeAllowedValsCustomConf, out ListValuesContainer<double> hardwareAllowedValsContainer))
                    {
                        for (int i = 0; i < hardwareAllowedValsContainer.Count; i++)
                        {
                            items.Add(hardwareAllowedValsContainer[i].ToString());
                        }
                        _hardwareRangeSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, items);
                        // The stored selection is applied only when an allowed-values list exists;
                        // the one-item placeholder below is left at row 0.
                        _hardwareRangeSpinner.SetSelection(spinnerIndex);
                    }
                    else
                    {
                        items.Add("");
                        _hardwareRangeSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, items);
                    }

                    // A spinner with one row or none is locked, because nothing can be chosen.
                    if (items.Count <= 1)
                    {
                        _hardwareRangeSpinner.Enabled = false;
                    }

                    if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(VChannelConf, out double VRatioConfValue))
                    {
                        _VRatioField.Text = VRatioConfValue.ToString();
                    }
                    else
                    {
                        _VRatioField.Text = "";
                    }

                    if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(IChannelConf, out double IRatioConfValue))
                    {
                        _IRatioField.Text = IRatioConfValue.ToString();
                    }
                    else
                    {
                        _IRatioField.Text = "";
                    }

                    break;

                default:
                    break;
            }

            //configured simulation behavior
            SimulationBehaviorTypeEnum currentSimuBehaviorEnum;
            List<string> simuItems = new List<string>();

            // The simulation behavior value is cast straight to the enum; a missing value becomes
            // NONE.
            if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(SimuBehaviorCustomConf, out int currentSimuBehavior))
            {
                currentSimuBehaviorEnum = (SimulationBehaviorTypeEnum)currentSimuBehavior;
            }
            else
            {
                currentSimuBehaviorEnum = SimulationBehaviorTypeEnum.NONE;
            }

            //configurable simulation behavior list present
            if (_deviceConnectionGateway.PQCurrentConfigurationParametersVal.TryGetConfigurationValue(SimulationBehaviorAllowedInputsCustomConf, out ListValuesContainer<int> simuBehaviorAllowedInputs))
            {
                // -1 marks "current value not found in the allowed list".
                int simuIndex = -1;

                // Each allowed code becomes a row showing its description. If a code appears more
                // than once, the last match wins.
                for (int i = 0; i < simuBehaviorAllowedInputs.Count; i++)
                {
                    SimulationBehaviorTypeEnum currentValue = (SimulationBehaviorTypeEnum)simuBehaviorAllowedInputs[i];
                    simuItems.Add(currentValue.Description());
                    if (currentSimuBehaviorEnum == currentValue)
                    {
                        simuIndex = i;
                    }
                }
                _simulationSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, simuItems);
                // When the current behavior is not among the allowed inputs, the first row is
                // selected.
                if (simuIndex == -1)
                {
                    simuIndex = 0; //first element selected by default
                }
                _simulationSpinner.SetSelection(simuIndex);
            }
            else //for old firmware, considere simu behavior read
            {
                // Without an allowed list, the spinner shows only the current behavior and is then
                // disabled by the count check below.
                simuItems.Add(currentSimuBehaviorEnum.Description());
                _simulationSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, simuItems);
            }

            if (simuItems.Count <= 1)
            {
                _simulationSpinner.Enabled = false;
            }

            // On the first load, each watcher starts from the text just written to its field, and
            // each spinner listener is bound to its configuration key, label and the shared map.
            if (!isRefreshingData)
            {
                _primaryTxtWatcher = new GenericTextWatcher(_primaryTxtView, primaryChannelConf, _primaryField.Text);
                _secondaryTxtWatcher = new GenericTextWatcher(_secondaryTxtView, secondaryChannelConf, _secondaryField.Text);
                _nominalTxtWatcher = new GenericTextWatcher(_nominalTxtView, VIRatioChannelConf, _nominalField.Text);
                _VRatioTxtWatcher = new GenericTextWatcher(_VIRatioTxtView, VChannelConf, _VRatioField.Text);
                _IRatioTxtWatcher = new GenericTextWatcher(_VIRatioTxtView, IChannelConf, _IRatioField.Text);
                // Polarity uses the standard channel key, while simulation and hardware range use
                // the custom key chosen above.
                _polaritySelectionListener = new PortableCurrentOnItemSelectedListener(polarityChannelConf, _polarityTxtView, _confEdited, _polaritySpinner);
                _simulationSelectionListener = new PortableCurrentOnItemSelectedListener(SimuBehaviorCustomConf, _behaviorSimulationTxtView, _confEdited, _simulationSpinner);
                _hwRangeSelectionListener = new PortableCurrentOnItemSelectedListener(HardwareRangeCustomConf, _hardwareRangeTxtView, _confEdited, _hardwareRangeSpinner);

                _primaryField.AddTextChangedListener(_primaryTxtWatcher);
                _secondaryField.AddTextChangedListener(_secondaryTxtWatcher);
                _nominalField.AddTextChangedListener(_nominalTxtWatcher);
                _VRatioField.AddTextChangedListener(_VRatioTxtWatcher);
                _IRatioField.AddTextChangedListener(_IRatioTxtWatcher);
                
                _polaritySpinner.OnItemSelectedListener = _polaritySelectionListener;
                _simulationSpinner.OnItemSelectedListener = _simulationSelectionListener;
                _hardwareRangeSpinner.OnItemSelectedListener = _hwRangeSelectionListener;

                // Restores the polarity label to the captured default colors after the listeners
                // are attached.
                _polarityTxtView.SetTextColor(_originalColors);
            }
            else
            {
                // On refresh the listeners already exist, so only the label colors and the edit
                // states in the shared map are reset.
                ResetMandatoryTextViewColors();
                ResetTxtViewValState(_confEdited);
            }
        }

        /// <summary>
        /// async void because it handles the swipe gesture, so callers cannot await it.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            // A reload would overwrite pending edits, so it runs only when the shared map reports
            // no change.
            if (!(_deviceConnectionGateway.IsConfChanged(_confEdited)))
            {
                // Reloads only this channel's values into the gateway cache.
                PQZStatus retLoad = await _deviceConnectionGateway.LoadCurrentPowerQualityConfs(_currentChNum, false);

                if (retLoad == PQZStatus.OK)
                {
                    // The UI is repainted only when the reload succeeded; otherwise the screen
                    // keeps its old values.
                    LoadConfigurationIntoUI(true);
                }
                // The snackbar shows the reload status whether it succeeded or failed.
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, retLoad, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }
            else
            {
                // With edits pending, the user chooses in a dialog, whose SaveOrRefresh event is
                // handled by OnSetOrRefresh.
                var transaction = SupportFragmentManager.BeginTransaction();
                var dialog = Fragments.Device.SetOrRefreshDialogFragment.NewInstance(false);
                dialog.SaveOrRefresh += OnSetOrRefresh;
                dialog.Show(transaction, "loadSetOrRefreshDialogFragment");
            }

            // In the dialog branch this runs at once, so the spinner stops before the user
            // answers.
            _swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Sends the pending edits, then reloads and repaints on success. On success the returned
        /// status is the reload's status, not the set's.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            //show progress dialog
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating Configurations", true, false);

            // Writes the edited values held by the gateway to the device.
            PQZStatus retSet = await _deviceConnectionGateway.SetCurrentPowerQualityConfs();

            if (retSet == PQZStatus.OK)
            {
                // retSet is overwritten here, so the snackbar and the return value report the
                // reload.
                retSet = await _deviceConnectionGateway.LoadCurrentPowerQualityConfs(_currentChNum, false);

                // Repaints even if the reload failed, which clears the edit marks.
                LoadConfigurationIntoUI(true);

                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, retSet, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }
            else if ((int)retSet == 357 || retSet == PQZStatus.pqzNEED_ADMIN_HIGH_PERMISSION)
            {
                // A raw status code 357 is handled like pqzNEED_ADMIN_HIGH_PERMISSION: an admin
                // credentials dialog opens and no snackbar is shown.
                var transaction = SupportFragmentManager.BeginTransaction();
                var dialog = new Dialogs.AdminCredentialsDialogFragment();
                dialog.Show(transaction, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(this, _rootLayout, retSet, Snackbar.LengthLong, ConnectionEnum.DeviceConnected);
            }

            // Dismissed on every path, after the snackbar or the admin dialog has been shown.
            progressDialog.Dismiss();
            return retSet;
        }

        /// <summary>
        /// Puts labels and edit states back to their unedited look without contacting the device.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetMandatoryTextViewColors();
            ResetTxtViewValState(_confEdited);

        }

        /// <summary>
        /// Restores seven labels to the captured default colors; _ClampInfoTxtView, _VRatioTxtView
        /// and _IRatioTxtView are not touched.
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            _primaryTxtView.SetTextColor(_originalColors);
            _secondaryTxtView.SetTextColor(_originalColors);
            _nominalTxtView.SetTextColor(_originalColors);
            _VIRatioTxtView.SetTextColor(_originalColors);
            _polarityTxtView.SetTextColor(_originalColors);
            _behaviorSimulationTxtView.SetTextColor(_originalColors);
            _hardwareRangeTxtView.SetTextColor(_originalColors);
        }
        /// <summary>
        /// Spinner listener that turns a user's selection into a string value in the shared edited
        /// map. It is bound to one configuration key, its label and its spinner.
        /// </summary>
        public class PortableCurrentOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            TextView _txtView;
            Spinner _spinner;
            ConfigurationParameterBase _conf;
            /// <summary>
            /// Holds a reference to the activity's shared map, not a copy, so writes here are seen
            /// by IsConfChanged and UpdateDeviceConfs.
            /// </summary>
            public Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;
            public PortableCurrentOnItemSelectedListener(ConfigurationParameterBase conf, TextView view, Dictionary<ConfigurationParameterBase, ConfValueAndState> confEditedMap, Spinner spinner)
            {
                _txtView = view;
                _conf = conf;
                _spinner = spinner;
                _confEditedMap = confEditedMap;
            }
            /// <summary>
            /// Runs only when the static touch flag is set. It colors the label orange, marks the
            /// map entry updated and stores a value derived from the position: a polarity
            /// conversion, a power of two, -1, or the selected row's text.
            /// </summary>
            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                // Clearing the flag at once means a later SetSelection from code does not count as
                // a user edit.
                if (_isUserClickedSpinner)
                {
                    _isUserClickedSpinner = false;
                    // The label turns orange even when the key has no entry in the map.
                    _txtView.SetTextColor(Color.Orange);

                    // Keys with no entry in the map are not recorded.
                    if (_confEditedMap.TryGetValue(_conf, out ConfValueAndState conf))
                    {
                        // Set before the value is computed; the polarity branch can undo it.
                        conf.IsUpdated = true;
                        if (_conf is StandardConfiguration)
                        {
                            StandardConfiguration standardConf = (StandardConfiguration)_conf;
                            float selectedSpinnerValue;
                            switch (standardConf.ParameterEnum)
                            {
                                case StandardConfigurationEnum.POLARITY:
                                case StandardConfigurationEnum.CONF_POLARITY_A:
                                case StandardConfigurationEnum.CONF_POLARITY_B:
                                case StandardConfigurationEnum.CONF_POLARITY_C:
                                    // Converts the row to the polarity value the device expects.
                                    selectedSpinnerValue = DeviceConnectionGateway.FromPolaritySpinnerPosToConfVal(position);

                                    // -1 from the conversion means the row has no value to send,
                                    // so the edit is dropped and the label color is restored.
                                    if (selectedSpinnerValue == -1)
                                    {
                                        conf.IsUpdated = false;
                                        _txtView.SetTextColor(_originalColors);
                                    }
                                    else
                                    {
                                        conf.ConfVal = selectedSpinnerValue.ToString();
                                    }
                                    break;

                                default:
                                    break;

                            }
                        }
                        else //custom configurations
                        {
                            CustomConfigurationEnum customConfigurationEnum;
                            // The custom key is recovered from its parameter code, and the
                            // TryParse result is not checked.
                            Enum.TryParse(_conf.ParameterCode, out customConfigurationEnum);
                            switch (customConfigurationEnum)
                            {
                                case CustomConfigurationEnum.HAD_RANGE_I1:
                                case CustomConfigurationEnum.HAD_RANGE_I2:
                                case CustomConfigurationEnum.HAD_RANGE_I3:
                                case CustomConfigurationEnum.HAD_RANGE_IN:
                                case CustomConfigurationEnum.HAD_RANGE_I5:
                                    // Row 0 stands for -1.
                                    if (position == 0) //-1
                                    {
                                        conf.ConfVal = "-1";
                                        break;
                                    }
                                    // Example: row 3 stores "8"; this is the inverse of the log2
                                    // lookup in LoadConfigurationIntoUI.
                                    double powOf2Val = Math.Pow(2, position);
                                    conf.ConfVal = powOf2Val.ToString();
                                    break;

                                case CustomConfigurationEnum.SIMU_BEHAVIOR_I1:
                                case CustomConfigurationEnum.SIMU_BEHAVIOR_I2:
                                case CustomConfigurationEnum.SIMU_BEHAVIOR_I3:
                                case CustomConfigurationEnum.SIMU_BEHAVIOR_IN:
                                case CustomConfigurationEnum.SIMU_BEHAVIOR_I5:
                                    if (position == 0) //-1
                                    {
                                        conf.ConfVal = "-1";
                                        break;
                                    }
                                    // Shifted by one compared with hardware range: row 1 stores
                                    // "1" and row 3 stores "4".
                                    double powOf2Val2 = Math.Pow(2, position - 1);
                                    conf.ConfVal = powOf2Val2.ToString();
                                    break;

                                default:
                                    // Any other custom key stores the selected row's text as it
                                    // is.
                                    conf.ConfVal = _spinner.SelectedItem.ToString();
                                    break;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Nothing to record when the selection is cleared.
            /// </summary>
            public void OnNothingSelected(AdapterView parent) { }
        }

        /// <summary>
        /// Marks that the next spinner selection comes from the user.
        /// </summary>
        public class G4PQOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;
                // Returning false leaves the touch event unconsumed, so the spinner still opens
                // its list.
                return false;
            }
        }
    }
}
