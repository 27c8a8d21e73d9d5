// Stand-in for Xamarin's binding of Google's Material Components (Xamarin.Google.Android.Material): the
// widgets FENROBEX.Mobile finds in its layouts and sets. They keep their state (error text, expanded,
// shown); a Snackbar is a small view tree with the message TextView and is kept as the last one shown.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.TextField
{
    /// <summary>Wraps an EditText (its child in the layout) and shows a hint and an error under it.</summary>
    [Register("com/google/android/material/textfield/TextInputLayout")]
    public class TextInputLayout : LinearLayout
    {
        string _error;
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText EditText => FindEditText(this);
        static EditText FindEditText(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var c = group.GetChildAt(i);
                if (c is EditText e) return e;
                if (c is ViewGroup g && FindEditText(g) is EditText found) return found;
            }
            return null;
        }
        public bool ErrorEnabled { get; set; }
        /// <summary>Setting an error turns the error line on, as the real widget does; null clears it.</summary>
        public string Error { get => _error; set { _error = value; if (!string.IsNullOrEmpty(value)) ErrorEnabled = true; } }
        public string Hint { get; set; }
        public bool HintEnabled { get; set; } = true;
        public string HelperText { get; set; }
        public bool HelperTextEnabled { get; set; }
        public bool PasswordVisibilityToggleEnabled { get; set; }
        public int EndIconMode { get; set; }
    }

    [Register("com/google/android/material/textfield/TextInputEditText")]
    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton")]
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
        public global::Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public int Size { get; set; }

        public class Behavior : CoordinatorLayout.Behavior
        {
            public Behavior() { }
            public Behavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public bool Expanded { get; private set; } = true;
        public void SetExpanded(bool expanded) => Expanded = expanded;
        public void SetExpanded(bool expanded, bool animate) => Expanded = expanded;
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public const int ScrollFlagNoScroll = 0;
            public const int ScrollFlagScroll = 1;
            public const int ScrollFlagExitUntilCollapsed = 2;
            public const int ScrollFlagEnterAlways = 4;
            public const int ScrollFlagEnterAlwaysCollapsed = 8;
            public const int ScrollFlagSnap = 16;
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public int ScrollFlags { get; set; }
        }

        public class Behavior : CoordinatorLayout.Behavior
        {
            public Behavior() { }
            public Behavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }

        public class ScrollingViewBehavior : CoordinatorLayout.Behavior
        {
            public ScrollingViewBehavior() { }
            public ScrollingViewBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }
    }

    [Register("com/google/android/material/appbar/CollapsingToolbarLayout")]
    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A message bar over a view: its text, duration and action. Snackbar.Current is the one shown.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        readonly TextView _text;
        readonly global::Android.Widget.Button _action;
        Action<View> _onAction;

        Snackbar(View parent, string text, int duration)
        {
            var context = parent.Context;
            var layout = new LinearLayout(context);
            _text = new TextView(context) { Id = global::Android.Runtime.ResourceTable.GetIdentifier("@id/snackbar_text"), Text = text };
            _action = new global::Android.Widget.Button(context) { Id = global::Android.Runtime.ResourceTable.GetIdentifier("@id/snackbar_action") };
            _action.Click += (s, e) => { _onAction?.Invoke(_action); Dismiss(); };
            layout.AddView(_text);
            layout.AddView(_action);
            View = layout;
            Duration = duration;
        }

        public static Snackbar Current { get; private set; }
        public View View { get; }
        public int Duration { get; private set; }
        public bool IsShown { get; private set; }
        public string Text => _text.Text;

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId), duration);
        public static Snackbar Make(View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);
        public Snackbar SetText(string message) { _text.Text = message; return this; }
        public Snackbar SetText(int resId) => SetText(View.Context.GetString(resId));
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public Snackbar SetAction(string text, Action<View> clickHandler) { _action.Text = text; _onAction = clickHandler; return this; }
        public Snackbar SetAction(int resId, Action<View> clickHandler) => SetAction(View.Context.GetString(resId), clickHandler);
        public Snackbar SetActionTextColor(Color color) { _action.SetTextColor(color); return this; }
        public Snackbar SetTextColor(Color color) { _text.SetTextColor(color); return this; }
        public Snackbar SetBackgroundTint(int color) => this;
        public void Show() { IsShown = true; Current = this; }
        public void Dismiss() { IsShown = false; if (Current == this) Current = null; }
    }
}

namespace Google.Android.Material.Navigation
{
    [Register("com/google/android/material/navigation/NavigationView")]
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { Menu = new global::Android.Views.Menu(context); }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Menu = new global::Android.Views.Menu(context);
            int menu = attrs.GetAttributeResourceValue("http://schemas.android.com/apk/res-auto", "menu", 0);
            if (menu != 0)
                new MenuInflater(context).Inflate(menu, Menu);
        }
        public IMenu Menu { get; }
        public void SetCheckedItem(int id) { }
        /// <summary>Picks an item of the drawer menu, as a tap on it does.</summary>
        public void Select(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.Tabs
{
    [Register("com/google/android/material/tabs/TabLayout")]
    public class TabLayout : HorizontalScrollView
    {
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public class Tab : Java.Lang.Object
        {
            public string Text { get; set; }
            public int Position { get; set; }
        }
        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
    }
}

namespace Google.Android.Material.Button
{
    [Register("com/google/android/material/button/MaterialButton")]
    public class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public global::Android.Content.Res.ColorStateList StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public global::Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
    }
}

namespace Google.Android.Material.Card
{
    [Register("com/google/android/material/card/MaterialCardView")]
    public class MaterialCardView : FrameLayout
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public void SetCardBackgroundColor(Color color) { }
    }
}
