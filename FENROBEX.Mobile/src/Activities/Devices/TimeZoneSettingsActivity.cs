/*
 * Shows a list of time zone offset strings read from a string-array resource and returns the one
 * the user taps. OnCreate sets the layout and toolbar, then SetUpRecycleView connects the nested
 * adapter and view holder to the list and attaches a click handler. A tap finishes the activity
 * with Result.Ok and the row index under the "timeZoneSettings" extra. The toolbar's up button
 * finishes it with Result.Canceled and no data. The static IsRunning flag is set true in OnStart
 * and false in OnStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Helpers;

namespace FENROBEX.Mobile.Activities.Devices
{
    [Activity(Label = "TimeZoneSettingsActivity", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class TimeZoneSettingsActivity : BaseActivity
    {
        RecyclerView _recyclerView;
        TimeZoneOffsetRecyclerViewAdapter _timeZoneOffsetRecyclerViewAdapter;

        /// <summary>
        /// Static, so every instance shares it and it can be read without an instance; it holds
        /// whatever the last OnStart or OnStop call set.
        /// </summary>
        public static bool IsRunning { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.time_zone_fragment_layout);
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            // UI

            // Setup back button in toolbar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_time_zone_setting);
            if (toolbar != null)
            {
                // The toolbar has to be installed as the support action bar before
                // SupportActionBar is used below, or that property has no toolbar behind it.
                SetSupportActionBar(toolbar);
                // Setup back button in toolbar
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // Setup title
            SupportActionBar.Title = "Settings - Time Zone";

            // Get recycle view
            this._recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview);
            // Runs after SetContentView and the FindViewById above, because SetUpRecycleView reads
            // _recyclerView and the resources of the inflated layout.
            SetUpRecycleView();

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

        private void SetUpRecycleView()
        {
            try
            {
                // The rows keep this array's order, so a row's position is also its index in
                // time_zone_format_array, which is what the click handler posts back.
                String[] timeZoneFormatArray = Resources.GetStringArray(Resource.Array.time_zone_format_array);
                // A RecyclerView draws no rows until it has a layout manager; LinearLayoutManager
                // stacks them vertically in array order.
                _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));

                // Draw divider line between items
                var drawable = ContextCompat.GetDrawable(this, Resource.Drawable.grey_item_divider_line);
                var divider = new DividerItemDecoration(_recyclerView.Context, DividerItemDecoration.Vertical);
                divider.Drawable = drawable;
                SimpleItemDecoration simpleItemDecoration = new SimpleItemDecoration(drawable);
                this._recyclerView.AddItemDecoration(simpleItemDecoration);

                // improve performance if you know that changes in content do not change the layout size of the RecyclerView
                this._recyclerView.HasFixedSize = true;

                // Set up a data source adapter for the recyclerview to and also register click events
                _timeZoneOffsetRecyclerViewAdapter = new TimeZoneOffsetRecyclerViewAdapter(_recyclerView.Context, timeZoneFormatArray.ToList(), Resources);
                // ToList above gave the adapter its own List copy of the array, so the adapter's
                // ValList holds the same strings in the same order.
                this._recyclerView.SetAdapter(_timeZoneOffsetRecyclerViewAdapter);

                // The handler receives the tapped row's position; for example, tapping the third
                // row posts back 2.
                _recyclerView.SetItemClickListener((rv, position, view) =>
                {
                    // Post back the index of the selected time zone offset
                    var resultIntent = new Intent();
                    resultIntent.PutExtra("timeZoneSettings", position);
                    // SetResult is called before Finish so that the caller receives Result.Ok
                    // together with the index.
                    this.SetResult(Result.Ok, resultIntent);
                    this.Finish();
                });
            }
            catch (Exception excp)
            {
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Sets Canceled with no intent before going back, so the caller can tell
                    // leaving by the up button apart from a pick.
                    this.SetResult(Result.Canceled, null);
                    OnBackPressed();
                    // Returning true marks the home item as handled, so the base handling of it
                    // does not also run.
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }


        /// <summary>
        /// Binds each string in a list to one row and gives every row the theme's selectable item
        /// background for touch feedback.
        /// </summary>
        public class TimeZoneOffsetRecyclerViewAdapter : RecyclerView.Adapter
        {
            private readonly TypedValue mTypedValue = new TypedValue();
            private int mBackground;
            private List<string> mValues;
            private Android.Content.Res.Resources mResource;
            private Dictionary<int, int> mCalculatedSizes;

            public TimeZoneOffsetRecyclerViewAdapter(Context context, List<string> items, Android.Content.Res.Resources res)
            {
                // With resolveRefs set to true, mTypedValue ends up holding the referenced
                // drawable's resource id, which OnCreateViewHolder then applies to each new row.
                context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, mTypedValue, true);
                mBackground = mTypedValue.ResourceId;
                mValues = items;
                mResource = res;
            }

            /// <summary>
            /// The count comes straight from the list passed in, so if that list changes, the
            /// adapter must be notified before the view shows the change.
            /// </summary>
            public override int ItemCount => mValues.Count;

            public List<string> ValList => mValues;

            /// <summary>
            /// The holder comes from OnCreateViewHolder, so the cast yields a
            /// TimeZoneSelectionViewHolder; the row shows the string at position unchanged.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var simpleHolder = holder as TimeZoneSelectionViewHolder;
                try
                {
                    string item = mValues[position];
                    simpleHolder.mTimeZoneUTCOffsetTxtView.Text = item;
                }
                catch (Exception ex)
                {
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // attachToRoot is false because RecyclerView adds the row to the parent itself;
                // parent is still passed so the row layout's layout params apply.
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.time_zone_item_layout, parent, false);
                view.SetBackgroundResource(mBackground);
                return new TimeZoneSelectionViewHolder(view);
            }
        }

        /// <summary>
        /// Keeps the row's offset TextView so binding sets its text without searching the view tree
        /// again.
        /// </summary>
        public class TimeZoneSelectionViewHolder : RecyclerView.ViewHolder
        {
            public string mBoundString;
            public readonly TextView mTimeZoneUTCOffsetTxtView;

            public TimeZoneSelectionViewHolder(View view) : base(view)
            {
                mTimeZoneUTCOffsetTxtView = view.FindViewById<TextView>(Resource.Id.time_zone_offset_txt_view);
            }
            public TimeZoneSelectionViewHolder(View view, Action<int> listener) : base(view)
            {
                mTimeZoneUTCOffsetTxtView = view.FindViewById<TextView>(Resource.Id.time_zone_offset_txt_view);
            }

            /// <summary>
            /// Appends the row's current text to the base description.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + " '" + mTimeZoneUTCOffsetTxtView.Text;
            }
        }
    }
}

namespace FENROBEX.Mobile
{
    /// <summary>
    /// Implementers are told, through a flag, whether the service connection state changed.
    /// </summary>
    public interface IUpdateUIServiceConnectionState
    {
        void UpdateUIServiceConnectionState(Boolean isConnectionStateChanged);
    }
}
