/*
 * Lists server system events in a RecyclerView and keeps that list in step with the application
 * singleton's shared event store. Setup copies the store under its read lock into the adapter. The
 * ServerSystemEventsUpdated handler runs on the UI thread and applies the store's pending remove
 * set and add list to the adapter's list. If the counts still differ, it replaces the whole list
 * and rebuilds the component-ID maps. Pull-to-refresh reloads from the server on a worker thread,
 * and the sort menu items sort on a worker thread and then notify on the UI thread. After each
 * applied update, and after each sort continuation, UpdateSerevrSystemEventWaitHandle is set.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace FENROBEX.Mobile.Fragments.Component
{
    public class ServiceSystemEventsFragment : PageFragment, SwipeRefreshLayout.IOnRefreshListener
    {
        private List<MobileSystemEvent> _events;
        private FragmentActivity _myContext;
        private View _view;
        private SimpleSystemEventRecyclerViewAdapter _simpleSystemEventRecyclerViewAdapter;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private View _rootView;

        public override void OnAttach(Context context)
        {
            // The host must be a FragmentActivity or this cast throws. It is kept for
            // RunOnUiThread in the update handler and for the snackbar calls.
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android does not call OnCreateOptionsMenu, and the sort items
            // would never appear.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menuInflater.Inflate(Resource.Menu.event_menu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.SortEventTimeMenuItem:
                    if (_simpleSystemEventRecyclerViewAdapter != null)
                    {
                        // The scheduler is captured here on the UI thread, so the continuation
                        // below runs on the UI thread and may notify the adapter.
                        var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        // The sort runs on the thread pool and gets the adapter's own list plus
                        // the shared wait handle. A true result makes the continuation refresh
                        // every row.
                        Task<bool> task = Task.Run<bool>(() => FENROBEXApplication.Instance.SortEventByTimeIfNeeded(_simpleSystemEventRecyclerViewAdapter.SystemEventsList,
                            FENROBEXApplication.Instance.UpdateSerevrSystemEventWaitHandle));
                        task.ContinueWith((prevTask) =>
                        {
                            if (prevTask.Result)
                                _simpleSystemEventRecyclerViewAdapter.NotifyItemRangeChanged(0, _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count);
                            // This is set after the optional notify, whether or not the order
                            // changed.
                            FENROBEXApplication.Instance.UpdateSerevrSystemEventWaitHandle.Set();
                        }, scheduler);
                    }
                    return true;
                case Resource.Id.SortEventTypeMenuItem:
                    if (_simpleSystemEventRecyclerViewAdapter != null)
                    {
                        var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        // Same flow as the time sort, but the list and wait handle go to the
                        // type-based sort.
                        Task<bool> task = Task.Run<bool>(() => FENROBEXApplication.Instance.SortEventByTypeIfNeeded(_simpleSystemEventRecyclerViewAdapter.SystemEventsList,
                            FENROBEXApplication.Instance.UpdateSerevrSystemEventWaitHandle));
                        task.ContinueWith((prevTask) =>
                        {
                            if (prevTask.Result)
                                _simpleSystemEventRecyclerViewAdapter.NotifyItemRangeChanged(0, _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count);
                            FENROBEXApplication.Instance.UpdateSerevrSystemEventWaitHandle.Set();
                        }, scheduler);
                    }
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.fragment_serviceevents_list, container, false);
            _rootView = Activity.Window.DecorView.FindViewById(Resource.Id.coordinatorLayoutContainer);

            // Set the adapter
            _recyclerView = _view.FindViewById<RecyclerView>(Resource.Id.SystemEventsRecyclerView);
            _swipeRefreshLayout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.pullToRefresh);
            _swipeRefreshLayout.SetOnRefreshListener(this);
            SetUPRecyclerView();
            // Removing before adding keeps one subscription when the view is created again.
            // OnDestroyView removes it too.
            FENROBEXApplication.Instance.ServerSystemEventsUpdated -= Instance_UpdateEventsByService;
            FENROBEXApplication.Instance.ServerSystemEventsUpdated += Instance_UpdateEventsByService;

            return _view;
        }

        /// <summary>
        /// Runs as the SwipeRefreshLayout callback. After the await it resumes on the UI
        /// synchronization context, so the spinner is turned off on the UI thread.
        /// </summary>
        public async void OnRefresh()
        {
            _swipeRefreshLayout.Refreshing = true;
            PQZStatus status = await Task.Run(() => FENROBEXApplication.Instance.LoadSystemEventsFromServer(true));
            _swipeRefreshLayout.Refreshing = false;
            // Passes the page visibility flag and the load status along, and keeps the returned
            // snackbar in _pageSnackbar.
            _pageSnackbar = FENROBEXApplication.ShowSnackbarFromUserRefreshIfFragmentVisible(_isPageVisible, _myContext, _recyclerView, status);
        }

        public override void OnStart()
        {
            base.OnStart();
            // When the page is visible on start, the scroll listener is asked to update its state.
            if (_isPageVisible)
                _scrollListener.IsNeedToUpdateState = true;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Detaching here stops store updates from reaching this fragment's destroyed views.
            FENROBEXApplication.Instance.ServerSystemEventsUpdated -= Instance_UpdateEventsByService;
        }

        void Instance_UpdateEventsByService(object sender, EventArgs e)
        {
            // The flag is raised before the work is posted. The finally block below clears it on
            // both success and failure.
            FENROBEXApplication.Instance.IsRefreshingServiceSystemEvent = true;
            // The event can be raised off the UI thread, and every adapter and view change must
            // happen on it.
            _myContext.RunOnUiThread(() =>
            {
                int startingPosition = 0;
                try
                {
                    int iter = _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count;
                    // Walks backwards so RemoveAt does not shift indices not yet visited. For a
                    // list of 5 with indices 1 and 3 in the remove set, 3 goes first and 1 still
                    // points at the same item.
                    for (int i = iter - 1; i >= startingPosition; i--)
                        if (FENROBEXApplication.Instance.ServerSystemEventsToRemoveSet.Contains(_simpleSystemEventRecyclerViewAdapter.SystemEventsList[i]))
                        {
                            _simpleSystemEventRecyclerViewAdapter.SystemEventsList.RemoveAt(i);
                            _simpleSystemEventRecyclerViewAdapter.NotifyItemRemoved(i);
                        }
                    // New events are prepended in add-list order. Each NotifyItemInserted(0) then
                    // reports one more row at the top, so the notify count matches the number
                    // inserted.
                    _simpleSystemEventRecyclerViewAdapter.SystemEventsList.InsertRange(0, FENROBEXApplication.Instance.ServerSystemEventsToAddList);
                    for (int i = 0; i < FENROBEXApplication.Instance.ServerSystemEventsToAddList.Count; i++)
                        _simpleSystemEventRecyclerViewAdapter.NotifyItemInserted(0);
                    // A count check catches drift between the adapter and the store. For example,
                    // 10 rows minus 2 removed plus 3 added gives 11; if the store holds 12, the
                    // list is replaced by a copy and fully redrawn.
                    if (_simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count != FENROBEXApplication.Instance.ServerSystemEvents.Count)
                    {
                        _simpleSystemEventRecyclerViewAdapter.SystemEventsList = new List<MobileSystemEvent>(FENROBEXApplication.Instance.ServerSystemEvents);
                        _simpleSystemEventRecyclerViewAdapter.NotifyDataSetChanged();

                        // The maps are rebuilt only on this full-replace path. Each ObjectID gets
                        // its list of events and a set of their SystemIndex values; a repeated
                        // SystemIndex for one ObjectID is stored once.
                        FENROBEXApplication.Instance.CompIDToSystemEventListMap.Clear();
                        FENROBEXApplication.Instance.CompIDToMobileSystemEventIDMap.Clear();
                        foreach (MobileSystemEvent mobileSystemEvent in FENROBEXApplication.Instance.ServerSystemEvents)
                        {
                            List<MobileSystemEvent> systemEventList;
                            HashSet<long> mobileSystemEventIDList;
                            // Both maps get a new entry for an ObjectID at the same time, so the
                            // indexer below always finds the ID set.
                            if (!FENROBEXApplication.Instance.CompIDToSystemEventListMap.TryGetValue(mobileSystemEvent.ObjectID, out systemEventList))
                            {
                                systemEventList = new List<MobileSystemEvent>();
                                mobileSystemEventIDList = new HashSet<long>();
                                FENROBEXApplication.Instance.CompIDToMobileSystemEventIDMap.Add(mobileSystemEvent.ObjectID, mobileSystemEventIDList);
                                FENROBEXApplication.Instance.CompIDToSystemEventListMap.Add(mobileSystemEvent.ObjectID, systemEventList);
                            }
                            systemEventList.Add(mobileSystemEvent);
                            FENROBEXApplication.Instance.CompIDToMobileSystemEventIDMap[mobileSystemEvent.ObjectID].Add(mobileSystemEvent.SystemIndex);
                        }
                    }
                    // Scrolls to the top so the prepended events are in view.
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                    //indicates that we need to notify
                    if (0 < FENROBEXApplication.Instance.ServerSystemEventsToRemoveSet.Count ||
                        0 < FENROBEXApplication.Instance.ServerSystemEventsToAddList.Count && _isPageVisible)
                        _scrollListener.IsNeedToUpdateState = true;
                    // The pending collections are cleared only when the update succeeds. If an
                    // exception is thrown they keep their contents.
                    FENROBEXApplication.Instance.ServerSystemEventsToRemoveSet.Clear();
                    FENROBEXApplication.Instance.ServerSystemEventsToAddList.Clear();
                }
                catch (Exception)
                {
                    //Isn't support updating event
                }
                finally
                {
                    // This runs even after an exception, so the busy flag always drops and any
                    // waiter on the handle is released.
                    FENROBEXApplication.Instance.IsRefreshingServiceSystemEvent = false;

                    FENROBEXApplication.Instance.UpdateSerevrSystemEventWaitHandle.Set();
                }
            });
        }

        private void SetUPRecyclerView()
        {
            try
            {
                // The read lock covers only the copy. After that the fragment works on its own
                // list and never holds the store's lock.
                FENROBEXApplication.Instance.ServerSystemEventRWLock.EnterReadLock();
                try
                {
                    _events = new List<MobileSystemEvent>(FENROBEXApplication.Instance.ServerSystemEvents);
                }
                finally
                {
                    FENROBEXApplication.Instance.ServerSystemEventRWLock.ExitReadLock();
                }

                _linearLayoutManager = new LinearLayoutManager(_recyclerView.Context);
                _recyclerView.SetLayoutManager(_linearLayoutManager);
                // The adapter copies _events again, so SystemEventsList is a separate list from
                // _events. All later edits go through SystemEventsList.
                _simpleSystemEventRecyclerViewAdapter = new SimpleSystemEventRecyclerViewAdapter(_recyclerView.Context, _events, Activity.Resources);
                _recyclerView.SetAdapter(_simpleSystemEventRecyclerViewAdapter);
                _adapter = _simpleSystemEventRecyclerViewAdapter;
                AndroidX.AppCompat.Widget.Toolbar toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_main);
                AppBarLayout appBar = Activity.FindViewById<AppBarLayout>(Resource.Id.appbar_main);
                // The visibility flag is passed by value when the listener is built. Later changes
                // reach it only through IsNeedToUpdateState.
                _scrollListener = new ScrollListener(_isPageVisible, _linearLayoutManager, _simpleSystemEventRecyclerViewAdapter, toolbar, appBar);
                _recyclerView.AddOnScrollListener(_scrollListener);
                // The tapped event goes to SystemEventActivity through the singleton's
                // CurMobileSystemEvent, not through intent extras.
                _recyclerView.SetItemClickListener((rv, position, view) =>
                {
                    Context context = view.Context;
                    try
                    {

                        int itemsSize = _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count;
                        // An empty list does nothing. A position outside the list throws, and the
                        // catch below shows a snackbar with DB_UNSUPPORTED_SYSEVENT.
                        if (0 < itemsSize)
                        {
                            MobileSystemEvent curMobileSystemEvent = _simpleSystemEventRecyclerViewAdapter.SystemEventsList[position];
                            FENROBEXApplication.Instance.CurMobileSystemEvent = curMobileSystemEvent;
                            var intent = new Intent(context, typeof(SystemEventActivity));
                            context.StartActivity(intent);
                        }
                    }
                    catch (Exception)
                    {
                        _pageSnackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_isPageVisible, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _recyclerView, PQZStatus.DB_UNSUPPORTED_SYSEVENT,
                           -1, ConnectionEnum.ServiceConnected);
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Binds rows from mValues. ItemCount always reflects whatever list is currently assigned.
        /// </summary>
        public class SimpleSystemEventRecyclerViewAdapter : RecyclerView.Adapter
        {
            int mBackground;
            List<MobileSystemEvent> mValues;
            Android.Content.Res.Resources mResource;
            readonly TypedValue mTypedValue = new TypedValue();

            public SimpleSystemEventRecyclerViewAdapter(Context context, IEnumerable<MobileSystemEvent> items, Android.Content.Res.Resources res)
            {
                // Resolves the theme's selectableItemBackground to a resource id once, and each
                // created row uses it as its background.
                context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, mTypedValue, true);
                mBackground = mTypedValue.ResourceId;
                mResource = res;
                // Copies the incoming sequence, so later changes to the caller's collection do not
                // affect the rows.
                mValues = new List<MobileSystemEvent>(items);
            }

            public override int ItemCount
            {
                get { return mValues.Count; }
            }

            public List<MobileSystemEvent> SystemEventsList
            {
                get
                {
                    return mValues;
                }
                // Replacing the list sends no notification. The caller must notify, as the update
                // handler does with NotifyDataSetChanged.
                set
                {
                    mValues = value;
                }
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                SystemEventViewHolder systemEventViewHolder = holder as SystemEventViewHolder;
                try
                {
                    // The start time is shifted by UTCOffset before formatting. Any exception here
                    // is swallowed, and a recycled row keeps its previous text.
                    var item = mValues[position];
                    systemEventViewHolder.mEventNameView.Text = EnumHelper.Description(item.Class);
                    systemEventViewHolder.mEventStartTimeView.Text = item.StartTime.Add(FENROBEXApplication.Instance.UTCOffset).
                        ToString(FENROBEXApplication.Instance.TimeWithoutMilliSec);
                    SetEventTypeImage(systemEventViewHolder.mCustomTextImageView, item);
                    systemEventViewHolder.mCustomTextCompVirtualNameView.Text = FENROBEXApplication.Instance.GetComponentName(item.ObjectID);

                }
                catch (Exception)
                {
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.fragment_serviceevent, parent, false);
                itemView.SetBackgroundResource(mBackground);
                return new SystemEventViewHolder(itemView);
            }

            public void SetEventTypeImage(TextView customTextImageView, SystemEvent systemEvent)
            {
                // This assumes the badge background is a GradientDrawable. SetColor below changes
                // that drawable directly.
                GradientDrawable background = (GradientDrawable)customTextImageView.Background;
                customTextImageView.SetTextColor(Android.Graphics.Color.White);
                // Class is read as an unsigned 16-bit value, so ranges run 0 to 65535. For
                // example, 1500, 21500 and 30990 map to "W", 2500 maps to "E", and 5000 matches no
                // range and gets "N".
                ushort intClass = (ushort)systemEvent.Class;
                if ((0 <= intClass && intClass < 1000) ||
                    (20000 <= intClass && intClass < 21000))
                {
                    customTextImageView.Text = "I";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Info]));
                }
                else if ((1000 <= intClass && intClass < 2000) ||
                    (21000 <= intClass && intClass < 22000) ||
                    intClass == 30990)
                {
                    customTextImageView.Text = "W";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Warning]));
                }
                else if ((2000 <= intClass && intClass < 3000) ||
                    (22000 <= intClass && intClass < 23000))
                {
                    customTextImageView.Text = "E";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Error]));
                }
                else if ((10000 <= intClass && intClass < 10999) ||
                    (25000 <= intClass && intClass < 26000))
                {
                    customTextImageView.Text = "I";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Info]));
                }
                else if ((11000 <= intClass && intClass < 12000) ||
                    (26000 <= intClass && intClass < 27000))
                {
                    customTextImageView.Text = "W";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Warning]));
                }
                else if ((12000 <= intClass && intClass < 13000) ||
                    (27000 <= intClass && intClass < 28000))
                {
                    customTextImageView.Text = "E";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Error]));
                }
                else
                {
                    customTextImageView.Text = "N";
                    background.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.NORMAL]));
                }
            }

            /// <summary>
            /// Looks up the four row TextViews once, so binding does not search the view tree
            /// again.
            /// </summary>
            public class SystemEventViewHolder : RecyclerView.ViewHolder
            {
                public readonly TextView mEventNameView;
                public readonly TextView mEventStartTimeView;
                public readonly TextView mCustomTextImageView;
                public readonly TextView mCustomTextCompVirtualNameView;

                public SystemEventViewHolder(View view)
                    : base(view)
                {
                    mEventNameView = view.FindViewById<TextView>(Resource.Id.SystemEventListNameTextView);
                    mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.SystemEventListTimeTextView);
                    mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.CustomTextViewImage);
                    mCustomTextCompVirtualNameView = view.FindViewById<TextView>(Resource.Id.SystemEventMonitorTextView);
                }

                public SystemEventViewHolder(View view, Action<int> listener)
                    : base(view)
                {
                    mEventNameView = view.FindViewById<TextView>(Resource.Id.SystemEventListNameTextView);
                    mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.SystemEventListTimeTextView);
                    mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.CustomTextViewImage);
                    mCustomTextCompVirtualNameView = view.FindViewById<TextView>(Resource.Id.SystemEventMonitorTextView);
                }

                public override string ToString()
                {
                    // Appends the event name text to the default ToString result for debugging
                    // output.
                    return base.ToString() + " '" + mEventNameView.Text;
                }
            }
        }
    }
}
