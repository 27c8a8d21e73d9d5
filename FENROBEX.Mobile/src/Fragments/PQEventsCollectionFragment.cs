/*
 * Shows the application's server events in a swipe-refreshable RecyclerView and keeps that list in
 * step with the shared state on FENROBEXApplication.Instance. The view starts from a copy of
 * ServerMobilePQEventsToShow taken under ServerPQEventRWLock. Later changes arrive through the
 * ServerMobilePQEventsUpdated event, whose handler applies the pending remove set and add list on
 * the UI thread and then clears them. Menu items re-sort the adapter's list on a background task.
 * Both the sort path and the update path end by setting UpdateServerPQEventWaitHandle. Tapping a
 * row loads that event's data off the UI thread, then opens PQEventActivity or shows a snackbar
 * with the returned status.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;
using FENROBEX.Data.Common;
using AndroidX.Fragment.App;

namespace FENROBEX.Mobile.Fragments
{
    //A fragment representing a list of Items.
    public class PQEventsCollectionFragment : PageFragment, SwipeRefreshLayout.IOnRefreshListener
    {


        /// <summary>
        /// Host activity captured in OnAttach; used later for the progress dialog, for snackbars
        /// and for RunOnUiThread in the update handler.
        /// </summary>
        FragmentActivity _myContext;
        SimplePQEventRecyclerViewAdapter _simplePQEventRecyclerViewAdapter;
        View _view;
        SwipeRefreshLayout _swipeRefreshLayout;

        public override void OnAttach(Context context)
        {
            // The cast throws if the host is not a FragmentActivity, so this fragment can only be
            // attached to one.
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Enable options menu
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Adds this page's sort items to the host's options menu; they are handled in
            // OnOptionsItemSelected.
            menuInflater.Inflate(Resource.Menu.pqeventcollectionmenu, menu);

            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        //Called when an item in the options menu is selected.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The "refresh" item sorts by time and does not reload from the server.
                case Resource.Id.refreshevents:
                    //Sort the events by time
                    if (_simplePQEventRecyclerViewAdapter != null)
                    {
                        // The scheduler is captured here, on the UI thread, so the continuation
                        // runs back on the UI thread, where adapter notifications must be made.
                        var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        // The sort runs on the thread pool against the adapter's own list, and the
                        // wait handle is passed in with it. The bool result reports whether the
                        // list was reordered.
                        var task = Task<bool>.Run(() => FENROBEXApplication.Instance.SortEventByTimeIfNeeded(_simplePQEventRecyclerViewAdapter.EventsList, FENROBEXApplication.Instance.UpdateServerPQEventWaitHandle));
                        task.ContinueWith(prevTask =>
                        {
                            if (prevTask.Result)
                            {
                                // A sort keeps the item count, so rebinding the whole range in
                                // place is enough. No insert or remove notification is needed.
                                _simplePQEventRecyclerViewAdapter.NotifyItemRangeChanged(0, _simplePQEventRecyclerViewAdapter.EventsList.Count);
                            }

                            // The handle is set after the UI has been notified, whether or not the
                            // order changed, so anything waiting on it continues only once the
                            // adapter reflects the sort.
                            FENROBEXApplication.Instance.UpdateServerPQEventWaitHandle.Set();
                        }, scheduler);
                    }

                    //Return true to consume the selection
                    return true;
                // Same pattern as the time sort, but the list is ordered by event type.
                case Resource.Id.changeordertype:

                    //Sort the events by type
                    if (_simplePQEventRecyclerViewAdapter != null)
                    {
                        var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        var task = Task<bool>.Run(() => FENROBEXApplication.Instance.SortEventByTypeIfNeeded(_simplePQEventRecyclerViewAdapter.EventsList, FENROBEXApplication.Instance.UpdateServerPQEventWaitHandle));
                        task.ContinueWith(prevTask =>
                        {
                            if (prevTask.Result)
                            {
                                _simplePQEventRecyclerViewAdapter.NotifyItemRangeChanged(0, _simplePQEventRecyclerViewAdapter.EventsList.Count);
                            }

                            FENROBEXApplication.Instance.UpdateServerPQEventWaitHandle.Set();
                        }, scheduler);
                    }

                    //Return true to consume the selection
                    return true;
                default:
                    // Menu items not handled here fall through to the base class.
                    return base.OnOptionsItemSelected(item);
            }

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment returns the view and the framework
            // attaches it to the container.
            _view = inflater.Inflate(Resource.Layout.simpleitemlist, container, false);

            _recyclerView = (RecyclerView)_view.FindViewById<RecyclerView>(Resource.Id.list);

            _swipeRefreshLayout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeLayout);
            //attach the listener for what to do when user refreshes
            _swipeRefreshLayout.SetOnRefreshListener(this);

            // Removing before adding keeps exactly one subscription when the view is created again
            // for the same fragment instance. Removing a handler that is not registered does
            // nothing.
            FENROBEXApplication.Instance.ServerMobilePQEventsUpdated -= Instance_UpdateEventsByService;
            FENROBEXApplication.Instance.ServerMobilePQEventsUpdated += Instance_UpdateEventsByService;

            // Must run after _recyclerView and the swipe layout are assigned, because setup reads
            // _recyclerView.Context.
            SetUpRecycleView();
            return _view;
        }

        /// <summary>
        /// Called by the swipe layout when the user pulls down. It is async void because the
        /// listener interface returns void.
        /// </summary>
        public async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;

            // The server load runs off the UI thread. The await resumes on the UI thread, so the
            // spinner reset and the snackbar below touch views safely.
            var newStatus = await Task<PQZStatus>.Run(() => FENROBEXApplication.Instance.LoadMobilePQEventsFromServer(true));

            _swipeRefreshLayout.Refreshing = false;

            //show snackbar that the server isn't working, if already didn't show snackbar.
            _pageSnackbar = FENROBEXApplication.ShowSnackbarFromUserRefreshIfFragmentVisible(_isPageVisible, _myContext, _recyclerView, newStatus);
        }

        /// <summary>
        /// Builds the layout manager, adapter, scroll listener and item-click handler in that
        /// order. Any exception is swallowed, which can leave the list partly set up.
        /// </summary>
        private void SetUpRecycleView()
        {
            try
            {
                // Set the layout manager
                _linearLayoutManager = new LinearLayoutManager(_recyclerView.Context);
                _recyclerView.SetLayoutManager(_linearLayoutManager);

                //Get all the symposes of the selected components, we must make a copy because we are reading from multiple source in parallel
                //and therefore it is not guaranteed that the semaphore count entering the reader / writer lock is accurate with the data
                //if another thread is writing.

                List<MobilePQEvent> serverPQEventsToShowCopy = null;
                FENROBEXApplication.Instance.ServerPQEventRWLock.EnterReadLock();
                try
                {
                    // The shared list is copied while the read lock is held. The adapter
                    // constructor copies it again, so the adapter never shares a list instance
                    // with the application.
                    serverPQEventsToShowCopy = new List<MobilePQEvent>(FENROBEXApplication.Instance.ServerMobilePQEventsToShow);
                }
                finally
                {
                    // Releasing in finally keeps the lock from staying held if the copy throws.
                    FENROBEXApplication.Instance.ServerPQEventRWLock.ExitReadLock();
                }

                // From here on the adapter's list changes only through the sort tasks and
                // Instance_UpdateEventsByService.
                _simplePQEventRecyclerViewAdapter = new SimplePQEventRecyclerViewAdapter(_recyclerView.Context, serverPQEventsToShowCopy, ((Activity)Activity).Resources);

                _adapter = _simplePQEventRecyclerViewAdapter;
                _recyclerView.SetAdapter(_simplePQEventRecyclerViewAdapter);

                //put the scroll listener after setting the adapter and layout manager
                _scrollListener = new ScrollListener(_isPageVisible, _linearLayoutManager, _simplePQEventRecyclerViewAdapter, ((Activity)Activity).FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.actionbar), ((Activity)Activity).FindViewById<AppBarLayout>(Resource.Id.appbarlayout));
                _recyclerView.AddOnScrollListener(_scrollListener);


                //Add item click event
                _recyclerView.SetItemClickListener(async (rv, position, view) =>
                {
                    // The context comes from the clicked row view and is used to start the next
                    // activity.
                    Context context = view.Context;

                    try
                    {
                        int maxvalue = _simplePQEventRecyclerViewAdapter.EventsList.Count;

                        // Clicks on an empty list are ignored.
                        if (0 < maxvalue)
                        {
                            // The selection is handed to the next screen only through
                            // CurMobilePQEvent, because the intent below carries no extras.
                            MobilePQEvent selectedEvent = _simplePQEventRecyclerViewAdapter.EventsList[position];

                            //Download the data of the event from the server
                            FENROBEXApplication.Instance.CurMobilePQEvent = selectedEvent;

                            // The dialog is indeterminate and not cancelable, so the user waits
                            // for the load to finish. It is dismissed in finally even if the load
                            // throws.
                            ProgressDialog progressDialog = ProgressDialog.Show(_myContext, "Please wait...", "Load Event Data", true, false);
                            Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus> getEventDataResults;
                            try
                            {
                                // The event's data is fetched on the thread pool. The tuple's
                                // Item2 is the status checked below.
                                getEventDataResults = await Task<Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>>.Run(() => FENROBEXApplication.Instance.GetDataOfEvent(selectedEvent));
                            }
                            finally
                            {
                                progressDialog.Dismiss();
                            }

                            // Only an OK status opens PQEventActivity. Any other status is shown
                            // to the user in a snackbar.
                            if (getEventDataResults.Item2 == PQZStatus.OK)
                            {
                                var intent = new Intent(context, typeof(PQEventActivity));
                                context.StartActivity(intent);
                            }
                            else
                            {
                                _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, getEventDataResults.Item2, -1, ConnectionEnum.ServiceConnected);
                            }
                        }
                    }
                    catch (Exception )
                    {
                        // Any exception in the click path, including one rethrown by the awaited
                        // load, is reported with the fixed status
                        // PQZStatus.GetUserForClientSideAdvancedLog.
                        _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, PQZStatus.GetUserForClientSideAdvancedLog, -1, ConnectionEnum.ServiceConnected);
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        public override void OnStart()
        {
            base.OnStart();

            // When the page is visible on start, the scroll listener is told to re-evaluate its
            // state on its next pass.
            if (_isPageVisible)
            {
                _scrollListener.IsNeedToUpdateState = true;
            }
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
        }

        public override void OnDestroyView()
        {
            //Unregister from updated functions
            base.OnDestroyView();

            // Unsubscribes to match the subscription in OnCreateView, so updates stop reaching a
            // view that no longer exists.
            FENROBEXApplication.Instance.ServerMobilePQEventsUpdated -= Instance_UpdateEventsByService;
        }

        /// <summary>
        /// Runs on whatever thread raises ServerMobilePQEventsUpdated. The refreshing flag is set
        /// there at once, and the list work is posted to the UI thread. The flag is cleared and the
        /// wait handle set in finally, even if applying the changes throws.
        /// </summary>
        void Instance_UpdateEventsByService(object sender, EventArgs e)
        {
            FENROBEXApplication.Instance.IsRefreshingServicePQEvent = true;

            ((Activity)_myContext).RunOnUiThread(() =>  {

                int currentPosition = 0;
                try
                {
                    int maxvalue = _simplePQEventRecyclerViewAdapter.EventsList.Count;

                    //Remove items from Recycler view
                    for (int i = maxvalue - 1; 0 <= i; i--)
                    {
                        // Walking backwards keeps the indexes not yet visited valid after
                        // RemoveAt. For example, [A,B,C] with remove set {A,C}: i=2 removes C, i=1
                        // keeps B, i=0 removes A, giving [B] with removals notified at 2 and then
                        // 0.
                        if (FENROBEXApplication.Instance.ServerPQEventsToRemoveSet.Contains(_simplePQEventRecyclerViewAdapter.EventsList[i]))
                        {
                            _simplePQEventRecyclerViewAdapter.EventsList.RemoveAt(i);
                            _simplePQEventRecyclerViewAdapter.NotifyItemRemoved(i);
                        }
                    }


                    //Add items to Recycler view
                    _simplePQEventRecyclerViewAdapter.EventsList.InsertRange(0, FENROBEXApplication.Instance.ServerPQEventsToAddList);

                    // The added events were inserted at the front in list order, so one
                    // insert-at-0 notification per added item tells the RecyclerView that that
                    // many rows appeared at the top. Three additions give three notifications at
                    // position 0.
                    for (int i = 0; i < FENROBEXApplication.Instance.ServerPQEventsToAddList.Count; i++)
                    {
                        _simplePQEventRecyclerViewAdapter.NotifyItemInserted(0);
                    }

                    // This compares counts only. If the incremental edits leave the adapter out of
                    // step with the shared list, the adapter gets a fresh copy and both component
                    // maps are rebuilt.
                    if (_simplePQEventRecyclerViewAdapter.EventsList.Count != FENROBEXApplication.Instance.ServerMobilePQEventsToShow.Count)
                    {
                        //Remove all data from adapter and use setdata
                        _simplePQEventRecyclerViewAdapter.EventsList = new List<MobilePQEvent>(FENROBEXApplication.Instance.ServerMobilePQEventsToShow);
                        // The setter does not notify, so a full data-set change is signalled here.
                        _simplePQEventRecyclerViewAdapter.NotifyDataSetChanged();

                        // Both maps are cleared and refilled together, so every ObjectID key in
                        // one has a matching key in the other.
                        FENROBEXApplication.Instance.CompIDToMobilePQEventListMap.Clear();
                        FENROBEXApplication.Instance.CompIDToMobilePQEventIDMap.Clear();

                        // Groups events by ObjectID. Events (obj 5, idx 1), (obj 5, idx 2) and
                        // (obj 7, idx 3) give the list map {5:[e1,e2], 7:[e3]} and the ID map
                        // {5:{1,2}, 7:{3}}.
                        foreach(var pqEvent in FENROBEXApplication.Instance.ServerMobilePQEventsToShow)
                        {
                            List<MobilePQEvent> compEventsList;
                            if (!FENROBEXApplication.Instance.CompIDToMobilePQEventListMap.TryGetValue(pqEvent.ObjectID, out compEventsList))
                            {
                                compEventsList = new List<MobilePQEvent>();
                                HashSet<long> compIDSet = new HashSet<long>();
                                FENROBEXApplication.Instance.CompIDToMobilePQEventIDMap.Add(pqEvent.ObjectID, compIDSet);
                                FENROBEXApplication.Instance.CompIDToMobilePQEventListMap.Add(pqEvent.ObjectID, compEventsList);
                            }
                            compEventsList.Add(pqEvent);
                            // The indexer can rely on the key existing because the set was added
                            // together with the list above. Duplicate SystemIndex values collapse
                            // in the HashSet.
                            FENROBEXApplication.Instance.CompIDToMobilePQEventIDMap[pqEvent.ObjectID].Add(pqEvent.SystemIndex);
                        }
                    }

                     // Jumps to the top after every update, so rows inserted at the front are in
                     // view.
                     _recyclerView.GetLayoutManager().ScrollToPosition(0);

                        //Update the flag on the end visible, if it changed.
                        if (0 < FENROBEXApplication.Instance.ServerPQEventsToRemoveSet.Count || (0 < FENROBEXApplication.Instance.ServerPQEventsToAddList.Count && _isPageVisible))
                        {
                            // Set when anything was removed, or when rows were added while the
                            // page is visible.
                            _scrollListener.IsNeedToUpdateState = true;
                        }

                    // The pending collections are cleared only after they have been applied. An
                    // exception earlier skips this, leaving them for the next update.
                    FENROBEXApplication.Instance.ServerPQEventsToRemoveSet.Clear();
                    FENROBEXApplication.Instance.ServerPQEventsToAddList.Clear();
                    }
                catch (Exception)
                {
                    //Catch error and return
                }
                finally
                {
                    FENROBEXApplication.Instance.IsRefreshingServicePQEvent = false;
                    // Signalled on both success and failure, so a waiter on this handle is not
                    // left blocked by an exception.
                    FENROBEXApplication.Instance.UpdateServerPQEventWaitHandle.Set();
                }
            });
        }

        /// <summary>
        /// Adapter over its own List&lt;MobilePQEvent&gt;. ItemCount reads that list directly, so
        /// callers that change EventsList must send the matching notify calls.
        /// </summary>
        public class SimplePQEventRecyclerViewAdapter : RecyclerView.Adapter
        {
            private int mBackground;
            private List<MobilePQEvent> mValues;
            private Android.Content.Res.Resources mResource;
            private Dictionary<int, int> mCalculatedSizes;


            private readonly TypedValue mTypedValue = new TypedValue();

            public SimplePQEventRecyclerViewAdapter(Context context, List<MobilePQEvent> items, Android.Content.Res.Resources res)
            {
                // Resolves the theme's selectableItemBackground attribute to a resource ID once.
                // OnCreateViewHolder then applies it to every row as touch feedback.
                context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, mTypedValue, true);
                mBackground = mTypedValue.ResourceId;
                // Copies the incoming list, so later changes to the caller's list do not reach the
                // adapter.
                mValues = new List<MobilePQEvent>(items);
                mResource = res;
                mCalculatedSizes = new Dictionary<int, int>();
            }

            public override int ItemCount
            {
                get { return mValues.Count; }
            }

            /// <summary>
            /// The setter swaps the list reference without notifying. The caller must call
            /// NotifyDataSetChanged, as the update handler does.
            /// </summary>
            public List<MobilePQEvent> EventsList
            {
                set
                {
                    mValues = value;
                }
                get
                {
                    return mValues;
                }
            }

            // Replace the contents of a view (invoked by the layout manager)
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Any exception while binding, including a holder of another type, is swallowed,
                // and the row keeps its previous text.
                var lHolder = holder as PQEventViewHolder;

                try
                {
                    var curMobileEvent = mValues[position];

                    // When an event has no description, the row falls back to the description text
                    // of its Class value.
                    if (!string.IsNullOrEmpty(curMobileEvent.Description))
                    {
                        lHolder.mEventNameView.Text = curMobileEvent.Description;
                    }
                    else
                    {
                        lHolder.mEventNameView.Text = EnumHelper.Description(curMobileEvent.Class);
                    }
                    

                    //recalculate  according to the utc offset
                    lHolder.mEventStartTimeView.Text = curMobileEvent.StartTime.Add(FENROBEXApplication.Instance.UTCOffset).ToString(FENROBEXApplication.Instance.TimeWithoutMilliSec);
                    // The component label is looked up from the event's ObjectID.
                    lHolder.mComponentView.Text = FENROBEXApplication.Instance.GetComponentName(curMobileEvent.ObjectID);

                    // The indicator TextView's colour and text are both set from the event by the
                    // application helper.
                    FENROBEXApplication.Instance.SetPQEventColorAndText(lHolder.mCustomTextImageView, curMobileEvent);
                }
                catch (Exception)
                {

                }
            }


            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // The row is inflated against the parent to get its layout params but not
                // attached, because RecyclerView attaches rows itself.
                View itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.eventlayout, parent, false);

                // Applies the theme background resolved in the constructor.
                itemView.SetBackgroundResource(mBackground);
                return new PQEventViewHolder(itemView);
            }

        }

        //Specific viewholder for FENROBEX event object.
        public class PQEventViewHolder : RecyclerView.ViewHolder
        {
            public string mBoundString;
            public readonly TextView mEventNameView;
            public readonly TextView mEventStartTimeView;
            public readonly TextView mComponentView;
            public readonly TextView mCustomTextImageView;

            /// <summary>
            /// The four TextViews are looked up once per holder, so binding does not call
            /// FindViewById again for each row.
            /// </summary>
            public PQEventViewHolder(View view) : base(view)
            {
                mEventNameView = view.FindViewById<TextView>(Resource.Id.eventname);
                mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.startdatetime);
                mComponentView = view.FindViewById<TextView>(Resource.Id.componentlabel);
                mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.custom_text_img);
            }

            public PQEventViewHolder(View view, Action<int> listener) : base(view)
            {
                mEventNameView = view.FindViewById<TextView>(Resource.Id.eventname);
                mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.startdatetime);
                mComponentView = view.FindViewById<TextView>(Resource.Id.componentlabel);
                mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.custom_text_img);
            }

            public override string ToString()
            {
                // Appends the event name text to the base description, which helps when debugging
                // holders.
                return base.ToString() + " '" + mEventNameView.Text;
            }
        }
    }
}
