/*
 * Shows the voltage and currents toggle buttons and the normalize check box for the real-time
 * phasor view, and turns every tap on them into a SecondarySelectionType that it reports through
 * ChangeFragmentPage. The current choice lives in _buttonSelectionType. OnCreate sets it to
 * PhasorVoltage or restores it from the saved bundle, SetUPImages paints the two toggles to match
 * it once the layout is inflated, OnImageClick moves it to the next state, and OnSaveInstanceState
 * writes it back under the same bundle key. UpdateMainGridView lets the owner replay the stored
 * choice when the main selection changes. The eight phasor selections form four voltage and
 * currents combinations, each in a plain and a normalized form.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Mobile.Helpers.Connection;

namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    #region Realtime Phasor Button

    /// <summary>
    /// Realtime voltage and current real or normalized phasor button enabled page
    /// </summary>
    public class RealTimePhasorButtonsFragment : Fragment
    {
        #region Private Members

        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(2);
        private Guid _compGuid;
        private TextView _txtView;
        private View _view;

        /// <summary>
        /// Current SecondarySelectionType stored as a number; every write casts through short so
        /// the value fits the short that OnSaveInstanceState stores and OnCreate reads back.
        /// </summary>
        private int _buttonSelectionType;
        /// <summary>
        /// True only while SetUPImages paints the initial toggle colors; OnImageClick reads it to
        /// decide whether a voltage or currents change raises ChangeFragmentPage, and clears it at
        /// the end of every click.
        /// </summary>
        private bool _isOnCreate;
        /// <summary>
        /// Set when OnCreate restores from a saved bundle, as after a configuration change such as
        /// rotation; the first click clears it again.
        /// </summary>
        private bool _isInRotateState;

        /// <summary>
        /// Voltage and currents toggles are TextViews whose backgrounds SetToggleButtonsColor
        /// recolors; OnImageClick compares the sender against them by reference to tell which one
        /// was tapped.
        /// </summary>
        private TextView _toggleButtonVoltage;
        private TextView _toggleButtonCurrents;

        /// <summary>
        /// The Checked value of this box decides whether a voltage or currents tap lands on the
        /// plain or the Normalize form of the new selection, and tapping the box itself swaps the
        /// current selection between the two forms.
        /// </summary>
        private CheckBox _chkBoxButtonNormalize;

        private SecondarySelectionType _selectionType;

        #endregion

        #region Public events

        /// <summary>
        /// Events that change waveform and rms page
        /// </summary>
        public event EventHandler<FragmentPageArgs> ChangeFragmentPage;

        #endregion

        #region Base events

        /// <summary>
        /// Runs before OnCreateView, so _buttonSelectionType is settled before SetUPImages paints
        /// the toggles from it.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The component ID is taken only when the gateway is a ServiceConnectionGateway; any
            // other gateway leaves _compGuid as Guid.Empty.
            if (FENROBEXApplication.Instance.GeneralConnectionGateway is ServiceConnectionGateway)
            {
                _compGuid = FENROBEXApplication.Instance.CurComp.ID;
            }
            else
            {
                _compGuid = Guid.Empty;
            }

            // Default for a fresh start; a saved bundle overrides it below.
            _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltage;

            if (savedInstanceState != null)
            {
                _isInRotateState = true;
                // The key must match the one written in OnSaveInstanceState; if the bundle lacks
                // it, GetShort falls back to PhasorVoltage.
                _buttonSelectionType = savedInstanceState.GetShort("buttonSelectionType", (short)SecondarySelectionType.PhasorVoltage);
            }
        }

        /// <summary>
        /// Inflates the button layout, then wires and paints it through SetUPImages and keeps the
        /// root in _view. SetUPImages reads colors through Activity, so it relies on the fragment
        /// being attached, which holds during OnCreateView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.real_time_phasor_button_fragment, container, false);

            SetUPImages(_view);

            return _view;
        }

        /// <summary>
        /// Looks up the three controls, sends all their clicks to OnImageClick, and paints the
        /// toggles to match the stored selection. The plain and normalized forms of a selection get
        /// the same color pattern, because the colors show only which of voltage and currents are
        /// on.
        /// </summary>
        private void SetUPImages(View view)
        {
            var secondarySelectionType = (SecondarySelectionType)_buttonSelectionType;

            _toggleButtonVoltage = view.FindViewById<TextView>(Resource.Id.toggleButtonVoltage);
            _toggleButtonCurrents = view.FindViewById<TextView>(Resource.Id.toggleButtonCurrents);

            _chkBoxButtonNormalize = view.FindViewById<CheckBox>(Resource.Id.chkBoxButtonNormalize);

            _toggleButtonVoltage.Click += OnImageClick;
            _toggleButtonCurrents.Click += OnImageClick;

            _chkBoxButtonNormalize.Click += OnImageClick;

            // Marks the initial paint; OnImageClick reads this flag before raising
            // ChangeFragmentPage for a toggle change.
            _isOnCreate = true;

            // Example: a restored PhasorNormalizeCurrents lands in the currents case, so the
            // voltage toggle is painted passive and the currents toggle active. A value outside
            // the eight phasor selections matches no case and leaves the backgrounds as the layout
            // set them.
            switch (secondarySelectionType)
            {
                case SecondarySelectionType.PhasorVoltage:
                case SecondarySelectionType.PhasorNormalizeVoltage:
                    SetToggleButtonsColor(true, false);
                    break;
                case SecondarySelectionType.PhasorCurrents:
                case SecondarySelectionType.PhasorNormalizeCurrents:
                    SetToggleButtonsColor(false, true);
                    break;
                case SecondarySelectionType.PhasorVoltageAndCurrents:
                case SecondarySelectionType.PhasorNormalizeVoltageAndCurrents:
                    SetToggleButtonsColor(true, true);
                    break;
                case SecondarySelectionType.PhasorNotSelectedElectrical:
                case SecondarySelectionType.PhasorNormalizeNotSelectedElectrical:
                    SetToggleButtonsColor(false, false);
                    break;
            }

            _isOnCreate = false;
        }

        /// <summary>
        /// Forwards a selection to ChangeFragmentPage subscribers. When isSelectedMainButtonChanged
        /// is true the argument is ignored and the stored _buttonSelectionType is sent instead, so
        /// switching back to this page restores the last phasor choice. Otherwise the argument is
        /// sent as given and the stored choice stays unchanged. At least one handler must be
        /// attached, since calling a null event delegate throws NullReferenceException.
        /// </summary>
        public void UpdateMainGridView(SecondarySelectionType secondarySelectionType, bool isSelectedMainButtonChanged)
        {
            if (isSelectedMainButtonChanged)
            {
                secondarySelectionType = (SecondarySelectionType)_buttonSelectionType;
            }

            ChangeFragmentPage(this, new FragmentPageArgs(secondarySelectionType));
        }

        /// <summary>
        /// Toggle button, show real or normalized realtime page
        /// </summary>
        private void OnImageClick(object? sender, EventArgs e)
        {
            // All three controls arrive here, and the cast also works for the check box because
            // CheckBox derives from TextView. The branches are chosen by reference: voltage
            // toggle, currents toggle, and any other sender is handled as the check box.
            var toggleButton = (TextView) sender;
            // The next state is derived from the stored selection, not from the toggle
            // backgrounds, so the colors and the reported page stay in step only while every
            // change goes through this method or SetUPImages.
            var secondarySelectionType = (SecondarySelectionType) _buttonSelectionType;
            var buttonPassiveColor = AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.ButtonPassiveColor);
            var buttonActiveColor = AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.ButtonActiveColor);

            // Voltage toggle: turns voltage on or off and keeps the currents part. Example: from
            // PhasorCurrents with the box unchecked, the next state is PhasorVoltageAndCurrents,
            // both toggles go active and that value is reported; a second tap goes back to
            // PhasorCurrents.
            if (toggleButton == _toggleButtonVoltage)
            {
                if (secondarySelectionType == SecondarySelectionType.PhasorCurrents || secondarySelectionType == SecondarySelectionType.PhasorNormalizeCurrents)
                {
                    SetToggleButtonsColor(true, true);

                    // The form is taken from the box's Checked value, not from whether the old
                    // selection was normalized, so a toggle tap can also move between the plain
                    // and normalized forms.
                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short) SecondarySelectionType.PhasorNormalizeVoltageAndCurrents;
                        // The event is held back only while _isOnCreate is set. Invoke also needs
                        // a subscriber, because a null event delegate throws.
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltageAndCurrents));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltageAndCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorVoltageAndCurrents));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorVoltageAndCurrents || secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
                {
                    // Voltage turned off while both were on leaves currents only.
                    SetToggleButtonsColor(false, true);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short) SecondarySelectionType.PhasorNormalizeCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeCurrents));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorCurrents));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorVoltage ||
                         secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltage)
                {
                    // Voltage turned off while currents were already off gives the
                    // NotSelectedElectrical state, with both toggles passive.
                    SetToggleButtonsColor(false, false);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeNotSelectedElectrical;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeNotSelectedElectrical));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorNotSelectedElectrical;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNotSelectedElectrical));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorNotSelectedElectrical || secondarySelectionType == SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
                {
                    // From nothing selected, voltage becomes the only part that is on.
                    SetToggleButtonsColor(true, false);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short) SecondarySelectionType.PhasorNormalizeVoltage;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltage));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltage;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorVoltage));
                        }
                    }
                } 
            }
            else if (toggleButton == _toggleButtonCurrents)
            {
                // Currents toggle: mirrors the voltage branch, turning currents on or off and
                // keeping the voltage part. Example: from PhasorNormalizeVoltage with the box
                // checked, the next state is PhasorNormalizeVoltageAndCurrents and both toggles go
                // active.
                if (secondarySelectionType == SecondarySelectionType.PhasorVoltage || secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltage)
                {
                    SetToggleButtonsColor(true, true);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short) SecondarySelectionType.PhasorNormalizeVoltageAndCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltageAndCurrents));
                        }
                    }
                    else
                    {
                        _buttonSelectionType =(short) SecondarySelectionType.PhasorVoltageAndCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorVoltageAndCurrents));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorVoltageAndCurrents || secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
                {
                    // Currents turned off while both were on leaves voltage only.
                    SetToggleButtonsColor(true, false);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeVoltage;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltage));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltage;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorVoltage));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorCurrents || secondarySelectionType == SecondarySelectionType.PhasorNormalizeCurrents)
                {
                    // Currents turned off while voltage was already off gives the
                    // NotSelectedElectrical state, with both toggles passive.
                    SetToggleButtonsColor(false, false);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeNotSelectedElectrical;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeNotSelectedElectrical));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorNotSelectedElectrical;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNotSelectedElectrical));
                        }
                    }
                }
                else if (secondarySelectionType == SecondarySelectionType.PhasorNotSelectedElectrical || secondarySelectionType == SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
                {
                    // From nothing selected, currents becomes the only part that is on.
                    SetToggleButtonsColor(false, true);

                    if (_chkBoxButtonNormalize.Checked)
                    {
                        _buttonSelectionType = (short) SecondarySelectionType.PhasorNormalizeCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeCurrents));
                        }
                    }
                    else
                    {
                        _buttonSelectionType = (short)SecondarySelectionType.PhasorCurrents;
                        if (!_isOnCreate)
                        {
                            ChangeFragmentPage.Invoke(this,
                                new FragmentPageArgs(SecondarySelectionType.PhasorCurrents));
                        }
                    }
                }
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorVoltage)
            {
                // Check box path: each of the eight selections swaps with its counterpart in the
                // other form, and the toggle colors stay as they are. Example:
                // PhasorVoltageAndCurrents becomes PhasorNormalizeVoltageAndCurrents, and the
                // reverse. These events are raised without the _isOnCreate check.
                _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeVoltage;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltage));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltage)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltage;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorVoltage));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorCurrents)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeCurrents;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeCurrents));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorNormalizeCurrents)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorCurrents;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorCurrents));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorVoltageAndCurrents)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeVoltageAndCurrents;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeVoltageAndCurrents));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorVoltageAndCurrents;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorVoltageAndCurrents));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorNotSelectedElectrical)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorNormalizeNotSelectedElectrical;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorNormalizeNotSelectedElectrical));
            }
            else if (secondarySelectionType == SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
            {
                _buttonSelectionType = (short)SecondarySelectionType.PhasorNotSelectedElectrical;

                ChangeFragmentPage.Invoke(this, new FragmentPageArgs(SecondarySelectionType.PhasorNotSelectedElectrical));
            }

            // Clearing both flags after every click ends the initial-paint and restored-state
            // phases for good.
            _isOnCreate = false;
            _isInRotateState = false;
        }

        /// <summary>
        /// Set toggle button color pressed or not 
        /// </summary>
        private void SetToggleButtonsColor(bool isVoltageButtonPressed, bool isCurrentButtonPressed)
        {
            // Each toggle's background must be a GradientDrawable, or the casts below throw
            // InvalidCastException; SetColor then repaints its fill. Colors are read through
            // Activity, so the fragment must be attached.
            GradientDrawable gradientDrawable;
            var buttonPassiveColor = AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.ButtonPassiveColor);
            var buttonActiveColor = AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.ButtonActiveColor);

            // Four combinations, and each one writes both backgrounds so no color is left over
            // from the previous state: two true gives two active toggles, one true gives one
            // active and one passive, none true gives two passive.
            if (isCurrentButtonPressed && isVoltageButtonPressed)
            {
                gradientDrawable = (GradientDrawable)_toggleButtonVoltage.Background;
                gradientDrawable.SetColor(buttonActiveColor);

                gradientDrawable = (GradientDrawable)_toggleButtonCurrents.Background;
                gradientDrawable.SetColor(buttonActiveColor);
            }
            else if (isVoltageButtonPressed)
            {
                gradientDrawable = (GradientDrawable)_toggleButtonVoltage.Background;
                gradientDrawable.SetColor(buttonActiveColor);

                gradientDrawable = (GradientDrawable)_toggleButtonCurrents.Background;
                gradientDrawable.SetColor(buttonPassiveColor);
            }
            else if (isCurrentButtonPressed)
            {
                gradientDrawable = (GradientDrawable)_toggleButtonVoltage.Background;
                gradientDrawable.SetColor(buttonPassiveColor);

                gradientDrawable = (GradientDrawable)_toggleButtonCurrents.Background;
                gradientDrawable.SetColor(buttonActiveColor);
            }
            else
            {
                gradientDrawable = (GradientDrawable)_toggleButtonVoltage.Background;
                gradientDrawable.SetColor(buttonPassiveColor);

                gradientDrawable = (GradientDrawable)_toggleButtonCurrents.Background;
                gradientDrawable.SetColor(buttonPassiveColor);
            }
        }

        /// <summary>
        /// These lifecycle overrides only call the base implementation and add no behavior.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Writes the selection under the key OnCreate reads, so a recreated fragment reopens on
        /// the same phasor choice and SetUPImages repaints the toggles to match.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutShort("buttonSelectionType", (short)_buttonSelectionType);
            
            base.OnSaveInstanceState(savedInstanceState);
        }

        #endregion
    }

    #endregion
}
