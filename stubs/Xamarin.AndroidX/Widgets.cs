// Stand-in for the AndroidX widgets (Xamarin.AndroidX): RecyclerView, ViewPager2 and its fragment adapter,
// SwipeRefreshLayout, CoordinatorLayout, DrawerLayout, the AppCompat Toolbar/PopupMenu/SearchView, and the Core
// helpers (ContextCompat, NotificationCompat, LocalBroadcastManager). Views keep their state; a ViewPager2 with
// a FragmentStateAdapter adds the current page's fragment to the activity, as the real pager does on layout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        LayoutManager _layout;
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();

        public const int NoPosition = -1;
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool HasFixedSize { get; set; }
        public int ScrollState { get; private set; }
        public void SetAdapter(Adapter adapter) => _adapter = adapter;
        public Adapter GetAdapter() => _adapter;
        public void SetLayoutManager(LayoutManager layout) { _layout = layout; if (layout != null) layout.RecyclerView = this; }
        public LayoutManager GetLayoutManager() => _layout;
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);
        public void ClearOnScrollListeners() => _scrollListeners.Clear();
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void ScrollToPosition(int position) { if (_layout != null) _layout.FirstVisible = Math.Max(0, position); }
        public void SmoothScrollToPosition(int position) => ScrollToPosition(position);
        /// <summary>A scroll by the user: the listeners hear of it as a drag.</summary>
        public void ScrollBy(int x, int y)
        {
            foreach (var l in _scrollListeners.ToList()) { l.OnScrollStateChanged(this, 1); l.OnScrolled(this, x, y); l.OnScrollStateChanged(this, 0); }
        }

        readonly List<IOnChildAttachStateChangeListener> _childListeners = new List<IOnChildAttachStateChangeListener>();
        readonly Dictionary<View, ViewHolder> _holders = new Dictionary<View, ViewHolder>();

        /// <summary>Creates and binds the holder of an adapter position and shows its item view as a child
        /// (no recycling: a new one each time), as scrolling the item into view does.</summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            if (_adapter == null || position < 0 || position >= _adapter.ItemCount) return null;
            var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
            holder.Position = position;
            _adapter.OnBindViewHolder(holder, position);
            if (holder.ItemView.Parent == null)
            {
                AddView(holder.ItemView);
                _holders[holder.ItemView] = holder;
                foreach (var l in _childListeners.ToList()) l.OnChildViewAttachedToWindow(holder.ItemView);
            }
            return holder;
        }
        public int GetChildAdapterPosition(View child) => _holders.TryGetValue(child, out var h) ? h.Position : -1;
        public ViewHolder GetChildViewHolder(View child) => _holders.TryGetValue(child, out var h) ? h : null;
        public void AddOnChildAttachStateChangeListener(IOnChildAttachStateChangeListener listener) => _childListeners.Add(listener);
        public void RemoveOnChildAttachStateChangeListener(IOnChildAttachStateChangeListener listener) => _childListeners.Remove(listener);
        public interface IOnChildAttachStateChangeListener : IJavaObject
        {
            void OnChildViewAttachedToWindow(View view);
            void OnChildViewDetachedFromWindow(View view);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) { }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public bool HasStableIds { get; set; }
            public event EventHandler Changed;
            void Notify() { Changed?.Invoke(this, EventArgs.Empty); }
            public void NotifyDataSetChanged() => Notify();
            public void NotifyItemChanged(int position) => Notify();
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Notify();
            public void NotifyItemInserted(int position) => Notify();
            public void NotifyItemRemoved(int position) => Notify();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Notify();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Notify();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Notify();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Notify();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) { }
            public View ItemView { get; }
            internal int Position = -1;
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            public int BindingAdapterPosition => Position;
            public int AbsoluteAdapterPosition => Position;
            public long ItemId => Position;
            public int ItemViewType => 0;
            public bool IsRecyclable { get; set; } = true;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
            internal int FirstVisible;
            public virtual bool CanScrollVertically() => true;
            public virtual bool CanScrollHorizontally() => false;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public virtual void ScrollToPosition(int position) => FirstVisible = position;
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; set; }
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }
    }

    /// <summary>A vertical list: the items from FirstVisible on count as shown, eight to a screen.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
        public const int Horizontal = 0;
        const int VisibleItems = 8;
        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) { }
        public int Orientation { get; set; } = Vertical;
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollVertically() => Orientation == Vertical;
        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? -1 : Math.Min(FirstVisible, ItemCount - 1);
        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();
        public int FindLastVisibleItemPosition() => ItemCount == 0 ? -1 : Math.Min(FirstVisible + VisibleItems, ItemCount) - 1;
        public int FindLastCompletelyVisibleItemPosition() => FindLastVisibleItemPosition();
        public void ScrollToPositionWithOffset(int position, int offset) => FirstVisible = position;
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { }
        public Drawable Drawable { get; set; }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    using AndroidX.RecyclerView.Widget;
    using AndroidX.ViewPager2.Adapter;

    [Register("androidx/viewpager2/widget/ViewPager2")]
    public class ViewPager2 : ViewGroup
    {
        RecyclerView.Adapter _adapter;
        int _current;
        readonly List<OnPageChangeCallback> _callbacks = new List<OnPageChangeCallback>();

        public ViewPager2(Context context) : base(context) { }
        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool UserInputEnabled { get; set; } = true;
        public int OffscreenPageLimit { get; set; } = -1;
        public int Orientation { get; set; }
        public IPageTransformer PageTransformer { get; private set; }
        public void SetPageTransformer(IPageTransformer transformer) => PageTransformer = transformer;

        /// <summary>Setting the adapter shows its current page.</summary>
        public RecyclerView.Adapter Adapter
        {
            get => _adapter;
            set
            {
                (_adapter as FragmentStateAdapter)?.Unbind(this);
                _adapter = value;
                _current = Math.Max(0, Math.Min(_current, (value?.ItemCount ?? 1) - 1));
                if (_adapter != null)
                    _adapter.Changed += (s, e) => ShowPage();
                ShowPage();
            }
        }

        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }

        /// <summary>Moves to a page (kept within the adapter's count) and tells the callbacks when it changes.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            int count = _adapter?.ItemCount ?? 0;
            if (count == 0) return;
            item = Math.Max(0, Math.Min(item, count - 1));
            if (item == _current) return;
            _current = item;
            ShowPage();
            foreach (var c in _callbacks.ToList()) c.OnPageSelected(item);
        }

        void ShowPage()
        {
            if (_adapter is FragmentStateAdapter fsa && _adapter.ItemCount > 0)
                fsa.Show(this, Math.Min(_current, _adapter.ItemCount - 1));
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => _callbacks.Add(callback);
        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => _callbacks.Remove(callback);

        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageScrollStateChanged(int state) { }
            public virtual void OnPageSelected(int position) { }
        }

        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(View page, float position);
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    using AndroidX.Fragment.App;
    using AndroidX.RecyclerView.Widget;

    /// <summary>Pages that are fragments: the page shown is added to the host's fragment manager with the
    /// pager as its container ("f" + item id as tag); the page left is removed.</summary>
    public abstract class FragmentStateAdapter : RecyclerView.Adapter
    {
        readonly FragmentManager _manager;
        readonly Dictionary<long, AndroidX.Fragment.App.Fragment> _fragments = new Dictionary<long, AndroidX.Fragment.App.Fragment>();
        AndroidX.Fragment.App.Fragment _shown;

        protected FragmentStateAdapter(FragmentActivity fragmentActivity) { _manager = fragmentActivity.SupportFragmentManager; }
        protected FragmentStateAdapter(AndroidX.Fragment.App.Fragment fragment) { _manager = fragment.ChildFragmentManager; }
        protected FragmentStateAdapter(FragmentManager fragmentManager, Lifecycle lifecycle) { _manager = fragmentManager; }

        public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);
        public override long GetItemId(int position) => position;
        public virtual bool ContainsItem(long itemId) => itemId >= 0 && itemId < ItemCount;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new PageHolder(new Android.Widget.FrameLayout(parent.Context));
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) { }

        internal void Show(AndroidX.ViewPager2.Widget.ViewPager2 pager, int position)
        {
            long id = GetItemId(position);
            foreach (var stale in _fragments.Keys.Where(k => !ContainsItem(k)).ToList())
                _fragments.Remove(stale);
            if (!_fragments.TryGetValue(id, out var fragment))
                _fragments[id] = fragment = CreateFragment(position);
            if (_shown == fragment && fragment.IsAdded)
                return;
            if (_shown != null && _shown.IsAdded)
                _manager.RemoveFragment(_shown);
            _shown = fragment;
            if (!fragment.IsAdded)
                _manager.AddFragment(fragment, pager.Id, pager, "f" + id);
        }

        internal void Unbind(AndroidX.ViewPager2.Widget.ViewPager2 pager)
        {
            if (_shown != null && _shown.IsAdded)
                _manager.RemoveFragment(_shown);
            _shown = null;
        }

        sealed class PageHolder : RecyclerView.ViewHolder { public PageHolder(View v) : base(v) { } }
    }

    public class Lifecycle : Java.Lang.Object { }
}

