/*
 * Shows one component, looked up by the Guid passed in the launching intent, across five swipeable
 * pages: grid, phasor, harmonic, PQ events and logs. A row of five image buttons and the
 * ViewPager2 stay in step. A button click moves the pager, and the page-change callback then
 * clears every icon, marks the chosen one and flags only the matching fragment as user-visible.
 * For the first three pages it also raises a display flag on the shared connection gateway. Page
 * positions 0 to 4 are fixed by the order in which SetUpViewPager adds fragments, and the click
 * handler and callback hard-code the same numbers.
 */
using System;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Views;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using Android.Widget;
using System.Linq;
using AndroidX.ViewPager2.Widget;
using Android.Content.PM;
using FENROBEX.Mobile.Data;
using static FENROBEX.Mobile.MainActivity;
using FENROBEX.Mobile.Fragments.Component.RealTimeFragments;
using static Google.Android.Material.Tabs.TabLayout;
using FENROBEX.Mobile.Fragments.Component;
using System.Threading.Tasks;
using FENROBEX.Mobile.Helpers.Connection;
using static Android.Content.ClipData;
using static AndroidX.ViewPager2.Widget.ViewPager2;
using Android.Content;

namespace FENROBEX.Mobile
{
    [Activity(Label = "Sapphire", ParentActivity = typeof(MainActivity), Theme = "@style/Theme.SapphireApp")]
    public class ComponentDetailActivity : Activities.BaseActivity
    {
        /// <summary>
        /// Intent extra keys. Code that starts this activity must put the component id under
        /// EXTRA_ID as a Guid string, because OnCreate parses it with Guid.Parse.
        /// </summary>
        public const string EXTRA_NAME = "component_name";
        public const string EXTRA_ID = "component_id";
        /// <summary>
        /// Built in SetUpViewPager. The page callback indexes its Fragments list from 0 to 4, so it
        /// must be filled before any page is selected.
        /// </summary>
        TabAdapter _adapter;

        /// <summary>
        /// Navigation bar views
        /// </summary>
        ImageView _gridImage;
        ImageView _phasorImage;
        ImageView _harmonicImage;
        ImageView _pqImage;
        ImageView _logsImage;

        /// <summary>
        /// ViewPager that holds grid, phasor, harmonic,pq and logs fragment
        /// </summary>
        ViewPager2 _viewPager;
        /// <summary>
        /// Assigned in OnCreate from the application's general gateway through an as cast to
        /// ServiceConnectionGateway. The page callback sets chart display flags on it.
        /// </summary>
        ConnectionGateway _generalDeviceTypeConnectionGateway;
        /// <summary>
        /// Registered on the pager in OnCreate. It calls back into this activity's private members
        /// to keep icons and fragments in sync.
        /// </summary>
        MyOnPageChangeCallback _onPageChangeCallback;

        /// <summary>
        /// Static, so it is shared by every instance. It is true from OnStart to OnStop, which lets
        /// other code check whether a detail screen is currently started.
        /// </summary>
        public static bool IsRunning { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.fragment_component_history_detail);

            RequestedOrientation = ScreenOrientation.Portrait;

            //----------------- Toolbar -----------------
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                this.SetSupportActionBar(toolbar);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            //-------------------- Get data from intent --------------------
            string componentName = this.Intent.GetStringExtra(EXTRA_NAME);
            string id = this.Intent.GetStringExtra(EXTRA_ID);
            // Guid.Parse throws on a missing or malformed id, so the activity only works when it
            // is launched with EXTRA_ID set to a valid Guid.
            Guid cmpID = System.Guid.Parse(id);
            // The component must already be known to the application, because its VirtualName
            // becomes the toolbar title.
            SolsaVel nodeComponent = FENROBEXApplication.Instance.GetComponent(cmpID);

            SupportActionBar.Title = nodeComponent.VirtualName;

            //-------------------- Add ViewPager --------------------
            
            InitButton();
            // InitButton must run first, because this subscribes click handlers on the views that
            // InitButton looks up.
            OnImageButtonClick();
            _viewPager = FindViewById<ViewPager2>(Resource.Id.viewpager1);

