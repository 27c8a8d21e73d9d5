/*
 * Shows the current component's system events in a swipe-to-refresh list, one row per event with
 * its class description, start time and a lettered severity badge. The adapter starts from a copy
 * of the application's CompSystemEvents taken under CompSystemEventRWLock. Between OnStart and
 * OnStop the fragment listens to CompSystemEventsUpdated and applies the application's removal set
 * and addition list on the UI thread, replacing the list wholesale when counts disagree. The sort
 * menu actions and the update handler both set UpdateCompSystemEventWaitHandle once they have
 * finished with the adapter list. Visibility from UserVisibleHint drives the toolbar and app bar
 * through the scroll listener and dismisses any snackbar.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.AppBar;
using Google.Android.Material.Snackbar;
using Java.IO;
using Java.Lang;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Mobile.Activities;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Translator;

namespace FENROBEX.Mobile.Fragments.Component
{
    /// <summary>
    /// Implements IOnRefreshListener so that the swipe gesture calls OnRefresh; OnCreateView
    /// registers this instance with the SwipeRefreshLayout.
    /// </summary>
    public class ComponentSystemEventsFragment : AndroidX.Fragment.App.Fragment, SwipeRefreshLayout.IOnRefreshListener
    {
        private List<MobileSystemEvent> _events;
        /// <summary>
        /// Set in OnAttach by a cast, so a host that is not a FragmentActivity throws there. Used
        /// for RunOnUiThread and as the snackbar context.
        /// </summary>
        private FragmentActivity _myContext;
        private RecyclerView _recyclerView;
        private SimpleSystemEventRecyclerViewAdapter _simpleSystemEventRecyclerViewAdapter;
        private View _view;
        private SwipeRefreshLayout _swipeRefreshLayout;
        /// <summary>
        /// The activity's content view rather than this fragment's view, used as the anchor for
        /// snackbars.
        /// </summary>
        private View _rootView;
        /// <summary>
        /// Last snackbar shown by a refresh or a failed row click, kept so that hiding the fragment
        /// can dismiss it.
        /// </summary>
        private Snackbar _snackbar;
        /// <summary>
        /// Backing field for UserVisibleHint, false until the host marks the fragment visible.
        /// Passed by value to the scroll listener and snackbar helpers.
        /// </summary>
        private bool _userVisibleHint = false;
        private LinearLayoutManager _linearLayoutManager = null;

        /// <summary>
        /// Created in SetUPRecyclerView, so it is null until OnCreateView has run.
        /// </summary>
        private ScrollListener _scrollListener;

        public override bool UserVisibleHint
        {
            get => _userVisibleHint;
            set
            {
                _userVisibleHint = value;

                // The setter can run before the view exists or while detached; the null and
                // IsAdded checks keep it from touching the RecyclerView or Activity in those
                // states.
                if (_userVisibleHint && _scrollListener != null && IsAdded)
                {
                    _scrollListener.IsNeedToUpdateState = true;
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                    FENROBEXApplication.Instance.UpdateToolbarBehaviour(_linearLayoutManager, _simpleSystemEventRecyclerViewAdapter, Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar), Activity.FindViewById<AppBarLayout>(Resource.Id.app_bar));
                    Activity.FindViewById<AppBarLayout>(Resource.Id.app_bar).SetExpanded(true, true);
                    // Raised again after ScrollToPosition and SetExpanded so that it is true once
                    // any scroll callbacks from those calls have run.
                    _scrollListener.IsNeedToUpdateState = true;
                }

                // Hiding the page dismisses its snackbar so it does not stay over another page.
                if (!_userVisibleHint && _snackbar != null)
                {
                    _snackbar.Dismiss();
                }
            }
        }

        public override void OnAttach(Context context)
        {
            _myContext = (FragmentActivity)context;
            base.OnAttach(context);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag OnCreateOptionsMenu is not called and the sorting menu is not
            // added to the toolbar.
            HasOptionsMenu = true;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menuInflater.Inflate(Resource.Menu.sorting_menu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_sort_by_time:
                    {
                        var adapter = _simpleSystemEventRecyclerViewAdapter;
                        if (adapter != null)
                        {
                            // Captured on the UI thread before Task.Run so that the continuation
                            // runs back on the UI thread, where adapter notifications must be
                            // made.
                            TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                            // Sorts the adapter's own list in place off the UI thread and returns
                            // whether the order changed. The wait handle is passed in, and the
                            // continuation sets it afterwards.
                            var bgRunningTask = Task.Run(() => FENROBEXApplication.Instance.SortEventByTimeIfNeeded(adapter.SystemEventsList, FENROBEXApplication.Instance.UpdateCompSystemEventWaitHandle));

                            bgRunningTask.ContinueWith((prevTask) =>
                            {
                                if (prevTask.Result)
                                {
                                    // Redraws every row in place rather than animating moves; with
                                    // 50 events this is NotifyItemRangeChanged(0, 50).
                                    adapter.NotifyItemRangeChanged(0, adapter.SystemEventsList.Count);
                                }
                                // Set on both paths, whether or not the order changed.
                                FENROBEXApplication.Instance.UpdateCompSystemEventWaitHandle.Set();
                            }, taskScheduler);
                        }
                        // The item counts as handled even when the adapter does not exist yet.
                        return true;
                    }
                case Resource.Id.action_sort_by_severity:
                    {
                        var adapter = _simpleSystemEventRecyclerViewAdapter;
                        if (adapter != null)
                        {
                            TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                            // Same pattern as the time sort, ordering by event type instead.
                            var bgRunningTask = Task.Run(() => FENROBEXApplication.Instance.SortEventByTypeIfNeeded(adapter.SystemEventsList, FENROBEXApplication.Instance.UpdateCompSystemEventWaitHandle));

                            bgRunningTask.ContinueWith((prevTask) =>
                            {
                                if (prevTask.Result)
                                {
                                    adapter.NotifyItemRangeChanged(0, adapter.SystemEventsList.Count);
                                }
                                FENROBEXApplication.Instance.UpdateCompSystemEventWaitHandle.Set();
                            }, taskScheduler);
                        }
                        return true;
                    }
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            _view = inflater.Inflate(Resource.Layout.activity_system_event_list, container, false);

            _rootView = Activity.Window.DecorView.FindViewById(Resource.Id.content);
            _recyclerView = _view.FindViewById<RecyclerView>(Resource.Id.systemEventListRecyclerView);
            _swipeRefreshLayout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            _swipeRefreshLayout.SetOnRefreshListener(this);

            // Needs _recyclerView, which is looked up above.
            SetUPRecyclerView();
            return _view;
        }
        /// <summary>
        /// async void because the listener callback returns void; the await resumes on the UI
        /// thread, so Refreshing can be set afterwards.
        /// </summary>
        public async void OnRefresh()
        {
            // Set explicitly so the spinner also shows when OnRefresh is called other than by the
            // gesture.
            _swipeRefreshLayout.Refreshing = true;

            // The fetch for the current component's ID runs on the thread pool and yields only a
            // status; this method never touches the adapter list.
            PQZStatus ret = await Task.Run(() => FENROBEXApplication.Instance.GetLastSystemEventsAsync(FENROBEXApplication.Instance.CurComp.ID));

            _swipeRefreshLayout.Refreshing = false;

            // Reports the status only if the fragment is visible. The snackbar is kept for later
            // dismissal.
            _snackbar = FENROBEXApplication.ShowSnackbarFromUserRefreshIfFragmentVisible(_userVisibleHint, _myContext, _rootView, ret);
        }
        public override void OnStart()
        {
            base.OnStart();

            // If the fragment is already visible when it starts, the scroll listener is told to
            // refresh the toolbar state.
            if (_userVisibleHint)
            {
                _scrollListener.IsNeedToUpdateState = true;
            }

            // Removing before adding keeps the handler from being subscribed twice; removing a
            // handler that is not subscribed has no effect for a C# event.
            FENROBEXApplication.Instance.CompSystemEventsUpdated -= Instance_UpdateCompSystemEvents;
            FENROBEXApplication.Instance.CompSystemEventsUpdated += Instance_UpdateCompSystemEvents;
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

            // While stopped, updates are not applied to this adapter.
            FENROBEXApplication.Instance.CompSystemEventsUpdated -= Instance_UpdateCompSystemEvents;
        }
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
        /// <summary>
        /// May be raised off the UI thread, so all adapter work is posted through RunOnUiThread.
        /// </summary>
        private void Instance_UpdateCompSystemEvents(object sender, EventArgs e)
        {
            // Set on the calling thread before the work is posted, so it already reads true while
            // the work waits in the queue.
            FENROBEXApplication.Instance.IsRefreshingCompSystemEvent = true;
            _myContext.RunOnUiThread(() =>
            {
                try
                {
                    // Walks backwards so that RemoveAt does not shift indexes not yet visited and
                    // each NotifyItemRemoved(i) names the current position. For [A, B, C] with {A,
                    // C} to remove, i=2 removes C and i=0 removes A, leaving [B].
                    int n = _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count;
                    for (int i = n - 1; 0 <= i; i--)
                    {
                        if (FENROBEXApplication.Instance.CompSystemEventsToRemoveSet.Contains(_simpleSystemEventRecyclerViewAdapter.SystemEventsList[i]))
                        {
                            _simpleSystemEventRecyclerViewAdapter.SystemEventsList.RemoveAt(i);
                            _simpleSystemEventRecyclerViewAdapter.NotifyItemRemoved(i);
                        }
                    }

                    // New events go to the top, keeping the order of CompSystemEventsToAddList.
                    _simpleSystemEventRecyclerViewAdapter.SystemEventsList.InsertRange(0, FENROBEXApplication.Instance.CompSystemEventsToAddList);

                    // One NotifyItemInserted(0) per added item; three additions give three inserts
                    // at position 0, covering positions 0 to 2.
                    for (int i = 0; i < FENROBEXApplication.Instance.CompSystemEventsToAddList.Count; i++)
                    {
                        _simpleSystemEventRecyclerViewAdapter.NotifyItemInserted(0);
                    }


                    // Only counts are compared. If the edited list has 40 items and
                    // CompSystemEvents has 42, the adapter gets a fresh 42-item copy and a full
                    // redraw.
                    if (_simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count != FENROBEXApplication.Instance.CompSystemEvents.Count)
                    {
                        _simpleSystemEventRecyclerViewAdapter.SystemEventsList = new List<MobileSystemEvent>(FENROBEXApplication.Instance.CompSystemEvents);
                        _simpleSystemEventRecyclerViewAdapter.NotifyDataSetChanged();
                    }

                    // Scrolls to the top, where the new events were inserted.
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                    // The scroll listener is flagged only when the update both removed and added
                    // events and the fragment is visible.
                    if ((FENROBEXApplication.Instance.CompSystemEventsToRemoveSet.Count > 0) && (FENROBEXApplication.Instance.CompSystemEventsToAddList.Count > 0))
                    {
                        if (_userVisibleHint)
                        {
                            _scrollListener.IsNeedToUpdateState = true;
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // Runs after the try block, whether it completed or its exception was caught, so
                // threads waiting on the handle are released either way.
                FENROBEXApplication.Instance.IsRefreshingCompSystemEvent = false;
                FENROBEXApplication.Instance.UpdateCompSystemEventWaitHandle.Set();
            });


        }
        private void SetUPRecyclerView()
        {
            try
            {
                _linearLayoutManager = new LinearLayoutManager(_recyclerView.Context);
                _recyclerView.SetLayoutManager(_linearLayoutManager);

                List<MobileSystemEvent> systemEventsListCpy = null;
                // The read lock is held only while copying. The adapter gets its own list, so
                // edits to the adapter list do not change CompSystemEvents and new entries in
                // CompSystemEvents do not appear in the adapter list.
                FENROBEXApplication.Instance.CompSystemEventRWLock.EnterReadLock();
                try
                {
                    systemEventsListCpy = new List<MobileSystemEvent>(FENROBEXApplication.Instance.CompSystemEvents);
                }
                finally
                {
                    // Releases the read lock even if the copy throws.
                    FENROBEXApplication.Instance.CompSystemEventRWLock.ExitReadLock();
                }

                _simpleSystemEventRecyclerViewAdapter = new SimpleSystemEventRecyclerViewAdapter(_recyclerView.Context, systemEventsListCpy, Activity.Resources);
                _recyclerView.SetAdapter(_simpleSystemEventRecyclerViewAdapter);

                // Receives the visibility as it is at creation; later changes reach the listener
                // only through IsNeedToUpdateState.
                _scrollListener = new ScrollListener(_userVisibleHint, _linearLayoutManager, _simpleSystemEventRecyclerViewAdapter, Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar), Activity.FindViewById<AppBarLayout>(Resource.Id.app_bar));

                _recyclerView.AddOnScrollListener(_scrollListener);

                _recyclerView.SetItemClickListener((rv, position, view) =>
                {
                    Context context = view.Context;
                    try
                    {
                        int n = _simpleSystemEventRecyclerViewAdapter.SystemEventsList.Count;
                        // With an empty list there is nothing to open, so the click is ignored.
                        if (0 < n)
                        {
                            MobileSystemEvent systemEvent = _simpleSystemEventRecyclerViewAdapter.SystemEventsList[position];
                            // The chosen event reaches SystemEventActivity through the
                            // application's CurMobileSystemEvent, not through intent extras.
                            FENROBEXApplication.Instance.CurMobileSystemEvent = systemEvent;
                            Intent eventIntent = new Intent(context, typeof(SystemEventActivity));
                            context.StartActivity(eventIntent);
                        }
                    }
                    catch (System.Exception)
                    {
                        // If opening the event throws, a snackbar with a fixed status is shown
                        // when the fragment is visible.
                        _snackbar = FENROBEXApplication.ShowSnackbarIfFragmentVisible(_userVisibleHint, FENROBEXApplication.Instance.GeneralConnectionGateway, -1, _myContext, _rootView, (PQZStatus)254, -1, ConnectionEnum.ServiceConnected);
                    }
                });
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Works on the list it is given without copying it. The fragment edits SystemEventsList
        /// directly and then calls the matching notify methods, so every list edit needs a
        /// notification that describes it.
        /// </summary>
        public class SimpleSystemEventRecyclerViewAdapter : RecyclerView.Adapter
        {

            private int mBackground;
            private List<MobileSystemEvent> mValues;
            Resources mResource;

            private readonly TypedValue mTypedValue = new TypedValue();

            public SimpleSystemEventRecyclerViewAdapter(Context context, List<MobileSystemEvent> items, Resources res)
            {
                // Resolves the theme's selectable background once; OnCreateViewHolder applies it
                // to each row for touch feedback.
                context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, mTypedValue, true);
                mBackground = mTypedValue.ResourceId;
                mResource = res;
                mValues = items;
            }

            /// <summary>
            /// The setter only swaps the reference; callers must then call NotifyDataSetChanged, as
            /// the update handler does.
            /// </summary>
            public List<MobileSystemEvent> SystemEventsList { get => mValues; set => mValues = value; }

            public override int ItemCount
            {
                get { return mValues.Count; }
            }


            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var systemEventViewHolder = holder as SystemEventViewHolder;
                try
                {
                    SystemEvent systemEvent = mValues[position];
                    systemEventViewHolder.mEventNameView.Text = EnumHelper.Description(systemEvent.Class);
                    TelroLor.PQZDateTime pqzDateTimePath = systemEvent.StartTime;
                    // The start time is shifted by the application's UTCOffset before formatting;
                    // Add's result is assigned back to the local.
                    pqzDateTimePath = pqzDateTimePath.Add(FENROBEXApplication.Instance.UTCOffset);
                    systemEventViewHolder.mEventStartTimeView.Text = pqzDateTimePath.ToString(FENROBEXApplication.Instance.TimeWithoutMilliSec, 0);

                    SetEventTypeImage(systemEventViewHolder.mCustomTextImageView, systemEvent);
                }
                catch (System.Exception)
                {
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context).
                            Inflate(Resource.Layout.eachsystemevent, parent, false);
                itemView.SetBackgroundResource(mBackground);
                return new SystemEventViewHolder(itemView);
            }

            /// <summary>
            /// Maps the numeric class to a letter and a severity color: 0–999, 10000–10998,
            /// 20000–20999 and 25000–25999 give I (info). 1000–1999, 11000–11999, 21000–21999,
            /// 26000–26999 and 30990 give W (warning). 2000–2999, 12000–12999, 22000–22999 and
            /// 27000–27999 give E (error). Anything else gets N with the debug color. For example,
            /// class 21500 gives W.
            /// </summary>
            public void SetEventTypeImage(TextView customTextImageView, SystemEvent systemEvent)
            {
                // Assumes the badge's background is a GradientDrawable; the cast throws otherwise.
                // Its fill color is set on that background drawable.
                GradientDrawable shapeDrawable = (GradientDrawable)customTextImageView.Background;
                customTextImageView.SetTextColor(Android.Graphics.Color.White);

                ushort pqz_class = (ushort)systemEvent.Class;
                if (((pqz_class >= 0) && (pqz_class < 1000)) || ((pqz_class >= 20000) && (pqz_class < 21000)))
                {
                    customTextImageView.Text = "I";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_INFO]));
                }
                else if (((pqz_class >= 1000) && (pqz_class < 2000)) || ((pqz_class >= 21000) && (pqz_class < 22000)) || (30990 == pqz_class))
                {
                    customTextImageView.Text = "W";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_WARNING]));
                }

                else if (((pqz_class >= 2000) && (pqz_class < 3000)) || ((pqz_class >= 22000) && (pqz_class < 23000)))
                {
                    customTextImageView.Text = "E";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_ERROR]));
                }

                else if (((pqz_class >= 10000) && (pqz_class < 10999)) || ((pqz_class >= 25000) && (pqz_class < 26000)))
                {
                    customTextImageView.Text = "I";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_INFO]));
                }
                else if (((pqz_class >= 11000) && (pqz_class < 12000)) || ((pqz_class >= 26000) && (pqz_class < 27000)))
                {
                    customTextImageView.Text = "W";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_WARNING]));
                }
                else if (((pqz_class >= 12000) && (pqz_class < 13000)) || ((pqz_class >= 27000) && (pqz_class < 28000)))
                {
                    customTextImageView.Text = "E";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_ERROR]));
                }

                else
                {
                    customTextImageView.Text = "N";
                    shapeDrawable.SetColor((int)FENROBEXApplication.ToNativeColor(FENROBEXApplication.EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.PQZ_EVTLOG_SEVERITY_DEBUG]));
                }
            }

            /// <summary>
            /// Looks up the row's three TextViews once, so rebinding does not search the view tree
            /// again.
            /// </summary>
            public class SystemEventViewHolder : RecyclerView.ViewHolder
            {
                public readonly TextView mEventNameView;
                public readonly TextView mEventStartTimeView;
                public readonly TextView mCustomTextImageView;

                public SystemEventViewHolder(View view) : base(view)
                {
                    mEventNameView = view.FindViewById<TextView>(Resource.Id.tvEventName);
                    mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.tvEventStartTime);
                    mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.customText);
                }

                public SystemEventViewHolder(View view, Action<int> listener) : base(view)
                {
                    mEventNameView = view.FindViewById<TextView>(Resource.Id.tvEventName);
                    mEventStartTimeView = view.FindViewById<TextView>(Resource.Id.tvEventStartTime);
                    mCustomTextImageView = view.FindViewById<TextView>(Resource.Id.customText);
                }

                public override string ToString()
                {
                    // Appends the row's event name to the base description.
                    return base.ToString() + " '" + mEventNameView.Text;
                }
            }
        }
    }
}
