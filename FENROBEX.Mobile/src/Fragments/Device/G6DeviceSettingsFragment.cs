/*
 * Shows a connected device's main settings, lets the user edit them, and sends the edits back
 * through a device connection gateway taken from the application singleton. OnCreate fetches the
 * gateway and its value/state map. OnCreateView binds every view and calls
 * LoadConfigurationIntoUI(false), which copies stored values into the widgets, hides options the
 * firmware version does not support, builds the topology spinner and attaches the text watchers.
 * Edits from watchers, switches and the spinner are recorded in a shared ConfValueAndState map and
 * by recoloring labels. UpdateDeviceConfs writes to the device, then reloads and calls
 * LoadConfigurationIntoUI(true), while swipe-to-refresh reloads only when nothing is pending.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Dialogs;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Fragments.Device
{
    public class G6DeviceSettingsFragment : DeviceMainSettingsFragment, SwipeRefreshLayout.IOnRefreshListener
    {

        View _rootLayout;
        RelativeLayout _syncDateSettingLayout, _netSettingLayout;

        /// <summary>
        /// Gateway for the connected device, read in OnCreate from FENROBEXApplication.Instance and
        /// used for every load, write and value lookup; the `as` cast leaves it null if the
        /// application's gateway is another type.
        /// </summary>
        G6DeviceConnectionGateway _deviceConnectionGateway;

        TextView _pqzipRecSwitchTxtView, _enable3secCalcSwitchTxtView;
        RelativeLayout _customPathLayout;
        /// <summary>
        /// Default label colors, captured from the primary PT label in OnCreateView before any
        /// label is recolored; every reset method restores labels to this list.
        /// </summary>
        ColorStateList _originalColors;

        SwipeRefreshLayout _swipeRefreshLayout;


        private readonly System.Version _minVersionToShowCustomPathSelection = new System.Version("1.0.6.0");
        private readonly System.Version _minVersionToShow3SecCalcSelection = new System.Version("1.0.3.0");

        /// <summary>
        /// Value/state map from the gateway, taken in OnCreate; OnRefresh passes it to
        /// IsConfChanged to decide whether a reload would overwrite pending edits.
        /// </summary>
        Dictionary<ConfigurationParameterBase, ConfValueAndState> _confValStateMap;

        FloatingActionButton _updateConfFAB;

        DeviceConfDataActivity _baseActivity;
        CheckBox _checkBox;

        TextView _customPathTxtView;

        Switch _pqzipRecSwitch, _enable3secCalcSwitch;
        View _enable3secCalcView;

        TextView _secondaryPTTxtView;
        TextView _primaryCTTxtView;
        TextView _secondaryCTTxtView;
        TextView _VIRatioView;
        TextView _primaryPTTxtView;
        TextView _primaryPTTxtViewForNuetral;
        TextView _secondaryPTTxtViewForNuetral;
        TextView _primaryCTTxtViewForNuetral;
        TextView _secondaryCTTxtViewForNuetral;
        TextView _VIRatioViewForNuetral;


        EditText _primaryPTField;
        EditText _secondaryPTField;
        EditText _primaryCTField;
        EditText _secondaryCTField;
        EditText _VRatioField;
        EditText _IRatioField;

        EditText _primaryPTFieldForNuetral;
        EditText _secondaryPTFieldForNuetral;
        EditText _primaryCTFieldForNuetral;
        EditText _secondaryCTFieldForNuetral;
        EditText _VRatioFieldForNuetral;
        EditText _IRatioFieldForNuetral;

        Spinner _topologySpinner;
        Button _reebotDeviceBtn;

        GenericTextWatcher _primaryPTNeutralTxtWatcher, _secondaryPTNeutralTxtWatcher, _primaryCTNeutralTxtWatcher, _secondaryCTNeutralTxtWatcher, _VRatioNeutralTxtWatcher, _IRatioNeutralTxtWatcher;
        /// <summary>
        /// Static, so the touch listener can set it and the nested selection listener can read it
        /// without an instance reference; it separates a selection the user makes from one made in
        /// code.
        /// </summary>
        private static bool _isUserClickedSpinner;

        G6PQOnItemSelectedListener _topologySelectionListener;

        TextView _topologyTxtView;


        TextView _netProtocolTxtView;
        TextView _serialNumField, _productVersionTxtView;

        View _customPathView;

        /// <summary>
        /// Map taken from GenericTextWatcher.ConfEditedMap in OnCreateView; the switch handler and
        /// the topology selection listener both record their edits in it.
        /// </summary>
        Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEdited;

        GenericTextWatcher
            _pqzCustomPathTxtWatcher,
            _primaryPTTxtWatcher, _secondaryPTTxtWatcher,
            _primaryCTTxtWatcher, _secondaryCTTxtWatcher,
            _VRatioTxtWatcher, _IRatioTxtWatcher;

        /// <summary>
        /// Set by LoadConfigurationIntoUI from the firmware version and read by SetSectionClick,
        /// which decides whether to wire the optional click handlers.
        /// </summary>
        bool _isSupportCustomPathShouldBeVisible, _is3SecCalculationShouldBeVisible;
        private Button _rebootBtn;

        public override void OnAttach(Context context)
        {
            // The host must be a DeviceConfDataActivity, otherwise this cast throws while the
            // fragment attaches.
            _baseActivity = (DeviceConfDataActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The gateway and its map are fetched here, before OnCreateView runs, because view
            // setup and LoadConfigurationIntoUI both read from them.
            _deviceConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as G6DeviceConnectionGateway;
            _confValStateMap = _deviceConnectionGateway.GetMainWindowConfValState();

            // ConfEditedMap is a static on GenericTextWatcher, so every watcher created afterwards
            // records its edits in this map.
            GenericTextWatcher.ConfEditedMap = _confValStateMap;
            // Also stores the gateway in the base class's general gateway field.
            _generalDeviceTypeConnectionGateway = _deviceConnectionGateway;
        }

        // Fragment needs to return a view in order to be added to the activity
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to the container, because the fragment manager adds the
            // returned view itself.
            _rootLayout = inflater.Inflate(Resource.Layout.g6_device_settings_layout, container, false);

            _pqzipRecSwitch = _rootLayout.FindViewById<Switch>(Resource.Id.pqzip_rec_switch);
            _enable3secCalcSwitch = _rootLayout.FindViewById<Switch>(Resource.Id.enable_3sec_calc_switch);
            _serialNumField = _rootLayout.FindViewById<TextView>(Resource.Id.serial_num_field);
            _productVersionTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.product_version_field);

            _customPathView = _rootLayout.FindViewById<View>(Resource.Id.unit_custom_path_view);
            _enable3secCalcView = _rootLayout.FindViewById<View>(Resource.Id.unit_3sec_calc_view);

            _syncDateSettingLayout = _rootLayout.FindViewById<RelativeLayout>(Resource.Id.sync_date_setting_layout);
            _netSettingLayout = _rootLayout.FindViewById<RelativeLayout>(Resource.Id.net_settings_relative_layout);

            _pqzipRecSwitchTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.pqzip_rec_switch_txt_view);
            _customPathLayout = _rootLayout.FindViewById<RelativeLayout>(Resource.Id.custom_path_layout);
            _enable3secCalcSwitchTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.enable_3sec_calc_switch_txt_view);

            _topologySpinner = _rootLayout.FindViewById<Spinner>(Resource.Id.topology_selectionSpinner);
            // Both this field and _rebootBtn are looked up with the same view id,
            // unit_reeboot_btn.
            _reebotDeviceBtn = _rootLayout.FindViewById<Button>(Resource.Id.unit_reeboot_btn);

            _topologyTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.topology_txt_view);
            _netProtocolTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.unit_netprotocol_txt_view);

            _primaryPTTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.primary_PT_txt_view);
            _secondaryPTTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.Secondary_PT_txt_view);
            _primaryCTTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.primary_CT_txt_view);
            _secondaryCTTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.Secondary_CT_txt_view);
            _VIRatioView = _rootLayout.FindViewById<TextView>(Resource.Id.v_ratio_txt_view);

            _primaryPTTxtViewForNuetral = _rootLayout.FindViewById<TextView>(Resource.Id.unit_primary_PT_txt_view_for_nuetral);
            _secondaryPTTxtViewForNuetral = _rootLayout.FindViewById<TextView>(Resource.Id.unit_Secondary_PT_txt_view_for_nuetral);
            _primaryCTTxtViewForNuetral = _rootLayout.FindViewById<TextView>(Resource.Id.unit_primary_CT_txt_view_for_nuetral);
            _secondaryCTTxtViewForNuetral = _rootLayout.FindViewById<TextView>(Resource.Id.unit_Secondary_CT_txt_view_for_nuetral);
            _VIRatioViewForNuetral = _rootLayout.FindViewById<TextView>(Resource.Id.unit_v_ratio_txt_view_for_nuetral);

            _primaryPTField = _rootLayout.FindViewById<EditText>(Resource.Id.primary_TP_field);
            _secondaryPTField = _rootLayout.FindViewById<EditText>(Resource.Id.secondary_TP_field);
            _primaryCTField = _rootLayout.FindViewById<EditText>(Resource.Id.primary_CT_field);
            _secondaryCTField = _rootLayout.FindViewById<EditText>(Resource.Id.secondary_CT_field);
            _VRatioField = _rootLayout.FindViewById<EditText>(Resource.Id.v_ratio_field);
            _IRatioField = _rootLayout.FindViewById<EditText>(Resource.Id.unit_i_ratio_field);

            _primaryPTFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_primary_PT_field_for_nuetral);
            _secondaryPTFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_secondary_PT_field_for_nuetral);
            _primaryCTFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_primary_CT_field_for_nuetral);
            _secondaryCTFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_secondary_CT_field_for_nuetral);
            _VRatioFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_v_ratio_field_for_nuetral);
            _IRatioFieldForNuetral = _rootLayout.FindViewById<EditText>(Resource.Id.unit_i_ratio_field_for_nuetral);

            _checkBox = _rootLayout.FindViewById<CheckBox>(Resource.Id.checkBox);

            _customPathTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.unit_path_custom_txt_view);

            _rebootBtn = _rootLayout.FindViewById<Button>(Resource.Id.unit_reeboot_btn);

            // Paired with the unsubscribe in OnDestroyView, so a recreated view does not add a
            // second handler.
            _rebootBtn.Click += RebootDevice;
            // Read before LoadConfigurationIntoUI and before any edit can recolor a label, so it
            // keeps the layout's default colors.
            _originalColors = _primaryPTTxtView.TextColors;

            // The static map is reassigned here and copied into _confEdited, so the spinner and
            // switch edits go to the same map as the text watchers.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetMainWindowConfValState();
            _confEdited = GenericTextWatcher.ConfEditedMap;
            // Must run before SetSectionClick, because it sets the two visibility flags that
            // SetSectionClick reads. The false argument makes it build the spinner and attach the
            // watchers, which happens once per view.
            LoadConfigurationIntoUI(false);
            // The touch listener sets _isUserClickedSpinner just before a user changes the
            // topology, so the item-selected callback can tell that change from the SetSelection
            // call made while loading.
            G6PQOnTouchListener spinnerOnTouch = new G6PQOnTouchListener();
            _topologySpinner.SetOnTouchListener(spinnerOnTouch);
            // The serial number, firmware version and protocol fields are display-only on this
            // screen.
            _serialNumField.Enabled = false;
            _productVersionTxtView.Enabled = false;
            _netProtocolTxtView.Enabled = false;

            _swipeRefreshLayout = _rootLayout.FindViewById<SwipeRefreshLayout>(Resource.Id.t100_device_settings_swipe_refresh_layout);
            _swipeRefreshLayout.SetOnRefreshListener(this);

            SetSectionClick();

            // Both resets run after the first load, so the screen starts with default label colors
            // and with no edited state recorded by the initial writes.
            ResetMandatoryTextViewColors();
            ResetTxtViewValState();

            return _rootLayout;
        }

        public override void OnStart()
        {
            base.OnStart();
            // ConfEditedMap is static and shared by every GenericTextWatcher, so it is pointed
            // again at the map the gateway currently returns each time the fragment starts.
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetMainWindowConfValState();
        }
        public override void OnStop()
        {
            base.OnStop();
        }
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Only the reboot handler is removed here; the handlers wired in SetSectionClick are
            // attached to views of the layout that this view destruction discards.
            _rebootBtn.Click -= RebootDevice;
        }

        /// <summary>
        /// Wires the click handlers for the switches, the check box and the navigation rows. The
        /// 3-second switch and the custom-path row get handlers only when LoadConfigurationIntoUI
        /// left them visible for this firmware.
        /// </summary>
        private void SetSectionClick()
        {
            _pqzipRecSwitch.Click += OnSwitchClick;
            if (_is3SecCalculationShouldBeVisible)
            {
                _enable3secCalcSwitch.Click += OnSwitchClick;
            }
            if (_isSupportCustomPathShouldBeVisible)
            {
                _customPathLayout.Click += OnImageClick;
            }
            _checkBox.Click += OnChBoxClick;
            _syncDateSettingLayout.Click += OnImageClick;
            _netSettingLayout.Click += OnImageClick;
        }

        private void OnChBoxClick(object sender, EventArgs e)
        {
            CheckBox clickedChBox = (CheckBox)sender;
            // A check box click counts as a refresh (true) together with a check box change
            // (true). Checking it loads the stored neutral values into the optional fields and
            // enables them. Unchecking it disables and empties those fields.
            UpdateOptionalFields(true, clickedChBox.Checked, true);
        }

        /// <summary>
        /// Turns a switch toggle into the string "1" or "0" and passes it to the gateway, together
        /// with that switch's label, to record the new value as pending for the matching
        /// configuration parameter.
        /// </summary>
        private void OnSwitchClick(object sender, EventArgs e)
        {
            Switch clickedSwitch = (Switch)sender;
            if (clickedSwitch == _pqzipRecSwitch)
            {
                int newVal = clickedSwitch.Checked ? 1 : 0;
                ConfigurationParameterBase confPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitCanRecordPqzipBinFile);
                _deviceConnectionGateway.ChangeToUpdatedStatus(_confEdited, confPB, newVal.ToString(), _pqzipRecSwitchTxtView);
            }
            else if (clickedSwitch == _enable3secCalcSwitch)
            {
                int newVal = clickedSwitch.Checked ? 1 : 0;
                ConfigurationParameterBase confPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitEnable3SecCalculation);
                _deviceConnectionGateway.ChangeToUpdatedStatus(_confEdited, confPB, newVal.ToString(), _enable3secCalcSwitchTxtView);
            }
        }
        /// <summary>
        /// Each navigation row shows a blocking progress dialog, waits for the gateway to load the
        /// settings for that area, opens the matching activity and then closes the dialog. The
        /// activity starts whatever status the load returns, because the status is never checked.
        /// </summary>
        private async void OnImageClick(object sender, EventArgs e)
        {
            RelativeLayout clickedRelativeLayout = sender as RelativeLayout;
            if (clickedRelativeLayout == _syncDateSettingLayout)
            {
                ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Load Configurations Data", true, false);
                PQZStatus status = await _deviceConnectionGateway.LoadTimeConfsSettings();
                var intent = new Intent(Activity, typeof(DeviceTimeSettingsActivity));
                ((Context)Activity).StartActivity(intent);
                progressDialog.Dismiss();
            }
            else if (clickedRelativeLayout == _netSettingLayout)
            {
                ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Load Configurations Data", true, false);
                PQZStatus status = await _deviceConnectionGateway.LoadNetworkConfsSettings();
                var intent = new Intent(Activity, typeof(G6DeviceNetworkSettingsActivity));
                ((Context)Activity).StartActivity(intent);
                progressDialog.Dismiss();
            }
            else if (clickedRelativeLayout == _customPathLayout)
            {
                ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Load Configurations Data", true, false);
                PQZStatus status = await _deviceConnectionGateway.LoadCustomFolderConfsSettings();
                var intent = new Intent(Activity, typeof(G6CustomFolderSettingsActivity));
                ((Context)Activity).StartActivity(intent);
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// Copies the gateway's stored values into the widgets. Any value that is missing falls
        /// back to 0, or to an empty string for text. With isRefreshingData false it also builds
        /// the topology spinner and attaches the text watchers, a step meant to run once per view.
        /// With true it only rewrites values and then clears the label colors and the edited state.
        /// </summary>
        public override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            // Firmware def

            // Read fw version from conf map.
            ConfigurationParameterBase fwPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentFirmwareVersion);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(fwPB, out string fwVer))
                fwVer = "";
            _productVersionTxtView.Text = fwVer;

            // Read serial number from conf map.
            ConfigurationParameterBase serialNumPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MeterSerialNumber);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(serialNumPB, out string serialNum))
                serialNum = "";
            _serialNumField.Text = serialNum;

            // Both flags start false, but every path below assigns them before they are read.
            bool shouldSupportCustomPath = false;
            bool shouldSupport3SecCalc = false;
            // Visibility depends on the firmware version
            try
            {
                // System.Version throws on an empty or badly formed string, for example when the
                // firmware version is missing and fwVer is "". The catch below then shows both
                // gated options.
                System.Version version = new System.Version(fwVer);

                if (version >= _minVersionToShowCustomPathSelection)
                {
                    shouldSupportCustomPath = true;
                }
                else
                {
                    shouldSupportCustomPath = false;
                }


                if (version >= _minVersionToShow3SecCalcSelection)
                {
                    shouldSupport3SecCalc = true;
                }
                else
                {
                    shouldSupport3SecCalc = false;
                }
            }
            catch
            {
                shouldSupportCustomPath = true;
                shouldSupport3SecCalc = true;
            }

            // Only the hiding branch changes visibility. The visible case keeps whatever
            // visibility the layout defines.
            if (shouldSupportCustomPath)
            {
                _isSupportCustomPathShouldBeVisible = true;
            }
            else
            {
                _isSupportCustomPathShouldBeVisible = false;
                _customPathLayout.Visibility = ViewStates.Gone;
                _customPathTxtView.Visibility = ViewStates.Gone;
                _customPathView.Visibility = ViewStates.Gone;
            }

            if (shouldSupport3SecCalc)
            {
                _is3SecCalculationShouldBeVisible = true;
                // 3SecCal def.
                ConfigurationParameterBase unitEnable3SecCalculationPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitEnable3SecCalculation);
                // The value is read as a byte, and any value other than 0 turns the switch on.
                if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(unitEnable3SecCalculationPB, out byte enable3secCal))
                    enable3secCal = 0;
                _enable3secCalcSwitch.Checked = enable3secCal == 0 ? false : true;
            }
            else
            {
                _is3SecCalculationShouldBeVisible = false;
                _enable3secCalcSwitch.Visibility = ViewStates.Gone;
                _enable3secCalcSwitchTxtView.Visibility = ViewStates.Gone;
                _enable3secCalcView.Visibility = ViewStates.Gone;
            }

            // PQZIP def
            ConfigurationParameterBase unitCanRecordPqzipBinFilePB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitCanRecordPqzipBinFile);
            // Same mapping as the 3-second switch: a missing value counts as 0 and leaves the
            // switch off, and any nonzero byte turns it on.
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(unitCanRecordPqzipBinFilePB, out byte pqzipRec))
                pqzipRec = 0;
            _pqzipRecSwitch.Checked = pqzipRec == 0 ? false : true;

            // Net Protocol
            FetchTypeEnum netIpProtocol = FetchTypeEnum.Http;
            ConfigurationParameterBase fetchTypeSelectionPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PlatformFetchingType);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(fetchTypeSelectionPB, out string ipStr))
                ipStr = FetchTypeEnum.Http.ToString();
            // Only a value that parses to Https shows "HTTPS". A failed parse, or any other value,
            // shows "HTTP".
            Enum.TryParse(ipStr, out netIpProtocol);
            if (netIpProtocol == FetchTypeEnum.Https)
                _netProtocolTxtView.Text = "HTTPS";
            else
                _netProtocolTxtView.Text = "HTTP";

            // V ratio def
            ConfigurationParameterBase vPrimariPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrimaryVTransformerValue);
            // On the first load these writes happen before the watchers are created, and each
            // watcher receives the field's text as its starting value. On a refresh the watchers
            // are already attached, so the writes pass through them, and the resets at the end of
            // the method run afterwards.
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(vPrimariPBase, out double vPrimariVal))
                vPrimariVal = 0;
            _primaryPTField.Text = vPrimariVal.ToString();

            ConfigurationParameterBase vSecondaryPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SecondaryVTransformerValue);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(vSecondaryPBase, out double vSecondaryVal))
                vSecondaryVal = 0;
            _secondaryPTField.Text = vSecondaryVal.ToString();

            // I ratio def

            ConfigurationParameterBase iPrimariPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrimaryITransformerValue);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(iPrimariPBase, out double iPrimariVal))
                iPrimariVal = 0;
            _primaryCTField.Text = iPrimariVal.ToString();

            ConfigurationParameterBase iSecondaryPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SecondaryITransformerValue);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(iSecondaryPBase, out double iSecondaryVal))
                iSecondaryVal = 0;
            _secondaryCTField.Text = iSecondaryVal.ToString();

            // Mult Factor def.
            ConfigurationParameterBase multFactPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VoltageMultFactor);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(multFactPBase, out double multFactVal))
                multFactVal = 0;
            _VRatioField.Text = multFactVal.ToString();


            // I Ratio def.
            ConfigurationParameterBase multOfIFactPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentMultFactor);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(multOfIFactPBase, out double multOfIFactVal))
                multOfIFactVal = 0;
            _IRatioField.Text = multOfIFactVal.ToString();

            // Topology Selection
            ConfigurationParameterBase topologyPb = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FeederTopologySelection);
            if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(topologyPb, out byte topologyVal))
                topologyVal = 0;

            // Called before the isRefreshingData branch, so on the first load the neutral watchers
            // exist before the mandatory ones are attached.
            UpdateOptionalFields(isRefreshingData, _checkBox.Checked, false);

            if (!isRefreshingData)
            {
                // Copies the gateway's feeder-to-topology map before enumerating it. The name list
                // and the code list are filled in the same loop, so spinner position i always maps
                // to topology code i.
                Dictionary<uint, TopologyEnum> feederTopologyMAP = new Dictionary<uint, TopologyEnum>(_deviceConnectionGateway.FeederToTopologyMAP);

                List<string> topologyNamesList = new List<string>(feederTopologyMAP.Count);
                List<byte> feederTopologyCodeList = new List<byte>();
                TopologyEnum currentTopology = (TopologyEnum)topologyVal;
                int selectionIndex = 0, count = 0;
                foreach (KeyValuePair<uint, TopologyEnum> pair in feederTopologyMAP)
                {
                    TopologyEnum topologyType = pair.Value;
                    string str = EnumHelper.Description(topologyType);
                    // Example: if the entries enumerate as topologies A, B and C and the stored
                    // code is B, the spinner shows position 1. If the stored code matches no
                    // entry, position 0 is shown.
                    if (topologyType == currentTopology)
                        selectionIndex = count;

                    topologyNamesList.Add(str);
                    feederTopologyCodeList.Add((byte)topologyType);
                    ++count;
                }
                // The listener receives the code list and writes the code at the selected
                // position, as a string, into the edited map for the topology parameter.
                _topologySelectionListener = new G6PQOnItemSelectedListener(_confEdited, topologyPb, _topologyTxtView, _topologySpinner, feederTopologyCodeList);

                _topologySpinner.OnItemSelectedListener = _topologySelectionListener;

                var dataAdapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, topologyNamesList);

                // Drop down layout style - list view with radio button
                dataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                // attaching data adapter to spinner
                _topologySpinner.Adapter = dataAdapter;

                // This selection is made in code, with no touch beforehand, so the listener sees
                // _isUserClickedSpinner false and marks nothing as edited.
                _topologySpinner.SetSelection(selectionIndex);

                _primaryPTTxtWatcher = new GenericTextWatcher(_primaryPTTxtView, vPrimariPBase, _primaryPTField.Text);
                _secondaryPTTxtWatcher = new GenericTextWatcher(_secondaryPTTxtView, vSecondaryPBase, _secondaryPTField.Text);
                _primaryCTTxtWatcher = new GenericTextWatcher(_primaryCTTxtView, iPrimariPBase, _primaryCTField.Text);
                _secondaryCTTxtWatcher = new GenericTextWatcher(_secondaryCTTxtView, iSecondaryPBase, _secondaryCTField.Text);
                _VRatioTxtWatcher = new GenericTextWatcher(_VIRatioView, multFactPBase, _VRatioField.Text);
                _IRatioTxtWatcher = new GenericTextWatcher(_VIRatioView, multOfIFactPBase, _IRatioField.Text);

                _primaryPTField.AddTextChangedListener(_primaryPTTxtWatcher);
                _secondaryPTField.AddTextChangedListener(_secondaryPTTxtWatcher);
                _primaryCTField.AddTextChangedListener(_primaryCTTxtWatcher);
                _secondaryCTField.AddTextChangedListener(_secondaryCTTxtWatcher);
                _VRatioField.AddTextChangedListener(_VRatioTxtWatcher);
                _IRatioField.AddTextChangedListener(_IRatioTxtWatcher);
            }
            else
            {
                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }
        }
        /// <summary>
        /// Reloads from the device only when IsConfChanged reports no pending edits. On success it
        /// refreshes the map and rewrites the UI in refresh mode, and in either case it shows the
        /// status in a snackbar. When edits are pending, it instead shows
        /// SetOrRefreshDialogFragment with this fragment as the target. The refresh spinner is
        /// turned off only after the awaited work finishes.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            if (!_deviceConnectionGateway.IsConfChanged(_confValStateMap))
            {
                PQZStatus status = await _deviceConnectionGateway.LoadMainConfsSettings();
                if (status == PQZStatus.OK)
                {
                    status = await _deviceConnectionGateway.RefreshConfMap(true);
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, status, DurationInterval.DefaultVal, ConnectionEnum.DeviceConnected);
            }
            else
            {
                AndroidX.Fragment.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                // The dialog is created with true, and SetTargetFragment lets it call back into
                // this fragment for the user's choice.
                SetOrRefreshDialogFragment loaddialogFragment = SetOrRefreshDialogFragment.NewInstance(true);
                loaddialogFragment.SetTargetFragment(this, 0);
                loaddialogFragment.Show(ft, "loadSetOrRefreshDialogFragment");
            }
            _swipeRefreshLayout.Refreshing = false;
        }
        /// <summary>
        /// this method sends the data entered by the user (GUI) to the device through the gateway, then reloads the configurations into the UI.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs(bool isRefresh)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Updating Configurations", true, false);
            // The check box state tells the gateway whether the optional neutral values are part
            // of the write.
            PQZStatus updateStatus = await _deviceConnectionGateway.SetMainWindowConfs(_checkBox.Checked);
            if (updateStatus == PQZStatus.OK)
            {
                // After a successful write the settings are loaded again and the map is refreshed,
                // so the UI shows the values the device now holds rather than the values that were
                // typed in. The snackbar shows the last status reached, so a failed reload is
                // reported even though the write succeeded.
                updateStatus = await _deviceConnectionGateway.LoadMainConfsSettings();
                if (updateStatus == PQZStatus.OK)
                {
                    updateStatus = await _deviceConnectionGateway.RefreshConfMap(true);
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, updateStatus, DurationInterval.DefaultVal, ConnectionEnum.DeviceConnected);
            }
            else if (updateStatus == PQZStatus.AdminLoginRequired || updateStatus == PQZStatus.WrongUserNameOrPassword)
            {
                AndroidX.Fragment.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment loginAsAdminDialogFragment = new AdminCredentialsDialogFragment();
                loginAsAdminDialogFragment.Show(ft, "loadLoginAsAdminDialogFragment");
            }
            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(Activity, _rootLayout, updateStatus, DurationInterval.DefaultVal, ConnectionEnum.DeviceConnected);
            }
            // Closed on every branch, after the awaits complete, and the final status is returned
            // to the caller.
            progressDialog.Dismiss();
            return updateStatus;
        }
        
        /// <summary>
        /// Handles the optional neutral fields in three cases. On the first load (isRefreshingData
        /// false) it creates and attaches their watchers, then fills or clears the fields according
        /// to the check box. On a refresh or check box click with the box checked, it loads and
        /// enables the values. If the box is unchecked on a check box click, it disables and
        /// empties the fields. A refresh with the box unchecked and no check box change does
        /// nothing.
        /// </summary>
        private void UpdateOptionalFields(bool isRefreshingData, bool isCheckBoxChecked, bool isOptionalChBoxChanged)
        {
            // This is the non-short-circuit `|`, so both operands are evaluated, but the result is
            // the same as a logical OR of the two booleans.
            if ((!isRefreshingData)
                    |
                (isCheckBoxChecked)
                )
            {
                ConfigurationParameterBase conVPrimariPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalPrimaryVTransformerValue);
                ConfigurationParameterBase conNeutralVSecondaryPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalSecondaryVTransformerValue);
                ConfigurationParameterBase conNeutralIPrimariPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalPrimaryITransformerValue);
                ConfigurationParameterBase conNeutralISecondaryPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalSecondaryITransformerValue);
                ConfigurationParameterBase conNeutralMultFactPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalVoltageMultFactor);
                ConfigurationParameterBase conNeutralMultOfIFactPB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OptionalCurrentMultFactor);

                // Watchers are created only on the first load. Every later call reuses them, and
                // ResetOptionalEditedState relies on them already existing.
                if (!isRefreshingData)
                {
                    _primaryPTNeutralTxtWatcher = new GenericTextWatcher(_primaryPTTxtViewForNuetral, conVPrimariPB, _primaryPTFieldForNuetral.Text);
                    _secondaryPTNeutralTxtWatcher = new GenericTextWatcher(_secondaryPTTxtViewForNuetral, conNeutralVSecondaryPB, _secondaryPTFieldForNuetral.Text);
                    _primaryCTNeutralTxtWatcher = new GenericTextWatcher(_primaryCTTxtViewForNuetral, conNeutralIPrimariPB, _primaryCTFieldForNuetral.Text);
                    _secondaryCTNeutralTxtWatcher = new GenericTextWatcher(_secondaryCTTxtViewForNuetral, conNeutralISecondaryPB, _secondaryCTFieldForNuetral.Text);
                    _VRatioNeutralTxtWatcher = new GenericTextWatcher(_VIRatioViewForNuetral, conNeutralMultFactPB, _VRatioFieldForNuetral.Text);
                    _IRatioNeutralTxtWatcher = new GenericTextWatcher(_VIRatioViewForNuetral, conNeutralMultOfIFactPB, _IRatioFieldForNuetral.Text);

                    _primaryPTFieldForNuetral.AddTextChangedListener(_primaryPTNeutralTxtWatcher);
                    _secondaryPTFieldForNuetral.AddTextChangedListener(_secondaryPTNeutralTxtWatcher);
                    _primaryCTFieldForNuetral.AddTextChangedListener(_primaryCTNeutralTxtWatcher);
                    _secondaryCTFieldForNuetral.AddTextChangedListener(_secondaryCTNeutralTxtWatcher);
                    _VRatioFieldForNuetral.AddTextChangedListener(_VRatioNeutralTxtWatcher);
                    _IRatioFieldForNuetral.AddTextChangedListener(_IRatioNeutralTxtWatcher);
                }

                if (isCheckBoxChecked)
                {
                    // Optioanl Parameters

                    // V ratio def
                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conVPrimariPB, out double vPrimariVal))
                        vPrimariVal = 0;
                    // The field is written while its watcher is attached. The edited-state reset
                    // below comes after all six writes, so it follows any watcher callbacks those
                    // writes trigger.
                    _primaryPTFieldForNuetral.Text = vPrimariVal.ToString();

                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conNeutralVSecondaryPB, out double vSecondaryVal))
                        vSecondaryVal = 0;
                    _secondaryPTFieldForNuetral.Text = vSecondaryVal.ToString();

                    // I ratio def

                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conNeutralIPrimariPB, out double iPrimariVal))
                        iPrimariVal = 0;
                    _primaryCTFieldForNuetral.Text = iPrimariVal.ToString();

                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conNeutralISecondaryPB, out double iSecondaryVal))
                        iSecondaryVal = 0;
                    _secondaryCTFieldForNuetral.Text = iSecondaryVal.ToString();

                    // Mult Factor def.
                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conNeutralMultFactPB, out double multFactVal))
                        multFactVal = 0;
                    _VRatioFieldForNuetral.Text = multFactVal.ToString();


                    // I Ratio def.
                    if (!_deviceConnectionGateway.MainWindowConfigurationParametersVal.TryGetConfigurationValue(conNeutralMultOfIFactPB, out double multOfIFactVal))
                        multOfIFactVal = 0;
                    _IRatioFieldForNuetral.Text = multOfIFactVal.ToString();

                    EnableOptionalFields();
                    ResetOptionalFieldsColor();
                    ResetOptionalEditedState();
                }
                else
                {
                    DisableOptionalFields();
                    // The fields are emptied while disabled, and their label colors and edited
                    // state are then reset, so the cleared optional values leave nothing marked as
                    // edited.
                    EmptyOptionalTxtFields();
                    ResetOptionalFieldsColor();
                    ResetOptionalEditedState();
                }
            }
            else if (isOptionalChBoxChanged)
            {
                DisableOptionalFields();
                EmptyOptionalTxtFields();
                ResetOptionalFieldsColor();
                ResetOptionalEditedState();
            }
        }
        private void EnableOptionalFields()
        {
            _primaryPTFieldForNuetral.Enabled = true;
            _secondaryPTFieldForNuetral.Enabled = true;
            _primaryCTFieldForNuetral.Enabled = true;
            _secondaryCTFieldForNuetral.Enabled = true;
            _VRatioFieldForNuetral.Enabled = true;
            _IRatioFieldForNuetral.Enabled = true;
        }
        private void DisableOptionalFields()
        {
            _primaryPTFieldForNuetral.Enabled = false;
            _secondaryPTFieldForNuetral.Enabled = false;
            _primaryCTFieldForNuetral.Enabled = false;
            _secondaryCTFieldForNuetral.Enabled = false;
            _VRatioFieldForNuetral.Enabled = false;
            _IRatioFieldForNuetral.Enabled = false;
        }
        /// <summary>
        /// Clears the edited state of all six neutral watchers. It must not run before the first
        /// UpdateOptionalFields call with isRefreshingData false has created them.
        /// </summary>
        private void ResetOptionalEditedState()
        {
            _primaryPTNeutralTxtWatcher.ResetEditedState();
            _secondaryPTNeutralTxtWatcher.ResetEditedState();
            _primaryCTNeutralTxtWatcher.ResetEditedState();
            _secondaryCTNeutralTxtWatcher.ResetEditedState();
            _VRatioNeutralTxtWatcher.ResetEditedState();
            _IRatioNeutralTxtWatcher.ResetEditedState();
        }
        /// <summary>
        /// The neutral ratio fields share _VIRatioViewForNuetral, so five labels cover six fields.
        /// </summary>
        private void ResetOptionalFieldsColor()
        {
            _primaryPTTxtViewForNuetral.SetTextColor(_originalColors);
            _secondaryPTTxtViewForNuetral.SetTextColor(_originalColors);
            _primaryCTTxtViewForNuetral.SetTextColor(_originalColors);
            _secondaryCTTxtViewForNuetral.SetTextColor(_originalColors);
            _VIRatioViewForNuetral.SetTextColor(_originalColors);
        }
        private void EmptyOptionalTxtFields()
        {
            _primaryPTFieldForNuetral.Text = "";
            _secondaryPTFieldForNuetral.Text = "";
            _primaryCTFieldForNuetral.Text = "";
            _secondaryCTFieldForNuetral.Text = "";
            _VRatioFieldForNuetral.Text = "";
            _IRatioFieldForNuetral.Text = "";
        }
        /// <summary>
        /// Restores the default colors on every label of the mandatory section, including the two
        /// switch labels and the topology label, undoing any edit coloring.
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            _primaryPTTxtView.SetTextColor(_originalColors);
            _secondaryPTTxtView.SetTextColor(_originalColors);
            _primaryCTTxtView.SetTextColor(_originalColors);
            _secondaryCTTxtView.SetTextColor(_originalColors);
            _VIRatioView.SetTextColor(_originalColors);
            _pqzipRecSwitchTxtView.SetTextColor(_originalColors);
            _enable3secCalcSwitchTxtView.SetTextColor(_originalColors);
            _topologyTxtView.SetTextColor(_originalColors);
        }
        /// <summary>
        /// Rewrites every widget from the gateway's stored values in refresh mode, which also
        /// clears the label colors and the edited state.
        /// </summary>
        public override void ResetWindow()
        {
            LoadConfigurationIntoUI(true);
        }
        /// <summary>
        /// Clears the edit markings only; unlike ResetWindow, it leaves the field values untouched.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetMandatoryTextViewColors();
            ResetTxtViewValState();
        }

        /// <summary>
        /// Records a topology change in the edited map only when the change comes from a user
        /// touch, by consuming the static _isUserClickedSpinner flag.
        /// </summary>
        public class G6PQOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            TextView _txtView;
            ConfigurationParameterBase _conf;
            List<byte> _feederTopologyList;
            public Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEditedMap;

            public G6PQOnItemSelectedListener(
                Dictionary<ConfigurationParameterBase, ConfValueAndState> confEditedMap,
                ConfigurationParameterBase conf, TextView view, Spinner spinner, List<byte> feederTopologyList)
            {
                _txtView = view;
                _conf = conf;
                _feederTopologyList = feederTopologyList;
                // The spinner argument is not stored; only the label, the parameter, the code list
                // and the edited map are kept.
                _confEditedMap = confEditedMap;
            }

            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                // The flag is cleared at once, so only the first selection after a touch is
                // recorded as an edit.
                if (_isUserClickedSpinner)
                {
                    _isUserClickedSpinner = false;
                    // Orange marks the topology label as edited until ResetMandatoryTextViewColors
                    // restores the default color.
                    _txtView.SetTextColor(Color.Orange);
                    if (_confEditedMap.TryGetValue(_conf, out ConfValueAndState confValAndState))
                    {
                        confValAndState.IsUpdated = true;
                        StandardConfiguration standardConfiguration = (StandardConfiguration)_conf;
                        // Stores the topology code at the selected position, not the position
                        // itself; for example, position 1 stores the second code in the list as a
                        // string. If the parameter is not in the map, the label still turns orange
                        // but nothing is recorded.
                        confValAndState.ConfVal = _feederTopologyList[position].ToString();
                    }
                }
            }
            /// <summary>
            /// Marks the topology parameter as not updated and clears its pending value, if the
            /// parameter is in the map.
            /// </summary>
            public void ResetEditedState()
            {
                if (_confEditedMap.TryGetValue(_conf, out ConfValueAndState confValAndState))
                {
                    confValAndState.IsUpdated = false;
                    confValAndState.ConfVal = null;
                }
            }
            public void OnNothingSelected(AdapterView parent)
            {
            }
        }
        public class G6PQOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            /// <summary>
            /// Sets the shared flag on every touch event and returns false, so the spinner still
            /// handles the touch and opens normally.
            /// </summary>
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;

                return false;
            }
        }
    }
}
