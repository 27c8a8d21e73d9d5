/*
 * Shows and edits two PQZip-mode settings: a monthly consumption threshold in a text field, and a
 * volt/current split on a seek bar. OnCreate fetches the gateway's map from configuration
 * parameters to value-and-edit state. It places that map in the static ConfEditedMap fields of
 * both listener types, so it must run before OnCreateView. As the user edits, the listeners record
 * pending values in that map. LoadConfigurationIntoUI fills the controls from the gateway; the
 * first call attaches the listeners, and later calls clear the edited state and label colours
 * instead.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using System;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Fragments.Device
{
    public class G4PQZipFixRatioSettingsFragment : DeviceMainSettingsFragment
    {
        /// <summary>
        /// Pending edits live here: a listener sets IsUpdated and stores the new value as a string
        /// in ConfVal.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confValStateMap;
        private TextView _currentThresholdTxtView;
        private G4DeviceConnectionGateway _deviceConnectionGateway;
        private EditText _monthlyThresholdField;
        private TextView _monthlyThresholdTxtView;
        /// <summary>
        /// Label colours captured before any listener turns a label orange, so resets can restore
        /// them.
        /// </summary>
        private ColorStateList _originalColors;
        private View _rootLayout;
        private SeekBar _voltCurrentRatioSeekBar;
        private GenericTextWatcher _monthlyThresholdTextWatcher;
        private SeekBarChangedListener _seekBarChangedListener;
        private TextView _currentPercentTxtView;
        private TextView _volPercentTxtView;
        public static G4PQZipFixRatioSettingsFragment NewInstance()
        {
            return new G4PQZipFixRatioSettingsFragment();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _deviceConnectionGateway = (G4DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;

            _confValStateMap = _deviceConnectionGateway.GetPQZipModeWindowConfValState();
            // The field is static, so every SeekBarChangedListener uses this map, and a later
            // fragment instance replaces it for all of them.
            SeekBarChangedListener.ConfEditedMap = _confValStateMap;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _rootLayout = inflater.Inflate(Resource.Layout.fragment_g4_pqzip_fixed_ratio_settings, container, false);
            _monthlyThresholdTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.requiredMonthlyThresholdLabel);
            _currentThresholdTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.currentThresholdLabel);
            _volPercentTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.volPercentValText);
            _currentPercentTxtView = _rootLayout.FindViewById<TextView>(Resource.Id.currentPercentValText);
            _monthlyThresholdField = _rootLayout.FindViewById<EditText>(Resource.Id.requiredMonthlyThresholdField);
            _voltCurrentRatioSeekBar = _rootLayout.FindViewById<SeekBar>(Resource.Id.volCurrentRatioSeekBar);

            // Read before any listener has changed a colour, so it holds the layout's own text
            // colours.
            _originalColors = _monthlyThresholdTxtView.TextColors;
            GenericTextWatcher.ConfEditedMap = _confValStateMap;

            LoadConfigurationIntoUI(false);
            return _rootLayout;

        }

        public override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            // The threshold is read as a REAL4 float, and a value the gateway cannot supply is
            // shown as 0.
            CustomConfiguration currentThresholdConfig = new CustomConfiguration(CustomConfigurationEnum.MonthlyConsumptionThreshold, FENROBEXType.REAL4);
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.
                TryGetConfigurationValue(currentThresholdConfig, out float monthlyThresholdValue))
            {
                monthlyThresholdValue = 0;
            }
            _monthlyThresholdField.Text = monthlyThresholdValue.ToString();

            CustomConfiguration monthlyRatioConfig = new CustomConfiguration(CustomConfigurationEnum.MonthlyConsumptionRatio, FENROBEXType.INT2);
            if (!_deviceConnectionGateway.PQZipModeConfigurationParametersVal.
               TryGetConfigurationValue(monthlyRatioConfig, out short volCurRatioVal))
            {
                volCurRatioVal = 0;
            }
            // On a refresh the listener is already attached, so setting Progress can flag the
            // ratio as edited; the reset in the else branch below clears that flag.
            _voltCurrentRatioSeekBar.Progress = volCurRatioVal;
            _volPercentTxtView.Text = volCurRatioVal.ToString();
            // The two labels always add up to 100: a stored ratio of 30 shows 30 for volt and 70
            // for current.
            _currentPercentTxtView.Text = (100 - volCurRatioVal).ToString();

            // Listeners are created and attached only on the first load. A refresh reuses them,
            // which keeps a second text watcher off the field.
            if (!isRefreshingData)
            {
                _monthlyThresholdTextWatcher = new GenericTextWatcher(_monthlyThresholdTxtView, currentThresholdConfig, _monthlyThresholdField.Text);
                _monthlyThresholdField.AddTextChangedListener(_monthlyThresholdTextWatcher);

                // The constructor takes the label to colour first, then the current label, then
                // the volt label, so the argument order here matches its parameters.
                _seekBarChangedListener = new SeekBarChangedListener(monthlyRatioConfig, _currentThresholdTxtView, _currentPercentTxtView, _volPercentTxtView);
                _voltCurrentRatioSeekBar.SetOnSeekBarChangeListener(_seekBarChangedListener);
            }
            else
            {
                ResetMandatoryTextViewColors();
                ResetTxtViewValState();
            }
        }
        /// <summary>
        /// Both labels go back to the colours captured in OnCreateView, undoing the orange edit
        /// marking.
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            _monthlyThresholdTxtView.SetTextColor(_originalColors);
            _currentThresholdTxtView.SetTextColor(_originalColors);
        }

        /// <summary>
        /// Needs both listeners, which exist only after the first LoadConfigurationIntoUI call.
        /// </summary>
        public override void ResetTxtViewValState()
        {
            _monthlyThresholdTextWatcher.ResetEditedState();
            _seekBarChangedListener.ResetEditedState();
        }

        public override void ResetWindow()
        {
            // Reloads the gateway values and discards pending edits and colour marks.
            LoadConfigurationIntoUI(true);
        }

        public override void ResetWindowState()
        {
            ResetMandatoryTextViewColors();
            ResetTxtViewValState();
        }

        /// <summary>
        /// Keeps the volt and current percentage labels in step with the seek bar and records the
        /// new ratio as a pending edit.
        /// </summary>
        public class SeekBarChangedListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
        {

            private TextView _txtView;
            private TextView _volPercentTxtView;
            private TextView _currentPercTxtView;
            private ConfigurationParameterBase _conf;
            public static Dictionary<ConfigurationParameterBase, ConfValueAndState> ConfEditedMap;
            public SeekBarChangedListener(ConfigurationParameterBase conf, TextView view, TextView currentPercentTxtView, TextView volPercentTxtView)
            {
                _txtView = view;
                _conf = conf;
                _volPercentTxtView = volPercentTxtView;
                _currentPercTxtView = currentPercentTxtView;
            }
            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                _volPercentTxtView.Text = progress.ToString();
                _currentPercTxtView.Text = (100 - progress).ToString();

                // If the parameter has no entry in the shared map, only the labels change.
                if (ConfEditedMap.TryGetValue(_conf, out ConfValueAndState confValState))
                {
                    // fromUser is not checked, so changes made in code are also recorded as edits.
                    confValState.IsUpdated = true;
                    confValState.ConfVal = progress.ToString();
                }

            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {
                // Orange marks the label as edited until ResetMandatoryTextViewColors runs.
                _txtView.SetTextColor(Color.Orange);
            }

            public void OnStopTrackingTouch(SeekBar seekBar)
            {
            }

            /// <summary>
            /// Clears the pending edit: IsUpdated goes back to false and ConfVal to null.
            /// </summary>
            public void ResetEditedState()
            {
                if (ConfEditedMap.TryGetValue(_conf, out ConfValueAndState confValState))
                {
                    confValState.IsUpdated = false;
                    confValState.ConfVal = null;
                }
            }
        }

    }
}