            if (_viewPager != null)
            {
                SetUpViewPager(_viewPager,nodeComponent);
            }

            // OnPageSelected reads both the adapter set above and the gateway field assigned just
            // below.
            _onPageChangeCallback = new MyOnPageChangeCallback(this);
            _viewPager.RegisterOnPageChangeCallback(_onPageChangeCallback);
            _generalDeviceTypeConnectionGateway = FENROBEXApplication.Instance.GeneralConnectionGateway as ServiceConnectionGateway;
            // With five pages, a limit of 4 keeps every page other than the current one within
            // range, so all five fragments stay created while the user swipes.
            _viewPager.OffscreenPageLimit = 4;
        }

        protected override void OnStart()
        {
            base.OnStart();
            IsRunning = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            IsRunning = false;
        }


        /// <summary>
        /// Looks up the five navigation images. Only the grid icon is set to its selected image
        /// here, because the pager opens on position 0, and the other icons keep their layout
        /// images.
        /// </summary>
        private void InitButton()
        {
            _gridImage = (ImageView)FindViewById(Resource.Id.gridImage);
            _gridImage.SetImageResource(Resource.Drawable.grid);
            _phasorImage = (ImageView)FindViewById(Resource.Id.phasorImage);
            _harmonicImage = (ImageView)FindViewById(Resource.Id.harmonicImage);
            _pqImage = (ImageView)FindViewById(Resource.Id.pqImage);
            _logsImage = (ImageView)FindViewById(Resource.Id.logsImage);
        }

        private void OnImageButtonClick()
        {
            _gridImage.Click += OnPageButtonClick;
            _phasorImage.Click += OnPageButtonClick;
            _harmonicImage.Click += OnPageButtonClick;
            _pqImage.Click += OnPageButtonClick;
            _logsImage.Click += OnPageButtonClick;
        }

        /// <summary>
        /// Respond to nav bar button clicks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPageButtonClick(object sender, EventArgs e)
        {
            ImageView imageView = (ImageView)sender;
            // Clears all icons first and then marks the clicked one. Setting CurrentItem lets the
            // page callback apply the fragment visibility hint and gateway flag, so a click and a
            // swipe end in the same state.
            SetViewPageToUncheckedIcons();
            if (imageView == _gridImage)
            {
                _gridImage.SetImageResource(Resource.Drawable.grid);
                // The grid page uses the plain grid drawable as its selected image, matching
                // InitButton and the page callback.
                _viewPager.CurrentItem = 0;
            }
            else if (imageView == _phasorImage)
            {
                _phasorImage.SetImageResource(Resource.Drawable.checkedPhasor);
                _viewPager.CurrentItem = 1;
            }
            else if (imageView == _harmonicImage)
            {
                _harmonicImage.SetImageResource(Resource.Drawable.checkedHarmonic);
                _viewPager.CurrentItem = 2;
            }
            else if (imageView == _pqImage)
            {
                _pqImage.SetImageResource(Resource.Drawable.checkedPQ);
                _viewPager.CurrentItem = 3;
            }
            else if (imageView == _logsImage)
            {
                _logsImage.SetImageResource(Resource.Drawable.checkedLogs);
                _viewPager.CurrentItem = 4;
            }
        }

        /// <summary>
        /// Resets all five icons to their unselected images. Both the click handler and the page
        /// callback call it before marking one icon as selected.
        /// </summary>
        private void SetViewPageToUncheckedIcons()
        {
            _gridImage.SetImageResource(Resource.Drawable.uncheckedGrid);
            _phasorImage.SetImageResource(Resource.Drawable.uncheckedPhasor);
            _harmonicImage.SetImageResource(Resource.Drawable.uncheckedHarmonic);
            _pqImage.SetImageResource(Resource.Drawable.uncheckedPQ);
            _logsImage.SetImageResource(Resource.Drawable.uncheckedLogs);
        }

