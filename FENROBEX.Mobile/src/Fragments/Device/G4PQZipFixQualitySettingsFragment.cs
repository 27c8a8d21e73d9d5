/*
 * Shows and edits the PQZIP-mode capture settings of a fixed G4 device: voltage and current start
 * thresholds, and the capture-I and capture-V switches. OnCreate binds the gateway's PQZIP-mode
 * map of values and edited flags. OnCreateView fills the controls from the gateway's stored
 * values, points GenericTextWatcher's static map at that map and attaches watchers to the two
 * threshold fields. Switch clicks mark their entries updated and color their labels orange. The
 * reset methods restore colors and clear edited flags, either alone or after reloading the values.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Dialogs;
using System;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Fragments.Device
{
    /// <summary>
    /// G4 - PQ conf Fragment
    /// </summary>
    public class G4PQZipFixQualitySettingsFragment : DeviceMainSettingsFragment
    {
        #region Fields

        private Switch _captureISwitch;

        private TextView _captureITxtView;

        private TextView _captureVLabelTxtView;

        private Switch _captureVSwitch;

        private EditText _currentThresholdField;

        private TextView _currentThresholdTxtView;

        private View _rootLayout;

        private EditText _voltageThresholdField;

        private TextView _voltageThresholdTxtView;

        // Global objects

        private G4DeviceConnectionGateway _deviceConnectionGateway;
        /// <summary>
        /// PQZIP-mode map from parameter to value and edited flag, taken from the gateway in
        /// OnCreate; switch edits and resets write into it.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confValStateMap = null;

        // Handling original colors and style.
        private ColorStateList _originalColors;


        /// <summary>
        /// Both watchers are kept in fields because ResetTxtViewValState resets them; they exist
        /// only after the first LoadConfigurationIntoUI(false).
        /// </summary>
        private GenericTextWatcher _voltageThresholdTextWatcher;
        private GenericTextWatcher _currentThresholdTxtWatcher;
        #endregion

        #region Public Functions

        public static G4PQZipFixQualitySettingsFragment NewInstance()
        {
            G4PQZipFixQualitySettingsFragment settingsFragment = new G4PQZipFixQualitySettingsFragment();
            return settingsFragment; 
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A direct cast: a gateway that is not a G4DeviceConnectionGateway, or derived from
            // it, raises InvalidCastException here.
            _deviceConnectionGateway = (G4DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            _confValStateMap = _deviceConnectionGateway.GetPQZipModeWindowConfValState();
        }
        /// <summary>
        /// Inflate the fragment's layout
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootLayout = inflater.Inflate(Resource.Layout.fragment_g4_pqzip_fix_quality_settings, container, false);





            // Get all the controls.

            _voltageThresholdTxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_start_voltage_threshold_label);

            _currentThresholdTxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_start_current_threshold_label);

            _captureITxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_i_onoff_switch_label);

            _captureVLabelTxtView = (TextView)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_v_onoff_switch_label);

            _voltageThresholdField = (EditText)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_start_voltage_threshold_txt_field);

            _currentThresholdField = (EditText)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_start_current_threshold_txt_field);

            _captureISwitch = (Switch)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_i_onoff_switch);

            _captureVSwitch = (Switch)_rootLayout.FindViewById(Resource.Id.g4_pqzip_fix_fragmnt_v_onoff_switch);




            _captureISwitch.Click += OnSwitchClick;

            _captureVSwitch.Click += OnSwitchClick;

            // Baseline colors for all four labels, taken from the voltage threshold label before
            // any edit colors it.
            _originalColors = _voltageThresholdTxtView.TextColors;

            // Must come before LoadConfigurationIntoUI(false), which creates the watchers. The
            // static map is shared with other settings fragments, so it is set to this window's
            // map here.
            GenericTextWatcher.ConfEditedMap = _confValStateMap;
            LoadConfigurationIntoUI(false);

            return _rootLayout;
        }

        private void OnSwitchClick(object sender, System.EventArgs e)
        {
            // A direct cast is enough because only the two switches are wired to this handler. The
            // tap has already toggled the switch, so Checked holds the new value, recorded as
            // "True" or "False".
            Switch senderSwitch = (Switch)sender;
            if (senderSwitch == _captureVSwitch)
            {
                ConfigurationParameterBase confPrmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_V, FENROBEXType.BOOL);
                ChangeToUpdatedStatus(_confValStateMap, confPrmBase, senderSwitch.Checked.ToString());
                // Orange marks the label as edited until ResetMandatoryTextViewColors restores the
                // captured colors.
                _captureVLabelTxtView.SetTextColor(Android.Graphics.Color.Orange);
            }
            else if (senderSwitch == _captureISwitch)
            {
                ConfigurationParameterBase confPrmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_I, FENROBEXType.BOOL);
                ChangeToUpdatedStatus(_confValStateMap, confPrmBase, senderSwitch.Checked.ToString());
                _captureITxtView.SetTextColor(Android.Graphics.Color.Orange);

            }
        }
        /// <summary>
        /// Loads the configuration into the UI window.
        /// </summary>
        public override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            // Voltage threshold
            float voltageThreshold;
            ConfigurationParameterBase voltageThresholdConfigurationParameterBase = new CustomConfiguration(CustomConfigurationEnum.VOLTAGE_THRESHOLD, FENROBEXType.Fix);
            // A missing threshold shows as 0. float.ToString uses the current culture, so 1.5 may
            // appear as "1,5", for example.
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue<float>(voltageThresholdConfigurationParameterBase, out voltageThreshold))
            {
                voltageThreshold = 0;
            }
            _voltageThresholdField.Text = voltageThreshold.ToString();

            // Current threshold

            float currentThreshold;

            ConfigurationParameterBase currentThresholdConfigurationParameterBase = new CustomConfiguration(CustomConfigurationEnum.CURRENT_THRESHOLD, FENROBEXType.Fix);
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue<float>(currentThresholdConfigurationParameterBase, out currentThreshold))
            {
                currentThreshold = 0;
            }
            _currentThresholdField.Text = currentThreshold.ToString();

            // Capture I switch
            bool captureI;
            ConfigurationParameterBase captureIConfParmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_I, FENROBEXType.BOOL);
            // Missing capture flags leave their switches off. Setting Checked in code does not
            // raise Click, so loading marks nothing as edited.
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue<bool>(captureIConfParmBase, out captureI))
            {
                captureI = false;
            }
            _captureISwitch.Checked = captureI;


            // Capture V switch
            bool captureV;
            ConfigurationParameterBase captureVConfParmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_V, FENROBEXType.BOOL);
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.TryGetConfigurationValue<bool>(captureVConfParmBase, out captureV))
            {
                captureV = false;
            }
            _captureVSwitch.Checked = captureV;


            // Watchers are created and attached only on the first load, each seeded with its
            // field's current text. Refreshes reuse them and instead reset colors and edited state
            // after the new text is written.
            if (!isRefreshingData)
            {
                _voltageThresholdTextWatcher = new GenericTextWatcher(_voltageThresholdTxtView, voltageThresholdConfigurationParameterBase, _voltageThresholdField.Text);

                _currentThresholdTxtWatcher = new GenericTextWatcher(_currentThresholdTxtView, currentThresholdConfigurationParameterBase, _currentThresholdField.Text);

                _voltageThresholdField.AddTextChangedListener(_voltageThresholdTextWatcher);

                _currentThresholdField.AddTextChangedListener(_currentThresholdTxtWatcher);
            }
            else
            {
                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }
        }

        /// <summary>
        /// Change the coloring and updated status of variable.
        /// </summary>
        /// <param name="confEditedMap"></param>
        /// <param name="confPrm"></param>
        public void ChangeToUpdatedStatus(Dictionary<ConfigurationParameterBase, ConfValueAndState> confEditedMap, ConfigurationParameterBase confPrm, string val)
        {
            // The key is a newly built CustomConfiguration, so a match relies on the configuration
            // types' equality rather than reference identity. With no match, the edit is not
            // recorded.
            ConfValueAndState confValAndState;
            if (confEditedMap.TryGetValue(confPrm, out confValAndState))
            {
                confValAndState.IsUpdated = true;
                confValAndState.ConfVal = val;
            }
        }

        /// <summary>
        /// Resets all the mandatory field's colors.
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            // All four labels go back to the voltage label's captured colors.
            _voltageThresholdTxtView.SetTextColor(_originalColors);
            _currentThresholdTxtView.SetTextColor(_originalColors);
            _captureITxtView.SetTextColor(_originalColors);
            _captureVLabelTxtView.SetTextColor(_originalColors);
        }



        
        /// <summary>
        /// Needs both watchers, so it can run only after LoadConfigurationIntoUI(false). It clears
        /// the edited flag of the two switch entries but keeps their stored values.
        /// </summary>
        public override void ResetTxtViewValState()
        {
            _voltageThresholdTextWatcher.ResetEditedState(); ;
            _currentThresholdTxtWatcher.ResetEditedState();
            ConfigurationParameterBase captureIConfParmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_I, FENROBEXType.BOOL);
            ConfigurationParameterBase captureVConfParmBase = new CustomConfiguration(CustomConfigurationEnum.CAPTURE_V, FENROBEXType.BOOL);
            ConfValueAndState confValAndState;
            if (_confValStateMap.TryGetValue(captureIConfParmBase, out confValAndState))
            {
                confValAndState.IsUpdated = false;
            }
            if (_confValStateMap.TryGetValue(captureVConfParmBase, out confValAndState))
            {
                confValAndState.IsUpdated = false;
            }
        }
        /// <summary>
        /// Redraws the values from the gateway's stored PQZIP-mode values; the refresh path also
        /// resets colors and edited state.
        /// </summary>
        public override void ResetWindow()
        {
            LoadConfigurationIntoUI(true);
        }

        /// <summary>
        /// Initialize all field's state (original color, and the dictionary value).
        /// </summary>
        public override void ResetWindowState()
        {
            // Leaves field and switch values unchanged.
            ResetMandatoryTextViewColors();
            ResetTxtViewValState();
        }

        #endregion
    }
}
