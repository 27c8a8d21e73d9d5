/*
 * Shows and edits the power-quality settings of a portable device: voltage transformer ratios,
 * nominal voltage, frequency, topology, and a summary row for each of five current channels.
 * OnCreate binds the views, shares the gateway's edit-state dictionary with the static maps of the
 * text watchers and spinner listeners, and fills the UI from the gateway's stored values. Edits
 * are tracked in that shared dictionary and shown by orange labels. The floating button goes
 * through the inherited flow to UpdateDeviceConfs, which writes to the device and then reloads.
 * Swipe-refresh and the gateway's refresh event re-run LoadConfigurationIntoUI in refresh mode.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G4.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Dialogs;
using FENROBEX.Mobile.Fragments.Device;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Activities.Devices
{
    [Activity(Label = "PQ Event", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class PortablePQDeviceSettingsActivity : DeviceSettingConfBaseActivity
    {
        /// <summary>
        /// Gateway used for every device read and write on this screen; taken from the
        /// application-wide general gateway in OnCreate.
        /// </summary>
        private PortableDeviceConnectionGateway _deviceConnectionGateway;

        private CoordinatorLayout _rootLayout;

        private Spinner _topologySpinner;
        private Spinner _frequencySpinner;
        private TextView _frequencyNominalTxtView;
        private EditText _primaryVTField;
        private EditText _secondaryVTField;
        private EditText _nominalVoltField;
        private TextView _primaryVTTxtView;
        private TextView _secondaryVTTxtView;
        private TextView _nominalVoltTxtView;
        private TextView _powerTopologyTxtView;

        private TextView _I1clampInfoTxtView;
        private TextView _I1psValTxtView;
        private TextView _I1nominalValTxtView;
        private TextView _I2nominalValTxtView;
        private TextView _I2psValTxtView;
        private TextView _I2clampInfoTxtView;
        private TextView _I3clampInfoTxtView;
        private TextView _I3psValTxtView;
        private TextView _I3nominalValTxtView;
        private TextView _InclampInfoTxtView;
        private TextView _InpsValTxtView;
        private TextView _InnominalValTxtView;
        private TextView _I5clampInfoTxtView;
        private TextView _I5psValTxtView;
        private TextView _I5nominalValTxtView;

        private SwipeRefreshLayout _swipeRefreshLayout;

        /// <summary>
        /// Static, so the nested listener class can restore it. It is captured from the primary VT
        /// label in OnCreate and used to undo the orange "edited" colour.
        /// </summary>
        private static ColorStateList _originalColors;

        private ImageView _I1SettingImage;
        private ImageView _I2SettingImage;
        private ImageView _I3SettingImage;
        private ImageView _InSettingImage;
        private ImageView _I5SettingImage;

        private FloatingActionButton _updateConfFAB;

        /// <summary>
        /// Shared flag set by a touch on a spinner and cleared by the next user-driven selection.
        /// Selections made in code with SetSelection therefore do not count as edits unless a touch
        /// is still pending.
        /// </summary>
        private static bool _isUserClickedSpinner;

        /// <summary>
        /// Set in OnStart and cleared in OnStop, so it is true only while the activity is visible.
        /// </summary>
        public static bool IsRunning { get; set; }

        /// <summary>
        /// Same dictionary instance that OnCreate hands to both static ConfEditedMap fields. An
        /// edit recorded by a watcher or listener is visible here, and the refresh-mode reset is
        /// applied to it.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _confEdit;

        private RelativeLayout _I1LayoutSection;
        private RelativeLayout _I2LayoutSection;
        private RelativeLayout _I3LayoutSection;
        private RelativeLayout _InLayoutSection;
        private RelativeLayout _I5LayoutSection;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_portablepq_device_settings);
            // Locks the screen to portrait.
            RequestedOrientation = ScreenOrientation.Portrait;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);

                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            SupportActionBar.Title = "Settings - Power Quality";

            // The cast yields null if the general gateway is not a portable one, and the later
            // uses of _deviceConnectionGateway rely on it being set.
            this._deviceConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as PortableDeviceConnectionGateway;

            // The same gateway instance is also kept in the inherited field.
            this._generalDeviceTypeConnectionGateway = this._deviceConnectionGateway;


            _rootLayout = FindViewById<CoordinatorLayout>(Resource.Id.activity_metering_eventsv2_settings_root_layout);

            this._topologySpinner = FindViewById<Spinner>(Resource.Id.activity_metering_eventsv2_settings_powertopology_spinner);
            this._frequencySpinner = FindViewById<Spinner>(Resource.Id.activity_metering_eventsv2_settings_frequency_spinner);
                        
            this._I1LayoutSection = FindViewById<RelativeLayout>(Resource.Id.activity_metering_eventsv2_settings_i1_layout_section_relativelayout);           
            this._I2LayoutSection = FindViewById<RelativeLayout>(Resource.Id.activity_metering_eventsv2_settings_i2_layout_section_relativelayout);           
            this._I3LayoutSection = FindViewById<RelativeLayout>(Resource.Id.activity_metering_eventsv2_settings_i3_layout_section_relativelayout);          
            this._InLayoutSection = FindViewById<RelativeLayout>(Resource.Id.activity_metering_eventsv2_settings_in_layout_section_relativelayout);           
            this._I5LayoutSection = FindViewById<RelativeLayout>(Resource.Id.activity_metering_eventsv2_settings_i5_layout_section_relativelayout);

            this._primaryVTField = FindViewById<EditText>(Resource.Id.activity_metering_eventsv2_settings_primaryVT_field);
            this._secondaryVTField = FindViewById<EditText>(Resource.Id.activity_metering_eventsv2_settings_secondaryVT_field);
            this._nominalVoltField = FindViewById<EditText>(Resource.Id.activity_metering_eventsv2_settings_refvoltage_field);

            this._I1clampInfoTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i1_clampinfo);            
            this._I1psValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i1_limits);           
            this._I1nominalValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i1_nominal);
          
            this._I2clampInfoTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i2_clampinfo);           
            this._I2psValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i2_limits);          
            this._I2nominalValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i2_nominal);
            
            this._I3clampInfoTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i3_clampinfo);           
            this._I3psValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i3_limits);           
            this._I3nominalValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i3_nominal);
            
            this._InclampInfoTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_in_clampinfo);           
            this._InpsValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_in_limits);           
            this._InnominalValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_in_nominal);
            
            this._I5clampInfoTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i5_clampinfo);            
            this._I5psValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i5_limits);            
            this._I5nominalValTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_i5_nominal);

            this._powerTopologyTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_powertopology_textview);
            this._frequencyNominalTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_frequency_textview);
            this._primaryVTTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_primaryVT_textview);
            this._secondaryVTTxtView = FindViewById<TextView>(Resource.Id.activity_metering_eventsv2_settings_secondaryVT_textview);
            this._nominalVoltTxtView = FindViewById<TextView>(Resource.Id.activity_portablepq_device_settings_refVoltage_textview);

            this._swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.active_metering_eventsv2_settings_pq_swipeRefreshLayout);

            this._I1SettingImage = FindViewById<ImageView>(Resource.Id.activity_metering_eventsv2_settings_i1_setting_imageview);
            this._I2SettingImage = FindViewById<ImageView>(Resource.Id.activity_metering_eventsv2_settings_i2_setting_imageview);
            this._I3SettingImage = FindViewById<ImageView>(Resource.Id.activity_metering_eventsv2_settings_i3_setting_imageview);
            this._InSettingImage = FindViewById<ImageView>(Resource.Id.activity_metering_eventsv2_settings_in_setting_imageview);
            this._I5SettingImage = FindViewById<ImageView>(Resource.Id.activity_metering_eventsv2_settings_i5_setting_imageview);

            // A click on either the whole channel row or its settings icon goes to OnImageClick,
            // which tells them apart by sender.
            _I1LayoutSection.Click += OnImageClick;
            _I2LayoutSection.Click += OnImageClick;
            _I3LayoutSection.Click += OnImageClick;
            _InLayoutSection.Click += OnImageClick;
            _I5LayoutSection.Click += OnImageClick;

            _I1SettingImage.Click += OnImageClick;
            _I2SettingImage.Click += OnImageClick;
            _I3SettingImage.Click += OnImageClick;
            _InSettingImage.Click += OnImageClick;
            _I5SettingImage.Click += OnImageClick;

            // Must run before any label is recoloured, so the default colour is what gets saved.
            _originalColors = _primaryVTTxtView.TextColors;

            // One listener instance serves both spinners, because it only raises the shared static
            // flag.
            var onTouchSpinnerListener = new G4PQOnTouchListener();

            this._topologySpinner.SetOnTouchListener(onTouchSpinnerListener);
            this._frequencySpinner.SetOnTouchListener(onTouchSpinnerListener);
            
            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.device_settings_updateconf_fab);
            _updateConfFAB.Click += OnFABClick;

            // The edit-state dictionary comes from the gateway and is shared with the static maps.
            // Both static maps must be set before the listeners attached in
            // LoadConfigurationIntoUI fire.
            _confEdit = _deviceConnectionGateway.GetPQConfValState();
            GenericTextWatcher.ConfEditedMap = _confEdit;
            PortablePQOnItemSelectedListener.ConfEditedMap = _confEdit;

            _swipeRefreshLayout.SetOnRefreshListener(this);

            // Subscription lets the gateway trigger a UI reload; it is removed in OnDestroy so the
            // gateway does not keep calling a destroyed activity.
            this._deviceConnectionGateway.RefreshPortablePQWindow += RefreshClampInfo;

            // false selects first-load mode, in which the text watchers and spinner listeners are
            // attached exactly once.
            this.LoadConfigurationIntoUI(false);
        }

        protected override void OnStart()
        {
            base.OnStart();

            IsRunning = true;

            // To get the last values in the _confEdit object
            GenericTextWatcher.ConfEditedMap = _deviceConnectionGateway.GetPQConfValState();
        }
        /// <summary>
        /// Clears the visibility flag set in OnStart.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            IsRunning = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Pairs with the subscription in OnCreate.
            this._deviceConnectionGateway.RefreshPortablePQWindow -= RefreshClampInfo;
        }

        /// <summary>
        /// Opens the per-channel current settings screen after loading that channel's power-quality
        /// configuration from the device. Channels are numbered 5 to 9 in row order I1, I2, I3, In,
        /// I5, the same numbering UpdateCurrentFields uses (i + 5).
        /// </summary>
        private async void OnImageClick(object sender, EventArgs e)
        {
            ImageView imageViewSender = null;
            RelativeLayout relativelayoutSender = null;

            // Any sender that is not an ImageView is treated as one of the row layouts, so only
            // one of the two locals is non-null.
            if (sender is ImageView)
                imageViewSender = (ImageView)sender;
            else
                relativelayoutSender = (RelativeLayout)sender;

            Intent intent = new Intent(this, typeof(PortableCurrentPQDeviceSettingsActivity));

            // Example: tapping the In row sends the In layout, which matches here with channel 8.
            // That channel's confs are loaded and "currentNum" = 8 goes to the next screen. If no
            // branch matches, the activity still starts, with no extra.
            if (relativelayoutSender == this._I1LayoutSection || imageViewSender == this._I1SettingImage)
            {
                // Awaited before StartActivity, so the next screen opens only after the load call
                // has returned.
                await this._deviceConnectionGateway.LoadCurrentPowerQualityConfs(5, true);
                intent.PutExtra("currentNum", 5);
            }
            else if (relativelayoutSender == this._I2LayoutSection || imageViewSender == this._I2SettingImage)
            {
                await this._deviceConnectionGateway.LoadCurrentPowerQualityConfs(6, true);
                intent.PutExtra("currentNum", 6);
            }
            else if (relativelayoutSender == this._I3LayoutSection || imageViewSender == this._I3SettingImage)
            {
                await this._deviceConnectionGateway.LoadCurrentPowerQualityConfs(7, true);
                intent.PutExtra("currentNum", 7);
            }
            else if (relativelayoutSender == this._InLayoutSection || imageViewSender == this._InSettingImage)
            {
                await this._deviceConnectionGateway.LoadCurrentPowerQualityConfs(8, true);
                intent.PutExtra("currentNum", 8);
            }
            else if (relativelayoutSender == this._I5LayoutSection || imageViewSender == this._I5SettingImage)
            {
                await this._deviceConnectionGateway.LoadCurrentPowerQualityConfs(9, true);
                intent.PutExtra("currentNum", 9);
            }

            StartActivity(intent);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;

            if (itemId == Android.Resource.Id.Home)
            {
                // The toolbar's up arrow behaves like the back button instead of navigating to the
                // declared parent activity.
                OnBackPressed();

                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        private void OnSpinnerClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _isUserClickedSpinner = true;
        }

        /// <summary>
        /// Records a spinner choice as an edit. It turns the spinner's label orange and writes the
        /// converted configuration value into the shared edit map. One instance is created per
        /// spinner with the parameter it edits.
        /// </summary>
        public class PortablePQOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            private TextView _txtView;
            private Spinner _spinner;
            private ConfigurationParameterBase _conf;

            /// <summary>
            /// Static, so every instance writes to the same dictionary; OnCreate assigns it before
            /// any listener is attached.
            /// </summary>
            public static Dictionary<ConfigurationParameterBase, ConfValueAndState> ConfEditedMap;

            public PortablePQOnItemSelectedListener(ConfigurationParameterBase conf, TextView view, Spinner spinner)
            {
                this._txtView = view;
                this._conf = conf;
                this._spinner = spinner;
            }

            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                // Without a pending touch the selection came from code, for example SetSelection
                // in LoadConfigurationIntoUI, and is ignored.
                if (_isUserClickedSpinner)
                {
                    // Cleared straight away so a later programmatic selection is not taken as a
                    // user edit.
                    PortablePQDeviceSettingsActivity._isUserClickedSpinner = false;
                    this._txtView.SetTextColor(Android.Graphics.Color.Orange);

                    ConfValueAndState confEdit;

                    // If the parameter has no entry in the map, only the label colour changes and
                    // nothing is recorded.
                    if (ConfEditedMap.TryGetValue(this._conf, out confEdit))
                    {
                        confEdit.IsUpdated = true;

                        switch (((StandardConfiguration)this._conf).ParameterEnum)
                        {
                            case StandardConfigurationEnum.SNTopologia:
                                // Spinner positions are not configuration values; the gateway's
                                // static helpers convert position to the value stored on the
                                // device.
                                confEdit.ConfVal = DeviceConnectionGateway.FromSpinnerPosToTopologyConfVal(position).ToString();
                                break;

                            case StandardConfigurationEnum.SNFrequencia:

                                confEdit.ConfVal = DeviceConnectionGateway.FromSpinnerPosToConfFrequencyVal(position).ToString();
                                break;

                            case StandardConfigurationEnum.SNORi1:
                            case StandardConfigurationEnum.SNORi2:
                            case StandardConfigurationEnum.SNORi3:
                            case StandardConfigurationEnum.SNORi4:

                                var confVal = DeviceConnectionGateway.FromPolaritySpinnerPosToConfVal(position);

                                // A polarity position that converts to -1 is not treated as an
                                // edit: the flag and the label colour are put back.
                                if (confVal == -1)
                                {
                                    confEdit.IsUpdated = false;
                                    this._txtView.SetTextColor(PortablePQDeviceSettingsActivity._originalColors);
                                    break;
                                }

                                confEdit.ConfVal = confVal.ToString();
                                break;
                        }
                    }
                }
            }

            public void OnNothingSelected(AdapterView parent)
            {
            }
        }

        /// <summary>
        /// Marks that the user touched a spinner, so the following OnItemSelected is taken as a
        /// user edit.
        /// </summary>
        public class G4PQOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View v, MotionEvent e)
            {
                _isUserClickedSpinner = true;

                // Returning false leaves the touch unconsumed, so the spinner still opens its
                // dropdown normally.
                return false;
            }
        }

        /// <summary>
        /// Copies the gateway's stored power-quality values into the views. With isRefreshingData
        /// false (first load) it attaches the change listeners. With true (after a reload or
        /// refresh event) it resets label colours and edit state instead, so values just loaded
        /// from the device do not show as pending edits.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            byte tmpUShortValue;

            //--------------------------------
            // Topology
            //--------------------------------
            var topologyConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTopologia) as StandardConfiguration;

            // A missing topology value falls back to 0 before it is mapped to a spinner position.
            if (!this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<byte>(topologyConf, out tmpUShortValue))
            {
                tmpUShortValue = 0;
            }

            var currentTopology = (TopologyEnum)tmpUShortValue;

            var topologySpinnerPos = DeviceConnectionGateway.FromConfTopologyValToSpinnerPos(tmpUShortValue);

            this._topologySpinner.SetSelection(topologySpinnerPos);

            //--------------------------------
            // Nominal Voltage
            //--------------------------------

            var nominalVoltageConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTensaoDeReferencia) as StandardConfiguration;

            // Nominal voltage is read from the neutral channel of the reference-voltage parameter,
            // and the same channel configuration is given to its text watcher below.
            var nominalVoltageChannelConf = new ChannelConfiguration(nominalVoltageConf, (int)ChannelsEnum.Neutro);

            double tmpNominalVoltageValue;

            // Missing values leave the field empty rather than showing a default.
            if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalVoltageChannelConf, out tmpNominalVoltageValue))
            {
                this._nominalVoltField.Text = tmpNominalVoltageValue.ToString();
            }

            else
            {
                this._nominalVoltField.Text = "";
            }
            //--------------------------------
            // Frequency
            //--------------------------------

            var frequencyConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNFrequencia) as StandardConfiguration;

            double tmpFrequencyValue;

            // A missing frequency falls back to 50 before it is mapped to a spinner position.
            if (!this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(frequencyConf, out tmpFrequencyValue))
            {
                tmpFrequencyValue = 50d;
            }

            var frequencySpinnerPos = DeviceConnectionGateway.FromFrequencyValToSpinnerPos(tmpFrequencyValue);

            this._frequencySpinner.SetSelection(frequencySpinnerPos);

            //--------------------------------
            // PT Primary
            //--------------------------------

            var primaryVTConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNPrimarioTransPotencial);
            double tmpPrimaryVTValue;

            // Primary and secondary VT follow the same pattern: the stored number goes in as text,
            // or the field is cleared if the value is missing.
            if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(primaryVTConf, out tmpPrimaryVTValue))
            {
                this._primaryVTField.Text = tmpPrimaryVTValue.ToString();
            }

            else
            {
                this._primaryVTField.Text = "";
            }
            //--------------------------------
            // PT Secondary
            //--------------------------------

            var secondaryVTConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNSecundarioTransPotencial);

            double tmpSecondaryVTValue;

            if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(secondaryVTConf, out tmpSecondaryVTValue))
            {
                this._secondaryVTField.Text = tmpSecondaryVTValue.ToString();
            }

            else
            {
                this._secondaryVTField.Text = "";
            }
            //--------------------------------
            // Powers & Clamps
            //--------------------------------

            this.UpdateCurrentFields();

            // On first load the watchers are created after the fields have been filled, so the
            // initial text is their starting value and is not reported as an edit.
            if (!isRefreshingData)
            {
                // Adding Text changed listener to each editText fields
                this._primaryVTField.AddTextChangedListener(new GenericTextWatcher(this._primaryVTTxtView, primaryVTConf, this._primaryVTField.Text));
                this._secondaryVTField.AddTextChangedListener(new GenericTextWatcher(this._secondaryVTTxtView, secondaryVTConf, this._secondaryVTField.Text));
                this._nominalVoltField.AddTextChangedListener(new GenericTextWatcher(this._nominalVoltTxtView, nominalVoltageChannelConf, this._nominalVoltField.Text));

                //Adding item selected listener to each spinner
                var spinnerPortableFrequencyOnItemSelectedListener = new PortablePQOnItemSelectedListener(frequencyConf, this._frequencyNominalTxtView, this._frequencySpinner);
                this._frequencySpinner.OnItemSelectedListener = spinnerPortableFrequencyOnItemSelectedListener;

                var spinnerPortableTopologyOnItemSelectedListener = new PortablePQOnItemSelectedListener(topologyConf, this._powerTopologyTxtView, this._topologySpinner);
                this._topologySpinner.OnItemSelectedListener = spinnerPortableTopologyOnItemSelectedListener;

                // Both spinner labels start in the default colour.
                this._powerTopologyTxtView.SetTextColor(_originalColors);
                this._frequencyNominalTxtView.SetTextColor(_originalColors);
            }

            else
            {
                // In refresh mode the watchers are already attached and see the text assignments
                // above. The colour and edit-state resets run after those assignments so the
                // reloaded values end up unmarked.
                ResetMandatoryTextViewColors();
                ResetTxtViewValState(_confEdit);
            }
        }

        /// <summary>
        /// Fills the five current-channel rows, I1, I2, I3, In and I5, from the stored
        /// configuration. The four lists are in the same row order, so index i selects matching
        /// views and the matching clamp-model parameter, and the device channel is i + 5.
        /// </summary>
        private void UpdateCurrentFields()
        {
            string tmpPowPhaseConfVal;
            string tmpPowNeutralConfVal;
            double tmpNominalValue;

            var portableRatioPrimaryConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNPrimarioDoAdaptador) as StandardConfiguration;
            var portableRatioSecundaryConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNSecundarioDoAdaptador) as StandardConfiguration;
            var nominalValueConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTensaoDeReferencia) as StandardConfiguration;

            var clampModelCustomConfs = new List<CustomConfigurationEnum>() {
                CustomConfigurationEnum.IP222GT_CK1TipodeModelodoAdaptador,
                CustomConfigurationEnum.IP222GT_CK2TipodeModelodoAdaptador,
                CustomConfigurationEnum.IP222GT_CK3TipodeModelodoAdaptador,
                CustomConfigurationEnum.IP222GT_CKNTipodeModelodoAdaptador,
                CustomConfigurationEnum.IP222GT_CK5TipodeModelodoAdaptador,
            };

            var clampInfoTextViewFields = new List<TextView>()
            {
                this._I1clampInfoTxtView,
                this._I2clampInfoTxtView,
                this._I3clampInfoTxtView,
                this._InclampInfoTxtView,
                this._I5clampInfoTxtView
            };

            var clampPSValTextViewFields = new List<TextView>()
            {
                this._I1psValTxtView,
                this._I2psValTxtView,
                this._I3psValTxtView,
                this._InpsValTxtView,
                this._I5psValTxtView
            };

            var clampNominalValTextViewFields = new List<TextView>()
            {
                this._I1nominalValTxtView,
                this._I2nominalValTxtView,
                this._I3nominalValTxtView,
                this._InnominalValTxtView,
                this._I5nominalValTxtView
            };

            // Example: i = 3 uses channel 8, the CKN clamp-model parameter and the In views.
            for (var i = 0; i <= 4; ++i)
            {
                var powerPhaseConf = new ChannelConfiguration(portableRatioPrimaryConf, (uint)(i + 5));
                var powerNeutralConf = new ChannelConfiguration(portableRatioSecundaryConf, (uint)(i + 5));
                var nominalConf = new ChannelConfiguration(nominalValueConf, (uint)(i + 5));

                var clampConf = new CustomConfiguration(clampModelCustomConfs[i], FENROBEXType.uShort);

                // tmpNominalValue is reused as the out variable for each lookup; its value is
                // copied to a string before the next lookup overwrites it.
                if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(powerPhaseConf, out tmpNominalValue))
                {
                    tmpPowPhaseConfVal = tmpNominalValue.ToString();
                }
                else
                {
                    tmpPowPhaseConfVal = "";
                }

                if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(powerNeutralConf, out tmpNominalValue))
                {
                    tmpPowNeutralConfVal = tmpNominalValue.ToString();
                }
                else
                {
                    tmpPowNeutralConfVal = "";
                }

                // The ratio text is written only when the primary value exists, for example
                // primary 100 and secondary 5 give "100/5". A missing secondary gives "100/". A
                // missing primary leaves whatever text the view already had.
                if (!string.IsNullOrEmpty(tmpPowPhaseConfVal))
                {
                    clampPSValTextViewFields[i].Text = tmpPowPhaseConfVal + "/" + tmpPowNeutralConfVal;
                }

                // The clamp model is stored as a number and cast to ClampTypeEnum for its
                // description. An undefined model shows red, any other model green, and a missing
                // value is shown as undefined in red.
                if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<int>(clampConf, out int clampTypePos))
                {
                    ClampTypeEnum clampTypeEnum = (ClampTypeEnum)clampTypePos;
                    clampInfoTextViewFields[i].Text = EnumHelper.Description(clampTypeEnum);
                    if (clampTypeEnum == ClampTypeEnum.Indefinido)
                    {
                        clampInfoTextViewFields[i].SetTextColor(Color.Red);
                    }
                    else
                    {
                        clampInfoTextViewFields[i].SetTextColor(Color.Green);
                    }
                }
                else
                {
                    clampInfoTextViewFields[i].Text = EnumHelper.Description(ClampTypeEnum.Indefinido);
                    clampInfoTextViewFields[i].SetTextColor(Color.Red);
                }

                // The per-channel nominal value is cleared when missing, unlike the ratio text
                // above.
                if (this._deviceConnectionGateway.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalConf, out tmpNominalValue))
                {
                    clampNominalValTextViewFields[i].Text = tmpNominalValue.ToString();
                }
                else
                {
                    clampNominalValTextViewFields[i].Text = "";
                }
            }
        }

        /// <summary>
        /// Writes the pending power-quality edits to the device, showing a non-cancellable progress
        /// dialog. On success it reloads from the device and refreshes the UI in refresh mode. An
        /// authorization failure or an undefined admin password opens the admin credentials dialog,
        /// and any other status is shown in a snackbar.
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating Configurations", true, false);

            var status = await this._deviceConnectionGateway.SetPowerQualityConfs();

            // On success the returned status is that of the reload, not the write, and it is what
            // the snackbar shows.
            if (status == PQZStatus.OK)
            {
                status = await this._deviceConnectionGateway.LoadPowerQualityConfs();

                LoadConfigurationIntoUI(true);

                FENROBEXApplication.Instance.ShowSnackbar(this, this._rootLayout, status, 0, ConnectionEnum.DeviceConnected);
            }

            else if ((int)status == (int)PQZ_XML.Enums.DeviceResponsePQZLanguageEnum.Unauthorized ||
                     status == PQZStatus.AdminPasswordNotDef)
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                AdminCredentialsDialogFragment loginAsAdminDialogFragment = new AdminCredentialsDialogFragment();
                loginAsAdminDialogFragment.Show(transaction, "loadLoginAsAdminDialogFragment");
            }

            else
            {
                FENROBEXApplication.Instance.ShowSnackbar(this, this._rootLayout, status, 0, ConnectionEnum.DeviceConnected);
            }

            progressDialog.Dismiss();

            return status;
        }

        /// <summary>
        /// Reloads from the device only if nothing is pending in the shared edit map. Otherwise it
        /// asks the user, through SetOrRefreshDialogFragment, whether to save or to refresh, and
        /// the answer is handled by OnSetOrRefresh.
        /// </summary>
        public override async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            if (!this._deviceConnectionGateway.IsConfChanged(GenericTextWatcher.ConfEditedMap))
            {
                var status = await this._deviceConnectionGateway.LoadPowerQualityConfs();

                // The UI is reloaded only on success, but the snackbar reports the status either
                // way.
                if (status == PQZStatus.OK)
                {
                    LoadConfigurationIntoUI(true);
                }
                FENROBEXApplication.Instance.ShowSnackbar(this, this._rootLayout, status, 0, ConnectionEnum.DeviceConnected);
            }
            else
            {
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                SetOrRefreshDialogFragment setOrRefreshDialogFragment = FENROBEX.Mobile.Fragments.Device.SetOrRefreshDialogFragment.NewInstance(false);
                setOrRefreshDialogFragment.SaveOrRefresh += OnSetOrRefresh;
                setOrRefreshDialogFragment.Show(transaction, "loadSetOrRefreshDialogFragment");
            }

            // Reached after the reload finishes or straight after the dialog is shown, so the
            // spinner never stays visible while the dialog is open.
            _swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Handler for the gateway's RefreshPortablePQWindow event; it reloads the whole form in
        /// refresh mode, not only the clamp rows.
        /// </summary>
        private void RefreshClampInfo(object sender, EventArgs e)
        {
            this.LoadConfigurationIntoUI(true);
        }

        /// <summary>
        /// Restores the default colour on the five labels that can turn orange on this screen: the
        /// three text-field labels and the two spinner labels.
        /// </summary>
        private void ResetMandatoryTextViewColors()
        {
            this._primaryVTTxtView.SetTextColor(_originalColors);
            this._secondaryVTTxtView.SetTextColor(_originalColors);
            this._nominalVoltTxtView.SetTextColor(_originalColors);

            this._powerTopologyTxtView.SetTextColor(_originalColors);
            this._frequencyNominalTxtView.SetTextColor(_originalColors);

        }

        /// <summary>
        /// Puts the labels and the shared edit-state map back to their unedited state, using the
        /// same two steps as LoadConfigurationIntoUI in refresh mode.
        /// </summary>
        public override void ResetWindowState()
        {
            ResetMandatoryTextViewColors();
            ResetTxtViewValState(_confEdit);
        }
    }
}
