/*
 * Shows the harmonics selector of the real-time view and reports each change through the
 * ChangeFragmentPage event. The selector has voltage and current toggles, a normalize check box,
 * and even and odd check boxes. Each event carries a FragmentPageArgs pair: the secondary
 * selection and the harmonic parameter selection. OnCreate sets defaults or restores them from the
 * bundle, OnCreateView inflates the layout, and SetUPImages wires all five controls to
 * OnImageClick and replays the saved toggle. OnImageClick updates _buttonSelectionType and
 * _harmonicPrmSelectionType and raises the event, except for toggle clicks made while _isOnCreate
 * is set. OnSaveInstanceState writes both selections back for the next OnCreate, and
 * UpdateMainGridView lets a caller re-send them.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime;
using FENROBEX.Mobile.Data.RealTime.Enums;
using FENROBEX.Mobile.Helpers.Connection;
using System;


namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    public class RealTimeHarmonicsButtonsFragment : AndroidX.Fragment.App.Fragment
    {
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(2);

        Guid _compGuid;

        private TextView _txtView;
        private View _view;
        private TextView _toggleButtonVoltage;
        private TextView _toggleButtonCurrents;
        private CheckBox _chkBoxButtonNormalize;
        private SecondarySelectionType _selectionType;
        private HarmonicPrmSelectionType _harmonicPrmSelectionType;

        /// <summary>
        /// Holds a SecondarySelectionType value as an int. It passes through short when it is read
        /// back, saved and restored, so the enum values must fit in a short.
        /// </summary>
        private int _buttonSelectionType;
        /// <summary>
        /// While true, toggle clicks update styling and _buttonSelectionType but raise no
        /// ChangeFragmentPage. SetUPImages sets it and the first OnImageClick clears it.
        /// </summary>
        private bool _isOnCreate;

        /// <summary>
        /// Set when the selections come from a saved bundle, and cleared at the end of every
        /// OnImageClick.
        /// </summary>
        private bool _isInRotateState;
        private CheckBox _chkBoxButtonEven;
        private CheckBox _chkBoxButtonOdd;
        /// <summary>
        /// Invoked without a null check, so a handler must be attached before any click or
        /// UpdateMainGridView call, or a NullReferenceException is thrown.
        /// </summary>
        public event EventHandler<FragmentPageArgs> ChangeFragmentPage;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (FENROBEXApplication.Instance.GeneralConnectionGateway is ServiceConnectionGateway)
                _compGuid = FENROBEXApplication.Instance.CurComp.ID;
            else
                _compGuid = Guid.Empty;

            // Defaults are assigned first and then overwritten from the bundle. A fresh start
            // therefore shows voltage without fundamental with all harmonics, and the bundle reads
            // fall back to the same defaults for missing keys.
            _buttonSelectionType = (int)SecondarySelectionType.HarmonicVoltageWithoutFundamental;
            _harmonicPrmSelectionType = HarmonicPrmSelectionType.All;

            if (savedInstanceState != null) //onRotate
            {
                _isInRotateState = true;
                _buttonSelectionType = savedInstanceState.GetShort("buttonSelectionType", (short)SecondarySelectionType.HarmonicVoltageWithoutFundamental);
                _harmonicPrmSelectionType = (HarmonicPrmSelectionType)savedInstanceState.GetShort("harmonicCheckBoxSelectionType", (short)HarmonicPrmSelectionType.All);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // SetUPImages runs here, so the replayed click and its styling happen before the view
            // is returned.
            _view = inflater.Inflate(Resource.Layout.custom_harmonic_button, container, false);
            SetUPImages(_view);
            return _view;
        }

        private void SetUPImages(View view)
        {
            // Captured before any click is replayed, because the replayed OnImageClick overwrites
            // _buttonSelectionType.
            SecondarySelectionType lastSelectionType = (SecondarySelectionType)(short)this._buttonSelectionType;

            _toggleButtonVoltage = view.FindViewById<TextView>(Resource.Id.img_toggle_voltage);
            _toggleButtonCurrents = view.FindViewById<TextView>(Resource.Id.img_toggle_currents);

            _chkBoxButtonNormalize = view.FindViewById<CheckBox>(Resource.Id.img_chkbox_normalize);

            _chkBoxButtonEven = view.FindViewById<CheckBox>(Resource.Id.img_chkbox_even);
            _chkBoxButtonOdd = view.FindViewById<CheckBox>(Resource.Id.img_chkbox_odd);

            // Setting Checked does not raise Click, so syncing the boxes here sends no event. An
            // unknown value leaves both boxes as the layout defines them.
            switch (_harmonicPrmSelectionType)
            {
                case HarmonicPrmSelectionType.All:
                    _chkBoxButtonEven.Checked = true;
                    _chkBoxButtonOdd.Checked = true;
                    break;
                case HarmonicPrmSelectionType.Even:
                    _chkBoxButtonEven.Checked = true;
                    _chkBoxButtonOdd.Checked = false;
                    break;
                case HarmonicPrmSelectionType.Odd:
                    _chkBoxButtonEven.Checked = false;
                    _chkBoxButtonOdd.Checked = true;
                    break;
                case HarmonicPrmSelectionType.None:
                    _chkBoxButtonEven.Checked = false;
                    _chkBoxButtonOdd.Checked = false;
                    break;
                default:
                    break;
            }

            _toggleButtonVoltage.Click += OnImageClick;
            _toggleButtonCurrents.Click += OnImageClick;
            _chkBoxButtonNormalize.Click += OnImageClick;

            _chkBoxButtonEven.Click += OnImageClick;
            _chkBoxButtonOdd.Click += OnImageClick;

            // Set after the handlers are attached and before the replay, so the replayed toggle
            // click restyles and stores the selection without raising ChangeFragmentPage.
            _isOnCreate = true;

            // Replays a click on the toggle that matches the saved quantity. The normalize box is
            // first set from the saved selection, so the replayed click keeps the saved variant.
            // If the selection is neither voltage nor current, nothing is clicked and _isOnCreate
            // stays true.
            _chkBoxButtonNormalize.Checked = lastSelectionType == SecondarySelectionType.HarmonicVoltage || lastSelectionType == SecondarySelectionType.HarmonicCurrents;
            // For example, a restored HarmonicCurrents checks normalize and clicks the current
            // toggle, whose handler stores HarmonicCurrents again. A restored
            // HarmonicVoltageWithoutFundamental leaves normalize unchecked and clicks the voltage
            // toggle.
            if (lastSelectionType == SecondarySelectionType.HarmonicVoltage || lastSelectionType == SecondarySelectionType.HarmonicVoltageWithoutFundamental)
                this._toggleButtonVoltage.PerformClick();
            else if (lastSelectionType == SecondarySelectionType.HarmonicCurrents || lastSelectionType == SecondarySelectionType.HarmonicCurrentWithoutFundamental)
                this._toggleButtonCurrents.PerformClick();

          
        }

        public void UpdateMainGridView(SecondarySelectionType secondarySelectionType, HarmonicPrmSelectionType harmonicPrmSelectionType,
            bool isSelectedMainButtonChanged)
        {
            // When the main button has changed, the caller's arguments are ignored and this
            // fragment's stored selections are re-sent instead. Switching back therefore restores
            // the last toggle and the even/odd choice.
            if (isSelectedMainButtonChanged)
            {
                secondarySelectionType = (SecondarySelectionType)(short)_buttonSelectionType;
                harmonicPrmSelectionType = this._harmonicPrmSelectionType;
            }

            this.ChangeFragmentPage(this, new FragmentPageArgs(secondarySelectionType, harmonicPrmSelectionType));

        }

        private void OnImageClick(object sender, EventArgs e)
        {
            // Every wired sender is a TextView or a CheckBox, which derives from TextView, so the
            // cast holds. Senders are then told apart by reference.
            TextView txtView = (TextView)sender;

            // Read before any branch changes _buttonSelectionType; only the normalize branches
            // below use it.
            SecondarySelectionType lastSelectionType = (SecondarySelectionType)(short)_buttonSelectionType;

            if (_isOnCreate)
            {

                System.Diagnostics.Debug.WriteLine("onCreate");
            }


            int colorBordered = ContextCompat.GetColor(Activity, Resource.Color.buttonBorderVoltage);

            int colorBorderedCurrents = ContextCompat.GetColor(Activity, Resource.Color.buttonBorderCurrents);


            // GetDimension returns pixels, so dividing by density gives dp, truncated to a whole
            // number before DpToPx converts it back. For example, 5 px at density 2.0 gives 2.5,
            // kept as 2.
            int dpSelectedWidth = (int)(Resources.GetDimension(Resource.Dimension.border_width_general_dp) / Resources.DisplayMetrics.Density);

            int pxSelectedWidth = FENROBEXApplication.DpToPx(dpSelectedWidth);

            // The color resources are read as strings and parsed with ParseColor, so they must be
            // in a form ParseColor accepts, such as #RRGGBB.
            string voltageColor = Resources.GetString(Resource.Color.buttonBorderVoltage);
            string currentsColor = Resources.GetString(Resource.Color.buttonBorderCurrents);

            Android.Graphics.Color color = Android.Graphics.Color.ParseColor(voltageColor);
            Android.Graphics.Color color1 = Android.Graphics.Color.ParseColor(currentsColor);

            // Both toggles are reset to zero stroke in the voltage color. The clicked one is then
            // redrawn with the currents color and the computed stroke, so exactly one toggle looks
            // selected. Check box clicks leave the toggle styling alone.
            if (txtView.Equals(_toggleButtonVoltage) || txtView.Equals(_toggleButtonCurrents))
            {
                ChangeTxtViewToUnselected(_toggleButtonVoltage, color);
                ChangeTxtViewToUnselected(_toggleButtonCurrents, color);
            }

            if (txtView == this._toggleButtonVoltage)
            {
                ChangeTxtViewToSelected(_toggleButtonVoltage, color1, pxSelectedWidth);

                if (_chkBoxButtonNormalize.Checked)
                {
                    _buttonSelectionType = (int)SecondarySelectionType.HarmonicVoltage;
                    // During the SetUPImages replay the value is stored but the event is held
                    // back.
                    if (!_isOnCreate)
                        ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)SecondarySelectionType.HarmonicVoltage, this._harmonicPrmSelectionType));
                }
                else
                {
                    _buttonSelectionType = (int)SecondarySelectionType.HarmonicVoltageWithoutFundamental;
                    if (!_isOnCreate)
                        ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)SecondarySelectionType.HarmonicVoltageWithoutFundamental, this._harmonicPrmSelectionType));
                }
            }
            else if (txtView == _toggleButtonCurrents)
            {
                ChangeTxtViewToSelected(_toggleButtonCurrents, color1, pxSelectedWidth);

                if (_chkBoxButtonNormalize.Checked)
                {
                    _buttonSelectionType = (int)SecondarySelectionType.HarmonicCurrents;
                    if (!_isOnCreate)
                        ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)SecondarySelectionType.HarmonicCurrents, this._harmonicPrmSelectionType));
                }
                else
                {
                    _buttonSelectionType = (int)SecondarySelectionType.HarmonicCurrentWithoutFundamental;
                    if (!_isOnCreate)
                        ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)SecondarySelectionType.HarmonicCurrentWithoutFundamental, this._harmonicPrmSelectionType));
                }
            }
            else if (txtView == this._chkBoxButtonEven || txtView == this._chkBoxButtonOdd)
            {
                txtView = txtView as CheckBox;

                // When Click fires the box has already toggled, so both states are current. For
                // example, unticking odd while both were ticked leaves even only and gives Even.
                if (this._chkBoxButtonOdd.Checked && this._chkBoxButtonEven.Checked)
                    _harmonicPrmSelectionType = HarmonicPrmSelectionType.All;
                else if (!this._chkBoxButtonOdd.Checked && this._chkBoxButtonEven.Checked)
                    _harmonicPrmSelectionType = HarmonicPrmSelectionType.Even;
                else if (this._chkBoxButtonOdd.Checked && !this._chkBoxButtonEven.Checked)
                    _harmonicPrmSelectionType = HarmonicPrmSelectionType.Odd;
                else
                    _harmonicPrmSelectionType = HarmonicPrmSelectionType.None;


                // Unlike toggle clicks, this event is raised even while _isOnCreate is set, and it
                // carries the unchanged quantity selection.
                ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)_buttonSelectionType, this._harmonicPrmSelectionType));

            }
            else if (lastSelectionType == SecondarySelectionType.HarmonicVoltage)
            {
                _buttonSelectionType = (int)(_chkBoxButtonNormalize.Checked ? SecondarySelectionType.HarmonicVoltage : SecondarySelectionType.HarmonicVoltageWithoutFundamental);
                ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)_buttonSelectionType, this._harmonicPrmSelectionType));
            }
            else if (lastSelectionType == SecondarySelectionType.HarmonicVoltageWithoutFundamental)
            {
                _buttonSelectionType = (int)(_chkBoxButtonNormalize.Checked ? SecondarySelectionType.HarmonicVoltage : SecondarySelectionType.HarmonicVoltageWithoutFundamental);
                ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)_buttonSelectionType, this._harmonicPrmSelectionType));
            }
            else if (lastSelectionType == SecondarySelectionType.HarmonicCurrents)
            {
                _buttonSelectionType = (int)(_chkBoxButtonNormalize.Checked ? SecondarySelectionType.HarmonicCurrents : SecondarySelectionType.HarmonicCurrentWithoutFundamental);
                ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)_buttonSelectionType, this._harmonicPrmSelectionType));
            }
            else
            {
                _buttonSelectionType = (int)(_chkBoxButtonNormalize.Checked ? SecondarySelectionType.HarmonicCurrents : SecondarySelectionType.HarmonicCurrentWithoutFundamental);
                ChangeFragmentPage(this, new FragmentPageArgs((SecondarySelectionType)(short)_buttonSelectionType, this._harmonicPrmSelectionType));
            }
            // Cleared after any click, so after the replay every later toggle click raises the
            // event.
            _isOnCreate = false;
            this._isInRotateState = false;
        }

        private void ChangeTxtViewToUnselected(TextView txtView, Android.Graphics.Color defaultColor)
        {
            // The background must be a LayerDrawable whose first layer is a GradientDrawable, or
            // the casts throw. A stroke width of zero hides the border.
            LayerDrawable bgShape = (LayerDrawable)txtView.Background;

            GradientDrawable drawable = (GradientDrawable)bgShape.GetDrawable(0);

            drawable.SetStroke(0, defaultColor);

            txtView.SetTextColor(defaultColor);
        }

        private void ChangeTxtViewToSelected(TextView txtView, Android.Graphics.Color selectedColor, int strokeWidthInPixels)
        {
            // Works on the same layer as ChangeTxtViewToUnselected, stroked with the given pixel
            // width so the border shows.
            LayerDrawable bgShape = (LayerDrawable)txtView.Background;

            GradientDrawable drawable = (GradientDrawable)bgShape.GetDrawable(0);

            drawable.SetStroke(strokeWidthInPixels, selectedColor);

            txtView.SetTextColor(selectedColor);
        }

        /// <summary>
        /// The lifecycle overrides below only call the base implementation.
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

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // Written as shorts under the keys OnCreate reads, so the values round-trip only if
            // they fit in a short. The bundle is filled before the base call.
            savedInstanceState.PutShort("buttonSelectionType", (short)_buttonSelectionType);
            savedInstanceState.PutShort("harmonicCheckBoxSelectionType", (short)_harmonicPrmSelectionType);
            base.OnSaveInstanceState(savedInstanceState);
        }
    }
}
