/*
 * Shows two device lists on one screen: devices found by the application's search, and devices the
 * user added, which are loaded from the data source on a background task. Tapping an entry
 * connects to that device and opens its configuration screen, or the connection screen when no
 * password is stored. OnStart requests a collection update and, while the fragment stays started,
 * a loop repeats it every 24 seconds. The application's DevicesUpdate event hands over pending
 * removals, updates and additions, which Instance_UpdateDevices applies to the search list on the
 * UI thread. The nested adapter binds DeviceInfo rows and offers an Edit/Delete popup for
 * user-added devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Helpers;
using static AndroidX.AppCompat.Widget.PopupMenu;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    /// <summary>
    /// The fragment is also the pull-to-refresh listener: SetOnRefreshListener(this) in
    /// OnCreateView sends swipe gestures to OnRefresh.
    /// </summary>
    public class SearchDevicesFragment : PageFragment, SwipeRefreshLayout.IOnRefreshListener
    {
        #region Constants

        /// <summary>
        /// Item ids for the Edit/Delete popup built in GetMenu; its click handler compares the
        /// chosen item id with these two values to pick the action.
        /// </summary>
        private const int NEW_DEVICE_EDIT                                    = 0;
        private const int NEW_DEVICE_DELETE                                  = 1;

        #endregion

        #region Variables

        /// <summary>
        /// True while RefreshDevicesScreenPeriodically is running; OnStart checks it so a second
        /// loop is not started, and the loop clears it when it exits.
        /// </summary>
        private bool _isInRefreshScreen                                      = false;
        /// <summary>
        /// Loop condition for the periodic refresh: OnStart sets it and OnStop clears it, so the
        /// loop ends at its next check, which can be up to one refresh cycle after the stop.
        /// </summary>
        private bool _isNeedRefreshScreen                                    = false;
        /// <summary>
        /// True from OnCreateView until the end of the first OnStart; while it is set, OnStart
        /// skips reloading the added-devices adapter, which is created only after the background
        /// database load finishes.
        /// </summary>
        private bool _isJustCreated                                          = false;
        private RecyclerView _addRecyclerView                                = null;
        private RecyclerView _recyclerView                                   = null;
        /// <summary>
        /// Wait between two background updates in RefreshDevicesScreenPeriodically.
        /// </summary>
        private readonly TimeSpan DATA_REFRESH_TIME_CYCLE                    = TimeSpan.FromSeconds(24);
        private View _view                                                   = null;
        private DevicesRecyclerViewAdapter _devicesRecyclerViewAdapter       = null;
        private SwipeRefreshLayout _swipeRefreshLayout                       = null;
        /// <summary>
        /// Lists handed to the two adapters; the adapter constructor casts rather than copies, so
        /// each adapter works on this same list object until its Devices property is replaced.
        /// </summary>
        private List<DeviceInfo> _addedDeviceInfoList                        = null;
        private List<DeviceInfo> _searchedDeviceInfoList                     = null;
        /// <summary>
        /// Backing value for UserVisibleHint; also passed to the snackbar and toolbar helpers so
        /// they act only when the page is shown.
        /// </summary>
        private bool _userVisibleHint                                        = false;
        private FloatingActionButton _deviceAddFAB                           = null;
        /// <summary>
        /// Host activity, captured in OnAttach.
        /// </summary>
        private AndroidX.Fragment.App.FragmentActivity _myContext            = null;
        private DevicesRecyclerViewAdapter _userDevicesRecyclerViewAdapter   = null;
        private View _rootView                                               = null;
        private TextView _noDevicesTxt                                       = null;
        /// <summary>
        /// Last snackbar shown after a failed connection; kept so it can be dismissed when the page
        /// is hidden.
        /// </summary>
        private Snackbar _snackbar                                           = null;
        /// <summary>
        /// Layout managers whose vertical scrolling can be switched off; both are created with
        /// scrolling enabled.
        /// </summary>
        private CustomLinearLayoutManager _customSearchDeviceLinearLayoutManager = null;
        private CustomLinearLayoutManager _customAddedDeviceLinearLayoutManager = null;
        private ScrollView _scrollView                                       = null;

        /// <summary>
        /// The page's visibility is kept locally instead of in the base class, and changes to it
        /// also update the toolbar and the snackbar.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => _userVisibleHint;
            set
            {
                _userVisibleHint             = value;

                // _scrollView is assigned only in OnCreateView, so the toolbar and app bar are
                // looked up only after the view exists and while the fragment is attached.
                if (_scrollView != null && IsAdded)
                {
                    FENROBEXApplication.Instance.TurnOffToolbarScrollingAndExpandActionBarLayout(_userVisibleHint,
                                                                                            this.Activity.FindViewById<Toolbar>(Resource.Id.toolbar),
                                                                                            this.Activity.FindViewById<AppBarLayout>(Resource.Id.app_bar));
                }
                // Hiding the page removes a pending connection-error snackbar so it does not show
                // over another page.
                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }

        #endregion

        #region Overrides

        public override void OnAttach(Context context)
        {
            // Casts the host context; a host that is not a FragmentActivity throws
            // InvalidCastException here, before base.OnAttach runs.
            _myContext               = (AndroidX.Fragment.App.FragmentActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Marks the view as new so the next OnStart leaves _userDevicesRecyclerViewAdapter
            // alone; that adapter may still be null until the load below completes.
            _isJustCreated           = true;
            _view                    = inflater.Inflate(Resource.Layout.fragment_list, container, false);
            _rootView                = _view.FindViewById<LinearLayout>(Resource.Id.linearLayout);
            _noDevicesTxt            = _view.FindViewById<TextView>(Resource.Id.noUsedDevicesText);
            _recyclerView            = _view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _addRecyclerView         = _view.FindViewById<RecyclerView>(Resource.Id.addRecyclerView);
            _scrollView              = _view.FindViewById<ScrollView>(Resource.Id.scrollView);
            _swipeRefreshLayout      = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayouts);
            _swipeRefreshLayout.SetOnRefreshListener(this);
            // Builds the search list at once from the application's in-memory SearchedDeviceList;
            // the added list waits for the database.
            SetUPSearchDeviceRecyclerView();

            // The button belongs to the activity layout, not to this fragment's view; it stays
            // disabled until the added devices are loaded and the click handler is attached.
            _deviceAddFAB            = Activity.FindViewById<FloatingActionButton>(Resource.Id.deviceAddFAB);
            _deviceAddFAB.Enabled    = false;
            _noDevicesTxt.Visibility = ViewStates.Gone;

            // Captured here, on the UI thread, so the continuation below runs on the UI thread and
            // may touch views.
            TaskScheduler uiContext  = TaskScheduler.FromCurrentSynchronizationContext();

            // The database read runs on a thread-pool thread to keep the UI responsive.
            Task<List<DeviceInfo>> t = Task.Run(() => { return FENROBEXApplication.Instance.DataSource.GetAllAddedDevices(); });

            // If the load task faulted, reading Result throws inside this continuation, and the
            // added list, the adapter and the button handler all stay unset.
            t.ContinueWith(prevTask =>
            {
                FENROBEXApplication.Instance.AddedDeviceList           = prevTask.Result;
                SetUPAddedDevicesRecyclerView();
                _deviceAddFAB.Enabled = true;
                // Removing before adding keeps a single handler when the view is created again on
                // the same activity.
                _deviceAddFAB.Click -= OnFABClick;
                _deviceAddFAB.Click += OnFABClick;
            }, uiContext);

            // Same remove-then-add pattern on the application event; OnDestroyView removes it
            // again.
            FENROBEXApplication.Instance.DevicesUpdate         -= Instance_UpdateDevices;
            FENROBEXApplication.Instance.DevicesUpdate         += Instance_UpdateDevices;

            return _view;
        }

        /// <summary>
        /// Get Layout parameters for deviceAdd floating action button
        /// </summary>
        /// <returns></returns>
        private LinearLayout.LayoutParams GetFABLayout()
        {
            // Default bottom margin of 66 dp, replaced by the theme's actionBarSize when the
            // attribute resolves, so the button sits above a bar of that height.
            int actionBarHeight                  = FENROBEXApplication.DpToPx(66, true);
            var outValue                         = new Android.Util.TypedValue();

            if (Activity.Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, outValue, true))
            {
                actionBarHeight                  = Android.Util.TypedValue.ComplexToDimensionPixelSize(outValue.Data, Resources.DisplayMetrics);
            }

            // dpSeven holds 16 dp in pixels and becomes the right margin; the layout places the
            // button at the bottom-right corner.
            int dpSeven                          = FENROBEXApplication.DpToPx(16, true);
            LinearLayout.LayoutParams lp         = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent)
            {
                Gravity                          = Android.Views.GravityFlags.Bottom|Android.Views.GravityFlags.Right
            };

            lp.SetMargins(0, 0, dpSeven, actionBarHeight);

            return lp;
        }

        /// <summary>
        /// async void, so the lifecycle caller does not wait for the awaits below; the remainder
        /// runs later on the UI thread.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();

            // Closes a popup menu left open by the previous visit.
            if (_userDevicesRecyclerViewAdapter != null && _userDevicesRecyclerViewAdapter.popUpMenu != null)
            {
                _userDevicesRecyclerViewAdapter.popUpMenu.Dismiss();
            }

            // Clears the selected device, so no device is current while the list is shown.
            FENROBEXApplication.Instance.CurDevice                = null;

            if (!_isJustCreated)
            {
                // On a return visit the adapter gets a fresh copy of the application's
                // AddedDeviceList, so changes made while the fragment was stopped are shown.
                _userDevicesRecyclerViewAdapter.Devices      = new List<DeviceInfo>(FENROBEXApplication.Instance.AddedDeviceList);
                _userDevicesRecyclerViewAdapter.NotifyDataSetChanged();
            }

            FENROBEXApplication.Instance.TurnOffToolbarScrollingAndExpandActionBarLayout(_userVisibleHint,
                                                                                    this.Activity.FindViewById<Toolbar>(Resource.Id.toolbar),
                                                                                    this.Activity.FindViewById<AppBarLayout>(Resource.Id.app_bar));

            // Set before the check below. If OnStop and OnStart come within one cycle, the old
            // loop is still in its delay with _isInRefreshScreen true; setting this flag again
            // lets that loop go on, and no new one starts.
            _isNeedRefreshScreen                             = true;

            if (!_isInRefreshScreen)
            {
                _isInRefreshScreen                           = true;
                _swipeRefreshLayout.Refreshing               = true;
                // The first refresh is awaited so its status can pick between the list and the
                // no-devices text before the loop begins.
                PQZStatus status                             = await FENROBEXApplication.Instance.UpdateDeviceCollection(false);
                ShowMessageIfDevicesNotFound(status);
                _swipeRefreshLayout.Refreshing               = false;
                // Not awaited: the loop runs alongside the fragment until _isNeedRefreshScreen is
                // cleared.
                RefreshDevicesScreenPeriodically();
            }
            else
            {
                // A loop is already running, so only a single update is made, which refreshes the
                // screen right away.
                _swipeRefreshLayout.Refreshing               = true;
                PQZStatus status                             = await FENROBEXApplication.Instance.UpdateDeviceCollection(false);
                ShowMessageIfDevicesNotFound(status);
                _swipeRefreshLayout.Refreshing               = false;
            }

            _isJustCreated                                   = false;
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
            // Makes the periodic loop exit after its current delay.
            this._isNeedRefreshScreen                        = false;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Without this, the application event would keep calling into a fragment whose views
            // are gone.
            FENROBEXApplication.Instance.DevicesUpdate         -= Instance_UpdateDevices;
        }

        #endregion

        #region Events

        private void OnFABClick(object sender, EventArgs e)
        {
            // Opens the connection screen in add mode with no current device, so the form starts
            // empty.
            FENROBEXApplication.Instance.CurDevice                = null;
            Intent intent                                    = new Intent(Activity, typeof(DeviceConnectionActivity));
            intent.PutExtra("isUserAddedDevice", true);
            StartActivity(intent);
        }

        private void Instance_UpdateDevices(object sender, EventArgs e)
        {
            // Set on the thread that raised the event, before the UI work is queued; the finally
            // block clears it and signals UpdateDevicesWaitHandle once the changes are applied,
            // even if they fail.
            FENROBEXApplication.Instance.IsRefreshingDevices      = true;

            Activity.RunOnUiThread(() =>
            {
                try
                {
                    int firstCount                           = _devicesRecyclerViewAdapter.Devices.Count;

                    if (0 < FENROBEXApplication.Instance.DevicesToUpdateMap.Count ||
                        0 < FENROBEXApplication.Instance.DevicesToRemoveSet.Count)
                    {
                        // Walks backwards so RemoveAt does not shift items not yet visited: with
                        // [A, B, C] and B removed at i = 1, A is still at index 0 for the next
                        // step.
                        for (int i = firstCount - 1; 0 <= i; i--)
                        {
                            var indexDevice                  = _devicesRecyclerViewAdapter.Devices[i];

                            // Membership in DevicesToRemoveSet depends on DeviceInfo equality; a
                            // removed row is skipped for the update check.
                            if (FENROBEXApplication.Instance.DevicesToRemoveSet.Contains(indexDevice))
                            {
                                _devicesRecyclerViewAdapter.Devices.RemoveAt(i);
                                _devicesRecyclerViewAdapter.NotifyItemRemoved(i);
                                continue;
                            }

                            // Updates are keyed by SerialNumber; Item1 replaces the row, and Item2
                            // says whether the row must be rebound to show it.
                            if (FENROBEXApplication.Instance.DevicesToUpdateMap.ContainsKey(indexDevice.SerialNumber))
                            {
                                Tuple<DeviceInfo, bool> updatedDevice = FENROBEXApplication.Instance.DevicesToUpdateMap[indexDevice.SerialNumber];
                                _devicesRecyclerViewAdapter.Devices[i] = updatedDevice.Item1;

                                if (updatedDevice.Item2)
                                {
                                    _devicesRecyclerViewAdapter.NotifyItemChanged(i);
                                }
                            }
                        }
                    }

                    if (0 < FENROBEXApplication.Instance.DevicesToAddList.Count)
                    {
                        // New devices go to the top in the order of DevicesToAddList, and only
                        // those positions are announced to the view.
                        _devicesRecyclerViewAdapter.Devices.InsertRange(0, FENROBEXApplication.Instance.DevicesToAddList);
                        _devicesRecyclerViewAdapter.NotifyItemRangeInserted(0, FENROBEXApplication.Instance.DevicesToAddList.Count);
                    }

                    // Safety net: if the incremental changes leave a different count than the
                    // application's list, for example 5 rows against 6 devices, the rows are
                    // replaced by a full copy and redrawn.
                    if (_devicesRecyclerViewAdapter.Devices.Count != FENROBEXApplication.Instance.SearchedDeviceList.Count)
                    {
                        _devicesRecyclerViewAdapter.Devices  = new List<DeviceInfo>(FENROBEXApplication.Instance.SearchedDeviceList);
                        _devicesRecyclerViewAdapter.NotifyDataSetChanged();
                    }

                    // Scrolls to the top so devices inserted at position 0 are visible.
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                }
                catch (Exception ex)
                {
                    // The same full reload recovers from a failure in the incremental path, such
                    // as an index that no longer matches.
                    if (_devicesRecyclerViewAdapter.Devices.Count != FENROBEXApplication.Instance.SearchedDeviceList.Count)
                    {
                        _devicesRecyclerViewAdapter.Devices  = new List<DeviceInfo>(FENROBEXApplication.Instance.SearchedDeviceList);
                        _devicesRecyclerViewAdapter.NotifyDataSetChanged();
                    }
                }
                finally
                {
                    FENROBEXApplication.Instance.IsRefreshingDevices = false;
                    FENROBEXApplication.Instance.UpdateDevicesWaitHandle.Set();
                }
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// Creates the search-list adapter on a copy of SearchedDeviceList and wires item taps to
        /// the connection flow.
        /// </summary>
        private void SetUPSearchDeviceRecyclerView()
        {
            try
            {
                _searchedDeviceInfoList = new List<DeviceInfo>(FENROBEXApplication.Instance.SearchedDeviceList);

                _customSearchDeviceLinearLayoutManager = new CustomLinearLayoutManager(_recyclerView.Context)
                {
                    IsScrollEnabled  = true
                };

                _recyclerView.SetLayoutManager(_customSearchDeviceLinearLayoutManager);

                _devicesRecyclerViewAdapter              = new DevicesRecyclerViewAdapter(this.Activity, _searchedDeviceInfoList);
                _recyclerView.SetAdapter(_devicesRecyclerViewAdapter);

                // A tap shows a progress dialog that cannot be cancelled, looks up the saved
                // connection for the device's serial number, and then either asks for credentials
                // or connects.
                _recyclerView.SetItemClickListener(async (rv, position, view) =>
                {
                    Context context                      = view.Context;

                    ProgressDialog dialog                = null;

                    try
                    {
                        // The dialog cannot be cancelled by the user. It is dismissed at the end of
                        // the try block, or in the catch block when an error is thrown.
                        dialog                           = Android.App.ProgressDialog.Show(this.Activity, "Please wait...", "Connecting to device", true, false);

                        // The device is read from the adapter's current list, which
                        // Instance_UpdateDevices may have changed since the row was drawn.
                        DeviceInfo deviceInfo            = _devicesRecyclerViewAdapter.Devices[position];
                        FENROBEXApplication.Instance.CurDevice = deviceInfo;

                        long id                          = 0;
                        string userName                  = null;
                        string password                  = null;
                        string userNameAdmin             = null;
                        string passwordAdmin             = null;

                        // Tuple order is id, user name, password, admin user name, admin password;
                        // a null result leaves all of them empty, which leads to the credentials
                        // branch.
                        Tuple<long, string, string, string, string> t = await Task.Run(() => { return FENROBEXApplication.Instance.DataSource.GetDeviceConnection(deviceInfo.SerialNumber); });
                        if (t != null)
                        {
                            id                           = t.Item1;
                            userName                     = t.Item2;
                            password                     = t.Item3;
                            userNameAdmin                = t.Item4;
                            passwordAdmin                = t.Item5;
                        }

                        // Only the password is checked: a saved user name without a password still
                        // opens the connection screen in non-add, non-edit mode.
                        if (password == null)
                        {
                            //connect the user first
                            FENROBEXApplication.Instance.CurDevice = deviceInfo;
                            Intent i                     = new Intent(Activity, typeof(DeviceConnectionActivity));
                            i.PutExtra("isUserAddedDevice", false);
                            i.PutExtra("isUserEditDevice", false);
                            Activity.StartActivity(i);
                        }
                        else
                        {
                            // Copies the saved credentials into the shared DeviceInfo, which is
                            // also CurDevice, before connecting.
                            deviceInfo.ID                = id;
                            deviceInfo.UserName          = userName;
                            deviceInfo.Password          = password;
                            deviceInfo.AdminUserName     = userNameAdmin;
                            deviceInfo.AdminPassword     = passwordAdmin;

                            // Applies the default HTTPS setting to the device before the first
                            // connection attempt.
                            FENROBEXApplication.SetUseHttpsDefault(deviceInfo);

                            // On PQZStatus.OK the configuration screen opens; any other status
                            // goes to the snackbar helper with the DeviceNotConnected context.
                            PQZStatus status             = await DeviceConnectionGateway.TryConnectAndConfRefresh(deviceInfo, false, false, true);

                            if (status == PQZStatus.OK)
                            {
                                //success
                                Intent i                 = new Intent(Activity, typeof(DeviceConfDataActivity));
                                StartActivity(i);
                            }
                            else
                            {
                                // The returned snackbar is stored so a later hide of the page can
                                // dismiss it.
                                _snackbar                = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint,
                                                                                                        FENROBEXApplication.Instance.GeneralConnectionGateway,
                                                                                                        -1, Activity, _rootView, status,
                                                                                                        connectionEnum: ConnectionEnum.DeviceNotConnected);
                            }
                        }

                        // The dialog is dismissed here on both outcomes; the catch block dismisses
                        // it only when Show had succeeded.
                        dialog.Dismiss();
                    }
                    catch (Exception e)
                    {
                        dialog?.Dismiss();
                    }
                });
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds the added-devices list; these entries carry their own credentials, so a tap
        /// connects at once without a lookup.
        /// </summary>
        private void SetUPAddedDevicesRecyclerView()
        {
            try
            {
                _addedDeviceInfoList                     = new List<DeviceInfo>(FENROBEXApplication.Instance.AddedDeviceList);

                _customAddedDeviceLinearLayoutManager    = new CustomLinearLayoutManager(_addRecyclerView.Context)
                {
                    IsScrollEnabled                      = true
                };

                _addRecyclerView.SetLayoutManager(_customAddedDeviceLinearLayoutManager);

                _userDevicesRecyclerViewAdapter          = new DevicesRecyclerViewAdapter(this.Activity, _addedDeviceInfoList);
                _addRecyclerView.SetAdapter(_userDevicesRecyclerViewAdapter);

                _addRecyclerView.SetItemClickListener(async (rv, position, view) =>
                {
                    Context context                      = view.Context;

                    ProgressDialog dialog                = null;

                    try
                    {
                        dialog                           = Android.App.ProgressDialog.Show(this.Activity, "Please wait...", "Connecting to device", true, false);

                        DeviceInfo deviceInfo             = _userDevicesRecyclerViewAdapter.Devices[position];
                        FENROBEXApplication.Instance.CurDevice = deviceInfo;

                        FENROBEXApplication.SetUseHttpsDefault(deviceInfo);

                        PQZStatus status                 = await DeviceConnectionGateway.TryConnectAndConfRefresh(deviceInfo, false, false, true);

                        if (status == PQZStatus.OK)
                        {
                            //success
                            string serialNum             = null;
                            string unitDescription       = null;

                            // After a successful connection a device without a serial number asks
                            // the device for both its name and its serial; otherwise only the name
                            // is fetched.
                            if (string.IsNullOrEmpty(deviceInfo.SerialNumber))
                            {
                                Tuple<PQZStatus, string, string> t = await FENROBEXApplication.Instance.GeneralConnectionGateway.GetDeviceNameAndSerial();
                                status                   = t.Item1;
                                unitDescription          = t.Item2;
                                serialNum                = t.Item3;
                            }
                            else
                            {
                                Tuple<PQZStatus, string> t = await FENROBEXApplication.Instance.GeneralConnectionGateway.GetDeviceName();
                                status                   = t.Item1;
                                unitDescription          = t.Item2;
                            }

                            // When the name or serial fetch fails, status stays non-OK and nothing
                            // is saved, but the configuration screen below still opens because the
                            // first connection succeeded.
                            if (status == PQZStatus.OK)
                            {
                                // The first case stores both name and serial; the second saves
                                // only when the name reported by the device differs from the
                                // stored one.
                                if (string.IsNullOrEmpty(deviceInfo.SerialNumber))
                                {
                                    deviceInfo.UnitDescription = unitDescription;
                                    deviceInfo.SerialNumber = serialNum;
                                    FENROBEXApplication.Instance.DataSource.UpdateDeviceNameAndSerial(deviceInfo);
                                }
                                else if (deviceInfo.UnitDescription != unitDescription)
                                {
                                    deviceInfo.UnitDescription = unitDescription;
                                    FENROBEXApplication.Instance.DataSource.UpdateDeviceName(deviceInfo);
                                }
                            }

                            Intent i                     = new Intent(Activity, typeof(DeviceConfDataActivity));
                            StartActivity(i);
                        }
                        else
                        {
                            _snackbar                    = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint,
                                                                                                        FENROBEXApplication.Instance.GeneralConnectionGateway,
                                                                                                        -1, Activity, _rootView, status,
                                                                                                        connectionEnum: ConnectionEnum.DeviceNotConnected);
                        }

                        dialog.Dismiss();
                    }
                    catch (Exception e)
                    {
                        dialog?.Dismiss();
                    }
                });
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Updates the device collection every refresh cycle while the screen needs refreshing
        /// </summary>
        private async Task RefreshDevicesScreenPeriodically()
        {
            // Each pass waits first and then updates, so the first background update comes one
            // cycle after the one made in OnStart; hidden pages skip the update but keep looping.
            while (_isNeedRefreshScreen)
            {
                // ConfigureAwait(false) lets the rest of each pass run on a thread-pool thread
                // rather than the UI thread.
                await Task.Delay(DATA_REFRESH_TIME_CYCLE).ConfigureAwait(false);

                try
                {
                    if (UserVisibleHint)
                    {
                        // The returned status is not used, so the background loop does not switch
                        // between the list and the no-devices text.
                        await FENROBEXApplication.Instance.UpdateDeviceCollection(false);
                    }
                }
                catch (Exception e)
                {
                }
            }

            // Cleared once _isNeedRefreshScreen is false, so the next OnStart starts a new loop.
            _isInRefreshScreen                           = false;
        }


        /// <summary>
        /// Called by SwipeRefreshLayout on a pull; unlike OnStart and the periodic loop, it passes
        /// true to UpdateDeviceCollection.
        /// </summary>
        public async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing               = true;
            // Runs the update through Task.Run, then shows the outcome after the spinner is
            // stopped.
            PQZStatus status                             = await Task.Run(() => FENROBEXApplication.Instance.UpdateDeviceCollection(true));
            _swipeRefreshLayout.Refreshing               = false;
            ShowMessageIfDevicesNotFound(status);
        }

        /// <summary>
        /// Only PQZStatus.R2000ni_Timeout counts as "no devices"; every other status, errors
        /// included, shows the list and hides the message.
        /// </summary>
        private void ShowMessageIfDevicesNotFound(PQZStatus status)
        {
            if (status == PQZStatus.R2000ni_Timeout)
            {
                //no available device
                if (FENROBEXApplication.IsPhoneWiFiEnabled())
                {
                    // The text depends on whether Wi-Fi is on: enabled means nothing answered,
                    // disabled asks the user to switch it on.
                    _noDevicesTxt.Text                   = "No devices found.\nPlease check your wi-fi settings";
                }
                else
                {
                    _noDevicesTxt.Text                   = "Please turn on your wi-fi";
                }

                _noDevicesTxt.Visibility                 = ViewStates.Visible;
                _recyclerView.Visibility                 = ViewStates.Gone;
            }
            else
            {
                _noDevicesTxt.Visibility                 = ViewStates.Gone;
                _recyclerView.Visibility                 = ViewStates.Visible;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Empty handler: scroll changes have no effect on this screen.
        /// </summary>
        public void OnScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy)
        {
        }

        #endregion

        #region Classes

        /// <summary>
        /// This class is used for contextMenu
        /// </summary>
        public class MenuEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the device, the settings icon used as the menu anchor, and its list position
            /// for a context-menu event.
            /// </summary>
            public readonly DeviceInfo deviceInfo        = null;
            public readonly ImageView SettingsImage      = null;
            public readonly int Position                 = 0;

            public MenuEventArgs(DeviceInfo deviceInfo, ImageView settingsImage, int position)
            {
                this.deviceInfo                          = deviceInfo;
                this.SettingsImage                       = settingsImage;
                this.Position                            = position;
            }
        }

        /// <summary>
        /// this adapter is used for RecyclerView
        /// </summary>
        public class DevicesRecyclerViewAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// mTypedValue is a new TypedValue that nothing here resolves, and mBackground takes
            /// its ResourceId in the constructor.
            /// </summary>
            readonly TypedValue mTypedValue = new TypedValue();
            int mBackground;
            List<DeviceInfo> mValues;
            AndroidX.Fragment.App.FragmentActivity mContext;
            /// <summary>
            /// Public so OnStart can dismiss a menu left open.
            /// </summary>
            public PopupMenu popUpMenu;

            /// <summary>
            /// items must really be a List&lt;DeviceInfo&gt;, or the cast throws
            /// InvalidCastException; the list is shared, so deletions in GetMenu change the
            /// caller's list too.
            /// </summary>
            public DevicesRecyclerViewAdapter(AndroidX.Fragment.App.FragmentActivity context, IEnumerable<DeviceInfo> items) : base()
            {
                mContext                                 = context;
                mBackground                              = mTypedValue.ResourceId;
                mValues                                  = (List<DeviceInfo>)items;

            }

            /// <summary>
            /// The setter swaps the list without notifying the view; every caller here follows it
            /// with NotifyDataSetChanged.
            /// </summary>
            public List<DeviceInfo> Devices
            {
                get => mValues;
                set => mValues                           = value;
            }

            public override int ItemCount
            {
                get { return mValues.Count; }
            }

            /// <summary>
            /// Fills a row from the device at this position; rows for user-added devices get a menu
            /// icon whose click handler is attached only once per holder.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                DeviceViewHolder simpleHolder            = holder as DeviceViewHolder;
                DeviceInfo device                        = mValues[position];

                simpleHolder.mVirtualName.Text           = device.UnitDescription;
                simpleHolder.mIP.Text                    = device.IPAddress;
                simpleHolder.mSerialNum.Text             = device.SerialNumber;

                if (device.IsAddedByUser)
                {
                    simpleHolder.mSettings.SetImageResource(Resource.Drawable.ic_dots_menu);

                    if (!simpleHolder.IsAlreadySubscribed)
                    {
                        simpleHolder.mSettings.Click     += delegate (object sender, EventArgs e)
                        {
                            // The position is read when the icon is clicked, not at bind time, so
                            // a holder reused for another row opens the menu for the right device;
                            // NoPosition means the row is being removed.
                            int currentPosition          = simpleHolder.AdapterPosition;
                            if (currentPosition != RecyclerView.NoPosition)
                            {
                                GetMenu(mValues[currentPosition], currentPosition, simpleHolder.mSettings);
                            }
                        };

                        simpleHolder.IsAlreadySubscribed = true;
                    }
                }
                else
                {
                    // Devices found by search have no Edit/Delete menu, so the icon is hidden.
                    simpleHolder.mSettings.Visibility    = ViewStates.Gone;
                }

                // Chooses the row image from the unit type derived from the device's ProductType.
                int imageResId                           = MainActivity.GetCompImageResourceID(DeviceInfo.GetUnitType(device.ProductType));
                simpleHolder.mImageView.SetImageResource(imageResId);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Inflates a row without attaching it to the parent, as RecyclerView adds it
                // itself.
                View view                                = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item, parent, false);
                view.SetBackgroundResource(mBackground);

                return new DeviceViewHolder(view);
            }

            /// <summary>
            /// Builds and shows a popup anchored to the row's settings icon; Edit opens the
            /// connection screen in edit mode, and Delete removes the device from the database, the
            /// application list and this adapter.
            /// </summary>
            public PopupMenu GetMenu(DeviceInfo device, int position, ImageView settingsImage)
            {
                // This is a view that I want to anchor the popup menu to
                var menu                                 = new PopupMenu(mContext, settingsImage);
                menu.Menu.Add(Menu.None, NEW_DEVICE_EDIT, 0, "Edit");
                menu.Menu.Add(Menu.None, NEW_DEVICE_DELETE, 0, "Delete");

                menu.DismissEvent                        += (s2, arg2) => { };

                menu.MenuItemClick                       += async (s1, arg1) =>
                {
                    // The menu item id is compared with the NEW_DEVICE_EDIT and NEW_DEVICE_DELETE
                    // ids added above.
                    var storageId                        = (uint)arg1.Item.ItemId;

                    if (storageId == NEW_DEVICE_EDIT)
                    {
                        FENROBEXApplication.Instance.CurDevice= device;
                        Intent intent                    = new Intent(mContext, typeof(DeviceConnectionActivity));
                        intent.PutExtra("isUserAddedDevice", true);
                        intent.PutExtra("isUserEditDevice", true);
                        mContext.StartActivity(intent);
                    }
                    else if (storageId == NEW_DEVICE_DELETE)
                    {
                        // The id is captured before the await so the lambda does not read device
                        // again after the database delete.
                        long deviceID                    = device.ID;

                        // The database delete runs on a thread-pool thread and is awaited, so the
                        // list changes below come only after it completes.
                        Task t                           = Task.Run(() => {  FENROBEXApplication.Instance.DataSource.DeleteUserDevice(deviceID); });
                        await t;

                        //delete user device from the app
                        int index                        = 0;

                        // Finds the row by ID in the current list instead of trusting the position
                        // captured when the menu was built, since rows may have moved while the
                        // delete ran.
                        for (int i = 0; i < mValues.Count; i++)
                        {
                            if (deviceID == mValues[i].ID)
                            {
                                index                    = i;
                                break;
                            }
                        }

                        // Also removes the device from the application's AddedDeviceList, so the
                        // copy made in OnStart does not bring it back.
                        FENROBEXApplication.Instance.AddedDeviceList.Remove(mValues[index]);

                        mValues.RemoveAt(index);
                        NotifyItemRemoved(index);
                    }


                    // Closes the menu once either action has finished.
                    menu.Dismiss();
                };

                menu.Show();

                return menu;
            }
        }

        /// <summary>
        /// Holds the views of one row so OnBindViewHolder need not look them up again;
        /// IsAlreadySubscribed stops click handlers from piling up when the holder is rebound.
        /// </summary>
        public class DeviceViewHolder : RecyclerView.ViewHolder
        {
            public bool IsAlreadySubscribed { get; set; }

            public string mBoundString;
            public readonly View mView;
            public readonly TextView mIP;
            public readonly TextView mSerialNum;
            public readonly TextView mVirtualName;
            public readonly ImageView mImageView;
            public readonly ImageView mSettings;

            public DeviceViewHolder(View view) : base(view)
            {
                mView                                = view;
                // View ids come from the list_item layout inflated in OnCreateViewHolder.
                mVirtualName                         = view.FindViewById<TextView>(Resource.Id.unitDesc);
                mImageView                           = view.FindViewById<ImageView>(Resource.Id.unitImage);
                mIP                                  = view.FindViewById<TextView>(Resource.Id.unitIP);
                mSerialNum                           = view.FindViewById<TextView>(Resource.Id.unitsn);
                mSettings                            = view.FindViewById<ImageView>(Resource.Id.unitSettingsImage);
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Linear layout manager whose vertical scrolling can be switched off with IsScrollEnabled.
        /// </summary>
        public class CustomLinearLayoutManager : LinearLayoutManager
        {
            public CustomLinearLayoutManager(Context context) : base(context)
            {
            }

            public bool IsScrollEnabled { get; set; }

            public override bool CanScrollVertically()
            {
                // Scrolls only when both the flag allows it and the base manager would scroll;
                // with the flag false the list does not scroll vertically.
                return IsScrollEnabled && base.CanScrollVertically();
            }
        }

        #endregion
    }
}
