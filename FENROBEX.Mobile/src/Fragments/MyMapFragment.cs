/*
 * Shows a Google map with one marker per component whose position is known, keeps the markers
 * current in a background loop, and slides a details panel up when a marker's info window is
 * clicked. OnCreateView requests the map asynchronously. OnMapReady signals an auto-reset event,
 * and the refresh loop waits on it before it touches the map. OnStart runs
 * RefreshMarkersPeriodically on a worker task: each pass copies the component list under a read
 * lock, fetches each position, updates four dictionaries, and posts marker creation and camera
 * moves to the UI thread. It then waits up to four minutes on a manual reset event that OnStop
 * sets to end the loop. OnTouch drags the panel container vertically, and animations move it on
 * marker and info-window events.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.App;
using Android.Graphics;
using System.Threading.Tasks;
using System.Threading;
using Google.Android.Material.AppBar;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.Snackbar;
using static Android.Gms.Maps.GoogleMap;
using Android.Views.Animations;
using FENROBEX.Mobile.Core;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace FENROBEX.Mobile.Fragments
{
    public class MyMapFragment : PageFragment, IOnMapReadyCallback, GoogleMap.IInfoWindowAdapter
                                                                  , IOnInfoWindowClickListener, IOnMarkerClickListener
                                                                  , IOnInfoWindowCloseListener, View.IOnTouchListener
    {
        /// <summary>
        /// Time between refresh passes. The wait ends early when OnStop sets the reset event.
        /// </summary>
        private readonly TimeSpan PRMS_REFRESH_MAP_MARKERS = TimeSpan.FromMinutes(4);
        /// <summary>
        /// Y coordinate of the last Down event, used as the reference point for drag deltas in
        /// OnTouch.
        /// </summary>
        private float mLastPos;
        private GoogleMap mMap;

        private FrameLayout _fragmentContainer;

        private SupportMapFragment _mapFragment;

        private int _screenHeightInPixel;

        private int _bottomMargin;

        /// <summary>
        /// 50 dp in pixels: the height of panel left showing after an info-window click.
        /// </summary>
        private int _buttomClickPopUpHeight;

        private int _fragmentContainerHeight;

        private CompMapLocationRealTimeDataFragment _compRealTimeDataFragment;

        /// <summary>
        /// Keeps the refresh loop running. OnStart sets it and OnStop clears it.
        /// </summary>
        private bool _isNeedRefreshMap;

        /// <summary>
        /// True while a loop is running, so OnStart does not start a second one. It is only set
        /// once the loop reaches its first component.
        /// </summary>
        private bool _isInRefeshProcess;

        /// <summary>
        /// Last known [latitude, longitude] for each component.
        /// </summary>
        private Dictionary<SolsaVel, List<double>> _compToGeographicPositionMap;
        /// <summary>
        /// True means the component has a position but no marker yet. The UI pass creates the
        /// marker and clears the flag.
        /// </summary>
        private Dictionary<SolsaVel, bool> _compToGeographicPositionChangeMap;
        /// <summary>
        /// Maps a marker id to its component, so a clicked info window can be traced back to the
        /// component.
        /// </summary>
        private Dictionary<string, SolsaVel> _markerIdToCompMap;

        private Dictionary<SolsaVel, Marker> _compToMarkerMap;

        /// <summary>
        /// Auto-reset event set by OnMapReady and again at the end of each UI pass. The loop's
        /// WaitOne consumes it, so a pass waits for both the map and the previous UI pass.
        /// </summary>
        private EventWaitHandle _waitHandleToFinishLoadMap;

        private CoordinatorLayout _coordinator;

        /// <summary>
        /// Where the camera is centered. It is saved across recreation, updated on marker click and
        /// used to decide camera moves.
        /// </summary>
        private LatLng _cameraPos;

        /// <summary>
        /// Reset in OnStart and set in OnStop, so the loop's timed wait returns at once after the
        /// fragment stops.
        /// </summary>
        private ManualResetEventSlim _mapManualResetEvent;

        /// <summary>
        /// Storing the flag, updating the toolbar and dismissing this fragment's own snackbar when
        /// hidden are done here instead of in the base class's list-based handling.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => _userVisibleHint;
            set
            {
                _userVisibleHint = value;
                UpdateToolbarBehaviour();

                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }

        private bool _userVisibleHint;

        private Snackbar _snackbar;

        /// <summary>
        /// The two heights are stored as arguments and read back in OnCreate, so they survive
        /// recreation of the fragment.
        /// </summary>
        public static MyMapFragment NewInstance(int screenHeightInPixel, int fragmentContainerHeight)
        {
            MyMapFragment fragment = new MyMapFragment();

            Bundle args = new Bundle();
            args.PutInt("screenHeight", screenHeightInPixel);
            args.PutInt("mapDataHeight", fragmentContainerHeight);

            fragment.Arguments = args;

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)
            {
                // Restores the camera position saved in OnSaveInstanceState, so the first refresh
                // pass can move the camera back to it.
                _cameraPos = (LatLng)savedInstanceState.GetParcelable("latLng");
            }

            _buttomClickPopUpHeight = FENROBEXApplication.DpToPx(50, true);

            _isNeedRefreshMap = true;
            if (Arguments != null)
            {
                _screenHeightInPixel = Arguments.GetInt("screenHeight");
                _fragmentContainerHeight = Arguments.GetInt("mapDataHeight");
            }


            _markerIdToCompMap = new Dictionary<string, SolsaVel>();
            _compToMarkerMap = new Dictionary<SolsaVel, Marker>();
            _compToGeographicPositionMap = new Dictionary<SolsaVel, List<double>>();
            _compToGeographicPositionChangeMap = new Dictionary<SolsaVel, bool>();
            // Starts unsignaled, so the loop blocks until OnMapReady supplies the map.
            _waitHandleToFinishLoadMap = new AutoResetEvent(false);
            _mapManualResetEvent = new ManualResetEventSlim(false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container
                                         , Bundle savedInstanceState)
        {

            View view = inflater.Inflate(Resource.Layout.fragment_map, container, false);

            _fragmentContainer = view.FindViewById<FrameLayout>(Resource.Id.mapDataFrag_container);

            // Normal map type, no zoom buttons, compass shown.
            GoogleMapOptions googleMapOptions = new GoogleMapOptions().InvokeMapType(GoogleMap.MapTypeNormal)
                                        .InvokeZoomControlsEnabled(false)
                                        .InvokeCompassEnabled(true);
            _mapFragment = SupportMapFragment.NewInstance(googleMapOptions);
            _mapFragment.GetMapAsync(this);

            // The map lives in the child fragment manager, replacing the placeholder view with id
            // map in this fragment's layout.
            ChildFragmentManager.BeginTransaction()
            .Replace(Resource.Id.map, _mapFragment)
            .Commit();

            // The touch listener lets the user drag the data panel up and down.
            _fragmentContainer.SetOnTouchListener(this);

            return view;
        }

        /// <summary>
        /// Switching the actionbar and the toolbar behaviors by the fragment's visibility
        /// </summary>
        public void UpdateToolbarBehaviour()
        {
            // Activity is only available while the fragment is added, so the toolbar update is
            // skipped otherwise.
            if (IsAdded)
            {
                FENROBEXApplication.Instance.TurnOffToolbarScrollingAndExpandActionBarLayout(_userVisibleHint
                                                , ((Activity)Activity).FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar)
                                                , ((Activity)Activity).FindViewById<AppBarLayout>(Resource.Id.appbar));
            }

        }

        public override void OnStart()
        {
            base.OnStart();

            UpdateToolbarBehaviour();

            _isNeedRefreshMap = true;
            // Reset before the loop starts, so its wait runs the full interval instead of
            // returning at once from an earlier OnStop.
            _mapManualResetEvent.Reset();
            // If an earlier loop is still running, it sees the flag true again and carries on, so
            // no second loop is started.
            if (!_isInRefeshProcess)
            {
                Task.Run(() => RefreshMarkersPeriodically());
            }
        }

        private void GetScreenAndActionBarHeight()
        {
            Point screenRect = new Point();

            Android.Views.IWindowManager wm = Activity.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            Android.Views.Display display = wm.DefaultDisplay;

            display.GetSize(screenRect);

            // 90 pixels is the fallback when the theme does not resolve the action bar size.
            int actionBarHeight = 90;
            Android.Util.TypedValue tv = new Android.Util.TypedValue();
            if (Activity.Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true))
            {
                actionBarHeight = Android.Util.TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics);

            }

            _screenHeightInPixel = screenRect.Y;

            // Example: a 1920-pixel screen with a 168-pixel action bar gives 1920 - (336 + 80) =
            // 1504.
            _fragmentContainerHeight = _screenHeightInPixel - ((2 * actionBarHeight) + 80);
        }

        public override void OnStop()
        {
            base.OnStop();
            // Clearing the flag and setting the event makes the loop leave its wait and exit on
            // its next check.
            _isNeedRefreshMap = false;
            _mapManualResetEvent.Set();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutParcelable("latLng", _cameraPos);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            mMap = googleMap;
            mMap.SetInfoWindowAdapter(this);
            mMap.SetOnInfoWindowClickListener(this);
            mMap.SetOnMarkerClickListener(this);
            // Releases the loop's first WaitOne now that mMap can be used.
            _waitHandleToFinishLoadMap.Set();
        }

        //Here we are accessing data in the main repository to create map markers.
        private async Task RefreshMarkersPeriodically()
        {
            // Only the first pass after start moves the camera to a saved position. Later passes
            // leave the user's view alone.
            bool isFirstTimeInsertMarkersSinceMapIsShown = true;
            while (_isNeedRefreshMap)
            {

                //holding the lock for a very small period of time
                List<SolsaVel> comps = null;
                FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                try
                {
                    // Copies the list so the read lock is held only for the copy and not during
                    // the slow position fetches.
                    comps = new List<SolsaVel>(FENROBEXApplication.Instance.Components);
                }
                finally
                {
                    FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                }

                // After the loop this holds only the last processed component's status. An empty
                // list leaves it OK, so no snackbar is shown.
                PQZStatus buildCompsPositionMapStatus = PQZStatus.OK;
                foreach (SolsaVel comp in comps)
                {
                    _isInRefeshProcess = true;
                    // The position lookup runs on another task, and the loop resumes after the
                    // await.
                    Tuple<List<double>, PQZStatus> loadCompRealTimeDataTuple = await Task.Run(() =>
                                                                    FENROBEXApplication.Instance.GetCompGeographicPosition(comp.ID));
                    buildCompsPositionMapStatus = loadCompRealTimeDataTuple.Item2;

                    if (buildCompsPositionMapStatus == PQZStatus.OK)
                    {
                        List<double> compPositionFromRepository = loadCompRealTimeDataTuple.Item1;
                        // A NaN coordinate skips the component for this pass, and any existing
                        // marker stays where it was.
                        if (!(Double.IsNaN(compPositionFromRepository[0]) || Double.IsNaN(compPositionFromRepository[1])))
                        {

                            if (_compToGeographicPositionMap.TryGetValue(comp, out List<double> compPosition))
                            {
                                //Comp position was changed -> have to update comp's postion at map
                                if (!(compPositionFromRepository[0] == compPosition[0]
                                        && compPositionFromRepository[1] == compPosition[1]))
                                {
                                    // The marker already exists, so the flag stays false and the
                                    // marker is moved directly on the UI thread.
                                    _compToGeographicPositionChangeMap[comp] = false;
                                    _compToGeographicPositionMap[comp] = compPositionFromRepository;

                                    Marker movedMarker = _compToMarkerMap[comp];

                                    double oldLatitude = compPosition[0];
                                    double oldLongitude = compPosition[1];

                                    LatLng pos = new LatLng(compPositionFromRepository[0], compPositionFromRepository[1]);
                                    ((Activity)Activity).RunOnUiThread(() =>
                                    {
                                        movedMarker.Position = pos;
                                        // The camera follows a moved marker only if it was
                                        // centered exactly on the old position. Example: camera at
                                        // (10, 20) and a component moving from (10, 20) to (11,
                                        // 21) moves the camera to (11, 21) at zoom 3.
                                        if (_cameraPos != null
                                            && mMap != null
                                            && _cameraPos.Latitude == oldLatitude
                                            && _cameraPos.Longitude == oldLongitude)
                                        {
                                            CameraUpdate cu = CameraUpdateFactory.NewLatLngZoom(pos, 3);
                                            mMap.MoveCamera(cu);
                                        }
                                    });
                                }
                                else
                                {
                                    _compToGeographicPositionChangeMap[comp] = false;
                                }
                            }
                            else //New Comp added -> need to update map
                            {
                                // The flag makes the next UI pass create a marker for this
                                // component.
                                _compToGeographicPositionChangeMap[comp] = true;
                                _compToGeographicPositionMap[comp] = compPositionFromRepository;
                            }
                        }
                    }
                    else if (buildCompsPositionMapStatus == PQZStatus.Failure_DeviceIsNotAssociatedWithAccount)
                    {
                        // Only components that already have a marker are dropped. One with a
                        // stored position but no marker yet stays in the maps.
                        if (_compToMarkerMap.TryGetValue(comp, out Marker compMarker))
                        {
                            _compToMarkerMap.Remove(comp);
                            _compToGeographicPositionMap.Remove(comp);
                            _compToGeographicPositionChangeMap.Remove(comp);
                            _markerIdToCompMap.Remove(compMarker.Id);

                            ((Activity)Activity).RunOnUiThread(() =>
                            {
                                if (_cameraPos != null
                                    && _cameraPos.Latitude == compMarker.Position.Latitude
                                    && _cameraPos.Longitude == compMarker.Position.Longitude)
                                {
                                    // If the camera was centered on this marker, OnMarkerClick
                                    // first slides the data panel down and stops its refresh.
                                    OnMarkerClick(compMarker);
                                }

                                compMarker.Remove();
                            });
                        }
                    }
                }

                // A snackbar reports the failing status only when the page is visible, as the flag
                // passed in indicates.
                if (buildCompsPositionMapStatus != PQZStatus.OK)
                {
                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, Activity,
                                                     _coordinator, buildCompsPositionMapStatus, -1,
                                                     ConnectionEnum.ServiceConnected);
                }
                //process to create map pins -> does not should be done for every itteration
                _waitHandleToFinishLoadMap.WaitOne();
                ((Activity)Activity).RunOnUiThread(() =>
                {
                    LatLng latLng = null;
                    foreach (KeyValuePair<SolsaVel, List<double>> compPositionEntry in _compToGeographicPositionMap)
                    {
                        SolsaVel comp = compPositionEntry.Key;
                        List<double> loc = compPositionEntry.Value;

                        // Only components flagged as new get a marker, so each component gets one
                        // marker.
                        if (_compToGeographicPositionChangeMap[comp] && loc != null)
                        {
                            latLng = new LatLng(loc[0], loc[1]);

                            int resourceId = MainActivity.GetCompMapImageResourceID(comp);

                            MarkerOptions markerOp = new MarkerOptions();
                            markerOp.SetPosition(latLng);
                            markerOp.SetTitle(comp.VirtualName);
                            BitmapDescriptor icon = BitmapDescriptorFactory.FromResource(resourceId);
                            markerOp.SetIcon(icon);
                            Marker myMarker = mMap.AddMarker(markerOp);

                            _compToMarkerMap.Add(comp, myMarker);
                            _markerIdToCompMap.Add(myMarker.Id, comp);
                            _compToGeographicPositionChangeMap[comp] = false;
                        }
                    }


                    if (_cameraPos != null)
                    {
                        if (isFirstTimeInsertMarkersSinceMapIsShown)
                        {
                            CameraUpdate cu = CameraUpdateFactory.NewLatLngZoom(_cameraPos, 3);
                            mMap.MoveCamera(cu);
                        }
                    }
                    else if (latLng != null)
                    {
                        CameraUpdate cu = CameraUpdateFactory.NewLatLngZoom(latLng, 3);
                        _cameraPos = latLng;
                        mMap.MoveCamera(cu);
                    }
                    else
                    {
                        LatLng sydney = new LatLng(-34, 151);
                        CameraUpdate cu = CameraUpdateFactory.NewLatLngZoom(sydney, 3);
                        mMap.MoveCamera(cu);
                    }

                    isFirstTimeInsertMarkersSinceMapIsShown = false;

                    // Lets the next pass's WaitOne proceed once this UI work is done.
                    _waitHandleToFinishLoadMap.Set();
                });
                // Sleeps up to four minutes, or returns at once once OnStop sets the event.
                _mapManualResetEvent.Wait(PRMS_REFRESH_MAP_MARKERS);
            }

            // Cleared on exit so a later OnStart can start a new loop.
            _isInRefeshProcess = false;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Down stores the Y coordinate. Move shifts the view by the change from it and clamps
            // the result. Other actions go to the view's own handler.
            var action = e.Action;
            switch (action)
            {
                case MotionEventActions.Down:
                    mLastPos = e.GetY();
                    return true;

                case MotionEventActions.Move:
                    //Drag the view from top to bottom
                    float currentY = e.GetY();

                    // Example: last Y 300 and current Y 340 give a diff of -40, so TranslationY
                    // grows by 40 and the panel moves down.
                    float diff = mLastPos - currentY;

                    float newPosition = v.TranslationY;
                    newPosition -= diff;

                    // If the screen is taller than the panel, the panel cannot go above its
                    // resting top (0). Otherwise it can move up until its bottom meets the screen
                    // bottom.
                    if (_screenHeightInPixel > _fragmentContainer.Height)
                    {
                        if (newPosition < 0)
                        {
                            newPosition = 0;
                        }
                    }
                    else
                    {
                        int maxHeight = _fragmentContainer.Height - _screenHeightInPixel;

                        if (newPosition < maxHeight)
                        {
                            newPosition = maxHeight;
                        }
                    }


                    v.TranslationY = newPosition;

                    return true;
                default:
                    return v.OnTouchEvent(e);
            }
        }

        //GoogleMap.IInfoWindowAdapter
        public View GetInfoContents(Marker marker)
        {
            // Returning null from both adapter methods makes the map draw its default info window
            // with the marker title.
            return null;
        }

        //GoogleMap.IInfoWindowAdapter
        public View GetInfoWindow(Marker marker)
        {
            return null;
        }

        //GoogleMap.IOnInfoWindowClickListener
        public async void OnInfoWindowClick(Marker marker)
        {
            // The dialog is indeterminate and cannot be cancelled. It is dismissed after the load
            // in every case, including an unknown marker.
            ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...",
                                           "Load Comp Real Time Data",
                                           true, false);

            if (_markerIdToCompMap.TryGetValue(marker.Id, out SolsaVel comp))
            {

                PQZStatus loadRealTimeStatus = await Task.Run(() => FENROBEXApplication.Instance.LoadRealTimePrmsAndData(comp.ID));
                if (loadRealTimeStatus == PQZStatus.OK)
                {
                    _compRealTimeDataFragment = CompMapLocationRealTimeDataFragment.NewInstance(comp.ID.ToString(), _fragmentContainerHeight);

                    FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
                    ft.Replace(_fragmentContainer.Id, _compRealTimeDataFragment);
                    ft.Commit();

                    // Example: panel height 1000 and TranslationY 500 give 500 pixels showing and
                    // a translation of 50 - 500 = -450, so the panel moves down 450 to
                    // TranslationY 950 and 50 pixels stay visible.
                    int stayHeightOnScreen = Math.Abs(_fragmentContainer.Height - (int)_fragmentContainer.TranslationY);
                    int translateHeightPixel = _buttomClickPopUpHeight - stayHeightOnScreen;

                    OvershootInterpolator interpolator = new OvershootInterpolator(5f);
                    _fragmentContainer.Animate().SetInterpolator(interpolator).TranslationYBy(-translateHeightPixel).SetDuration(500);
                }
                else
                {
                    _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, Activity,
                                                     _coordinator, loadRealTimeStatus, -1,
                                                     ConnectionEnum.ServiceConnected);
                }
            }

            progressDialog.Dismiss();
        }

        //GoogleMap.IOnMarkerClickListener
        public bool OnMarkerClick(Marker marker)
        {
            // A panel that is not fully lowered has its data refresh stopped and slides back down
            // by its own height.
            if (_fragmentContainer.TranslationY != _fragmentContainer.Height)
            {
                //Stop RealTimeDataRefreshment

                _compRealTimeDataFragment?.StopCompRealDataRefresh();
                OvershootInterpolator interpolator = new OvershootInterpolator(5f);
                _fragmentContainer.Animate().SetInterpolator(interpolator).TranslationY(_fragmentContainer.Height).SetDuration(100);
            }

            _cameraPos = marker.Position;

            // Returning false lets the map run its default marker behaviour, which moves the
            // camera and shows the info window.
            return false;
        }

        //GoogleMap.IOnInfoWindowCloseListener
        public void OnInfoWindowClose(Marker marker)
        {
            OvershootInterpolator interpolator = new OvershootInterpolator(5f);
            // Hides the data panel by moving it down by its own height.
            _fragmentContainer.Animate().SetInterpolator(interpolator).TranslationY(_fragmentContainer.Height).SetDuration(100);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }
    }
}
