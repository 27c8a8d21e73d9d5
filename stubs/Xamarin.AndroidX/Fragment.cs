// Stand-in for AndroidX Fragment, Activity and AppCompat (Xamarin.AndroidX): fragments hosted by a
// FragmentActivity, added and replaced by transactions that run at once (attach, create, create the view in
// its container, then start and resume as far as the host has got), and the AppCompat activity with its
// support action bar.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal enum State { Initial, Attached, Created, ViewCreated, Started, Resumed }
        internal State LifecycleState = State.Initial;
        FragmentManager _childManager;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

        public FragmentActivity Activity => Host?.Activity;
        public Context Context => Activity;
        public View View { get; private set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool IsAdded => Host != null && !Removing;
        public bool IsDetached => Host == null;
        public bool IsRemoving => Removing;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsHidden { get; internal set; }
        public bool IsResumed => LifecycleState == State.Resumed;
        public bool IsInLayout => false;
        public virtual bool UserVisibleHint { get; set; } = true;
        public bool HasOptionsMenu { get; set; }
        public bool RetainInstance { get; set; }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public Fragment ParentFragment => Host?.ParentFragment;
        public FragmentManager FragmentManager => Host;
        public FragmentManager ParentFragmentManager => Host;
        public FragmentManager ChildFragmentManager => _childManager ?? (_childManager = new FragmentManager(Activity, this));
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.System;
        public LayoutInflater LayoutInflater => new LayoutInflater(Activity);
        internal FragmentManager Host;
        internal bool Removing;

        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " did not return a View from onCreateView()");
        public string GetString(int resId) => RequireContext().GetString(resId);
        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivity(intent);
        public void SetMenuVisibility(bool menuVisible) { }

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnContextItemSelected(IMenuItem item) => false;
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public void RegisterForContextMenu(View view) { }

        /// <summary>Moves the fragment forward to the given state, calling its lifecycle methods in order.</summary>
        internal void MoveTo(State target, ViewGroup container)
        {
            if (LifecycleState < State.Attached && target >= State.Attached)
            {
                OnAttach(Activity);
                OnAttach((Android.App.Activity)Activity);
                LifecycleState = State.Attached;
            }
            if (LifecycleState < State.Created && target >= State.Created)
            {
                OnCreate(null);
                LifecycleState = State.Created;
            }
            if (LifecycleState < State.ViewCreated && target >= State.ViewCreated)
            {
                View = OnCreateView(new LayoutInflater(Activity), container, null);
                if (View != null)
                {
                    if (container != null && View.Parent == null)
                        container.AddView(View);
                    OnViewCreated(View, null);
                }
                OnActivityCreated(null);
                OnViewStateRestored(null);
                LifecycleState = State.ViewCreated;
                _childManager?.MoveAllTo(State.ViewCreated);
            }
            if (LifecycleState < State.Started && target >= State.Started)
            {
                OnStart();
                LifecycleState = State.Started;
                _childManager?.MoveAllTo(State.Started);
            }
            if (LifecycleState < State.Resumed && target >= State.Resumed)
            {
                OnResume();
                LifecycleState = State.Resumed;
                _childManager?.MoveAllTo(State.Resumed);
            }
        }

        /// <summary>Moves the fragment back to the given state (pause, stop, destroy the view, destroy, detach).</summary>
        internal void MoveBackTo(State target)
        {
            if (LifecycleState >= State.Resumed && target < State.Resumed) { _childManager?.MoveAllBackTo(State.Started); OnPause(); LifecycleState = State.Started; }
            if (LifecycleState >= State.Started && target < State.Started) { _childManager?.MoveAllBackTo(State.ViewCreated); OnStop(); LifecycleState = State.ViewCreated; }
            if (LifecycleState >= State.ViewCreated && target < State.ViewCreated)
            {
                _childManager?.MoveAllBackTo(State.Created);
                OnDestroyView();
                (View?.Parent as ViewGroup)?.RemoveView(View);
                View = null;
                LifecycleState = State.Created;
            }
            if (LifecycleState >= State.Created && target < State.Created) { _childManager?.MoveAllBackTo(State.Initial); OnDestroy(); LifecycleState = State.Attached; }
            if (LifecycleState >= State.Attached && target < State.Attached) { OnDetach(); LifecycleState = State.Initial; }
        }
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual void OnCancel(IDialogInterface dialog) { }
        public void SetStyle(int style, int theme) { }
        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }
        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag).Commit();
            return 0;
        }
        internal void ShowDialog()
        {
            if (!ShowsDialog) return;
            Dialog = OnCreateDialog(null);
            Dialog?.Show();
        }
        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            OnDismiss(Dialog);
            Host?.BeginTransaction().Remove(this).Commit();
        }
        public void DismissAllowingStateLoss() => Dismiss();
    }

    /// <summary>Keeps a host's fragments and moves them through the host's lifecycle.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _fragments = new List<Fragment>();
        readonly Stack<List<Action>> _backStack = new Stack<List<Action>>();
        internal readonly FragmentActivity Activity;
        internal readonly Fragment ParentFragment;

        internal FragmentManager(FragmentActivity activity, Fragment parent) { Activity = activity; ParentFragment = parent; }

        public IList<Fragment> Fragments => _fragments.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public bool IsDestroyed => false;
        public bool IsStateSaved => false;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.Id == id);
        public bool ExecutePendingTransactions() => false;
        public void PopBackStack()
        {
            if (_backStack.Count > 0)
                foreach (var undo in Enumerable.Reverse(_backStack.Pop())) undo();
        }
        public bool PopBackStackImmediate() { bool any = _backStack.Count > 0; PopBackStack(); return any; }

        internal Fragment.State HostState
        {
            get
            {
                if (ParentFragment != null)
                    return ParentFragment.LifecycleState;
                switch (Activity.LifecycleState)
                {
                    case Android.App.Activity.State.Initial:
                    case Android.App.Activity.State.Created:
                    case Android.App.Activity.State.Stopped: return Fragment.State.ViewCreated;
                    case Android.App.Activity.State.Started:
                    case Android.App.Activity.State.Paused: return Fragment.State.Started;
                    case Android.App.Activity.State.Resumed: return Fragment.State.Resumed;
                    default: return Fragment.State.Initial;
                }
            }
        }

        ViewGroup FindContainer(int containerViewId)
        {
            if (containerViewId == 0)
                return null;
            var view = ParentFragment != null ? ParentFragment.View?.FindViewById(containerViewId) : Activity.FindViewById(containerViewId);
            if (!(view is ViewGroup group))
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerViewId.ToString("x") + " for fragment");
            return group;
        }

        internal void AddFragment(Fragment fragment, int containerViewId, ViewGroup container, string tag)
        {
            fragment.Host = this;
            fragment.Removing = false;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Id = containerViewId;
            _fragments.Add(fragment);
            var target = HostState;
            if (target >= Fragment.State.ViewCreated)
                fragment.MoveTo(target, container ?? FindContainer(containerViewId));
            else
                fragment.MoveTo(target, null);
            (fragment as DialogFragment)?.ShowDialog();
        }

        internal void AddFragment(Fragment fragment, int containerViewId, string tag) => AddFragment(fragment, containerViewId, null, tag);

        internal void RemoveFragment(Fragment fragment)
        {
            if (!_fragments.Remove(fragment))
                return;
            fragment.Removing = true;
            fragment.MoveBackTo(Fragment.State.Initial);
            fragment.Host = null;
        }

        internal void MoveAllTo(Fragment.State state)
        {
            foreach (var f in _fragments.ToList())
                f.MoveTo(state, f.LifecycleState < Fragment.State.ViewCreated ? FindContainerOrNull(f.Id) : null);
        }

        ViewGroup FindContainerOrNull(int id)
        {
            try { return FindContainer(id); } catch (Java.Lang.IllegalArgumentException) { return null; }
        }

        internal void MoveAllBackTo(Fragment.State state)
        {
            foreach (var f in Enumerable.Reverse(_fragments).ToList())
                f.MoveBackTo(state);
        }

        internal void PushBackStack(List<Action> undo) => _backStack.Push(undo);

        internal IEnumerable<Fragment> InContainer(int containerViewId) => _fragments.Where(f => f.Id == containerViewId && containerViewId != 0).ToList();

        internal void DispatchOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var f in _fragments.Where(f => f.HasOptionsMenu && !f.IsHidden))
                f.OnCreateOptionsMenu(menu, inflater);
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) => _fragments.Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));
    }

    /// <summary>A transaction: its operations run in order when it is committed.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _ops = new List<Action>();
        readonly List<Action> _undo = new List<Action>();
        bool _addToBackStack;
        bool _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() => { _manager.AddFragment(fragment, containerViewId, tag); _undo.Add(() => _manager.RemoveFragment(fragment)); });
            return this;
        }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() =>
            {
                foreach (var old in _manager.InContainer(containerViewId))
                {
                    _manager.RemoveFragment(old);
                    _undo.Add(() => _manager.AddFragment(old, containerViewId, old.Tag));
                }
                _manager.AddFragment(fragment, containerViewId, tag);
                _undo.Add(() => _manager.RemoveFragment(fragment));
            });
            return this;
        }
        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(() => { _manager.RemoveFragment(fragment); _undo.Add(() => _manager.AddFragment(fragment, fragment.Id, fragment.Tag)); });
            return this;
        }
        public FragmentTransaction Show(Fragment fragment) { _ops.Add(() => { fragment.IsHidden = false; if (fragment.View != null) fragment.View.Visibility = ViewStates.Visible; fragment.OnHiddenChanged(false); }); return this; }
        public FragmentTransaction Hide(Fragment fragment) { _ops.Add(() => { fragment.IsHidden = true; if (fragment.View != null) fragment.View.Visibility = ViewStates.Gone; fragment.OnHiddenChanged(true); }); return this; }
        public FragmentTransaction Detach(Fragment fragment) { _ops.Add(() => fragment.MoveBackTo(Fragment.State.Created)); return this; }
        public FragmentTransaction Attach(Fragment fragment) { _ops.Add(() => fragment.MoveTo(_manager.HostState, null)); return this; }
        public FragmentTransaction AddToBackStack(string name) { _addToBackStack = true; return this; }
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;
        public FragmentTransaction DisallowAddToBackStack() => this;

        public int Commit()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            foreach (var op in _ops) op();
            if (_addToBackStack) _manager.PushBackStack(_undo);
            return 0;
        }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => Commit();
        public void CommitNowAllowingStateLoss() => Commit();
    }

    /// <summary>An activity that hosts fragments: they follow its lifecycle and share its options menu.</summary>
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager _fragments;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new FragmentManager(this, null));

        internal override void PerformCreate(Bundle icicle) { base.PerformCreate(icicle); SupportFragmentManager.MoveAllTo(Fragment.State.ViewCreated); }
        internal override void PerformStart() { base.PerformStart(); SupportFragmentManager.MoveAllTo(Fragment.State.Started); }
        internal override void PerformResume() { base.PerformResume(); SupportFragmentManager.MoveAllTo(Fragment.State.Resumed); }
        internal override void PerformPause() { SupportFragmentManager.MoveAllBackTo(Fragment.State.Started); base.PerformPause(); }
        internal override void PerformStop() { SupportFragmentManager.MoveAllBackTo(Fragment.State.ViewCreated); base.PerformStop(); }
        internal override void PerformDestroy() { SupportFragmentManager.MoveAllBackTo(Fragment.State.Initial); base.PerformDestroy(); }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            SupportFragmentManager.DispatchOptionsMenu(menu, MenuInflater);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item) => SupportFragmentManager.DispatchOptionsItemSelected(item);

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : AndroidX.Core.App.ComponentActivity
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar _supportActionBar;
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => _supportActionBar;

        /// <summary>Makes the toolbar the action bar: its title and home button then follow the action bar's.</summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            _supportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        }

        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { _toolbar = toolbar; }
        public string Title { get => _toolbar.Title; set => _toolbar.Title = value; }
        public string Subtitle { get => _toolbar.Subtitle; set => _toolbar.Subtitle = value; }
        public bool IsShowing => _toolbar.Visibility == ViewStates.Visible;
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public int HomeAsUpIndicator { get; private set; }
        public void SetTitle(int resId) => Title = _toolbar.Context.GetString(resId);
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void Show() => _toolbar.Visibility = ViewStates.Visible;
        public void Hide() => _toolbar.Visibility = ViewStates.Gone;
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }
        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }
        }
    }
}
