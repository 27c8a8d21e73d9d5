// Stand-in for Android.Views (Mono.Android): a view tree without drawing. Views keep their id, state,
// layout parameters and listeners; ViewGroups keep their children; LayoutInflater builds views from the
// app's layout XML (Resources/layout/*.xml), mapping each tag to the type registered under its Java name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.OS;
using Android.Content.Res;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum ScrollAxis { None = 0, Horizontal = 1, Vertical = 2 }
    [Flags] public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119 }
    [Flags] public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }
    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }
    public enum Keycode { Back = 4, Enter = 66, Menu = 82 }
    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192 }
    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }
    [Flags] public enum SystemUiFlags { Visible = 0 }

    public interface IViewParent : IJavaObject
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
        IViewParent Parent { get; }
    }

    [Register("android/view/View")]
    public class View : Java.Lang.Object
    {
        ViewStates _visibility;
        Drawable _background;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context Context { get; private set; }
        public virtual int Id { get; set; } = -1;
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get => _visibility; set { _visibility = value; OnVisibilityChanged(this, value); } }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool FocusableInTouchMode { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasFocus => IsFocused;
        public virtual bool Selected { get; set; }
        public virtual bool Activated { get; set; }
        public virtual float Alpha { get; set; } = 1f;
        public virtual float ScaleX { get; set; } = 1f;
        public virtual float ScaleY { get; set; } = 1f;
        public virtual float TranslationX { get; set; }
        public virtual float TranslationY { get; set; }
        public virtual float TranslationZ { get; set; }
        public virtual float Elevation { get; set; }
        public virtual float Rotation { get; set; }
        public virtual float X { get; set; }
        public virtual float Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public virtual Drawable Background { get => _background; set => _background = value; }
        public IBinder WindowToken { get; } = new Android.OS.Binder();
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        public Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
        public virtual TextAlignment TextAlignment { get; set; }
        public virtual DescendantFocusability DescendantFocusability { get; set; }
        public virtual bool NestedScrollingEnabled { get; set; }
        public virtual bool KeepScreenOn { get; set; }
        public virtual bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View p) || p.IsShown);
        public virtual bool IsAttachedToWindow => Parent != null;
        public virtual string ContentDescription { get; set; }
        public virtual float ScrollX { get; set; }
        public virtual float ScrollY { get; set; }
        public virtual bool VerticalScrollBarEnabled { get; set; } = true;
        public virtual bool HorizontalScrollBarEnabled { get; set; } = true;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        IOnClickListener _clickListener;
        IOnTouchListener _touchListener;

        protected virtual void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility) { }
        protected virtual Android.OS.IParcelable OnSaveInstanceState() => BaseSavedState.EmptyState;
        protected virtual void OnRestoreInstanceState(Android.OS.IParcelable state) { }
        public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l) { }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { Width = measuredWidth; Height = measuredHeight; }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && _touchListener.OnTouch(this, e))
                return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>Calls the click listener and Click handlers, as a tap does; false when none is set.</summary>
        public virtual bool PerformClick()
        {
            bool handled = false;
            if (_clickListener != null) { _clickListener.OnClick(this); handled = true; }
            if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
            return handled;
        }
        public virtual bool PerformLongClick() { var a = new LongClickEventArgs(true); LongClick?.Invoke(this, a); return LongClick != null; }
        public void SetOnClickListener(IOnClickListener l) { _clickListener = l; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) { _touchListener = l; }
        public void SetOnLongClickListener(IOnLongClickListener l) { }
        public void SetOnScrollChangeListener(IOnScrollChangeListener l) { }
        public virtual void SetBackgroundColor(Color color) { _background = new ColorDrawable(color); }
        public virtual void SetBackgroundResource(int resid) { _background = new Drawable(resid); }
        public void SetBackgroundDrawable(Drawable d) { _background = d; }
        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public virtual void SetMinimumHeight(int minHeight) { }
        public virtual void SetMinimumWidth(int minWidth) { }
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;
        public float GetX() => X;
        public float GetY() => Y;
        public bool RequestFocus()
        {
            if (RootView is View root) root.ClearFocusTree();
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, true));
            return true;
        }
        public virtual void ClearFocus() { if (IsFocused) { IsFocused = false; FocusChange?.Invoke(this, new FocusChangeEventArgs(true, false)); } }
        internal virtual void ClearFocusTree() => ClearFocus();
        public virtual View FindFocus() => IsFocused ? this : null;
        public virtual void Invalidate() { }
        public virtual void PostInvalidate() { }
        public virtual void RequestLayout() { }
        public virtual void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        public virtual void Layout(int l, int t, int r, int b) { Left = l; Top = t; Width = r - l; Height = b - t; }
        public bool Post(Action action) { Android.OS.Looper.MainLooper.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) => new Android.OS.Handler().PostDelayed(action, delayMillis);
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public virtual void StartAnimation(Android.Views.Animations.Animation animation) { }
        public virtual void ClearAnimation() { }
        public void GetLocationOnScreen(int[] location) { location[0] = (int)X; location[1] = (int)Y; }
        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public virtual void BringToFront() { }
        public virtual void SetLayerType(LayerType layerType, Paint paint) { }

        public virtual View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => Equals(tag, Tag) ? this : null;

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnCreateContextMenuListener : IJavaObject { void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo); }

        /// <summary>A view's saved state, written to a parcel after its parent's.</summary>
        public class BaseSavedState : Java.Lang.Object, Android.OS.IParcelable
        {
            internal static readonly BaseSavedState EmptyState = new BaseSavedState((Android.OS.IParcelable)null);
            public BaseSavedState(Android.OS.IParcelable superState) { SuperState = superState; }
            public BaseSavedState(Android.OS.Parcel source) { }
            public Android.OS.IParcelable SuperState { get; }
            public virtual int DescribeContents() => 0;
            public virtual void WriteToParcel(Android.OS.Parcel dest, [GeneratedEnum] Android.OS.ParcelableWriteFlags flags) { }
        }
        public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public interface IOnScrollChangeListener : IJavaObject { void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY); }
        public interface IOnFocusChangeListener : IJavaObject { void OnFocusChange(View v, bool hasFocus); }

        public class LongClickEventArgs : EventArgs { public LongClickEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
        public class TouchEventArgs : EventArgs { public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; } public bool Handled { get; set; } public MotionEvent Event { get; } }
        public class FocusChangeEventArgs : EventArgs { public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; } public bool Handled { get; set; } public bool HasFocus { get; } }
        public class KeyEventArgs : EventArgs { public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; } public bool Handled { get; set; } public Keycode KeyCode { get; } public KeyEvent Event { get; } }
        public class LayoutChangeEventArgs : EventArgs { }
        public class ViewAttachedToWindowEventArgs : EventArgs { }
        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY) { V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY; }
            public View V { get; } public int ScrollX { get; } public int ScrollY { get; } public int OldScrollX { get; } public int OldScrollY { get; }
        }

        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
        }
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        readonly List<Action> _changes = new List<Action>();
        Action _end;
        internal ViewPropertyAnimator(View view) { _view = view; }
        public ViewPropertyAnimator ScaleX(float v) { _changes.Add(() => _view.ScaleX = v); return this; }
        public ViewPropertyAnimator ScaleY(float v) { _changes.Add(() => _view.ScaleY = v); return this; }
        public ViewPropertyAnimator Alpha(float v) { _changes.Add(() => _view.Alpha = v); return this; }
        public ViewPropertyAnimator TranslationX(float v) { _changes.Add(() => _view.TranslationX = v); return this; }
        public ViewPropertyAnimator TranslationY(float v) { _changes.Add(() => _view.TranslationY = v); return this; }
        public ViewPropertyAnimator TranslationYBy(float v) { _changes.Add(() => _view.TranslationY += v); return this; }
        public ViewPropertyAnimator TranslationXBy(float v) { _changes.Add(() => _view.TranslationX += v); return this; }
        public ViewPropertyAnimator Rotation(float v) { _changes.Add(() => _view.Rotation = v); return this; }
        public ViewPropertyAnimator X(float v) { _changes.Add(() => _view.X = v); return this; }
        public ViewPropertyAnimator Y(float v) { _changes.Add(() => _view.Y = v); return this; }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetStartDelay(long delay) => this;
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) => this;
        public ViewPropertyAnimator WithEndAction(Action action) { _end = action; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable action) { _end = action.Run; return this; }
        /// <summary>No frames are drawn: the end values are applied at once.</summary>
        public void Start() { foreach (var c in _changes) c(); _end?.Invoke(); }
        public void Cancel() { }
    }

    [Register("android/view/ViewGroup")]
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);
        IViewParent IViewParent.Parent => Parent;
        public bool DisallowIntercept { get; private set; }
        public virtual bool ClipChildren { get; set; }
        public virtual bool ClipToPadding { get; set; }

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params ?? child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
        }
        public virtual void RemoveView(View view) { if (_children.Remove(view)) view.Parent = null; }
        public virtual void RemoveViewAt(int index) => RemoveView(_children[index]);
        public virtual void RemoveAllViews() { foreach (var c in _children) c.Parent = null; _children.Clear(); }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { DisallowIntercept = disallowIntercept; (Parent as ViewGroup)?.RequestDisallowInterceptTouchEvent(disallowIntercept); }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        /// <summary>The layout parameters type of this group's children, made for a child inflated from XML.</summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in _children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }
        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (Equals(tag, Tag)) return this;
            foreach (var c in _children)
            {
                var v = c.FindViewWithTagTraversal(tag);
                if (v != null) return v;
            }
            return null;
        }
        public override View FindFocus() => IsFocused ? this : _children.Select(c => c.FindFocus()).FirstOrDefault(v => v != null);
        internal override void ClearFocusTree() { ClearFocus(); foreach (var c in _children) c.ClearFocusTree(); }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : this(WrapContent, WrapContent) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get; set; }
            public int MarginEnd { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; X = x; Y = y; }
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        public float X { get; }
        public float Y { get; }
        public float RawX => X;
        public float RawY => Y;
        public float GetX() => X;
        public float GetY() => Y;
        public int PointerCount => 1;
        public void Recycle() { }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsEnabled { get; }
        View ActionView { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetActionView(View view);
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
    }

    public interface IMenu : IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        ISubMenu AddSubMenu(string title);
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void Clear();
        void SetGroupCheckable(int group, bool checkable, bool exclusive);
        void SetGroupVisible(int group, bool visible);
        bool HasVisibleItems { get; }
    }

    public interface ISubMenu : IMenu { IMenuItem Item { get; } }
    public interface IContextMenu : IMenu { IContextMenu SetHeaderTitle(string title); }
    public interface IContextMenuContextMenuInfo : IJavaObject { }

    /// <summary>A menu: items with id, group, order, title and state.</summary>
    public class Menu : Java.Lang.Object, ISubMenu, IContextMenu
    {
        readonly List<MenuItem> _items = new List<MenuItem>();
        readonly Context _context;
        /// <summary>No group: Menu.None as an item's group id.</summary>
        public const int None = 0;
        public Menu(Context context) { _context = context; }
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem FindItem(int id)
        {
            foreach (var i in _items)
            {
                if (i.ItemId == id) return i;
                var sub = i.SubMenu?.FindItem(id);
                if (sub != null) return sub;
            }
            return null;
        }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(groupId, itemId, order, title);
            _items.Add(item);
            return item;
        }
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, _context.GetString(titleRes));
        public ISubMenu AddSubMenu(string title) { var item = (MenuItem)Add(title); item.Sub = new Menu(_context) { Owner = item }; return item.Sub; }
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
        public void RemoveGroup(int groupId) => _items.RemoveAll(i => i.GroupId == groupId);
        public void Clear() => _items.Clear();
        public void SetGroupCheckable(int group, bool checkable, bool exclusive) { }
        public void SetGroupVisible(int group, bool visible) { foreach (var i in _items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public bool HasVisibleItems => _items.Any(i => i.IsVisible);
        internal MenuItem Owner;
        public IMenuItem Item => Owner;
        public IContextMenu SetHeaderTitle(string title) => this;
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal Menu Sub;
        public MenuItem(int groupId, int itemId, int order, string title) { GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public View ActionView { get; private set; }
        public bool HasSubMenu => Sub != null;
        public ISubMenu SubMenu => Sub;
        public int IconRes { get; private set; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
        public IMenuItem SetTitle(int title) { TitleFormatted = Android.App.Application.Context?.GetString(title); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) => this;
        public IMenuItem SetIcon(int iconRes) { IconRes = iconRes; return this; }
        public IMenuItem SetIcon(Drawable icon) => this;
        public IMenuItem SetShowAsAction(ShowAsAction actionEnum) => this;
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public override string ToString() => TitleFormatted;
    }

    /// <summary>Fills a menu from the app's Resources/menu XML (item ids, titles, groups, sub-menus).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;
        public MenuInflater(Context context) { _context = context; }
        public void Inflate(int menuRes, IMenu menu) => Fill(ResourceTable.OpenXml(menuRes).Root, menu, 0);

        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        void Fill(XElement parent, IMenu menu, int groupId)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "group")
                {
                    Fill(e, menu, ResourceTable.GetIdentifier((string)e.Attribute(A + "id")));
                    continue;
                }
                if (e.Name.LocalName != "item")
                    continue;
                int id = ResourceTable.GetIdentifier((string)e.Attribute(A + "id"));
                string title = ResourceTable.ResolveText((string)e.Attribute(A + "title"));
                var sub = e.Element("menu");
                if (sub != null)
                {
                    var subMenu = menu.AddSubMenu(title);
                    Fill(sub, subMenu, 0);
                    continue;
                }
                var item = menu.Add(groupId, id, 0, title);
                if ((string)e.Attribute(A + "visible") == "false") item.SetVisible(false);
                if ((string)e.Attribute(A + "checked") == "true") item.SetChecked(true);
            }
        }
    }

    /// <summary>Builds view trees from the app's layout XML.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static Dictionary<string, Type> _javaNames;

        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = ResourceTable.OpenXml(resource);
            var rootElement = doc.Root;
            if (rootElement.Name.LocalName == "merge")
            {
                if (root == null)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                foreach (var child in rootElement.Elements())
                    AddChild(root, child);
                return root;
            }
            var view = Create(rootElement, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        void AddChild(ViewGroup parent, XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                int layout = ResourceTable.GetIdentifier((string)e.Attribute("layout"));
                var included = Inflate(layout, parent, false);
                int id = ResourceTable.GetIdentifier((string)e.Attribute(A + "id"));
                if (id != 0) included.Id = id;
                parent.AddView(included);
                return;
            }
            if (e.Name.LocalName == "requestFocus")
                return;
            parent.AddView(Create(e, parent));
        }

        View Create(XElement e, ViewGroup parent)
        {
            var type = ResolveType(e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName);
            var attrs = new XmlAttributeSet(e);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View view = ctor != null
                ? (View)ctor.Invoke(new object[] { Context, attrs })
                : (View)Activator.CreateInstance(type, Context);
            Apply(view, e, parent);
            if (view is ViewGroup group)
                foreach (var child in e.Elements())
                    AddChild(group, child);
            view.FinishInflate();
            return view;
        }

        static int Size(string value)
        {
            switch (value)
            {
                case null: return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                default:
                    string n = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                    return n.Length == 0 ? ViewGroup.LayoutParams.WrapContent : (int)float.Parse(n, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The attributes the app's code reads back: id, text, hint, visibility, enabled, checked.</summary>
        static void Apply(View view, XElement e, ViewGroup parent)
        {
            string id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = ResourceTable.GetIdentifier(id);
            var lp = parent != null ? parent.GenerateLayoutParams(new XmlAttributeSet(e)) : new ViewGroup.MarginLayoutParams(0, 0);
            lp.Width = Size((string)e.Attribute(A + "layout_width"));
            lp.Height = Size((string)e.Attribute(A + "layout_height"));
            view.LayoutParameters = lp;
            switch ((string)e.Attribute(A + "visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            if ((string)e.Attribute(A + "enabled") == "false") view.Enabled = false;
            if (view is Android.Widget.TextView tv)
            {
                var text = (string)e.Attribute(A + "text");
                if (text != null) tv.Text = ResourceTable.ResolveText(text);
                var hint = (string)e.Attribute(A + "hint");
                if (hint != null) tv.Hint = ResourceTable.ResolveText(hint);
            }
            if (view is Android.Widget.CompoundButton cb && (string)e.Attribute(A + "checked") == "true")
                cb.Checked = true;
            var tag = (string)e.Attribute(A + "tag");
            if (tag != null) view.Tag = new Java.Lang.String(tag);
        }

        /// <summary>Maps a layout tag to a view type: a bare name is looked up in android.widget, android.view and
        /// android.webkit; a dotted name by the Java name types are registered under, else by the .NET type name.</summary>
        public static Type ResolveType(string tag)
        {
            if (_javaNames == null)
            {
                var map = new Dictionary<string, Type>(StringComparer.Ordinal);
                // Views live only in this assembly and in those that reference it (other assemblies may hold types
                // that can't load here, e.g. WPF ones).
                string self = typeof(View).Assembly.GetName().Name;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(View).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == self)))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (!typeof(View).IsAssignableFrom(t))
                            continue;
                        var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                        if (reg != null)
                            map[reg.Name.Replace('/', '.').Replace('$', '.')] = t;
                        map[t.FullName.Replace('+', '.')] = t;
                        if (t.Namespace != null)
                            map[t.Namespace.ToLowerInvariant() + "." + t.Name] = t;
                    }
                }
                _javaNames = map;
            }
            if (!tag.Contains("."))
            {
                foreach (var prefix in new[] { "android.widget.", "android.view.", "android.webkit." })
                    if (_javaNames.TryGetValue(prefix + tag, out var t))
                        return t;
            }
            else if (_javaNames.TryGetValue(tag, out var t))
                return t;
            throw new InflateException("Binary XML file: Error inflating class " + tag);
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }

    /// <summary>A layout element's attributes, as passed to a view's (Context, IAttributeSet) constructor.</summary>
    sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement _e;
        public XmlAttributeSet(XElement e) { _e = e; }
        public int AttributeCount => _e.Attributes().Count();
        public string GetAttributeName(int index) => _e.Attributes().ElementAt(index).Name.LocalName;
        public string GetAttributeValue(int index) => _e.Attributes().ElementAt(index).Value;
        public string GetAttributeValue(string ns, string name) => (string)_e.Attribute(XName.Get(name, ns ?? ""));
        public int GetAttributeIntValue(string ns, string attribute, int defaultValue) => int.TryParse(GetAttributeValue(ns, attribute), out var v) ? v : defaultValue;
        public bool GetAttributeBooleanValue(string ns, string attribute, bool defaultValue) => bool.TryParse(GetAttributeValue(ns, attribute), out var v) ? v : defaultValue;
        public int GetAttributeResourceValue(string ns, string attribute, int defaultValue) { var v = GetAttributeValue(ns, attribute); return v == null ? defaultValue : ResourceTable.GetIdentifier(v); }
        public float GetAttributeFloatValue(string ns, string attribute, float defaultValue) => float.TryParse(GetAttributeValue(ns, attribute), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    }

    /// <summary>The window of an activity: a decor view holding the content view.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            ((ViewGroup)DecorView).AddView(Content);
        }
        public View DecorView { get; }
        readonly Android.Widget.FrameLayout Content;
        public SoftInput SoftInputMode { get; private set; }
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
        public void AddFlags(WindowManagerFlags flags) { }
        public void ClearFlags(WindowManagerFlags flags) { }
        public void SetStatusBarColor(Color color) { }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public SoftInput SoftInputMode { get; set; }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>A phone-sized display: 1080 x 1920 pixels at density 2.625 (420 dpi).</summary>
    public class Display : Java.Lang.Object
    {
        public void GetSize(Point outSize) { outSize.X = 1080; outSize.Y = 1920; }
        public void GetMetrics(DisplayMetrics outMetrics) { outMetrics.WidthPixels = 1080; outMetrics.HeightPixels = 1920; }
        public void GetRealMetrics(DisplayMetrics outMetrics) => GetMetrics(outMetrics);
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }
    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    /// <summary>The soft keyboard: only whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { bool was = IsShowing; IsShowing = false; return was; }
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);
        public bool ShowSoftInput(View view, ShowFlags flags) { IsShowing = true; return true; }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { IsShowing = !IsShowing; }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public void SetAnimationListener(IAnimationListener listener) { }
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }
        public class AnimationEndEventArgs : EventArgs { }
        public class AnimationStartEventArgs : EventArgs { }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }

    public class LinearInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator { public float GetInterpolation(float input) => input; }
    public class AccelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator { public float GetInterpolation(float input) => input * input; }
    public class DecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator { public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input); }
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator { public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2 + 0.5); }
    public class OvershootInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
    {
        readonly float _tension = 2f;
        public OvershootInterpolator() { }
        public OvershootInterpolator(float tension) { _tension = tension; }
        public float GetInterpolation(float t) { t -= 1f; return t * t * ((_tension + 1) * t + _tension) + 1f; }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }
    public abstract class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }
}