namespace AndroidX.ViewPager.Widget
{
    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int CurrentItem { get; set; }
        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer) { }
        public interface IPageTransformer : IJavaObject { void TransformPage(View page, float position); }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
    public class SwipeRefreshLayout : ViewGroup
    {
        IOnRefreshListener _listener;
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;
        public event EventHandler Refresh;
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetProgressBackgroundColorSchemeResource(int colorRes) { }
        /// <summary>A pull by the user: shows the spinner and asks the listener to refresh.</summary>
        public void PullToRefresh()
        {
            Refreshing = true;
            _listener?.OnRefresh();
            Refresh?.Invoke(this, EventArgs.Empty);
        }
        public interface IOnRefreshListener : IJavaObject { void OnRefresh(); }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout")]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public Behavior Behavior { get; set; }
            public int AnchorId { get; set; }
            public int Gravity { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
            public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;
            public virtual bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;
            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes) => false;
            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes, int type) => OnStartNestedScroll(coordinatorLayout, child, directTargetChild, target, axes);
            public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed) { }
            public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type) => OnNestedScroll(coordinatorLayout, child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    [Register("androidx/drawerlayout/widget/DrawerLayout")]
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<int> _open = new HashSet<int>();
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        static int Side(int gravity) => (gravity & 3) == 3 || gravity == (int)GravityFlags.Start ? 3 : 5;
        public void OpenDrawer(int gravity) => _open.Add(Side(gravity));
        public void OpenDrawer(View drawerView) => _open.Add(3);
        public void CloseDrawer(int gravity) => _open.Remove(Side(gravity));
        public void CloseDrawer(View drawerView) => _open.Remove(3);
        public void CloseDrawers() => _open.Clear();
        public bool IsDrawerOpen(int drawerGravity) => _open.Contains(Side(drawerGravity));
        public bool IsDrawerOpen(View drawer) => _open.Count > 0;
        public void AddDrawerListener(IDrawerListener listener) { }
        public interface IDrawerListener : IJavaObject { }
    }
}

