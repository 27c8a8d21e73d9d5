/*
 * Shows the current device's live data and settings as pages in a ViewPager2: grid, phasor,
 * harmonic and waveform, plus a settings page chosen by device type. A row of image buttons works
 * as tabs. OnCreate builds the pages through SetUpViewPager, which also picks the connection
 * gateway and the settings fragment type from the application's current gateway, then wires the
 * tab buttons. Every page change, from a swipe or a tab tap, unchecks all icons and detaches and
 * hides the update FAB, then checks one icon, raises the gateway's matching show-chart flag and
 * marks that fragment visible. The base-class configuration calls are passed on to the settings
 * fragment at _settingsFragmentNum, but only when the adapter holds it.
 */
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Android.Views;
using Android.Views.InputMethods;
using Android.Util;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Fragments.Component.RealTimeFragments;
using FENROBEX.Mobile.Fragments.Device;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Android.App;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.FloatingActionButton;
using AndroidX.Fragment.App;
using static FENROBEX.Mobile.MainActivity;
using static Android.Views.View;
using FENROBEX.Data.Common;

namespace FENROBEX.Mobile.Activities
{
    /// <summary>
    /// Portrait-only screen whose Up arrow returns to MainActivity; it owns the pager, the tab
    /// icons and the update FAB, and hands configuration work to the settings fragment through the
    /// base-class overrides.
    /// </summary>
    [Activity(Label = "DeviceConfDataActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class DeviceConfDataActivity : DeviceSettingConfBaseActivity
    {
        /// <summary>
        /// Holds the page fragments in pager order: indexes 0–3 are the chart pages and the
        /// settings fragment sits at _settingsFragmentNum.
        /// </summary>
        TabAdapter _adapter;
        /// <summary>
        /// Tab icons; each one switches between a check and an uncheck drawable to show which page
        /// is selected.
        /// </summary>
        ImageView _gridImage;
        ImageView _phasorImage;
        ImageView _harmonicImage;
        ImageView _waveformImage;
        ViewPager2 _viewPager;
        ImageView _settingsImage;
        /// <summary>
        /// Update-configuration button, shown only while the settings page is selected; its Click
        /// is bound to the settings fragment's OnFABClick only for that time.
        /// </summary>
        FloatingActionButton _updateConfFAB;
        /// <summary>
        /// Action bar height in pixels: 90 until the theme's actionBarSize resolves, then that size
        /// converted with the display metrics.
        /// </summary>
        int _actionBarHeight;
        /// <summary>
        /// Pager index of the settings page; SetUpViewPager sets it to 4, right after the four
        /// chart pages.
        /// </summary>
        int _settingsFragmentNum;
        /// <summary>
        /// Kept in a field so OnDestroy can unregister the same callback instance.
        /// </summary>
        MyOnPageChangeCallback _onPageChangeCallback;

        /// <summary>
        /// True between OnStart and OnStop, so while the screen is visible; it is static, so other
        /// code can read it without a reference to the activity.
        /// </summary>
        public static bool IsRunning { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_devicecondata);
            RequestedOrientation = ScreenOrientation.Portrait;

            //set Toolbar as ActionBar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            //set title
            SupportActionBar.Title = FENROBEXApplication.Instance.CurDevice.UnitDescription;

            _actionBarHeight = 90;

            TypedValue tv = new TypedValue();
            // ResolveAttribute returns false when the theme has no actionBarSize, and the 90
            // fallback then stays.
            if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true))
            {
                _actionBarHeight = TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics);
            }

            _updateConfFAB = FindViewById<FloatingActionButton>(Resource.Id.updateConfFAB);
            // Hidden at first because the grid page, not settings, is shown first.
            _updateConfFAB.Visibility = ViewStates.Gone;

            //set view pager
            _viewPager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            if (_viewPager != null)
            {
                // SetUpViewPager also assigns _generalDeviceTypeConnectionGateway, so it has to
                // run before the gateway flag is set below.
                SetUpViewPager(_viewPager);
            }

