/*
 * Lists the power-quality events of the current component in a RecyclerView, with pull-to-refresh,
 * a sort menu and tap-to-open. SetUpRecycleView copies the shared CompPQEvents list under its read
 * lock into the adapter, so the adapter owns its own list. Between OnStart and OnStop,
 * Instance_UpdateCompPQEvents applies changes to that list: it removes entries found in
 * CompPQEventsToRemoveSet, prepends CompPQEventsToAddList, and makes a full fresh copy if the
 * counts still disagree. Both sorting and this update set UpdateCompPQEventWaitHandle on the UI
 * thread when they finish. Tapping a row loads that event's data in the background and opens
 * PQEventActivity on success, or shows a snackbar on failure.
 */
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Mobile.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

using SupportFragment = AndroidX.Fragment.App.Fragment;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;
using TelroLor;
using Path = Android.Graphics.Path;
using AndroidX.AppCompat.App;
using FENROBEX.Translator;
using Google.Android.Material.Snackbar;


namespace FENROBEX.Mobile.Fragments.Component
{
    //-----------------------------------------------------------------------
    public class ComponentPQEventFragment : SupportFragment, SwipeRefreshLayout.IOnRefreshListener
    {
        private RecyclerView _recyclerView;
        private List<MobilePQEvent> _events;
        private FragmentActivity _myContext;
        private SimplePQEventRecyclerViewAdapter _simplePQEventRecyclerViewAdapter;
        private IMenu _menu;
        private View _view;
        private SearchView _searchView;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private View _rootView;
        /// <summary>
        /// Backing value for UserVisibleHint. It is also passed to the ScrollListener and the
        /// snackbar helpers, so messages appear only while this page is visible.
        /// </summary>
        private bool _userVisibleHint;
        /// <summary>
        /// Last snackbar shown by a refresh or a failed load, kept so that hiding the page can
        /// dismiss it.
        /// </summary>
        private Snackbar _snackbar;
        private LinearLayoutManager _linearLayoutManager;
        /// <summary>
        /// Created in SetUpRecycleView and null until then, which is why the UserVisibleHint setter
        /// checks it before use.
        /// </summary>
        private ScrollListener _scrollListener;
        //-----------------------------------------------------------------------
        public override bool UserVisibleHint
        {
            get
            {
                return _userVisibleHint;
            }
            set
            {
                _userVisibleHint = value;
                // Acts only once the view and scroll listener exist and the fragment is attached.
                // If the hint arrives before OnCreateView, only the flag is stored, and OnStart
                // then marks the scroll listener.
                if (_userVisibleHint && _scrollListener != null && IsAdded)
                {
                    _scrollListener.IsNeedToUpdateState = true;
                    // Scrolls back to the first row, binds the shared toolbar behaviour to this
                    // page's layout manager and adapter, and expands the app bar, so the toolbar
                    // starts fully shown for this list.
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                    FENROBEXApplication.Instance.UpdateToolbarBehaviour(_linearLayoutManager, _simplePQEventRecyclerViewAdapter, Activity.FindViewById<Toolbar>(Resource.Id.toolbar), Activity.FindViewById<AppBarLayout>(Resource.Id.appbar_layout_main));
                    Activity.FindViewById<AppBarLayout>(Resource.Id.appbar_layout_main).SetExpanded(true, true);
                    _scrollListener.IsNeedToUpdateState = true;
                }
                // Hiding the page dismisses its snackbar, so the message does not stay on screen
                // over another page.
                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }
        //-----------------------------------------------------------------------
        public override void OnAttach(Context context)
        {
            // Keeps the host activity for the progress dialog, the snackbars and RunOnUiThread.
            // The cast throws if the host is not a FragmentActivity.
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }
        //-----------------------------------------------------------------------
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag, OnCreateOptionsMenu is not called and the grouping menu does not
            // appear.
            HasOptionsMenu = true;
        }
        //-----------------------------------------------------------------------
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menuInflater.Inflate(Resource.Menu.menu_list_events_fragment, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
        //-----------------------------------------------------------------------
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                // Both grouping items follow the same pattern and differ only in the sort method
                // they call.
                case Resource.Id.menu_group_by_time:
                    {
                        SimplePQEventRecyclerViewAdapter adapter = _simplePQEventRecyclerViewAdapter;
                        if (adapter != null)
                        {
                            // Captured on the UI thread before Task.Run, so the continuation that
                            // notifies the adapter runs back on the UI thread.
                            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                            // Sorts the adapter's own list in the background. The bool result says
                            // whether anything needs rebinding, and only when it is true are all
                            // rows rebound.
                            Task<bool> t1 = Task.Run(() => FENROBEXApplication.Instance.SortEventByTimeIfNeeded(adapter.EventsList, FENROBEXApplication.Instance.UpdateCompPQEventWaitHandle));
                            t1.ContinueWith(prevTask => {
                                if (prevTask.Result)
                                {
                                    adapter.NotifyItemRangeChanged(0, adapter.EventsList.Count);
                                }
                                // Set whether or not the order changed. If the sort task faulted,
                                // prevTask.Result throws inside the continuation and this line is
                                // not reached.
                                FENROBEXApplication.Instance.UpdateCompPQEventWaitHandle.Set();
                            }, uiScheduler);
                        }
                        // The item counts as handled even when no adapter exists yet.
                        return true;
                    }                    
                case Resource.Id.menu_group_by_type:
                    {
                        SimplePQEventRecyclerViewAdapter adapter = _simplePQEventRecyclerViewAdapter;
                        if (adapter != null)
                        {
                            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                            Task<bool> t1 = Task.Run(() => FENROBEXApplication.Instance.SortEventByTypeIfNeeded(adapter.EventsList, FENROBEXApplication.Instance.UpdateCompPQEventWaitHandle));
                            t1.ContinueWith(prevTask =>
                            {
                                if (prevTask.Result)
                                {
                                    adapter.NotifyItemRangeChanged(0, adapter.EventsList.Count);
                                }                                
                                FENROBEXApplication.Instance.UpdateCompPQEventWaitHandle.Set();
                            }, uiScheduler);
                        }
                        return true;
                    }                    
                default:
                    // Any other item id is passed on to the base class.
                    return base.OnOptionsItemSelected(item);
            }
        }
        //-----------------------------------------------------------------------
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = (View)inflater.Inflate(Resource.Layout.fragment_item_list, container, false);
            // The activity's content view, used as the anchor for snackbars.
            _rootView = Activity.Window.DecorView.FindViewById(Android.Resource.Id.Content);
            _recyclerView = _view.FindViewById<RecyclerView>(Resource.Id.list);
            _swipeRefreshLayout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_pull_to_refresh_layout_src);
            // This fragment implements the refresh listener itself, so a pull gesture calls
            // OnRefresh.
            _swipeRefreshLayout.SetOnRefreshListener(this);
            SetUpRecycleView();

            return _view;
        }
        //-----------------------------------------------------------------------
        public async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            // Runs on a worker thread while the spinner shows. This method does not touch the
            // adapter; only the returned status is shown to the user.
            PQZStatus status = await Task.Run(() => { return FENROBEXApplication.Instance.GetLastPQEventsAsync(FENROBEXApplication.Instance.CurComp.ID); });
            _swipeRefreshLayout.Refreshing = false;
            // The helper receives the visibility flag; its result is stored so that hiding the
            // page can dismiss it.
            _snackbar = FENROBEXApplication.ShowSnackbarFromUserRefreshIfFragmentVisible(_userVisibleHint, _myContext, _rootView, status);            
        }
        //-----------------------------------------------------------------------
        private void SetUpRecycleView()
        {
            try
            {
                _linearLayoutManager = new LinearLayoutManager(_recyclerView.Context);
                _recyclerView.SetLayoutManager(_linearLayoutManager);

                List<MobilePQEvent> list = null;
                // The copy is made under the read lock, so the adapter's list is separate from
                // CompPQEvents and changes to the shared list do not alter what is displayed.
                FENROBEXApplication.Instance.CompPQEventRWLock.EnterReadLock();
                try
                {
                    list = new List<MobilePQEvent>(FENROBEXApplication.Instance.CompPQEvents);
                }
                finally
                {
                    FENROBEXApplication.Instance.CompPQEventRWLock.ExitReadLock();
                }
                _simplePQEventRecyclerViewAdapter = new SimplePQEventRecyclerViewAdapter(_recyclerView.Context, list);
                _recyclerView.SetAdapter(_simplePQEventRecyclerViewAdapter);

                // The listener receives the visibility flag by value at construction time, so
                // later hint changes reach it only through IsNeedToUpdateState.
                _scrollListener = new ScrollListener(_userVisibleHint, _linearLayoutManager, _simplePQEventRecyclerViewAdapter, Activity.FindViewById<Toolbar>(Resource.Id.toolbar), Activity.FindViewById<AppBarLayout>(Resource.Id.appbar_layout_main));
                _recyclerView.AddOnScrollListener(_scrollListener);

                _recyclerView.SetItemClickListener(async (rv, position, view) =>
                {
                    Android.Content.Context context = view.Context;
                    ProgressDialog progressDialog = null;
                    try
                    {
                        int cnt = _simplePQEventRecyclerViewAdapter.EventsList.Count;
                        // Guards against an empty list; the position is not checked in any other
                        // way.
                        if (cnt > 0)
                        {
                            MobilePQEvent selectedEvent = _simplePQEventRecyclerViewAdapter.EventsList[position];
                            // Set before the load starts and left set even if the load fails.
                            FENROBEXApplication.Instance.CurMobilePQEvent = selectedEvent;
                            // The dialog is modal, indeterminate and cannot be cancelled while the
                            // event data loads.
                            progressDialog = ProgressDialog.Show(_myContext, "Please wait...", "Load Event Data", true, false);
                            Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus> loadEventAndDataStatus = await Task.Run(() => { return FENROBEXApplication.Instance.GetDataOfEvent(selectedEvent); });
                            progressDialog.Dismiss();
                            // Only an OK status opens PQEventActivity. Any other status is shown
                            // as a snackbar with invalid IDs.
                            if (loadEventAndDataStatus.Item2 == PQZStatus.OK)
                            {
                                var activity2 = new Intent(context, typeof(PQEventActivity));
                                context.StartActivity(activity2);
                            }
                            else
                            {
                                _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, FENROBEXApplication.Instance.GeneralConnectionGateway, BaseConstants.InvalidID, _myContext, _rootView, loadEventAndDataStatus.Item2, BaseConstants.InvalidID, Core.Communication.ConnectionEnum.ServiceConnected);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // The dialog is still null if the exception came before it was shown. Any
                        // exception is reported as the ClientMemory_Can_Not_Create_Event status.
                        progressDialog?.Dismiss();
                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, FENROBEXApplication.Instance.GeneralConnectionGateway, BaseConstants.InvalidID, _myContext, _rootView, PQZStatus.ClientMemory_Can_Not_Create_Event, BaseConstants.InvalidID, Core.Communication.ConnectionEnum.ServiceConnected);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }
        //-----------------------------------------------------------------------
        private void Instance_UpdateCompPQEvents(object sender, EventArgs e)
        {
            // Set on the thread that raised the event, before the UI work is posted; it is cleared
            // on the UI thread once that work ends.
            FENROBEX.Mobile.Core.FENROBEXApplication.Instance.IsRefreshingCompPQEvent = true;
            ((Activity)_myContext).RunOnUiThread(() =>
            {
                int i = 0;
                try
                {
                    int itemsCount = _simplePQEventRecyclerViewAdapter.EventsList.Count;
                    // Walks backwards so that RemoveAt does not shift indices not yet visited.
                    // Example: for [A,B,C] with remove set {A,C}, index 2 removes C, index 1 keeps
                    // B and index 0 removes A, leaving [B], with one notification per removal.
                    for (int index = itemsCount - 1; index >= 0; index--)
                    {
                        if (FENROBEXApplication.Instance.CompPQEventsToRemoveSet.Contains(_simplePQEventRecyclerViewAdapter.EventsList[index]))
                        {
                            _simplePQEventRecyclerViewAdapter.EventsList.RemoveAt(index);
                            _simplePQEventRecyclerViewAdapter.NotifyItemRemoved(index);
                        }
                    }

                    // New events are prepended in the order they have in CompPQEventsToAddList.
                    // One insert at position 0 is then notified per added item, so adding 3 events
                    // sends three NotifyItemInserted(0) calls.
                    _simplePQEventRecyclerViewAdapter.EventsList.InsertRange(0, FENROBEXApplication.Instance.CompPQEventsToAddList);
                    for (i = 0; i < FENROBEXApplication.Instance.CompPQEventsToAddList.Count; i++)
                    {
                        _simplePQEventRecyclerViewAdapter.NotifyItemInserted(0);
                    }
                    // Fallback: if the step-by-step changes did not bring the count in line with
                    // the shared list, the adapter gets a new copy and a full redraw.
                    if (_simplePQEventRecyclerViewAdapter.EventsList.Count != FENROBEXApplication.Instance.CompPQEvents.Count)
                    {
                        _simplePQEventRecyclerViewAdapter.EventsList = new List<MobilePQEvent>(FENROBEXApplication.Instance.CompPQEvents);
                        _simplePQEventRecyclerViewAdapter.NotifyDataSetChanged();
                    }
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);

                    // The scroll listener is marked only when events were both removed and added
                    // and the page is visible.
                    if (0 < FENROBEXApplication.Instance.CompPQEventsToRemoveSet.Count && 0 < FENROBEXApplication.Instance.CompPQEventsToAddList.Count && _userVisibleHint)
                    {
                        _scrollListener.IsNeedToUpdateState = true;
                    }
                }
                catch (Exception ex)
                { }
                
                // Runs even after an exception, since the catch above does not rethrow, so the
                // flag is always cleared and waiters are released.
                FENROBEX.Mobile.Core.FENROBEXApplication.Instance.IsRefreshingCompPQEvent = false;
                FENROBEX.Mobile.Core.FENROBEXApplication.Instance.UpdateCompPQEventWaitHandle.Set();
            }
            );
        }
        //-----------------------------------------------------------------------
        public override void OnStart()
        {
            base.OnStart();

            // OnCreateView runs before OnStart, so the scroll listener has already been created by
            // this point.
            if (_userVisibleHint)
            {
                _scrollListener.IsNeedToUpdateState = true;
            }
            // Removing the handler first prevents a double subscription if OnStart runs twice
            // without OnStop. Removing with a new delegate works because delegates for the same
            // method and target compare equal.
            FENROBEX.Mobile.Core.FENROBEXApplication.Instance.CompMobilePQEventsUpdated -= new EventHandler(Instance_UpdateCompPQEvents);
            FENROBEX.Mobile.Core.FENROBEXApplication.Instance.CompMobilePQEventsUpdated += new EventHandler(Instance_UpdateCompPQEvents);
        }
        //-----------------------------------------------------------------------
        public override void OnStop()
        {
            base.OnStop();
            // Updates raised while stopped are not applied. The next update's count check catches
            // the gap only when the counts differ.
            FENROBEX.Mobile.Core.FENROBEXApplication.Instance.CompMobilePQEventsUpdated -= new EventHandler(Instance_UpdateCompPQEvents);
        }
        //---------------------------------------------------
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
        //-----------------------------------------------------------------------
        // Adapter
        public class SimplePQEventRecyclerViewAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// Resource id of the theme's selectable item background, applied to each inflated row
            /// to give touch feedback.
            /// </summary>
            int mBackground;
            List<MobilePQEvent> mValues;
            Dictionary<int, int> mCalculatedSizes;
            readonly TypedValue mTypedValue = new TypedValue();

            public SimplePQEventRecyclerViewAdapter(Context context, List<MobilePQEvent> items)
            {
                context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, mTypedValue, true);
                mBackground = mTypedValue.ResourceId;
                mValues = items;
                mCalculatedSizes = new Dictionary<int, int>();
            }

            /// <summary>
            /// Reads whichever list is current, so replacing EventsList must be followed by a
            /// notification.
            /// </summary>
            public override int ItemCount => mValues.Count;

            /// <summary>
            /// Exposes the list itself, not a copy. The fragment edits and sorts it in place and
            /// must notify the adapter afterwards.
            /// </summary>
            public List<MobilePQEvent> EventsList
            {
                get
                {
                    return mValues;
                }
                set
                {
                    mValues = value;
                }
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var viewHolder = holder as PQEventViewHolder;
                try
                {
                    var item = mValues[position];
                    viewHolder.mEventNameView.Text = EnumHelper.Description(item.Class);
                    // Shifts the start time by UTCOffset before formatting. For example, 10:00
                    // with an offset of +2h is shown as 12:00 in the TimeWithoutMilliSec format.
                    viewHolder.mEventStartTimeView.Text = item.StartTime.Add(FENROBEXApplication.Instance.UTCOffset).ToString(FENROBEXApplication.Instance.TimeWithoutMilliSec);
                    FENROBEXApplication.Instance.SetPQEventColorAndText(viewHolder.mCustomTextImageView, item);
                }
                catch (Exception ex)
                { }
                

            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Every row uses the card_small layout; the adapter has only one view type.
                View simplePQEventView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.card_small, parent, false);
                simplePQEventView.SetBackgroundResource(mBackground);

                return new PQEventViewHolder(simplePQEventView);
            }


        }

        // Holder.
        public class PQEventViewHolder : RecyclerView.ViewHolder
        {
            public string mBoundString;

            public readonly TextView mEventNameView;
            public readonly TextView mEventStartTimeView;
            public readonly TextView mComponentView;
            public readonly TextView mCustomTextImageView;

            public PQEventViewHolder(View view) : base(view)
            {
                mEventNameView = view.FindViewById<TextView>(Resource.Id.tv_card_small_event_type);
                mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.tv_card_small_event_time);
                mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.custummImage_tv);
            }
            public PQEventViewHolder(View view, Action<int> listener) : base(view)
            {
                mEventNameView = view.FindViewById<TextView>(Resource.Id.tv_card_small_event_type);
                mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.tv_card_small_event_time);
                mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.custummImage_tv);
            }
            public override string ToString()
            {
                // Appends a quote and the bound event name to the base text, for debugging output.
                return base.ToString() + " '" + (string)this.mEventNameView.Text;
            }
        }




        //-----------------------------------------------------------------------
    } // class ComponentPQEventFragment
}