namespace AndroidX.Core.Widget
{
    [Register("androidx/core/widget/NestedScrollView")]
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public bool FullScroll(FocusSearchDirection direction) => true;
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/Toolbar")]
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { Menu = new Menu(context); }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { Menu = new Menu(context); }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public IMenu Menu { get; }
        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetTitleTextColor(Color color) { }
        public void SetNavigationIcon(int resId) { }
        public void SetNavigationIcon(Drawable icon) { }
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public class NavigationClickEventArgs : EventArgs { }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }
    }

    [Register("androidx/appcompat/widget/SearchView")]
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Query { get; private set; }
        public string QueryHint { get; set; }
        public bool Iconified { get; set; } = true;
        public void SetQuery(string query, bool submit)
        {
            Query = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, query));
            if (submit) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, query));
        }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public class QueryTextChangeEventArgs : EventArgs { public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; } public bool Handled { get; set; } public string NewText { get; } }
        public class QueryTextSubmitEventArgs : EventArgs { public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; } public bool Handled { get; set; } public string Query { get; } }
    }

    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, View anchor) { Menu = new Menu(context); MenuInflater = new MenuInflater(context); }
        public PopupMenu(Context context, View anchor, int gravity) : this(context, anchor) { }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater { get; }
        public bool IsShowing { get; private set; }
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        public void Show() => IsShowing = true;
        public void Dismiss() => IsShowing = false;
        /// <summary>Picks a menu item, as a tap on it does.</summary>
        public void Click(IMenuItem item)
        {
            _listener?.OnMenuItemClick(item);
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
        }
        IOnMenuItemClickListener _listener;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _listener = listener;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }
        public class DismissEventArgs : EventArgs { }
    }

    [Register("androidx/appcompat/widget/AppCompatTextView")]
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("androidx/appcompat/widget/SwitchCompat")]
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => Android.Content.Res.ColorStateList.ValueOf(new Color(GetColor(context, id)));
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Android.Content.PM.Permission.Granted;
        public static void StartForegroundService(Context context, Intent intent) => context.StartService(intent);
    }
}

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        public static long GetLongVersionCode(Android.Content.PM.PackageInfo info) => info.LongVersionCode;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) { }
        public static void FinishAffinity(Android.App.Activity activity) => activity.Finish();
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentTitle(Java.Lang.ICharSequence title) => SetContentTitle(title?.ToString());
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetContentText(Java.Lang.ICharSequence text) => SetContentText(text?.ToString());
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetNumber(int number) => this;
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetChannelId(string channelId) { _n.ChannelId = channelId; return this; }
            public Builder SetWhen(long when) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Notification Build() => _n;
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
            public BigTextStyle SetBigContentTitle(string title) => this;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => ((NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)).Notify(id, notification);
        public void Cancel(int id) => ((NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)).Cancel(id);
    }
}

namespace AndroidX.LocalBroadcastManager.Content
{
    /// <summary>Broadcasts inside the app: receivers registered for an action get the intents sent with it.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager _instance = new LocalBroadcastManager();
        readonly List<Tuple<BroadcastReceiver, IntentFilter>> _receivers = new List<Tuple<BroadcastReceiver, IntentFilter>>();
        public static LocalBroadcastManager GetInstance(Context context) => _instance;
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (_receivers) _receivers.Add(Tuple.Create(receiver, filter)); }
        public void UnregisterReceiver(BroadcastReceiver receiver) { lock (_receivers) _receivers.RemoveAll(r => r.Item1 == receiver); }
        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers) targets = _receivers.Where(r => r.Item2.HasAction(intent.Action)).Select(r => r.Item1).ToList();
            foreach (var r in targets)
                Android.OS.Looper.MainLooper.Post(() => r.OnReceive(Android.App.Application.Context, intent));
            return targets.Count > 0;
        }
    }
}