        /// <summary>
        /// Setup viewpager with adapter and fragments
        /// </summary>
        /// <param name="viewPager"></param>
        private void SetUpViewPager(ViewPager2 viewPager, SolsaVel cmp)
        {
            // The order of fragments here fixes the pager positions: Grid 0, Phasor 1, Harmonic 2,
            // PQ Events 3, Log 4. The click handler and OnPageSelected rely on these numbers.
            _adapter = new TabAdapter(this);

            GridContainerFragment grid = new GridContainerFragment();
            _adapter.AddFragment(grid, "Grid");

            PhasorContainerFragment phasor = new PhasorContainerFragment();
            _adapter.AddFragment(phasor, "Phasor");

            HarmonicContainerFragment harmonic = new HarmonicContainerFragment();
            _adapter.AddFragment(harmonic, "Harmonic");

            ComponentPQEventFragment pq = new ComponentPQEventFragment();
            _adapter.AddFragment(pq, "PQ Events");

            ComponentSystemEventsFragment logs = new ComponentSystemEventsFragment();
            _adapter.AddFragment(logs, "Log");

            viewPager.Adapter = _adapter;
        }

        //---------- Reset Fragment Data ----------
        private void SetFragmentUserVisibleHint()
        {
            // Clears the visibility hint on all five fragments, so that only the one the callback
            // sets afterwards is marked visible. Any exception, such as an index past the end of
            // the list, is swallowed, and the fragments after it keep their previous hint.
            try
            {
                _adapter.Fragments[0].UserVisibleHint = false;
                _adapter.Fragments[1].UserVisibleHint = false;
                _adapter.Fragments[2].UserVisibleHint = false;
                _adapter.Fragments[3].UserVisibleHint = false;
                _adapter.Fragments[4].UserVisibleHint = false;
            }
            catch
            { }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case Android.Resource.Id.Home:
                    // Goes back first, then releases the cached component data on a thread-pool
                    // task whose result is discarded, so the navigation does not wait for the
                    // cleanup.
                    OnBackPressed();
                    _ = Task.Run(() =>
                    {
                            //Release component storage
                            FENROBEXApplication.Instance.ClearCompMemory();
                    });
                    return true;
                case Resource.Id.menu_settings:
                    Intent intent = new Intent(this, typeof(Activities.MyPreferencesActivity));
                    this.StartActivity(intent);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the shared main menu, which supplies the menu_settings item handled in
            // OnOptionsItemSelected.
            this.MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            return true;
        }

        /// <summary>
        /// The page-change callback is nested in the activity so it can reach the activity's
        /// private icons, adapter and gateway.
        /// </summary>
        public class MyOnPageChangeCallback : OnPageChangeCallback
        {
            ComponentDetailActivity _mainActivity;
            public MyOnPageChangeCallback(ComponentDetailActivity mainActivity)
            {
                _mainActivity = mainActivity;
            }

            public override void OnPageSelected(int position)
            {
                // Every page change first resets all icons and all fragment hints, then enables
                // just the selected page. Only pages 0 to 2 also raise a chart status flag on the
                // gateway; the PQ and log pages set none.
                _mainActivity.SetViewPageToUncheckedIcons();
                _mainActivity.SetFragmentUserVisibleHint();
                switch (position)
                {
                    case 0:
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowGridChartStatus = true;
                        _mainActivity._adapter.Fragments[0].UserVisibleHint = true;
                        _mainActivity._gridImage.SetImageResource(Resource.Drawable.grid);
                        break;
                    case 1:
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowPhasorChartStatus = true;
                        _mainActivity._adapter.Fragments[1].UserVisibleHint = true;
                        _mainActivity._phasorImage.SetImageResource(Resource.Drawable.checkedPhasor);
                        break;
                    case 2:
                        _mainActivity._generalDeviceTypeConnectionGateway.IsNeedToShowHarmonicChartStatus = true;
                        _mainActivity._adapter.Fragments[2].UserVisibleHint = true;
                        _mainActivity._harmonicImage.SetImageResource(Resource.Drawable.checkedHarmonic);
                        break;
                    case 3:
                        _mainActivity._pqImage.SetImageResource(Resource.Drawable.checkedPQ);
                        _mainActivity._adapter.Fragments[3].UserVisibleHint = true;
                        break;
                    case 4:
                        _mainActivity._logsImage.SetImageResource(Resource.Drawable.checkedLogs);
                        _mainActivity._adapter.Fragments[4].UserVisibleHint = true;
                        break;
                }
            }
        }
    }
}
