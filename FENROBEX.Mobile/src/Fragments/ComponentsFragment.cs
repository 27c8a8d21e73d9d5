/*
 * Lists the application's components in a RecyclerView whose adapter shows its list in reverse, so
 * the last entry appears at position 0. Tapping a row makes that component current, picks a feeder
 * (through a popup when there are several), loads its last events behind a progress dialog, then
 * opens ComponentDetailActivity. Swipe-to-refresh reloads components through the application,
 * while the ComponentsUpdated event merges the application's pending remove, update and add
 * collections into the adapter's list in place. Sorting and service updates both finish by setting
 * UpdateCompsWaitHandle, and Components is always copied under CompRWLock's read lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;

using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Helpers;

namespace FENROBEX.Mobile.Fragments
{
    public class ComponentsFragment : PageFragment, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// Snapshot of Components taken when the view is set up; the adapter copies it again into
        /// its own list.
        /// </summary>
        List<SolsaVel> _values;
        ComponentRecyclerViewAdapter _componentRecyclerViewAdapter = null;

        FragmentActivity _myContext;

        View _view;
        SwipeRefreshLayout _swipeRefreshLayout;

        public override void OnAttach(Android.Content.Context context)
        {
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menuInflater.Inflate(Resource.Menu.device_info_menu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.siteStatusSort:
                    var adapter = _componentRecyclerViewAdapter;
                    if (adapter != null)
                    {
                        // Captured on the UI thread, so the continuation that notifies the adapter
                        // runs there while the sort itself runs on the pool.
                        var syncContext = TaskScheduler.FromCurrentSynchronizationContext();
                        var task = Task.Run(() =>
                        {
                            // Hands the adapter's own list, not a copy, and the wait handle to
                            // SortComps.
                            FENROBEXApplication.Instance.SortComps(adapter.UpdateComps, FENROBEXApplication.Instance.UpdateCompsWaitHandle);
                        });

                        task.ContinueWith((prevTask) =>
                        {
                            // The whole range is marked changed, and then the handle is set; a
                            // plain ContinueWith runs whether or not the sort threw.
                            adapter.NotifyItemRangeChanged(0, adapter.UpdateComps.Count);
                            FENROBEXApplication.Instance.UpdateCompsWaitHandle.Set();

                        }, syncContext);
                    }
                    // Returning true marks the sort item as handled; other items go to the base
                    // class.
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.component_recyclerview_layout, container, false);

            _recyclerView = _view.FindViewById<RecyclerView>(Resource.Id.scrollList);

            _swipeRefreshLayout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.siteStatusContainer);
            _swipeRefreshLayout.SetOnRefreshListener(this);

            SetUpRecycleView();

            // Removing before adding keeps a single subscription if the view is created again on
            // the same instance; OnDestroyView removes it.
            FENROBEXApplication.Instance.ComponentsUpdated -= Instance_UpdateComponentsByService;
            FENROBEXApplication.Instance.ComponentsUpdated += Instance_UpdateComponentsByService;

            return _view;
        }

        /// <summary>
        /// Builds the list from a read-locked copy of Components, wires the layout manager, adapter
        /// and scroll listener, and installs the tap handler. Any exception during setup is
        /// swallowed, leaving the list only partly wired.
        /// </summary>
        private void SetUpRecycleView()
        {
            try
            {
                FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                try
                {
                    _values = FENROBEXApplication.Instance.Components.ToList();
                }
                finally
                {
                    FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                }

                _linearLayoutManager = new LinearLayoutManager(_recyclerView.Context);
                _recyclerView.SetLayoutManager(_linearLayoutManager);
                _componentRecyclerViewAdapter = new ComponentRecyclerViewAdapter(_recyclerView.Context, _values, Activity.Resources);

                _recyclerView.SetAdapter(_componentRecyclerViewAdapter);

                _adapter = _componentRecyclerViewAdapter;
                _scrollListener = new ScrollListener(_isPageVisible, _linearLayoutManager, _componentRecyclerViewAdapter, Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.componentListActionBar), Activity.FindViewById<AppBarLayout>(Resource.Id.appbar));
                _recyclerView.AddOnScrollListener(_scrollListener);

                _recyclerView.SetItemClickListener(async (rv, position, view) =>
                {
                    var context = view.Context;
                    try
                    {
                        var adaptSize = _componentRecyclerViewAdapter.UpdateComps.Count;
                        // With 5 items, position 0 maps to index 4 and position 4 to index 0,
                        // matching the mapping in OnBindViewHolder.
                        var compPos = (adaptSize - 1) - position; // Reverse order
                        var comp = _componentRecyclerViewAdapter.UpdateComps[compPos];
                        // The tapped component becomes CurComp before any feeder is chosen, even
                        // if loading later fails.
                        FENROBEXApplication.Instance.CurComp = comp;

                        if (adaptSize > 0)
                        {
                            var menu = new AndroidX.AppCompat.Widget.PopupMenu(_myContext, view);

                            var availFeederNum = comp.SysElectricalMap.FeedersCount;
                            // The feeder choice is reset to 0 and overwritten only once a feeder
                            // is picked.
                            comp.SelectedFeederID = 0;
                            // With several feeders, a popup lists one item per feeder and uses the
                            // feeder id as the menu item id, so the click handler can cast it back
                            // to uint.
                            if (availFeederNum > 1)
                            {
                                var feedersArr = comp.SysElectricalMap.GetAvailableFeeders();

                                foreach (var feedId in feedersArr)
                                {
                                    var feedName = comp.SysElectricalMap.GetFeederName(feedId);
                                    comp.SysElectricalMap.TryGetTopologyByFeeder(feedId, out var netTopology);
                                    var feederMenuItemName = feedName;

                                    menu.Menu.Add(0, (int)feedId, 0, feederMenuItemName);
                                }

                                menu.MenuItemClick += async (s1, arg1) =>
                                {
                                    var feeder = (uint)arg1.Item.ItemId;
                                    comp.SelectedFeederID = feeder;

                                    // Data loads and the detail activity opens before the popup is
                                    // dismissed.
                                    await LoadAndStartCompDataActivity(context, comp);

                                    menu.Dismiss();
                                };

                                menu.DismissEvent += (s2, arg2) =>
                                {
                                };

                                menu.Show();
                                // Leaves the handler; loading happens only when a popup item is
                                // clicked.
                                return;
                            }
                            else
                            {
                                // With one feeder or fewer by count, the first available feeder is
                                // used directly; if none is available, ComponentHasNoFeeders is
                                // shown instead.
                                if (comp.SysElectricalMap.GetAvailableFeeders().Count() > 0)
                                {
                                    comp.SelectedFeederID = comp.SysElectricalMap.GetAvailableFeeders().First();

                                    await LoadAndStartCompDataActivity(context, comp);

                                    return;
                                }
                                else
                                {
                                    _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, PQZStatus.ComponentHasNoFeeders);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a modal, non-cancelable progress dialog while GetLastEventsAsync runs on the pool.
        /// The finally closes the dialog even if the call throws, and the exception then reaches
        /// the caller. On OK, ComponentDetailActivity starts with the component's virtual name and
        /// its id as a string; any other status is shown in a snackbar.
        /// </summary>
        private async Task LoadAndStartCompDataActivity(Android.Content.Context context, SolsaVel comp)
        {
            var compID = comp.ID;

            ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Load Component Data", true, false);

            PQZStatus code;
            try
            {
                code = await Task.Run(() => FENROBEXApplication.Instance.GetLastEventsAsync(compID));
            }
            finally
            {
                progressDialog.Dismiss();
            }

            if (code == PQZStatus.OK)
            {
                Intent intent = new Intent(context, typeof(ComponentDetailActivity));
                intent.PutExtra("component_name", comp.VirtualName);
                intent.PutExtra("component_id", compID.ToString());

                context.StartActivity(intent);
            }
            else
            {
                _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, code);
            }
        }

        /// <summary>
        /// Swipe callback: the spinner stays on while LoadComps runs off the UI thread, then the
        /// returned status is reported through a snackbar.
        /// </summary>
        public async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            var statusCode = await Task.Run(() => FENROBEXApplication.Instance.LoadComps());

            _swipeRefreshLayout.Refreshing = false;

            _pageSnackbar = FENROBEXApplication.ShowSnackbarFromUserRefreshIfFragmentVisible(_isPageVisible, Activity, _recyclerView, statusCode);
        }

        /// <summary>
        /// Marks IsRefreshingComps and posts the merge to the UI thread. The finally clears the
        /// flag and sets UpdateCompsWaitHandle, so both happen even when the merge throws.
        /// </summary>
        private void Instance_UpdateComponentsByService(object sender, EventArgs e)
        {
            FENROBEXApplication.Instance.IsRefreshingComps = true;
            if (_myContext != null)
            {
                _myContext.RunOnUiThread(new Action(() =>
                {
                    try
                    {
                        // Update components
                        int i = 0, rmvI = 0;
                        // An item's adapter position is lastItemPos minus its original index, and
                        // rmvI counts every item visited, removed or not, so it tracks that
                        // original index. With 4 items, removing original index 1 notifies
                        // position 2, and the item that slides into index 1 (original index 2)
                        // still maps to position 1.
                        int lastItemPos = _componentRecyclerViewAdapter.UpdateComps.Count - 1;
                        while (i < _componentRecyclerViewAdapter.UpdateComps.Count)
                        {
                            if (FENROBEXApplication.Instance.CompToRemoveSet.Contains(_componentRecyclerViewAdapter.UpdateComps[i].ID))
                            {
                                // i does not advance after a removal because the next item has
                                // moved into slot i.
                                _componentRecyclerViewAdapter.UpdateComps.RemoveAt(i);

                                _componentRecyclerViewAdapter.NotifyItemRemoved(lastItemPos - rmvI);
                            }
                            else if (FENROBEXApplication.Instance.CompIDToUpdateCompMap.ContainsKey(_componentRecyclerViewAdapter.UpdateComps[i].ID))
                            {
                                var item = FENROBEXApplication.Instance.CompIDToUpdateCompMap[_componentRecyclerViewAdapter.UpdateComps[i].ID];
                                // The entry is replaced by the updated component; the row is
                                // redrawn only when the map's flag says so.
                                _componentRecyclerViewAdapter.UpdateComps[i] = item.Item1;

                                if(item.Item2)
                                {
                                    _componentRecyclerViewAdapter.NotifyItemChanged(lastItemPos - rmvI);
                                }

                                i++;
                            }
                            else
                            {
                                i++;
                            }

                            rmvI++;
                        }

                        // New components go to the end of the list, which the reversed display
                        // shows at the top, hence the insertion at position 0.
                        _componentRecyclerViewAdapter.UpdateComps.AddRange(FENROBEXApplication.Instance.CompToAddList);

                        _componentRecyclerViewAdapter.NotifyItemRangeInserted(0, FENROBEXApplication.Instance.CompToAddList.Count);

                        // && binds tighter than ||, so any removal sets the flag, while additions
                        // set it only when the page is visible.
                        if(0 < FENROBEXApplication.Instance.CompToRemoveSet.Count || 0 < FENROBEXApplication.Instance.CompToAddList.Count && _isPageVisible)
                        {
                            _scrollListener.IsNeedToUpdateState = true;
                        }

                        // Emptied after use so the next event does not apply the same changes
                        // again.
                        FENROBEXApplication.Instance.CompToRemoveSet.Clear();
                        FENROBEXApplication.Instance.CompToAddList.Clear();

                        FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                        try
                        {
                            // If the merged list still differs in size from Components, it is
                            // replaced by a fresh copy and fully redrawn.
                            if (_componentRecyclerViewAdapter.UpdateComps.Count != FENROBEXApplication.Instance.Components.Count)
                            {
                                _componentRecyclerViewAdapter.UpdateComps = FENROBEXApplication.Instance.Components.ToList();

                                _componentRecyclerViewAdapter.NotifyDataSetChanged();
                            }
                        }
                        finally
                        {
                            FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure during the merge is reported through a snackbar as
                        // InternalException.
                        _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, PQZStatus.InternalException);
                    }
                    finally
                    {
                        FENROBEXApplication.Instance.IsRefreshingComps = false;

                        FENROBEXApplication.Instance.UpdateCompsWaitHandle.Set();
                    }
                }));
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            // Asks the scroll listener to refresh its state on start when this page is the visible
            // one.
            if (_isPageVisible)
            {
                _scrollListener.IsNeedToUpdateState = true;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        protected void onPause()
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

            FENROBEXApplication.Instance.ComponentsUpdated -= Instance_UpdateComponentsByService;
        }
    }

    /// <summary>
    /// Binds SolsaVel items in reverse order: position p shows mValues[Count - 1 - p]. Component
    /// images are decoded scaled down, using a per-resource sample size cached in mCalculatedSizes.
    /// </summary>
    public class ComponentRecyclerViewAdapter : RecyclerView.Adapter
    {
        int mBackground;
        List<SolsaVel> mValues;
        readonly TypedValue mTypedValue = new TypedValue();

        Android.Content.Res.Resources mResource;
        /// <summary>
        /// Maps an image resource id to its sample size, so bounds are measured only once per
        /// resource.
        /// </summary>
        private Dictionary<int, int> mCalculatedSizes;

        public ComponentRecyclerViewAdapter(Context context, IEnumerable<SolsaVel> items, Android.Content.Res.Resources res)
        {
            // Resolves the theme's selectable background to a resource id that OnCreateViewHolder
            // applies to every item view.
            context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, mTypedValue, true);
            mBackground = mTypedValue.ResourceId;

            // Copies the items, so later changes to the caller's list do not reach the adapter;
            // UpdateComps exposes this copy.
            mValues = new List<SolsaVel>(items);

            mResource = res;

            mCalculatedSizes = new Dictionary<int, int>();
        }

        /// <summary>
        /// Returns the adapter's own list, not a copy, so edits made through it change what is
        /// displayed; callers must notify the adapter themselves.
        /// </summary>
        public List<SolsaVel> UpdateComps { get => mValues; set => mValues = value; }

        public override int ItemCount
        {
            get
            {
                return mValues.Count;
            }
        }

        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ComponentViewHolder simpleHolder)
            {
                // A position past the end of the list gives a negative index, which is clamped to
                // the first item.
                var backIndex = mValues.Count - 1 - position;
                if(backIndex < 0)
                {
                    backIndex = 0;
                }

                var item = mValues[backIndex];
                simpleHolder.mVirtualName.Text = item.VirtualName;
                var boundId = item.ID.ToString();
                // Recorded before the await so the later check can tell whether the holder was
                // rebound meanwhile.
                simpleHolder.mBoundString = boundId;

                var imageResource = MainActivity.GetCompImageResourceID(item.ComponentUnitType);

                var options = new BitmapFactory.Options();
                if (mCalculatedSizes.ContainsKey(imageResource))
                {
                    options.InSampleSize = mCalculatedSizes[imageResource];
                }
                else
                {
                    // On first use of a resource, only the bounds are decoded (no pixels), a
                    // sample size for a 100 by 100 target is computed and cached, and later binds
                    // reuse the cached value.
                    options.InJustDecodeBounds = true;
                    BitmapFactory.DecodeResource(mResource, imageResource, options);
                    options.InSampleSize = Images.CalculateInSampleSize(options, 100, 100);
                    options.InJustDecodeBounds = false;
                    mCalculatedSizes.Add(imageResource, options.InSampleSize);
                }

                // The decode is awaited, so the image is set only if the holder is still bound to
                // the same item.
                var resizedImage = await BitmapFactory.DecodeResourceAsync(mResource, imageResource, options);
                if (simpleHolder.mBoundString == boundId)
                {
                    simpleHolder.mImageView.SetImageBitmap(resizedImage);
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.component_layout, parent, false);
            itemView.SetBackgroundResource(mBackground);
            return new ComponentViewHolder(itemView);
        }
    }

    /// <summary>
    /// Holds the views of one component row; mBoundString carries the bound component id for the
    /// stale-image check in OnBindViewHolder.
    /// </summary>
    public class ComponentViewHolder : RecyclerView.ViewHolder, View.IOnCreateContextMenuListener
    {
        public string mBoundString;

        public readonly View mView;
        public readonly TextView mEventNameView;
        public readonly TextView mEventStartTimeView;
        public readonly TextView mVirtualName;
        public readonly ImageView mImageView;

        public ComponentViewHolder(View view) : base(view)
        {
            mView = view;
            mVirtualName = view.FindViewById<TextView>(Resource.Id.compVirtualNameView);
            mImageView = view.FindViewById<ImageView>(Resource.Id.secImgView);
        }

        public override string ToString()
        {
            return base.ToString() + " '" + mEventNameView.Text;
        }

        public void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }
    }
}
