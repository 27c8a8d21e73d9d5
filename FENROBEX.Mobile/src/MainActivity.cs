/*
 * Hosts the app's main screen: a drawer, a toolbar and a ViewPager2 whose pages and bottom icon
 * row depend on the saved connection state. OnCreate reads that state from shared preferences and
 * builds one of two page sets: two pages when logged out (Devices, service login) or five when
 * logged in. It then wires the icons to page positions and, when launched fresh or asked for a
 * page, sets up Firebase, notifications, time offsets and the background service. Page changes go
 * through MyOnPageChangeCallback, which resets every icon and visibility hint before marking the
 * selected page. Later state changes arrive through UpdateUIServiceConnectionState, which edits
 * the existing adapter's pages in place instead of building a new adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Firebase;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Firebase.Analytics;
using Google.Android.Material.Navigation;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using Android.Gms.Maps;
using Android.Graphics;
using FENROBEX.Mobile.Core;
using Android.Util;
using FENROBEX.Mobile.Core.AppLifeCycle;
using AndroidX.AppCompat.App;
using AndroidX.SwipeRefreshLayout.Widget;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Fragments;
using FENROBEX.Mobile.Core.Services;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using Syncfusion.Licensing;
using FENROBEX.Mobile.Fragments.Component;
using Android.Content; 
using Android.Content.PM;
using Android.Preferences;
using Android.Runtime;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Enums;
using static Android.Gms.Maps.GoogleMap;
using TelroLor;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.LocalizationSettings;
using System.Threading.Tasks;
using Google.Android.Material.FloatingActionButton;
using Android.Gms.Maps.Model;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using AndroidX.ViewPager2.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using FENROBEX.Mobile.Helpers.Connection;
using FENROBEX.Mobile.Core.Communication;
using System.Net.Http;
using System.Net;

namespace FENROBEX.Mobile
{
    /// <summary>
    /// MainLauncher makes this the entry activity, and AdjustPan pans the window when the soft
    /// keyboard opens instead of resizing the layout.
    /// </summary>
    [Activity(Label = "Sapphire", MainLauncher = true, Icon = "@drawable/AppIcon", Theme = "@style/Theme.SapphireApp",WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MainActivity : BaseActivity, IUpdateUIServiceConnectionState
    {
        private const string LOGIN = "Login";
        /// <summary>
        /// Title shown on the options-menu login item while a session is connected; see
        /// OnPrepareOptionsMenu.
        /// </summary>
        private const string LOGOUT = "Logout";
        DrawerLayout mDrawerLayout;

        /// <summary>
        /// Set true in OnStart and false in OnStop, so it reports whether an instance of this
        /// activity is currently started; being static, it is shared by every instance.
        /// </summary>
        public static bool IsRunning { get; set; }

        /// <summary>
        /// Replaced with a new ComponentsFragment each time the logged-in page set is built, either
        /// in SetUpViewPagerWhenLogin or UpdateViewPagerWhenLogin.
        /// </summary>
        FENROBEX.Mobile.Fragments.ComponentsFragment _components;
        CompsAndEventsViewPagerFragment compsAndEventsViewPagerFragment;

        public GoogleMap mMap;
        SupportMapFragment _mapFragment;
      
        CoordinatorLayout _rootView;
  
        ImageView _componentsImage;
        ImageView _devicesImage;
        ImageView _mapImage;
        ImageView _pqEventsImage;
        ImageView _serviceLoginImage;
        ImageView _logsImage;

        /// <summary>
        /// Adapter behind _viewPager; a new one is created only in OnCreate, and afterwards
        /// UpdateViewPager edits its lists in place.
        /// </summary>
        ViewPageAdapter _adapter;

        /// <summary>
        /// Public so MyOnPageChangeCallback can toggle swiping. Positions are 0 devices, 1
        /// components or service login, 2 events, 3 log, 4 map; positions 2 to 4 exist only in the
        /// logged-in layout.
        /// </summary>
        public ViewPager2 _viewPager;

        PQEventsCollectionFragment _eventsFragment;

        /// <summary>
        /// Holds the persisted connection state ("connectionState") and the service URL ("url")
        /// read in OnCreate.
        /// </summary>
        Android.Content.ISharedPreferences _prefs;

        /// <summary>
        /// True from OnCreate until the end of the first OnStart, so that first OnStart skips a
        /// layout refresh that OnCreate has just done.
        /// </summary>
        private bool _isJustCreated;

        private int _screenHeightInPixel;
        /// <summary>
        /// Screen height minus two action-bar heights and the 80-pixel bottom bar, computed once in
        /// OnCreate and handed to each new map fragment.
        /// </summary>
        private int _fragmentContainerHeight;

        NavigationView _navigationView;

        MyActivityLifecycleCallbacks _lifeCycleHandler;

        /// <summary>
        /// Two alternative bottom icon rows; the connection-state code below shows one and sets the
        /// other to Gone.
        /// </summary>
        LinearLayout _navigationImageLayoutWhileLogin;
        LinearLayout _navigationImageLayoutWhileLogout;
        ImageView _devicesInLogout;
        /// <summary>
        /// Hidden on every page change and animated back in only when page 0 is selected.
        /// </summary>
        FloatingActionButton _deviceAddFAB;

        FirebaseAnalytics firebaseAnalytics;

        /// <summary>
        /// Kept in a field so OnDestroy can unregister the same instance that OnCreate registered.
        /// </summary>
        MyOnPageChangeCallback _onPageChangeCallback;


        /// <summary>
        /// Order matters here. The layout must be inflated before any FindViewById, and the adapter
        /// must exist before the icons are wired. The page callback is registered before
        /// CurrentItem is set further down, so those page changes already update icons and the FAB.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // Licence registration comes before base.OnCreate and before any layout is inflated.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY"); 
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_main);

            //prevent the phone from rotating on x axis
            this.RequestedOrientation = ScreenOrientation.Portrait;

            // The toolbar becomes the support action bar, and its home button later opens the
            // drawer (see OnOptionsItemSelected).
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            AndroidX.AppCompat.App.ActionBar ab = SupportActionBar;

            // Filled with the display size; only size.Y is used, as the screen height.
            Point size = new Point();

            // Getting the Screen width and height in pixel.
            var display = GetSystemService(WindowService).JavaCast<IWindowManager>();
            var indisplay = display.DefaultDisplay;
            indisplay.GetSize(size);

            //to get height of navigation bar
            int toolBarHeight = 90;
            // Resolves the theme's actionBarSize attribute; when it resolves, its pixel size
            // replaces the 90-pixel fallback.
            var testNavigationBar = new TypedValue();
            if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, testNavigationBar, true))
            {
                toolBarHeight = TypedValue.ComplexToDimensionPixelSize(testNavigationBar.Data, Resources.DisplayMetrics);
            }

            // Example: a 1920-pixel screen with a 168-pixel action bar gives a container height of
            // 1920 - (2 * 168 + 80) = 1504 pixels.
            _screenHeightInPixel = size.Y;

            // 80 is the size height of bottom view navigation
             _fragmentContainerHeight = _screenHeightInPixel - (2 * toolBarHeight + 80);

            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            // Tells the first OnStart that the pages were just built here, so it skips
            // UpdateUIServiceConnectionState.
            _isJustCreated = true;

            _prefs = GetSharedPreferences("sharedPreferences", FileCreationMode.Private);

            // The stored int is cast straight to the enum, and a missing key gives 0, which the
            // checks below treat as logged out. The value is copied into the application singleton
            // so other code reads the same state.
            FENROBEXConnectionState connectState = (FENROBEXConnectionState)_prefs.GetInt("connectionState", 0);
            FENROBEXApplication.Instance.ConnectionState = connectState;

            _rootView = FindViewById<CoordinatorLayout>(Resource.Id.rootView);

            _navigationImageLayoutWhileLogin = FindViewById<LinearLayout>(Resource.Id.NavigationImagesLayoutWhileLogin);
            _navigationImageLayoutWhileLogout = FindViewById<LinearLayout>(Resource.Id.NavigationImagesLayoutWhileLogout);

            _viewPager = FindViewById<ViewPager2>(Resource.Id.pager);
            _deviceAddFAB = FindViewById<FloatingActionButton>(Resource.Id.FAB);

            _navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);
            
            // The menu icon replaces the up arrow, so the home button works as the drawer toggle.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu_white_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
           
            // The enum's zero value and a wrong-credentials failure both count as logged out, and
            // every other state gets the five-page layout. The same test recurs in InitButton,
            // UpdateViewPager, the page callback and OnPrepareOptionsMenu.
            if ((int)connectState == 0 || connectState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
            {

                // Builds two pages: Devices at 0 and service login at 1.
                SetUpViewPagerWhenLogout(_viewPager);
                _navigationImageLayoutWhileLogin.Visibility = ViewStates.Gone;
                _navigationImageLayoutWhileLogout.Visibility = ViewStates.Visible;

                //In logout state the preference fragment should not exist.
                var preferenceInHamburgerMenu = _navigationView.Menu.FindItem(Resource.Id.Settings);
                // Removal is guarded because the Settings item may already be absent from the
                // menu.
                if (preferenceInHamburgerMenu != null)
                {
                    _navigationView.Menu.RemoveItem(Resource.Id.Settings);
                }


            }
            else 
            {
                // Builds five pages: Devices, Components, PQ Events, Log and map at positions 0 to
                // 4.
                SetUpViewPagerWhenLogin(_viewPager);
                _navigationImageLayoutWhileLogin.Visibility = ViewStates.Visible;
                _navigationImageLayoutWhileLogout.Visibility = ViewStates.Gone;

                var preferenceInHamburgerMenu = _navigationView.Menu.FindItem(Resource.Id.Settings);
                // Settings is added only when absent, so repeated calls never add a second
                // Settings item.
                if (preferenceInHamburgerMenu == null)
                {
                    // Arguments are group Resource.Id.main, item id Settings and order 0, followed
                    // by the title; the icon is set on the returned item.
                    _navigationView.Menu.Add(Resource.Id.main, Resource.Id.Settings, 0, Resource.String.preference_title).SetIcon(Resource.Drawable.settings);
                }
            }


            // InitButton must run before OnImageButtonClick, which attaches handlers to the views
            // InitButton looks up.
            InitButton();
            OnImageButtonClick();

            _onPageChangeCallback = new MyOnPageChangeCallback(this);

            _viewPager.RegisterOnPageChangeCallback(_onPageChangeCallback);


            //Get the item that was clicked for navigation from the device extra
            var fragmentInSelectedID = Intent.GetIntExtra("FRAG_ID", -1);

            // initialize when freshly launched or when opened with a page to show
            if (bundle == null && Intent.Action == Intent.ActionMain || fragmentInSelectedID != -1)
            {

                // Reached on a fresh launcher start (no saved bundle and action MAIN) or whenever
                // the intent carries a FRAG_ID other than -1. Because && binds tighter than ||, a
                // FRAG_ID alone is enough, even after the activity is recreated.
                FirebaseApp.InitializeApp(this);
                FirebaseAnalytics.GetInstance(this);

                // With readAgain false, defaults from each XML file are written only if they have
                // never been applied before, so values the user changed are kept.
                PreferenceManager.SetDefaultValues(this, Resource.Xml.preferences, false);
                PreferenceManager.SetDefaultValues(this, Resource.Xml.my_preferences, false);

                // Clears every notification this app has posted before the channel is set up.
                var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
                manager.CancelAll();

                CreateNotificationChannel();


                // The configured UTC offset is cast to TimeZoneUtcOffsetSettings. The offset it
                // yields is stored on the application before the application's date-time formats
                // are set.
                TimeZoneUtcOffsetSettings timeZone = (TimeZoneUtcOffsetSettings)LocalizationSettings.Instance.UtcOffset;
                PQZTimeSpan PQZTimeOffset = timeZone.GetUtcOffset();
                FENROBEXApplication.Instance.UTCOffset = PQZTimeOffset;
                FENROBEXApplication.Instance.SetDateTimeFormats();

                // Logged in to the service but with no URL in memory: the URL is restored from the
                // "url" preference and the service is started. GetString returns null for a
                // missing key, and that null is assigned unchanged.
                if (FENROBEXApplication.Instance.IsServiceLogin() && FENROBEXApplication.Instance.ServiceURL == null)
                {
                    // Position 1 holds Components when logged in and the service login page
                    // otherwise.
                    _viewPager.CurrentItem = 1;

                    var _url = _prefs.GetString("url", null);
                    FENROBEXApplication.Instance.ServiceURL = _url;
                    FENROBEXApplication.Instance.StartFENROBEXService();

                    firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
                }
                else if(FENROBEXApplication.Instance.IsServiceLogin())
                {
                    // Here the URL is already known, so the service is started only if the job
                    // service's flag says it is not running.
                    _viewPager.CurrentItem = 1;
                    //change the state to service connect if opened while the service is on...
                    bool _isServiceRunning = IsServiceRunning();
                    if (!_isServiceRunning)
                    {
                        FENROBEXApplication.Instance.StartFENROBEXService();
                    }
                }

                // A FRAG_ID extra selects a page by simulating a click on its bottom icon, which
                // also sets the pressed image through OnPageBottonClick.
                if (fragmentInSelectedID == (int)(NavigationMapIdEnum.EVENT))
                {
                    _pqEventsImage.PerformClick();
                }
                else if(fragmentInSelectedID == (int)(NavigationMapIdEnum.LOG))
                {
                    _logsImage.PerformClick();
                }

            }
            else
            {
                // A recreated activity, or a start that is not from the launcher and has no
                // FRAG_ID, opens on the first page.
                _viewPager.CurrentItem = 0;
            }

            if (_navigationView != null)
            {
                SetUpDrawerContent(_navigationView);
            }

            // Starts with the drawer closed. InvalidateOptionsMenu makes OnPrepareOptionsMenu run
            // again so the login item's title matches the state read above.
            mDrawerLayout.CloseDrawers();
            this.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Notification channels exist only from Android 8.0 (API 26), so older versions create
        /// nothing. Notifications posted on this channel reference it by the id "my_channel_01".
        /// </summary>
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Java.Lang.ICharSequence name = new Java.Lang.String("sapphireChannel"); 
                var importance = NotificationImportance.Default;
                var notificationChannel = new NotificationChannel("my_channel_01", name, importance);
                var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
                manager.CreateNotificationChannel(notificationChannel);
            }
        }

        /// <summary>
        /// Brings the adapter's page set in line with the given state without replacing the
        /// adapter. When logged out, a set of more than one page is cut to Devices plus service
        /// login, and a state change jumps to page 0. When logged in, a set of fewer than three
        /// pages is rebuilt to five and the Components icon is clicked. The Settings drawer item is
        /// removed or added to match.
        /// </summary>
        private void UpdateViewPager(FENROBEXConnectionState fenrobexConnectionState, bool isConnectionStateChanged)
        {

            if ((int)fenrobexConnectionState == 0 || fenrobexConnectionState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
            {
                // Example: the five logged-in pages give a count of 5, so they are replaced by
                // Devices and a new service login page. When the two logout pages are already
                // loaded, the adapter call leaves them as they are.
                if (_adapter.GetFragmentNamesCount() > 1)
                {
                    //Servicelogin page is open - we need to change pages          
                    _adapter.RemoveAllButSearchDevicesAndAddServiceLoginFragment();
                  
                    // The adapter lists are edited first on the calling thread. The notification
                    // and row visibility are then posted to the UI thread, so the adapter is told
                    // about the change only after its lists hold the new pages.
                    RunOnUiThread(() =>
                    {

                        _adapter.NotifyDataSetChanged();
                        _navigationImageLayoutWhileLogin.Visibility = ViewStates.Gone;
                        _navigationImageLayoutWhileLogout.Visibility = ViewStates.Visible;

                    });

                }

                // Only an actual state change moves to Devices; a plain refresh from OnStart
                // passes false and keeps the current page.
                if (isConnectionStateChanged)
                {
                    _viewPager.SetCurrentItem(0, true);
                }

                var preferenceInHamburgerMenu = _navigationView.Menu.FindItem(Resource.Id.Settings);
                if (preferenceInHamburgerMenu != null)
                {
                    _navigationView.Menu.RemoveItem(Resource.Id.Settings);
                }
            }
            else
            {
                // Fewer than three pages means the two-page logout set is still loaded.
                if (_adapter.GetFragmentNamesCount() < 3)
                {
                    // Forced to true so that the Components click below shows the freshly built
                    // pages.
                    isConnectionStateChanged = true;
                    // Runs before NotifyDataSetChanged so the adapter reports all five entries
                    // when it is told to refresh.
                    UpdateViewPagerWhenLogin();
                    _adapter.NotifyDataSetChanged();
                    RunOnUiThread(() =>
                    {
                        _navigationImageLayoutWhileLogin.Visibility = ViewStates.Visible;
                        _navigationImageLayoutWhileLogout.Visibility = ViewStates.Gone;

                    });
                }

                if (isConnectionStateChanged)
                {
                    // The click both selects page 1 and sets its pressed image, through
                    // OnPageBottonClick.
                    _componentsImage.PerformClick();
                }

                var preferenceInHamburgerMenu = _navigationView.Menu.FindItem(Resource.Id.Settings);
                if (preferenceInHamburgerMenu == null)
                {
                    _navigationView.Menu.Add(Resource.Id.main, Resource.Id.Settings, 0, Resource.String.preference_title).SetIcon(Resource.Drawable.settings);
                }
            }
        }

        /// <summary>
        /// Reads a static flag on FENROBEXMobileJobService instead of asking Android which services
        /// are running.
        /// </summary>
        private bool IsServiceRunning()
        {
            return FENROBEXMobileJobService.IsServiceRunning;
        }

        /// <summary>
        /// Scrolls smoothly to a page position, using the layout listed on _viewPager.
        /// </summary>
        public void SelectFragment(int index)
        {
            _viewPager.SetCurrentItem(index, true);
        }

        /// <summary>
        /// Looks up every bottom icon. Only the devices icon in the row that matches the connection
        /// state starts pressed. Must run after SetContentView and before OnImageButtonClick.
        /// </summary>
        private void InitButton()
        {
            _devicesImage = (ImageView)FindViewById(Resource.Id.devicesButton);
            _devicesInLogout = (ImageView)FindViewById(Resource.Id.devicesInLogout);

            if ((int)FENROBEXApplication.Instance.ConnectionState == 0 || FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
            {
                _devicesInLogout.SetImageResource(Resource.Drawable.devices_pressed);
            }
            else
            {
                _devicesImage.SetImageResource(Resource.Drawable.devices_pressed);
            }

            _serviceLoginImage = (ImageView)FindViewById(Resource.Id.serviceLoginButton);
            _componentsImage = (ImageView)FindViewById(Resource.Id.componentsButton);
            _pqEventsImage = (ImageView)FindViewById(Resource.Id.pqEventsButton);
            _logsImage = (ImageView)FindViewById(Resource.Id.logSystemEventButton);
            _mapImage = (ImageView)FindViewById(Resource.Id.mapButton);
        }

        /// <summary>
        /// All seven icons share one handler, which tells them apart by comparing references.
        /// </summary>
        private void OnImageButtonClick()
        {
            _devicesImage.Click += new EventHandler(OnPageBottonClick);
            _devicesInLogout.Click += new EventHandler(OnPageBottonClick);

            _serviceLoginImage.Click += new EventHandler(OnPageBottonClick);
            _componentsImage.Click += new EventHandler(OnPageBottonClick);
            _pqEventsImage.Click += new EventHandler(OnPageBottonClick);
            _logsImage.Click += new EventHandler(OnPageBottonClick);
            _mapImage.Click += new EventHandler(OnPageBottonClick);
        }

        /// <summary>
        /// Swiping is turned back on first, so leaving the map page restores it; only the map
        /// branch turns it off again, letting the map take horizontal gestures. Setting CurrentItem
        /// fires MyOnPageChangeCallback whenever the page actually changes.
        /// </summary>
        private void OnPageBottonClick(Object sender, EventArgs e)
        {
            ImageView pressedImageView = (ImageView)sender;
            _viewPager.UserInputEnabled = true;
            _viewPager.RequestDisallowInterceptTouchEvent(false);

            if (pressedImageView == _devicesImage)
            {
                _devicesImage.SetImageResource(Resource.Drawable.devices_pressed);
                // Marks the devices page visible before switching; the page callback resets the
                // other hints.
                _adapter.Fragments[0].UserVisibleHint = true;
                _viewPager.CurrentItem = 0;
                return;
            }
            else if (pressedImageView == _devicesInLogout)
            {
                _devicesInLogout.SetImageResource(Resource.Drawable.devices_pressed);
                _viewPager.CurrentItem = 0;
                return;
            }
            else if (pressedImageView == _serviceLoginImage)
            {
                // Service login and Components both sit at position 1, in the logout and login
                // layouts respectively.
                _serviceLoginImage.SetImageResource(Resource.Drawable.server_login_pressed);
                _viewPager.CurrentItem = 1;
                return;
            }
            else if (pressedImageView == _componentsImage)
            {
                _componentsImage.SetImageResource(Resource.Drawable.components_pressed);
                _viewPager.CurrentItem = 1;
                return;
            }
            else if (pressedImageView == _mapImage)
            {
                _mapImage.SetImageResource(Resource.Drawable.maps_pressed);
                // Map is position 4, which exists only in the five-page layout.
                _viewPager.CurrentItem = 4;

                _viewPager.UserInputEnabled = false;
                _viewPager.RequestDisallowInterceptTouchEvent(true);
                return;
            }
            else if (pressedImageView == _pqEventsImage)
            {
                _pqEventsImage.SetImageResource(Resource.Drawable.pq_events_pressed);
                _viewPager.CurrentItem = 2;
                return;
            }
            else if(pressedImageView == _logsImage)
            {
                _logsImage.SetImageResource(Resource.Drawable.logs_pressed);
                _viewPager.CurrentItem = 3;
                return;
            }
        }
        /// <summary>
        /// Keeps the icons, visibility hints, FAB and swipe setting in step with the selected page,
        /// whether the change came from a click, a swipe or code.
        /// </summary>
        public class MyOnPageChangeCallback : ViewPager2.OnPageChangeCallback
        {
            MainActivity _mainActivity;
            public MyOnPageChangeCallback(MainActivity mainActivity)
            {
                _mainActivity = mainActivity;
            }

            /// <summary>
            /// Everything is reset first and then only the selected page is marked. Positions 0 and
            /// 1 choose between the login-row and logout-row icon by connection state, because both
            /// layouts use those positions.
            /// </summary>
            public override void OnPageSelected(int position)
            {
                _mainActivity.SetViewPageToUncheckedIcons();
                _mainActivity.SetFragmentUserVisibleHint();
                //In Devices tab we will show a FAB button.
                _mainActivity._deviceAddFAB.Visibility = ViewStates.Gone;
                _mainActivity._viewPager.UserInputEnabled = true;
                _mainActivity._viewPager.RequestDisallowInterceptTouchEvent(false);
                switch (position)
                {
                    case 0:

                        if ((int)FENROBEXApplication.Instance.ConnectionState == 0 || FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
                        {
                            _mainActivity._devicesInLogout.SetImageResource(Resource.Drawable.devices_pressed);
                        }
                        else
                        {
                            _mainActivity._devicesImage.SetImageResource(Resource.Drawable.devices_pressed);
                        }

                        // The FAB is shrunk to zero scale, made visible and animated to full size,
                        // so it pops in each time Devices is selected.
                        _mainActivity._deviceAddFAB.ScaleY = 0f;
                        _mainActivity._deviceAddFAB.ScaleX = 0f;
                        _mainActivity._deviceAddFAB.Visibility = ViewStates.Visible;
                        _mainActivity._deviceAddFAB.Animate().ScaleX(1.0f).ScaleY(1.0f).Start();

                        _mainActivity._adapter.Fragments[0].UserVisibleHint = true;
                        break;
                    case 1:

                        if ((int)FENROBEXApplication.Instance.ConnectionState == 0 || FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
                        {
                            _mainActivity._serviceLoginImage.SetImageResource(Resource.Drawable.server_login_pressed);
                        }
                        else
                        {
                            _mainActivity._componentsImage.SetImageResource(Resource.Drawable.components_pressed);
                        }
                        _mainActivity._adapter.Fragments[1].UserVisibleHint = true;
                        break;
                    case 2:
                        // Cases 2 to 4 can be selected only while the five-page layout is loaded,
                        // so their Fragments indexes exist.
                        _mainActivity._pqEventsImage.SetImageResource(Resource.Drawable.pq_events_pressed);
                        _mainActivity._adapter.Fragments[2].UserVisibleHint = true;
                        break;
                    case 3:
                        _mainActivity._logsImage.SetImageResource(Resource.Drawable.logs_pressed);
                        _mainActivity._adapter.Fragments[3].UserVisibleHint = true;

                        break;
                    case 4:
                        _mainActivity._mapImage.SetImageResource(Resource.Drawable.maps_pressed);
                        _mainActivity._adapter.Fragments[4].UserVisibleHint = true;
                        // Swiping stays off while the map is shown; the next page selection turns
                        // it back on at the top of this method.
                        _mainActivity._viewPager.UserInputEnabled = false;
                        _mainActivity._viewPager.RequestDisallowInterceptTouchEvent(true);
                        break;
                }

            }
        }



        /// <summary>
        /// Resets all seven icons, including those in the hidden row, so the caller can then press
        /// just one.
        /// </summary>
        private void SetViewPageToUncheckedIcons()
        {
            _devicesImage.SetImageResource(Resource.Drawable.devices_unpressed);
            _devicesInLogout.SetImageResource(Resource.Drawable.devices_unpressed);
            _serviceLoginImage.SetImageResource(Resource.Drawable.server_login_unpressed);
            _componentsImage.SetImageResource(Resource.Drawable.components_unpressed);
            _mapImage.SetImageResource(Resource.Drawable.maps_unpressed);
            _pqEventsImage.SetImageResource(Resource.Drawable.pq_events_unpressed);
            _logsImage.SetImageResource(Resource.Drawable.logs_unpressed);
        }

        /// <summary>
        /// Clears the visibility hint of every page. Pages 2 to 4 are cleared only when more than
        /// two names exist, which is the five-page layout. Any exception is caught and ignored, so
        /// the page callback carries on.
        /// </summary>
        private void SetFragmentUserVisibleHint()
        {
            try
            {
                _adapter.Fragments[0].UserVisibleHint = false;
                _adapter.Fragments[1].UserVisibleHint = false;
                if (2 < _adapter.FragmentNames.Count)
                {
                    _adapter.Fragments[2].UserVisibleHint = false;
                    _adapter.Fragments[3].UserVisibleHint = false;
                    _adapter.Fragments[4].UserVisibleHint = false;
                }
            }
            catch
            {
            }
        }

        private void SetupTabIcons()
        {
        }


        /// <summary>
        /// Simple list-backed FragmentStateAdapter that returns the stored fragment instances. It
        /// does not override GetItemId, so it keeps the base class's position-based ids.
        /// </summary>
        public class TabAdapter : FragmentStateAdapter
        {
            public List<AndroidX.Fragment.App.Fragment> Fragments { get; set; }
            public List<string> FragmentNames { get; set; }
            public TabAdapter(FragmentActivity sfm) : base(sfm)
            {
                Fragments = new List<AndroidX.Fragment.App.Fragment>();
                FragmentNames = new List<string>();
            }

            public void AddFragment(AndroidX.Fragment.App.Fragment fragment, string name)
            {
                Fragments.Add(fragment);
                FragmentNames.Add(name);
            }

            /// <summary>
            /// Adds only the fragment; FragmentNames is not extended.
            /// </summary>
            public void AddFragment(AndroidX.Fragment.App.Fragment fragment)
            {
                Fragments.Add(fragment);
            }


            public override int ItemCount => Fragments.Count;

            public AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                return Fragments[position];
            }

            public override AndroidX.Fragment.App.Fragment CreateFragment(int p0)
            {
                return Fragments[p0];
            }
        }

        /// <summary>
        /// Keeps three lists in step: the page fragments, their names and ids taken from the names.
        /// FragmentStateAdapter uses GetItemId and ContainsItem to decide which pages survive a
        /// NotifyDataSetChanged, so every edit changes all three lists at the same positions.
        /// </summary>
        public class ViewPageAdapter : FragmentStateAdapter
        {
            public List<PageFragment> Fragments { get; set; }
            public List<string> FragmentNames { get; set; }
            private List<long> _idList;
            public ViewPageAdapter(FragmentActivity sfm) : base(sfm)
            {
                Fragments = new List<PageFragment>();
                FragmentNames = new List<string>();
                _idList = new List<long>();
            }

            /// <summary>
            /// The id is the name's hash code, so two pages with the same name share an id; a
            /// Components page rebuilt after logging in again gets the same id as the earlier one.
            /// </summary>
            public void AddFragment(PageFragment fragment, string name)
            {
                Fragments.Add(fragment);
                fragment.Title = name;
                FragmentNames.Add(name);
                _idList.Add(name.GetHashCode());
            }

            /// <summary>
            /// Appends only to Fragments and leaves FragmentNames and _idList unchanged, so from
            /// this page on the three lists no longer share indexes.
            /// </summary>
            public void AddFragment(PageFragment fragment)
            {
                Fragments.Add(fragment);
            }


            public override int ItemCount => Fragments.Count;

            public AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                return Fragments[position];
            }

            /// <summary>
            /// Returns the stored instance instead of constructing a fragment; FragmentStateAdapter
            /// calls this when a position is first shown.
            /// </summary>
            public override AndroidX.Fragment.App.Fragment CreateFragment(int p0)
            {
                return Fragments[p0];
            }


            /// <summary>
            /// Gives the name-hash id of the page at this position.
            /// </summary>
            public override long GetItemId(int position)
            {
                return _idList[position];
            }

            /// <summary>
            /// True while a page with this id is still listed; FragmentStateAdapter removes
            /// fragments whose ids are gone.
            /// </summary>
            public override bool ContainsItem(long itemId)
            {
                return _idList.Contains(itemId);
            }

            /// <summary>
            /// Removes one position from all three lists; the caller then notifies the adapter.
            /// </summary>
            public void RemoveItemInPosition(int position)
            {

                Fragments.RemoveAt(position);
                FragmentNames.RemoveAt(position);
                _idList.RemoveAt(position);
            }

            /// <summary>
            /// Keeps only position 0 and appends a new service login page, unless exactly two pages
            /// are present. Example: five names give _fragmentCount 4, so RemoveRange(1, 4) leaves
            /// Devices and the appended "loginservice" page makes two. With a single page the count
            /// is 0 and only the login page is appended.
            /// </summary>
            public void RemoveAllButSearchDevicesAndAddServiceLoginFragment()
            {
                if (FragmentNames.Count != 2)
                {
                    int _fragmentCount = FragmentNames.Count - 1;
                    FragmentNames.RemoveRange(1, _fragmentCount);
                    Fragments.RemoveRange(1, _fragmentCount);
                    _idList.RemoveRange(1, _fragmentCount);
                    ServerLoginFragment serviceLoginFragment = new ServerLoginFragment();
                    FragmentNames.Add("loginservice");
                    Fragments.Add(serviceLoginFragment);
                    _idList.Add("loginservice".GetHashCode());
                }

            }
            public int GetFragmentNamesCount()
            {
                return FragmentNames.Count;
            }
        }

        /// <summary>
        /// Turns the two-page logout set into the five-page login set. Position 1 (service login)
        /// is dropped and four new pages are appended, giving the same order as
        /// SetUpViewPagerWhenLogin. The caller notifies the adapter.
        /// </summary>
        private void UpdateViewPagerWhenLogin()
        {
            _adapter.RemoveItemInPosition(1);

            _components = new ComponentsFragment();
            _adapter.AddFragment(_components, "Components");

            _eventsFragment = new PQEventsCollectionFragment();
            _adapter.AddFragment(_eventsFragment, "PQ Events");

            ServiceSystemEventsFragment _systemEventsFragment = new ServiceSystemEventsFragment();
            _adapter.AddFragment(_systemEventsFragment, "Log");

            // The map fragment gets the screen height and container height computed in OnCreate.
            MyMapFragment _mapFragment = MyMapFragment.NewInstance(_screenHeightInPixel, _fragmentContainerHeight);
            _adapter.AddFragment(_mapFragment, "map");
        }


        /// <summary>
        /// Creates a new adapter, fills it and attaches it to the pager; it is called from
        /// OnCreate.
        /// </summary>
        private void SetUpViewPagerWhenLogin(ViewPager2 viewPager)
        {
            _adapter = new ViewPageAdapter(this);

            //0
            SearchDevicesFragment _devices = new SearchDevicesFragment();
            _adapter.AddFragment(_devices, "Devices");

            //1
            _components = new ComponentsFragment();
            _adapter.AddFragment(_components, "Components");

            //2
            _eventsFragment = new PQEventsCollectionFragment();
            _adapter.AddFragment(_eventsFragment, "PQ Events");

            //3
            ServiceSystemEventsFragment _systemEventsFragment = new ServiceSystemEventsFragment();
            _adapter.AddFragment(_systemEventsFragment, "Log");

            //4
            MyMapFragment _mapFragment = MyMapFragment.NewInstance(_screenHeightInPixel, _fragmentContainerHeight);
            _adapter.AddFragment(_mapFragment, "map");

            viewPager.Adapter = _adapter;
        }

        private void SetUpViewPagerWhenLogout(ViewPager2 viewPager)
        {
            _adapter = new ViewPageAdapter(this);

            //0
            SearchDevicesFragment _devices = new SearchDevicesFragment();
            _adapter.AddFragment(_devices, "Devices");

            //1
            ServerLoginFragment serverLogin = new ServerLoginFragment();
            _adapter.AddFragment(serverLogin, "loginservice");

            viewPager.Adapter = _adapter;
        }

        /// <summary>
        /// Subscribes to status messages, rebuilds the gateway for a service login when needed, and
        /// refreshes the layout on every start after the first.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            MainActivity.IsRunning = true;
            // Removing before adding leaves a single subscription however many times OnStart runs.
            FENROBEXApplication.Instance.SendConnectionStatus -= Instance_ShowMessage;
            FENROBEXApplication.Instance.SendConnectionStatus += Instance_ShowMessage;

            // When a service session is logged in but the shared gateway is some other kind, a new
            // ServiceConnectionGateway is built from the stored session id and URL.
            if (FENROBEXApplication.Instance.IsServiceLogin() && !(FENROBEXApplication.Instance.GeneralConnectionGateway is ServiceConnectionGateway))
            {
                FENROBEXApplication.Instance.GeneralConnectionGateway = new ServiceConnectionGateway();
                FENROBEXApplication.Instance.GeneralConnectionGateway.SessionID = FENROBEXApplication.Instance.ServiceSessionID;
                FENROBEXApplication.Instance.GeneralConnectionGateway.URL = FENROBEXApplication.Instance.ServiceURL;
            }

            if (!_isJustCreated)
            {
                // Passes false: the state may have changed while stopped, but the current page is
                // kept unless the page set itself has to change.
                UpdateUIServiceConnectionState(false);
            }

            _isJustCreated = false;
        }

        /// <summary>
        /// Expects StatusMsgEventArgs; the as-cast yields null for any other argument type. The
        /// message is shown as a snackbar on the root coordinator view.
        /// </summary>
        private void Instance_ShowMessage(object sender, EventArgs e)
        {
            StatusMsgEventArgs _e = e as StatusMsgEventArgs;
            FENROBEXApplication.Instance.ShowSnackbar(this, _rootView,_e.StatusMessage, -1, ConnectionEnum.ServiceConnected);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Undoes the OnStart subscription so a stopped activity receives no status messages,
            // and clears the settings-changed flag.
            MainActivity.IsRunning = false;
            FENROBEXApplication.Instance.SendConnectionStatus -= Instance_ShowMessage;
            FENROBEXApplication.Instance.IsSettingsChanged = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters the callback created in OnCreate, which holds a reference to this
            // activity.
            _viewPager.UnregisterOnPageChangeCallback(_onPageChangeCallback);
        }

        public override void OnBackPressed()
        {
            // If the drawer is open, back will close it
            if (mDrawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                mDrawerLayout.CloseDrawers();
            }
            // Otherwise, it may return to the previous fragment stack
            else
            {
                base.OnBackPressed();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater inflater = MenuInflater;
            inflater.Inflate(Resource.Menu.popup_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Runs after each InvalidateOptionsMenu. The login item's title is "Logout" while
            // connected and empty otherwise.
            IMenuItem loginitem = menu.FindItem(Resource.Id.serviceLoginButton);

            if (!((int)FENROBEXApplication.Instance.ConnectionState == 0 || FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.FailedToConnectDueToWrongCradentials))
            {
                loginitem.SetTitle(LOGOUT);
            }
            else
            {
                loginitem.SetTitle("");
            }
            return base.OnPrepareOptionsMenu(menu);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                case Android.Resource.Id.Home:

                    mDrawerLayout.OpenDrawer((int)GravityFlags.Left);
                    return true;

                case Resource.Id.serviceLoginButton:
                    // The scheduler is captured here on the UI thread, so the continuation runs
                    // there. The disconnect itself runs on a pool thread behind a progress dialog
                    // that cannot be cancelled.
                    var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    var progressDialog = ProgressDialog.Show(this, "Please wait...", "Logging Out", true, false);

                    Task.Run(() => { 
                    FENROBEXApplication.Instance.DisconnectAndReturnToLogin(this, false);
                    }).ContinueWith((prevTask) =>
                    {
                        // Passes true because the state has changed, so UpdateViewPager rebuilds
                        // the pages and moves the view; the dialog is dismissed after that. A
                        // default ContinueWith runs whether the disconnect task completed or
                        // faulted.
                        UpdateUIServiceConnectionState(true);
                        progressDialog.Dismiss();
                    }, scheduler);
                    return true;
                    
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        void SetUpDrawerContent(NavigationView navigationView)
        {
            // One handler serves the whole drawer menu. It closes the drawer, opens the chosen
            // screen, then unchecks the item so no entry stays highlighted. Any exception is
            // caught and dropped.
            navigationView.NavigationItemSelected += (object sender, NavigationView.NavigationItemSelectedEventArgs e) =>
            {
                try
                {
                    mDrawerLayout.CloseDrawer((int)GravityFlags.Start);

                    switch (e.MenuItem.ItemId)
                    {

                        case Resource.Id.Settings:

                            Intent intent = new Intent(this, typeof(MyPreferencesActivity));
                            this.StartActivity(intent);

                            break; 

                        case Resource.Id.about:

                            AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                            AboutDialogFragment dialogFragment = new AboutDialogFragment();
                            // Shown as a dialog through a new fragment transaction under the tag
                            // "aboutDialogFragment".
                            dialogFragment.Show(transaction, "aboutDialogFragment");
                            break;

                        case Resource.Id.privacyPolicy:

                            Intent intentprivacyPolicy = new Intent(this, typeof(PrivacyPolicyActivity));
                            this.StartActivity(intentprivacyPolicy);

                            break;
                    }

                    e.MenuItem.SetChecked(false);

                }
                catch (Exception)
                {

                }
            };
        }

        /// <summary>
        /// Maps a component unit type to its list icon. A null type and any type without its own
        /// case both get mag_moreData, so 0 is never returned. Several types share a drawable; for
        /// example DigitalOutput, AnalogInput and Var3PhaseAggr4Quad all give mag_analog.
        /// </summary>
        public static int GetCompImageResourceID(ComponentUnitTypeEnum? componentUnitType)
        {
            int iconResourceID = 0;

            if (componentUnitType != null)
            {
                switch (componentUnitType)
                {
                    case ComponentUnitTypeEnum.VoltageRMS1Cycle:
                        iconResourceID = Resource.Drawable.mag_voltage;

                        break;
                    case ComponentUnitTypeEnum.HarmonicsVoltageRMS1Cycle:
                        iconResourceID = Resource.Drawable.mag_harmonics_voltage;

                        break;
                    case ComponentUnitTypeEnum.Current1Cycle:
                        iconResourceID = Resource.Drawable.mag_current;

                        break;
                    case ComponentUnitTypeEnum.HarmonicsCurrent1Cycle:
                        iconResourceID = Resource.Drawable.mag_harmonics_current;

                        break;
                    case ComponentUnitTypeEnum.Temperature:
                        iconResourceID = Resource.Drawable.mag_temperature;

                        break;
                    case ComponentUnitTypeEnum.Humidity:
                        iconResourceID = Resource.Drawable.mag_humidity;

                        break;
                    case ComponentUnitTypeEnum.DewPointTemperature:
                        iconResourceID = Resource.Drawable.mag_dewpoint;

                        break;

                    case ComponentUnitTypeEnum.DigitalInput:
                        iconResourceID = Resource.Drawable.mag_Dc;

                        break;

                    case ComponentUnitTypeEnum.DigitalOutput:
                        iconResourceID = Resource.Drawable.mag_analog;

                        break;

                    case ComponentUnitTypeEnum.AnalogInput:
                        iconResourceID = Resource.Drawable.mag_analog;

                        break;

                    case ComponentUnitTypeEnum.AnalogOutput:
                        iconResourceID = Resource.Drawable.mag_analog_output;

                        break;

                    case ComponentUnitTypeEnum.Instantaneous:
                        iconResourceID = Resource.Drawable.mag_instantaneous;

                        break;

                    case ComponentUnitTypeEnum.Watt3PhaseAggr:
                        iconResourceID = Resource.Drawable.mag_watt;

                        break;

                    case ComponentUnitTypeEnum.Var3PhaseAggr:
                        iconResourceID = Resource.Drawable.mag_power;

                        break;

                    case ComponentUnitTypeEnum.Var3PhaseAggr4Quad:
                        iconResourceID = Resource.Drawable.mag_analog;

                        break;

                    case ComponentUnitTypeEnum.VA3PhaseAggr:
                        iconResourceID = Resource.Drawable.mag_power;

                        break;
                    case ComponentUnitTypeEnum.PF3PhaseAggr:
                        iconResourceID = Resource.Drawable.mag_power;

                        break;
                    case ComponentUnitTypeEnum.AuxVoltge:
                        iconResourceID = Resource.Drawable.mag_power;

                        break;
                    case ComponentUnitTypeEnum.AuxCurrent:
                        iconResourceID = Resource.Drawable.mag_Dc;

                        break;
                    case ComponentUnitTypeEnum.PowerStorageStateOfCharge:
                        iconResourceID = Resource.Drawable.mag_moreData;

                        break;
                    default:
                        iconResourceID = Resource.Drawable.mag_moreData;
                        break;
                }
            }
            else
            {
                iconResourceID = Resource.Drawable.mag_moreData;
            }

            return iconResourceID;
        }


        /// <summary>
        /// Map-marker variant; comp itself must be non-null because its ComponentUnitType is read
        /// directly. Most electrical types share map_power, while PowerStorageStateOfCharge,
        /// unlisted types and a null type fall back to the list drawable mag_moreData.
        /// </summary>
        public static int GetCompMapImageResourceID(SolsaVel comp)
        {
            int iconResourceID = 0;

            if (comp.ComponentUnitType != null)
            {
                switch (comp.ComponentUnitType)
                {

                    case ComponentUnitTypeEnum.VoltageRMS1Cycle:
                        iconResourceID = Resource.Drawable.map_voltage;

                        break;
                    case ComponentUnitTypeEnum.HarmonicsVoltageRMS1Cycle:
                        iconResourceID = Resource.Drawable.map_harmonics_voltage;

                        break;
                    case ComponentUnitTypeEnum.Current1Cycle:
                        iconResourceID = Resource.Drawable.map_current;

                        break;
                    case ComponentUnitTypeEnum.HarmonicsCurrent1Cycle:
                        iconResourceID = Resource.Drawable.map_harmonics_current;

                        break;
                    case ComponentUnitTypeEnum.Temperature:
                        iconResourceID = Resource.Drawable.map_temp;

                        break;
                    case ComponentUnitTypeEnum.Humidity:
                        iconResourceID = Resource.Drawable.map_humidity;

                        break;
                    case ComponentUnitTypeEnum.DewPointTemperature:
                        iconResourceID = Resource.Drawable.map_dewpoint;

                        break;

                    case ComponentUnitTypeEnum.DigitalInput:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.DigitalOutput:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.AnalogInput:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.AnalogOutput:
                        iconResourceID = Resource.Drawable.map_power;

                        break;


                    case ComponentUnitTypeEnum.Instantaneous:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.Watt3PhaseAggr:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.Var3PhaseAggr:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.Var3PhaseAggr4Quad:
                        iconResourceID = Resource.Drawable.map_power;

                        break;

                    case ComponentUnitTypeEnum.VA3PhaseAggr:
                        iconResourceID = Resource.Drawable.map_power;

                        break;
                    case ComponentUnitTypeEnum.PF3PhaseAggr:
                        iconResourceID = Resource.Drawable.map_power;

                        break;
                    case ComponentUnitTypeEnum.AuxVoltge:
                        iconResourceID = Resource.Drawable.map_power;

                        break;
                    case ComponentUnitTypeEnum.AuxCurrent:
                        iconResourceID = Resource.Drawable.map_power;

                        break;
                    case ComponentUnitTypeEnum.PowerStorageStateOfCharge:

                        iconResourceID = Resource.Drawable.mag_moreData;

                        break;
                    default:
                        iconResourceID = Resource.Drawable.mag_moreData;
                        break;
                }
            }
            else
            {
                iconResourceID = Resource.Drawable.mag_moreData;
            }

            return iconResourceID;

        }

        /// <summary>
        /// Implements IUpdateUIServiceConnectionState. Invalidating the menu makes
        /// OnPrepareOptionsMenu recompute the title, and the pager is updated from the
        /// application's current state instead of a value passed in.
        /// </summary>
        public void UpdateUIServiceConnectionState(bool isConnectionStateChanged)
        {
            InvalidateOptionsMenu();
            UpdateViewPager(FENROBEXApplication.Instance.ConnectionState, isConnectionStateChanged);
        }

        /// <summary>
        /// Blocks its thread on every .Result, so it cannot run on Android's UI thread, where
        /// network calls are refused. It first sends a GET to /rpqz/identify, then POSTs the
        /// open-session XML to /rpqz/xml with the same client. Each successful body is read into
        /// xmlResponse, the second replacing the first; failed statuses are skipped without error.
        /// </summary>
        void OpenConnection(string ip)
        {
            string xmlResponse = null;
            string createXML = CreateOpenSessionRequest("user0", "YOUR_DEVICE_PASSWORD", false);
            using (HttpClient client = new HttpClient())
            {
                // ServicePointManager settings are static, so this affects every later request in
                // the process that reads them.
                ServicePointManager.Expect100Continue = false;

                // Format the request and a URL address of a provider
                string reqUrl = String.Format("http://{0}/rpqz/identify", ip);
                // Building the Uri throws UriFormatException when ip does not form a valid
                // address, before any request is sent.
                Uri myUri = new Uri(reqUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                using (HttpResponseMessage response = client.GetAsync(reqUrl).Result)
                {
                    // The body is read only for a 2xx status; otherwise xmlResponse keeps its
                    // previous value, which is null after the first request.
                    if (response.IsSuccessStatusCode)
                    {
                        using (HttpContent content = response.Content)
                        {
                            // Parse the response body. Blocking!
                            xmlResponse = content.ReadAsStringAsync().Result;

                        }
                    }
                }

                reqUrl = String.Format("http://{0}/rpqz/xml", ip);

                // The XML string is sent as StringContent, which defaults to text/plain with
                // UTF-8.
                using (HttpResponseMessage response = client.PostAsync(reqUrl, (new StringContent(createXML))).Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (HttpContent content = response.Content)
                        {
                            // Parse the response body. Blocking!
                            xmlResponse = content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds the XML for a Sessions_Open operation. Four parameters go into a container: not a
        /// service connection, the user, the password, and the admin flag stored as a byte. The
        /// container becomes the only record of a request that PQZxmlWriter serialises. Example:
        /// isAdminCradentials true stores IsAdminCredentials as (byte)1, and false stores (byte)0.
        /// </summary>
        public string CreateOpenSessionRequest(string user, string pswrd, bool isAdminCradentials)
        {
   
            var parameterToValue = new ConfigurationParameterAndValueContainer();
            parameterToValue.AddParamWithValue<Boolean>(StandardConfigurationEnum.ClientIsServiceConnection,false);
            parameterToValue.AddParamWithValue<string>(StandardConfigurationEnum.DeviceUser, user);
            parameterToValue.AddParamWithValue<string>(StandardConfigurationEnum.STD_DEVICE_PASSWORD, pswrd);
            parameterToValue.AddParamWithValue<byte>(StandardConfigurationEnum.IsAdminCredentials, (byte)(isAdminCradentials ? 1 : 0));
            OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null, OperationType.Sessions_Open, parameterToValue);
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(operationRequestRecord);
            string xmlRequestString = PQZxmlWriter.WriteMessage(request, true, null, false);
            return xmlRequestString;
        }


    }
}
