/*
 * Runs a five-page ViewPager2 and keeps a row of five image buttons in step with it. OnCreateView
 * inflates the layout, registers a page-change callback, builds the adapter with its pages in a
 * fixed order (devices, components, PQ events, log, map), wires the buttons and then moves to the
 * page index taken from the "FRAG_ID" argument. A button click sets the pager's current item. Each
 * page change, from a swipe or a click, reaches OnPageSelected, which turns every icon white and
 * then highlights the one for the selected position. The callback holds a reference to this
 * fragment and is unregistered in OnDestroyView.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Fragments.Component;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AlertDialog = Android.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace FENROBEX.Mobile.Fragments
{
    public class CompsAndEventsViewPagerFragment : Fragment
    {
        private ViewPager2 _viewPager;

        private MyOnPageChangeCallback _myOnPageChangeCallback;

        private ComponentsFragment _components;

        private FragmentActivity _myContext;

        /// <summary>
        /// Page index to show first, read from the arguments in OnCreate; 0 is the devices page.
        /// </summary>
        private int _fragmentID;

        private PQEventsCollectionFragment _eventsFragment;

        private Activity _baseActivity;

        private View _view;

        private ImageView _componentsImage;
        private ImageView _devicesImage;
        private ImageView _mapImage;
        private ImageView _pqEventsImage;
        private ImageView _logsImage;

        /// <summary>
        /// Holds the pages in the order SetUpViewPager added them, so pager positions 0 to 4 follow
        /// that order.
        /// </summary>
        private ViewPageAdapter _adapter;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Bundle bundle = Arguments;
            if (bundle != null)
            {
                // A bundle without the "FRAG_ID" key also gives 0, the devices page.
                _fragmentID = bundle.GetInt("FRAG_ID", 0);
            }
            else
            {
                _fragmentID = 0;
            }
        }
        public override void OnAttach(Context context)
        {
            // The host must be a FragmentActivity, since both casts throw otherwise.
            _baseActivity = (Activity)context;
            _myContext = (FragmentActivity)context;

            base.OnAttach(context);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            _view = inflater.Inflate(Resource.Layout.fragment_params_and_data_view_pager, container, false);
            _viewPager = _view.FindViewById<ViewPager2>(Resource.Id.myVPager);
            _myOnPageChangeCallback = new MyOnPageChangeCallback(this);
            _viewPager.RegisterOnPageChangeCallback(_myOnPageChangeCallback);

            // The order matters: the image fields must be found before handlers are attached and
            // before any page callback touches them, and the adapter must be set before
            // SelectFragment so the pager has items to move to.
            InitImageViews();
            SetUpViewPager(_viewPager);
            OnImageButtonClick();
            SelectFragment(_fragmentID);

            return _view;
        }
        private void InitImageViews()
        {
            _devicesImage = _view.FindViewById<ImageView>(Resource.Id.devices_imageView);
            _componentsImage = _view.FindViewById<ImageView>(Resource.Id.comps_imageView);
            _mapImage = _view.FindViewById<ImageView>(Resource.Id.map_imageView);
            _pqEventsImage = _view.FindViewById<ImageView>(Resource.Id.pqEvents_imageView);
            _logsImage = _view.FindViewById<ImageView>(Resource.Id.log_imageView);
        }
        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();

        }

        protected new void onPause()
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

            // The callback references this fragment and its image views, so it is removed when the
            // view goes away and cannot outlive it.
            _viewPager.UnregisterOnPageChangeCallback(_myOnPageChangeCallback);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Select fragment that will be on the start of the viewPage
        /// </summary>
        public void SelectFragment(int index)
        {
            // With smooth scrolling on, the pager animates to the page, and OnPageSelected then
            // updates the icons.
            _viewPager.SetCurrentItem(index, true);
        }

        private void InitButton()
        {
            _devicesImage = (ImageView)_view.FindViewById(Resource.Id.devices_imageView);
            _devicesImage.SetImageResource(Resource.Drawable.devices_blue_icon);

            _componentsImage = (ImageView)_view.FindViewById(Resource.Id.comps_imageView);

            _pqEventsImage = (ImageView)_view.FindViewById(Resource.Id.pqEvents_imageView);

            _logsImage = (ImageView)_view.FindViewById(Resource.Id.log_imageView);

            _mapImage = (ImageView)_view.FindViewById(Resource.Id.map_imageView);
        }

        /// <summary>
        /// Adding click event to the image buttons
        /// </summary>
        private void OnImageButtonClick()
        {
            _devicesImage.Click += OnPageBottonClick;
            _componentsImage.Click += OnPageBottonClick;
            _pqEventsImage.Click += OnPageBottonClick;
            _logsImage.Click += OnPageBottonClick;
            _mapImage.Click += OnPageBottonClick;
        }

        private void OnPageBottonClick(object sender, EventArgs e)
        {
            // Only the five image views subscribe to this handler, so the sender is always one of
            // them.
            ImageView menuItem = (ImageView)sender;
            // Every icon is reset to white first, so only the clicked one ends up blue.
            SetViewPageToUncheckedIcons();
            if (menuItem == _devicesImage)
            {
                _devicesImage.SetImageResource(Resource.Drawable.devices_blue_icon);
                // These indices follow the adding order in SetUpViewPager: devices 0, components
                // 1, PQ events 2, log 3, map 4. The map button is checked third here but goes to
                // page 4. Setting CurrentItem also raises OnPageSelected, which sets the icons
                // again.
                _viewPager.CurrentItem = 0;
            }
            else if (menuItem == _componentsImage)
            {
                _componentsImage.SetImageResource(Resource.Drawable.components_blue_icon);
                _viewPager.CurrentItem = 1;
            }
            else if (menuItem == _mapImage)
            {
                _mapImage.SetImageResource(Resource.Drawable.world_128_blue);
                _viewPager.CurrentItem = 4;
            }
            else if (menuItem == _pqEventsImage)
            {
                _pqEventsImage.SetImageResource(Resource.Drawable.events_blue_icon);
                _viewPager.CurrentItem = 2;
            }
            else if (menuItem == _logsImage)
            {
                _logsImage.SetImageResource(Resource.Drawable.log4_blue);
                _viewPager.CurrentItem = 3;
            }
        }

        private void SetViewPageToUncheckedIcons()
        {
            _devicesImage.SetImageResource(Resource.Drawable.devices_white_icon);
            _componentsImage.SetImageResource(Resource.Drawable.components_white_icon);
            _mapImage.SetImageResource(Resource.Drawable.world_128_white);
            _pqEventsImage.SetImageResource(Resource.Drawable.pqEvents_white_icon);
            _logsImage.SetImageResource(Resource.Drawable.log4_white);
        }

        /// <summary>
        /// Set User Visibility Hint To false
        /// </summary>
        private void SetFragmentUserVisibleHint()
        {
            // Indexes 0 through 4 directly, so it expects at least five pages in the adapter and
            // throws on a shorter list.
            _adapter.Fragments[0].UserVisibleHint = false;
            _adapter.Fragments[1].UserVisibleHint = false;
            _adapter.Fragments[2].UserVisibleHint = false;
            _adapter.Fragments[3].UserVisibleHint = false;
            _adapter.Fragments[4].UserVisibleHint = false;
        }

        private void SetupTabIcons()
        {

        }
        private void SetUpViewPager(ViewPager2 viewPager)
        {
            // The adapter is built from this fragment, so its pages live in the child manager.
            _adapter = new ViewPageAdapter(this);
            // The order of the AddFragment calls sets each page's position, and the click handler
            // and OnPageSelected rely on those numbers.
            SearchDevicesFragment searchDevicesFragment = new SearchDevicesFragment();
            _adapter.AddFragment(searchDevicesFragment, "Devices");
            _components = new ComponentsFragment();
            _adapter.AddFragment(_components, "Components");
            _eventsFragment = new PQEventsCollectionFragment();
            _adapter.AddFragment(_eventsFragment, "PQ Events");
            ServiceSystemEventsFragment systemEventsFragment = new ServiceSystemEventsFragment();
            _adapter.AddFragment(systemEventsFragment, "Log");
            MyMapFragment mapFragment = new MyMapFragment();
            _adapter.AddFragment(mapFragment, "map");

            // Assigning the adapter lets the pager ask for ItemCount and CreateFragment.
            viewPager.Adapter = _adapter;
        }

        /// <summary>
        /// Page-change callback that mirrors the selected position onto the bottom icons, reaching
        /// into the owning fragment's private image fields.
        /// </summary>
        public class MyOnPageChangeCallback : ViewPager2.OnPageChangeCallback
        {
            private CompsAndEventsViewPagerFragment _compsAndEventsViewPagerFragment;

            public MyOnPageChangeCallback(CompsAndEventsViewPagerFragment compsAndEventsViewPagerFragment)
            {
                _compsAndEventsViewPagerFragment = compsAndEventsViewPagerFragment;
            }
            public override void OnPageSelected(int position)
            {
                // Resetting all icons first leaves exactly one highlighted for positions 0 to 4.
                // Any other position leaves them all white.
                _compsAndEventsViewPagerFragment.SetViewPageToUncheckedIcons();
                switch (position)
                {
                    case 0:
                        _compsAndEventsViewPagerFragment._devicesImage.SetImageResource(Resource.Drawable.devices_blue_icon);
                        break;
                    case 1:
                        _compsAndEventsViewPagerFragment._componentsImage.SetImageResource(Resource.Drawable.components_blue_icon);
                        break;
                    case 2:
                        _compsAndEventsViewPagerFragment._pqEventsImage.SetImageResource(Resource.Drawable.pqEvents_blue_icon);
                        break;
                    case 3:
                        _compsAndEventsViewPagerFragment._logsImage.SetImageResource(Resource.Drawable.log4_blue);
                        break;
                    case 4:
                        _compsAndEventsViewPagerFragment._mapImage.SetImageResource(Resource.Drawable.world_128_blue);
                        break;

                }
            }
        }

        /// <summary>
        /// A FragmentStateAdapter that returns ready-made page instances instead of building new
        /// ones on request. Fragments and FragmentNames line up index for index only while the
        /// two-argument AddFragment is used.
        /// </summary>
        public class ViewPageAdapter : FragmentStateAdapter
        {
            public List<PageFragment> Fragments { get; set; }

            public List<string> FragmentNames { get; set; }

            public ViewPageAdapter(FragmentActivity sfm) : base(sfm)
            {
                Fragments = new List<PageFragment>();
                FragmentNames = new List<string>();
            }

            internal ViewPageAdapter(Fragment fragment) : base(fragment)
            {
                Fragments = new List<PageFragment>();
                FragmentNames = new List<string>();
            }
            public void AddFragment(PageFragment fragment, string name)
            {
                Fragments.Add(fragment);
                // Gives the page its title as well, so the page and the names list carry the same
                // string.
                fragment.Title = name;
                FragmentNames.Add(name);
            }

            /// <summary>
            /// Adds no name, so after this overload FragmentNames is shorter than Fragments and
            /// their indices no longer match.
            /// </summary>
            public void AddFragment(PageFragment fragment)
            {
                Fragments.Add(fragment);
            }

            public override int ItemCount
            {
                get
                {
                    // The page count is the length of Fragments, so each added page becomes one
                    // pager position.
                    return Fragments.Count;
                }
            }

            public Fragment GetItem(int position)
            {
                return Fragments[position];
            }

            public override Fragment CreateFragment(int position)
            {
                // Returns the stored instance for the position, so asking twice for the same
                // position gives the same object.
                return Fragments[position];
            }
        }
    }
}
