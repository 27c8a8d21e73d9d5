using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime;
using FENROBEX.Mobile.Helpers.Connection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments
{
    /// <summary>
    /// This fragment embody four buttons that appears in the parent in picture mode and scroll mode _typeGrid.
    /// Each button will represent subsection of the main parameters.
    /// At the bottom of the fragment will appear the refresh of the screen accordingly to the _msrPrm. 
    /// </summary>
    public class RealTimeGridButtonsFragment : AndroidX.Fragment.App.Fragment
    {
        #region Field Member
        //Busy indicator
        private Com.Syncfusion.Sfbusyindicator.SfBusyIndicator _busyIndicator;

        //Current component Guid
        private Guid _compGuid;

        //Screen refresh state
        private bool _isInRefreshScreen;
        /// <summary>
        /// Set by StartRefresh and cleared by StopRefreshFreq; the periodic loop keeps running only
        /// while this stays true.
        /// </summary>
        private bool _isNeedRefreshScreen;

        //Base parameter
        private MeasurementParameterBase _msrPrm;

        //Measurements parameters for the grid which every parameter in each location
        private List<TextView> _msrPrmList;

        //Screen refresh time cycle
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE = TimeSpan.FromSeconds(2);

        //TextView that represent measurement parameter in the screen
        private TextView _txtView;

        //Main view of the fragment
        private View _view;

        //Button Fields
        private TextView _toggleButtonRMS;
        private TextView _toggleButtonTHD;
        private TextView _toggleButtonPowers;
        private TextView _toggleButtonHarmonics;
        /// <summary>
        /// Stores a SecondarySelectionType as a short so it can go into the Bundle with PutShort
        /// and come back with GetShort.
        /// </summary>
        private short _buttonSelectionType;

        // Layout fields
        private LinearLayout _layout;

        //State of viewModel
        private bool _isOnCreate;
        private bool _isCreateView;
        /// <summary>
        /// Set when OnCreate receives a saved state; cleared after the first button click has been
        /// handled.
        /// </summary>
        private bool _isInRotateState;

        //Which of the 4 buttons is selected
        private TextView _selectedButton;
        #endregion

        #region Event Listeners
        // Event Listeners
        /// <summary>
        /// Fragment event listener for communication with the parent fragment.
        /// </summary>
        public event EventHandler<FragmentPageArgs> ChangeFragmentPage;
        #endregion

        #region Fragment Life Events
        /// <summary>
        /// Works out which component and which button selection apply before any view exists, so
        /// OnCreateView and SetUPImages can read them.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _isOnCreate = true;

            //Get the current object Guid from global settings
            if (FENROBEXApplication.Instance.GeneralConnectionGateway is ServiceConnectionGateway)
            {
                // Only the service gateway reports data per component. For any other gateway the
                // Guid is left empty.
                _compGuid = FENROBEXApplication.Instance.CurComp.ID;
            }
            else
            {
                _compGuid = Guid.Empty;
            }

            //Set default button selection type
            _buttonSelectionType = (short) SecondarySelectionType.RMSGrid;

            // A non-null bundle means the fragment is being recreated, for example after rotation,
            // so the last chosen view is restored in place of the RMS default.
            if (savedInstanceState != null)
            {
                _isInRotateState = true;

                //Set which button selection type (RMS, THD, Power or Harmonic) was before save state till now
                _buttonSelectionType = savedInstanceState.GetShort("buttonSelectionType", (short)SecondarySelectionType.RMSGrid);
                
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // _isOnCreate is set in OnCreate and cleared in OnStop. If the view is recreated after
            // OnStop without a new OnCreate, this block is skipped and the _view from before is
            // returned.
            if (_isOnCreate) // In case view is already built before (Due to view model creation delay)
            {
                _view = inflater.Inflate(Resource.Layout.realtime_fragment_realtime_scroll_buttons, container, false);
                _txtView = _view.FindViewById<TextView>(Resource.Id.txtView);
                _layout = _view.FindViewById<LinearLayout>(Resource.Id.layout);

                ViewGroup.LayoutParams layoutParams = _layout.LayoutParameters;
                // Holds the strip that carries the busy indicator at a fixed 24 dp height.
                layoutParams.Height = FENROBEXApplication.DpToPx(24, true);
                _layout.LayoutParameters = layoutParams;

                _busyIndicator = new Com.Syncfusion.Sfbusyindicator.SfBusyIndicator(Activity)
                {
                    ViewBoxHeight = FENROBEXApplication.DpToPx(4, true),
                    ViewBoxWidth = FENROBEXApplication.DpToPx(4, true),
                    TextColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.FENROBEXPrimaryColor)),
                    AnimationType = Com.Syncfusion.Sfbusyindicator.Enums.AnimationTypes.SlicedCircle
                };
                // The indicator is added from code, so OnDestroyView has to remove it from _layout
                // again.
                _layout.AddView(_busyIndicator);

                // A device gateway reads the Rms1 channel statistics. Every other gateway reads
                // statistics for network feeder 1 on phase USym123N.
                if (FENROBEXApplication.Instance.GeneralConnectionGateway is PQZDeviceConnectionGateway)
                {
                    _msrPrm = new ChannelMeasurementParameter(MeasurementCenter.StatisticChn.Rms1,
                                                              ApplicationConstants.GROUP,
                                                              new SyncInterval(ApplicationConstants.RTGridDataSyncInterval),
                                                              ApplicationConstants.RT_DATA_RESOLUTION,
                                                              ApplicationConstants.RT_CALCULATION,
                                                              MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(ApplicationConstants.GROUP));
                }
                else
                {
                    _msrPrm = new NetworkFeederMeasurementParameter(1,
                                                                    MeasurementCenter.Networks.StatisticsParameters,
                                                                    MeasurementCenter.NetworkFeeders.Statistics,
                                                                    PhaseMeasurementEnum.USym123N,
                                                                    ApplicationConstants.GROUP,
                                                                    new SyncInterval(ApplicationConstants.RTGridDataSyncInterval),
                                                                    ApplicationConstants.RT_DATA_RESOLUTION,
                                                                    ApplicationConstants.RT_CALCULATION,
                                                                    MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(ApplicationConstants.GROUP));
                }
            }
            // Marks the next click as the replay of the restored selection. OnImageClick then
            // skips its early return and sends no page event.
            _isCreateView = true;

            //Set up relevant images to this button selection type (RMS, THD, Power or Harmonic)
            SetUPImages(_view);

            return _view;
        }

        #region View Build
        /// <summary>
        /// Finds the four buttons and hooks up their clicks, then clicks the stored selection
        /// programmatically so its highlight is drawn again.
        /// </summary>
        private void SetUPImages(View view)
        {
            SecondarySelectionType btnSelectionType = (SecondarySelectionType)_buttonSelectionType;

            // Click handlers are attached only while _isOnCreate is true, which keeps them from
            // being added twice to the same buttons.
            if (_isOnCreate)
            {
                // ToggleButtons
                _toggleButtonRMS = view.FindViewById<TextView>(Resource.Id.btnRMSGrid);
                _toggleButtonTHD = view.FindViewById<TextView>(Resource.Id.btnTHDGrid);
                _toggleButtonPowers = view.FindViewById<TextView>(Resource.Id.btnPower);
                _toggleButtonHarmonics = view.FindViewById<TextView>(Resource.Id.btnHarmonics);

                _toggleButtonRMS.Click += OnImageClick;
                _toggleButtonTHD.Click += OnImageClick;
                _toggleButtonPowers.Click += OnImageClick;
                _toggleButtonHarmonics.Click += OnImageClick;
            }

            // PerformClick calls OnImageClick right away. Because _isCreateView is still true,
            // only the highlight and _buttonSelectionType change and ChangeFragmentPage is not
            // raised.
            if (_isCreateView)
            {
                if (btnSelectionType == SecondarySelectionType.RMSGrid)
                {
                    _toggleButtonRMS.PerformClick();
                }
                else if (btnSelectionType == SecondarySelectionType.THDGrid)
                {
                    _toggleButtonTHD.PerformClick();
                }
                else if (btnSelectionType == SecondarySelectionType.PowerAmpGrid)
                {
                    _toggleButtonPowers.PerformClick();
                }
                else if (btnSelectionType == SecondarySelectionType.HarmonicGrid)
                {
                    _toggleButtonHarmonics.PerformClick();
                }
            }
        }

        /// <summary>
        /// Refresh the previous selected main type view data that was chosen in the main real-time button fragment (parent fragment). 
        /// And in case the main type was changed ,the parent refresh the the selected second button view data in the current fragment. 
        /// </summary>
        /// <param name="secondarySelectionType"> Main type selection </param>
        /// <param name="isSelectedMainButtonChanged"> State that changing was happen in the main button type </param>
        public void UpdateMainGridView(SecondarySelectionType secondarySelectionType, bool isSelectedMainButtonChanged)
        {
            // When the main selection has changed, the secondary type the caller passed is dropped
            // and the one stored here is used.
            if (isSelectedMainButtonChanged) // In case the main button type has changed
            {
                //Take the main button type that was before changing
                secondarySelectionType = (SecondarySelectionType) _buttonSelectionType;
            }
            // This throws a NullReferenceException if no parent has subscribed to
            // ChangeFragmentPage yet.
            ChangeFragmentPage(this, new FragmentPageArgs(secondarySelectionType));
        }

        /// <summary>
        /// Handle when one of the second button in the fragment is clicked:<br></br>
        /// 1) Update the selected second button data<br></br>
        /// 2) Send event to the parent (main real-time button fragment) to update the fragment view that is placed below the buttons.<br></br>
        /// </summary>
        private void OnImageClick(object sender, EventArgs e)
        {
            // Captures the previous selection before any change, so the early-return checks below
            // compare against the old state.
            _selectedButton = (TextView)sender;
            SecondarySelectionType curSelectedBtnType = (SecondarySelectionType)_buttonSelectionType;

            //Color Shades of background
            string backgroundColor = Resources.GetString(Resource.Color.FENROBEXPrimaryColor);
            string selectedColor = Resources.GetString(Resource.Color.FENROBEXHeaderFooterColor);

            Color backgroundTColor = Color.ParseColor(backgroundColor);
            Color selectedTColor = Color.ParseColor(selectedColor);

            // A user tap on the button that is already selected does nothing. The programmatic
            // replay during view creation always gets past this check.
            if (!_isCreateView)
            {
                if (_selectedButton == _toggleButtonRMS && curSelectedBtnType == SecondarySelectionType.RMSGrid)
                    return;

                if (_selectedButton == _toggleButtonTHD && curSelectedBtnType == SecondarySelectionType.THDGrid)
                    return;

                if (_selectedButton == _toggleButtonPowers && curSelectedBtnType == SecondarySelectionType.PowerAmpGrid)
                    return;

                if (_selectedButton == _toggleButtonHarmonics && curSelectedBtnType == SecondarySelectionType.HarmonicGrid)
                    return;
            }

            //Reset to old untouch button state
            ChangeTxtViewToUnselected(_toggleButtonRMS, backgroundTColor);
            ChangeTxtViewToUnselected(_toggleButtonTHD, backgroundTColor);
            ChangeTxtViewToUnselected(_toggleButtonPowers, backgroundTColor);
            ChangeTxtViewToUnselected(_toggleButtonHarmonics, backgroundTColor);

            //Change background selected txtView
            float borderStrokeDp = Resources.GetDimension(Resource.Dimension.realtime_fragments_button_border_stroke) / Resources.DisplayMetrics.Density;
            int borderStrokeInPixels = FENROBEXApplication.DpToPx((int)borderStrokeDp, false);
            ChangeTxtViewToSelected(_selectedButton, selectedTColor, borderStrokeInPixels);

            //Update on the selected button
            if (_selectedButton == _toggleButtonRMS)
            {
                _buttonSelectionType = (short) SecondarySelectionType.RMSGrid;
                // The parent is told about a change only on a real user tap.
                if (!_isCreateView)
                {
                    ChangeFragmentPage(this, new FragmentPageArgs(SecondarySelectionType.RMSGrid));
                }
            }
            else if (_selectedButton == _toggleButtonTHD)
            {
                _buttonSelectionType = (short) SecondarySelectionType.THDGrid;
                if (!_isCreateView)
                {
                    ChangeFragmentPage(this, new FragmentPageArgs(SecondarySelectionType.THDGrid));
                }
            }
            else if (_selectedButton == _toggleButtonPowers)
            {
                _buttonSelectionType = (short) SecondarySelectionType.PowerAmpGrid;
                if (!_isCreateView)
                {
                    ChangeFragmentPage(this, new FragmentPageArgs(SecondarySelectionType.PowerAmpGrid));
                }
            }
            else
            {
                _buttonSelectionType = (short) SecondarySelectionType.HarmonicGrid;
                if (!_isCreateView)
                {
                    ChangeFragmentPage(this, new FragmentPageArgs(SecondarySelectionType.HarmonicGrid));
                }
            }
            // Once one click has gone through, the creation replay is finished and later taps
            // behave as user input.
            _isCreateView = false;
            _isInRotateState = false;
        }

        /// <summary>
        /// Public entry point that lets the parent restart the refresh loop.
        /// </summary>
        public async Task StartRefreshFreq()
        {
            await StartRefresh();
        }

        #region Change background & font color of textView
        /// <summary>
        /// Both helpers assume the button background is a LayerDrawable whose first layer is a
        /// GradientDrawable. Any other background makes the cast throw.
        /// </summary>
        private void ChangeTxtViewToUnselected(TextView txtView, Color defaultColor)
        {
            LayerDrawable bgDrawable = (LayerDrawable)txtView.Background;
            GradientDrawable shape = (GradientDrawable)bgDrawable.GetDrawable(0);
            // A stroke width of 0 hides the border of a button that is not selected.
            shape.SetStroke(0, defaultColor, 0f, 0f);
            txtView.SetTextColor(defaultColor);
        }
        private void ChangeTxtViewToSelected(TextView txtView, Color selectedColor, int strokeWidthInPixels)
        {
            LayerDrawable bgDrawable = (LayerDrawable)txtView.Background;
            GradientDrawable shape = (GradientDrawable)bgDrawable.GetDrawable(0);
            shape.SetStroke(strokeWidthInPixels, selectedColor, 0f, 0f);
            txtView.SetTextColor(selectedColor);
        }
        #endregion
        #endregion
        #region Screen Refresh
        public void StopRefreshFreq()
        {
            // Only lowers the flag. The loop ends after its current delay, and it is the loop that
            // clears _isInRefreshScreen.
            _isNeedRefreshScreen = false;
        }

        /// <summary>
        /// Send event to start screen refresh
        /// </summary>
        public async override void OnStart()
        {
            base.OnStart();
            await StartRefresh();
        }

        /// <summary>
        /// Start screen refresh
        /// </summary>
        private async Task StartRefresh()
        {
            // Set before the guard, so a call made while the loop is already running keeps that
            // loop going and does not start a second one.
            _isNeedRefreshScreen = true;
            
            // Only one periodic loop runs at a time. The loop clears _isInRefreshScreen when it
            // exits.
            if (_isInRefreshScreen) // Block multiple call for this method
                return;

            _isInRefreshScreen = true;

            // The first load with the busy indicator runs only while _isOnCreate is set, that is
            // before OnStop. After a restart, the loop alone refreshes the screen.
            if (_isOnCreate)
            {
                // Visibility off
                _txtView.Visibility = ViewStates.Gone;
                _busyIndicator.Visibility = ViewStates.Visible;
                _busyIndicator.IsBusy = true;

                //Update data the screen
                PQZStatus status = await DataGridUtils.RefreshTxtViewPrms(_compGuid, _msrPrm, new SharedTextView(_txtView));

                // Activity is null once the fragment has been detached, and in that case the UI
                // update is skipped.
                Activity?.RunOnUiThread(delegate
                {
                    // Visibility off
                    _txtView.Visibility = ViewStates.Gone;
                    if (status != PQZStatus.OK)
                    {
                        // When the load did not succeed, the text view shows the connection-check
                        // message in place of values.
                        _txtView.Text = GetString(Resource.String.ConnectionCheckMessage);
                    }
                    // Visibility On
                    _txtView.Visibility = ViewStates.Visible;
                });

                _busyIndicator.Visibility = ViewStates.Gone;
                _busyIndicator.IsBusy = false;
            }

            //Keep refreshing according to each selected parameter interval
            _ = Task.Run(() => RefreshRealDataPrmsScreenPeriodically());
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
            // Clearing this flag means a later OnCreateView keeps the old view, and a later
            // StartRefresh skips the first load.
            _isOnCreate = false;
            StopRefreshFreq();
        }
        #endregion
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (_layout != null)
            {
                _layout.RemoveView(_busyIndicator);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        #region save State
        /// <summary>
        /// This method saves the state of the last selected button type.
        /// The state is saved when the screen is rotated from portrait mode to landscape or vice versa.
        /// </summary>
        /// <param name="savedInstanceState"> Info about previously created state </param>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // The key has to match the one read in OnCreate, or the selection falls back to RMS
            // after rotation.
            savedInstanceState.PutShort("buttonSelectionType", _buttonSelectionType);
            base.OnSaveInstanceState(savedInstanceState);
        }
        #endregion
        /// <summary>
        /// While refresh is needed, refresh the screen data every refresh cycle when the fragment is visible.
        /// </summary>
        private async Task RefreshRealDataPrmsScreenPeriodically()
        {
            // Checked once per cycle, so the loop can keep going for up to one
            // DATA_REFRESH_TIME_CYCLE (2 s) after StopRefreshFreq.
            while (_isNeedRefreshScreen)
            {
                await Task.Delay(DATA_REFRESH_TIME_CYCLE);
                // Refreshes only while the parent has marked this fragment visible. While it is
                // hidden the loop keeps waiting in 2 s steps.
                if (UserVisibleHint)
                {
                    try
                    {
                        await DataGridUtils.RefreshTxtViewPrms(_compGuid, _msrPrm, new SharedTextView(_txtView));
                    }
                    catch { }
                }
            }
            // Cleared only after the loop exits, so StartRefresh can then start a new loop.
            _isInRefreshScreen = false;
        }
        #endregion
    }
}