            _onPageChangeCallback = new MyOnPageChangeCallback(this);
            // Swipes and CurrentItem changes both reach OnPageSelected through this callback.
            _viewPager.RegisterOnPageChangeCallback(_onPageChangeCallback);

            // Only a fresh start raises the grid flag, matching the grid icon checked in
            // InitButton; after recreation the gateway's flag is left as it is.
            if (savedInstanceState == null)
            {
                _generalDeviceTypeConnectionGateway.IsNeedToShowGridChartStatus = true;
            }

            // InitButton must come before OnImageButtonClick, which subscribes to the views
            // InitButton looks up.
            InitButton();
            OnImageButtonClick();
        }

        protected override void OnStart()
        {
            base.OnStart();

            IsRunning = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStop()
        {
            base.OnStop();

            IsRunning = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops the pager's reference to the callback, which holds this activity.
            _viewPager.UnregisterOnPageChangeCallback(_onPageChangeCallback);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's Up arrow is handled as a Back press.
                case Android.Resource.Id.Home:

                    //will clode that window - and back to the previous page.
                    OnBackPressed();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Jumps to settings only when the settings fragment was added; if no gateway type matched,
        /// the adapter has 4 fragments, 4 &lt; 4 fails and nothing happens.
        /// </summary>
        protected override void MoveToFragment()
        {
            if (_settingsFragmentNum < _adapter.Fragments.Count)
            {
                _viewPager.CurrentItem = _settingsFragmentNum;
            }
        }

        /// <summary>
        /// Passes the reset to the settings fragment under the same guard; GetItem's result is
        /// cast, so the fragment at that index must derive from DeviceMainSettingsFragment.
        /// </summary>
        public override void ResetWindow()
        {
            if (_settingsFragmentNum < _adapter.Fragments.Count)
            {
                DeviceMainSettingsFragment settingF = (DeviceMainSettingsFragment)_adapter.GetItem(_settingsFragmentNum);
                settingF.ResetWindow();
            }
        }

        public override void ResetWindowState()
        {
            if (_settingsFragmentNum < _adapter.Fragments.Count)
            {
                DeviceMainSettingsFragment settingF = (DeviceMainSettingsFragment)_adapter.GetItem(_settingsFragmentNum);
                settingF.ResetWindowState();
            }
        }

        /// <summary>
        /// Returns the settings fragment's result, called with false, or PQZStatus.Failed when
        /// there is no settings page (for example 4 fragments with index 4).
        /// </summary>
        public override async Task<PQZStatus> UpdateDeviceConfs()
        {
            if (_settingsFragmentNum < _adapter.Fragments.Count)
            {
                DeviceMainSettingsFragment settingF = (DeviceMainSettingsFragment)_adapter.GetItem(_settingsFragmentNum);
                return await settingF.UpdateDeviceConfs(false);
            }

            return PQZStatus.Failed;
        }

        /// <summary>
        /// The fragment is always called with true, whatever isRefreshingData holds.
        /// </summary>
        protected override void LoadConfigurationIntoUI(bool isRefreshingData)
        {
            if (_settingsFragmentNum < _adapter.Fragments.Count)
            {
                DeviceMainSettingsFragment settingF = (DeviceMainSettingsFragment)_adapter.GetItem(_settingsFragmentNum);
                settingF.LoadConfigurationIntoUI(true);
            }
        }
        /// <summary>
        /// Left empty, so a refresh request does nothing on this screen.
        /// </summary>
        public override void OnRefresh()
        {
        }
        #region View pager

        /// <summary>
        /// Nested so it can reach the activity's private fields and methods through the stored
        /// reference.
        /// </summary>
        public class MyOnPageChangeCallback : ViewPager2.OnPageChangeCallback
        {
            DeviceConfDataActivity _mainActivity;

            public MyOnPageChangeCallback(DeviceConfDataActivity mainActivity)
            {
                _mainActivity = mainActivity;
            }
            /// <summary>
            /// Unchecks all icons, clears all visible hints, detaches the FAB handler and hides the
            /// FAB, then switches on the icon, gateway flag and visible hint for the new position;
            /// only settings positions bring the FAB back.
            /// </summary>
            public override void OnPageSelected(int position)
            {
                _mainActivity.SetViewPageToUncheckedIcons();
                _mainActivity.SetFragmentUserVisibleHint();

                DeviceMainSettingsFragment settingF = null;
                // Fetched before the switch because the FAB handler is removed on every page
                // change and added back only for settings.
                settingF = (DeviceMainSettingsFragment)_mainActivity._adapter.GetItem(_mainActivity._settingsFragmentNum);
                // Removing first means the += in the settings branches leaves exactly one
                // subscription, however many times the page changes.
                _mainActivity._updateConfFAB.Click -= settingF.OnFABClick;
                _mainActivity._updateConfFAB.Visibility = ViewStates.Gone;

                switch (position)
                {
                    case 0:
                        _mainActivity._gridImage.SetImageResource(Resource.Drawable.grid_check);
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowGridChartStatus = true;
                        _mainActivity._adapter.Fragments[0].UserVisibleHint = true;
                        break;

                    case 1:
                        _mainActivity._phasorImage.SetImageResource(Resource.Drawable.vector_check);
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowPhasorChartStatus = true;
                        _mainActivity._adapter.Fragments[1].UserVisibleHint = true;
                        break;

                    case 2:
                        _mainActivity._harmonicImage.SetImageResource(Resource.Drawable.harmonic_check);
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowHarmonicChartStatus = true;
                        _mainActivity._adapter.Fragments[2].UserVisibleHint = true;
                        break;

                    case 3:
                        // Page 3 is waveform unless settings sits at index 3; SetUpViewPager sets
                        // the index to 4, so the waveform branch applies.
                        if (_mainActivity._settingsFragmentNum != 3)
                        {
                            _mainActivity._waveformImage.SetImageResource(Resource.Drawable.waveform_check);
                            _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowWaveformChartStatus = true;
                            _mainActivity._adapter.Fragments[3].UserVisibleHint = true;
                        }
                        else
                        {
                            _mainActivity._updateConfFAB.Click += settingF.OnFABClick;
                            _mainActivity._updateConfFAB.Visibility = ViewStates.Visible;
                            _mainActivity._settingsImage.SetImageResource(Resource.Drawable.settings_check);
                            _mainActivity._adapter.Fragments[_mainActivity._settingsFragmentNum].UserVisibleHint = true;
                        }
                        break;

                    // Settings page: FAB bound and shown and settings icon checked; unlike the
                    // chart pages, no gateway show-chart flag is raised.
                    case 4:
                        _mainActivity._updateConfFAB.Click += settingF.OnFABClick;
                        _mainActivity._updateConfFAB.Visibility = ViewStates.Visible;
                        _mainActivity._settingsImage.SetImageResource(Resource.Drawable.settings_check);
                        _mainActivity._adapter.Fragments[_mainActivity._settingsFragmentNum].UserVisibleHint = true;
                        break;
                    // A position above 4 leaves every icon unchecked and the FAB hidden.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up the five tab icons, checks grid as the default page and gives each icon the
        /// same layout parameters.
        /// </summary>
        private void InitButton()
        {
            _gridImage = (ImageView)FindViewById(Resource.Id.gridButton);
            _gridImage.SetImageResource(Resource.Drawable.grid_check);
            _phasorImage = (ImageView)FindViewById(Resource.Id.phasorButton);
            _harmonicImage = (ImageView)FindViewById(Resource.Id.harmonicButton);
            _waveformImage = (ImageView)FindViewById(Resource.Id.waveformButton);
            _settingsImage = (ImageView)FindViewById(Resource.Id.settingsButton);

            // Width 0 with weight 20 on each of the five views: the row's width is split by
            // weight, 20 out of 100, so each icon gets one fifth.
            LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 20);
            _gridImage.LayoutParameters = param;
            _phasorImage.LayoutParameters = param;
            _harmonicImage.LayoutParameters = param;
            _waveformImage.LayoutParameters = param;
            _settingsImage.LayoutParameters = param;
        }

        /// <summary>
        /// All five icons share one handler, which tells them apart by the sender.
        /// </summary>
        private void OnImageButtonClick()
        {
            _gridImage.Click += OnPageButtonClick;
            _phasorImage.Click += OnPageButtonClick;
            _harmonicImage.Click += OnPageButtonClick;
            _settingsImage.Click += OnPageButtonClick;
            _waveformImage.Click += OnPageButtonClick;
        }

        /// <summary>
        /// Handles a tab tap. Setting CurrentItem to a different page also fires OnPageSelected,
        /// which repeats the reset and raises the gateway flag, so both paths end with the same
        /// icon and hint.
        /// </summary>
        private void OnPageButtonClick(object sender, EventArgs e)
        {
            ImageView button = (ImageView)sender;

            SetViewPageToUncheckedIcons();

            //set FAB rightaway to cover previous case - for settings and other section
            DeviceMainSettingsFragment settingF = (DeviceMainSettingsFragment)_adapter.GetItem(_settingsFragmentNum);
            // Detached and hidden before any branch, so leaving settings for a chart tab hides the
            // FAB at once.
            _updateConfFAB.Click -= settingF.OnFABClick;
            _updateConfFAB.Visibility = ViewStates.Gone;

            if (button == _gridImage)
            {
                _gridImage.SetImageResource(Resource.Drawable.grid_check);

                _viewPager.CurrentItem = 0;
                _adapter.Fragments[0].UserVisibleHint = true;
            }
            else
            {
                if (button == _phasorImage)
                {
                    _phasorImage.SetImageResource(Resource.Drawable.vector_check);

                    _viewPager.CurrentItem = 1;
                    _adapter.Fragments[1].UserVisibleHint = true;
                }
                else
                {
                    if (button == _harmonicImage)
                    {
                        _harmonicImage.SetImageResource(Resource.Drawable.harmonic_check);

                        _viewPager.CurrentItem = 2;
                        _adapter.Fragments[2].UserVisibleHint = true;
                    }
                    else
                    {
                        if (button == _waveformImage)
                        {
                            _waveformImage.SetImageResource(Resource.Drawable.waveform_check);

                            _viewPager.CurrentItem = 3;
                            _adapter.Fragments[3].UserVisibleHint = true;
                        }
                        else
                        {
                            if (button == _settingsImage)
                            {
                                _settingsImage.SetImageResource(Resource.Drawable.settings_check);

                                _viewPager.CurrentItem = _settingsFragmentNum;
                                _adapter.Fragments[_settingsFragmentNum].UserVisibleHint = true;
                                // Remove-then-add leaves one subscription even if OnPageSelected
                                // has already attached the handler for this page.
                                _updateConfFAB.Click -= settingF.OnFABClick;
                                _updateConfFAB.Click += settingF.OnFABClick;

                                // Starts at scale 0 and animates to 1, so the FAB grows into view.
                                _updateConfFAB.ScaleY = _updateConfFAB.ScaleX = 0.0f;
                                _updateConfFAB.Visibility = ViewStates.Visible;
                                _updateConfFAB.Animate().ScaleX(1.0f).ScaleY(1.0f).Start();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets all five icons to their uncheck drawables; callers then check only the selected
        /// one.
        /// </summary>
        private void SetViewPageToUncheckedIcons()
        {
            _gridImage.SetImageResource(Resource.Drawable.grid_uncheck);
            _phasorImage.SetImageResource(Resource.Drawable.vector_uncheck);
            _harmonicImage.SetImageResource(Resource.Drawable.harmonic_uncheck);
            _waveformImage.SetImageResource(Resource.Drawable.waveform_uncheck);
            _settingsImage.SetImageResource(Resource.Drawable.settings_uncheck);
        }

        /// <summary>
        /// Clears the visible hint on pages 0–3, and on page 4 when settings is there. Any
        /// exception, such as an index past the end of the list, is swallowed so the page change
        /// goes on.
        /// </summary>
        private void SetFragmentUserVisibleHint()
        {
            try
            {
                _adapter.Fragments[0].UserVisibleHint = false;
                _adapter.Fragments[1].UserVisibleHint = false;
                _adapter.Fragments[2].UserVisibleHint = false;
                _adapter.Fragments[3].UserVisibleHint = false;
                if (_settingsFragmentNum == 4)
                {
                    _adapter.Fragments[4].UserVisibleHint = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets up the Viewpager with fragments
        /// </summary>
        /// <param name="viewPager"></param>
        private void SetUpViewPager(ViewPager2 viewPager)
        {
            // Fragments are added in the order grid, phasor, harmonic, waveform, settings, which
            // fixes their pager positions 0–4 used throughout the class.
            _adapter = new TabAdapter(this);

            GridContainerFragment grid = new GridContainerFragment();
            _adapter.AddFragment(grid, "Grid");
            PhasorContainerFragment phasor = new PhasorContainerFragment();
            // Only the grid page starts with a visible hint; the other chart pages start hidden.
            phasor.UserVisibleHint = false;
            _adapter.AddFragment(phasor, "Phasor");
            HarmonicContainerFragment harmonic = new HarmonicContainerFragment();
            harmonic.UserVisibleHint = false;
            _adapter.AddFragment(harmonic, "Harmonic");
            WaveformContainerFragment waveform = new WaveformContainerFragment();
            waveform.UserVisibleHint = false;
            _adapter.AddFragment(waveform, "Waveform");
            // The settings index is set to 4 before the gateway check, so if no gateway type
            // matches, no settings fragment is added and the index points past the four fragments.
            _settingsFragmentNum = 4; //settings is always 4 fragment

            // The first matching type wins: portable and G4 gateways both get the G4 settings
            // fragment, while G5 and G6 get their own.
            if (FENROBEXApplication.Instance.GeneralConnectionGateway is PortableDeviceConnectionGateway)
            {
                _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as PortableDeviceConnectionGateway;
                G4DeviceSettingsFragment gdevice = new G4DeviceSettingsFragment();
                _adapter.AddFragment(gdevice, "Device Settings");
            }
            else if (FENROBEXApplication.Instance.GeneralConnectionGateway is G4DeviceConnectionGateway)
            {
                _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as G4DeviceConnectionGateway;
                G4DeviceSettingsFragment gdevice = new G4DeviceSettingsFragment();
                _adapter.AddFragment(gdevice, "Device Settings");
            }
            else if (FENROBEXApplication.Instance.GeneralConnectionGateway is G5DeviceConnectionGateway)
            {
                _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as G5DeviceConnectionGateway;
                G5DeviceSettingsFragment gdevice = new G5DeviceSettingsFragment();
                _adapter.AddFragment(gdevice, "Device Settings");
            }
            else if (FENROBEXApplication.Instance.GeneralConnectionGateway is G6DeviceConnectionGateway)
            {
                _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as G6DeviceConnectionGateway;
                G6DeviceSettingsFragment gdevice = new G6DeviceSettingsFragment();
                _adapter.AddFragment(gdevice, "Device Settings");
                _settingsFragmentNum = 4; //settings is always 4 fragment
            }

            viewPager.Adapter = _adapter;
            // With five pages, a limit of 4 keeps every other page in range of whichever page is
            // selected, so all fragments stay created while swiping.
            viewPager.OffscreenPageLimit = 4;
        }
        #endregion
    }
}
