// Stand-in for Android.App and Android.OS (Mono.Android): activities, the application, services, dialogs and
// notifications, bundles and the main looper. No Android system runs here: Instrumentation plays its part,
// creating the application and activities and calling their lifecycle methods on the main looper's thread,
// and it records the intents the app starts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    [Flags] public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864 }
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }
    public enum Importance { Foreground = 100, Visible = 200, Service = 300, Background = 400 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public Type ParentActivity { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Permission { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    /// <summary>The application object; Application.Context is the running one.</summary>
    public class Application : ContextWrapper
    {
        internal static string PackageNameValue = "fenrobex.mobile";
        internal static string VersionName = "1.0";
        public static Context Context { get; internal set; }

        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level) { }

        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);
        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) { foreach (var c in _callbacks.ToArray()) call(c); }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    /// <summary>Plays the Android system's part: creates the application and activities, drives their lifecycle
    /// on the main looper's thread and keeps the intents the app started.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        static readonly List<Intent> _started = new List<Intent>();

        /// <summary>Intents passed to StartActivity/StartService/SendBroadcast so far, in order.</summary>
        public static IReadOnlyList<Intent> StartedIntents { get { lock (_started) return _started.ToList(); } }

        internal static void Record(Context from, Intent intent) { lock (_started) _started.Add(intent); }

        /// <summary>Creates the application object (the manifest's application class) and makes it Application.Context.</summary>
        public static Application NewApplication(Type type, Context context)
        {
            var app = (Application)Activator.CreateInstance(type, true);
            Application.Context = app;
            return app;
        }

        public Activity NewActivity(Type type, Intent intent)
        {
            EnsureApplication();
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent ?? new Intent(Application.Context, type);
            return activity;
        }

        static void EnsureApplication()
        {
            if (Application.Context == null)
                Application.Context = new Application();
        }

        public void RunOnMainSync(Action action) => Looper.MainLooper.Run(action);

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => RunOnMainSync(() => activity.PerformCreate(icicle));
        public void CallActivityOnStart(Activity activity) => RunOnMainSync(activity.PerformStart);
        public void CallActivityOnResume(Activity activity) => RunOnMainSync(activity.PerformResume);
        public void CallActivityOnPause(Activity activity) => RunOnMainSync(activity.PerformPause);
        public void CallActivityOnStop(Activity activity) => RunOnMainSync(activity.PerformStop);
        public void CallActivityOnDestroy(Activity activity) => RunOnMainSync(activity.PerformDestroy);
    }

    public class Activity : ContextWrapper
    {
        internal enum State { Initial, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State LifecycleState = State.Initial;

        readonly Window _window;
        MenuInflater _menuInflater;

        public Activity() { _window = new Window(this); }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public Intent Intent { get; set; }
        public override Context ApplicationContext => Application.Context;
        public Application Application => Application.Context as Application;
        public Window Window => _window;
        public virtual View CurrentFocus => _window.DecorView.FindFocus();
        public virtual Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public virtual MenuInflater MenuInflater => _menuInflater ?? (_menuInflater = new MenuInflater(this));
        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual Android.App.FragmentManager FragmentManager { get; } = new Android.App.FragmentManager();
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => LifecycleState == State.Destroyed;
        public virtual ActionBar ActionBar => null;
        public string Title { get; set; }
        public Result ResultCode { get; private set; }
        public Intent ResultData { get; private set; }
        public Android.Views.IMenu OptionsMenu { get; private set; }

        internal virtual void PerformCreate(Bundle icicle)
        {
            OnCreate(icicle);
            LifecycleState = State.Created;
            (Application.Context as Application)?.Dispatch(c => c.OnActivityCreated(this, icicle));
            OnPostCreate(icicle);
        }
        internal virtual void PerformStart() { OnStart(); LifecycleState = State.Started; (Application.Context as Application)?.Dispatch(c => c.OnActivityStarted(this)); }
        internal virtual void PerformResume() { OnResume(); LifecycleState = State.Resumed; (Application.Context as Application)?.Dispatch(c => c.OnActivityResumed(this)); }
        internal virtual void PerformPause() { OnPause(); LifecycleState = State.Paused; (Application.Context as Application)?.Dispatch(c => c.OnActivityPaused(this)); }
        internal virtual void PerformStop() { OnStop(); LifecycleState = State.Stopped; (Application.Context as Application)?.Dispatch(c => c.OnActivityStopped(this)); }
        internal virtual void PerformDestroy() { OnDestroy(); LifecycleState = State.Destroyed; (Application.Context as Application)?.Dispatch(c => c.OnActivityDestroyed(this)); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnContextItemSelected(IMenuItem item) => false;
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;

        /// <summary>Inflates the layout into the window's content frame.</summary>
        public virtual void SetContentView(int layoutResID) => _window.SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => _window.SetContentView(view);
        public virtual View FindViewById(int id) => _window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>Runs the action on the main thread: at once when called there, else queued on the main looper.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }
        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public virtual void Finish() { IsFinishing = true; }
        public void FinishAffinity() => Finish();
        public void SetResult([GeneratedEnum] Result resultCode) { ResultCode = resultCode; }
        public void SetResult([GeneratedEnum] Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);
        public virtual void StartActivityForResult(Type type, int requestCode) => StartActivity(type);

        /// <summary>Builds the options menu again: OnCreateOptionsMenu then OnPrepareOptionsMenu on a fresh menu.</summary>
        public virtual void InvalidateOptionsMenu()
        {
            var menu = new Menu(this);
            if (OnCreateOptionsMenu(menu))
            {
                OnPrepareOptionsMenu(menu);
                OptionsMenu = menu;
            }
        }

        public void RegisterForContextMenu(View view) { }
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void RequestPermissions(string[] permissions, int requestCode) { }
    }

    public class ActionBar : Java.Lang.Object
    {
        public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public virtual string Title { get; set; }
    }

    public class FragmentManager : Java.Lang.Object { }

    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnTaskRemoved(Intent rootIntent) { }
        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public void StopSelf() { }
        public void StopSelf(int startId) { }
        public void StartForeground(int id, Notification notification) { }
        public void StopForeground(bool removeNotification) { }
    }

    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }
        protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected abstract void OnHandleIntent(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            OnHandleIntent(intent);
            return StartCommandResult.NotSticky;
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public Window Window => null;
        public virtual void Show() { IsShowing = true; }
        public virtual void Dismiss() { IsShowing = false; }
        public virtual void Cancel() { Dismiss(); }
        public virtual void Hide() { IsShowing = false; }
        public void SetCancelable(bool flag) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetTitle(string title) { Title = title; }
        public string Title { get; private set; }
        public virtual void SetContentView(View view) { }
        public virtual void SetContentView(int layoutResID) { }
        public virtual Bundle OnSaveInstanceState() => new Bundle();
        public virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        public T FindViewById<T>(int id) where T : View => null;
        public event EventHandler DismissEvent;
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> _buttons = new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();
        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context) { }
        public string Message { get; private set; }
        public View View { get; private set; }
        public void SetView(View view) { View = view; }
        public void SetButton(int whichButton, Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler) => SetButton(whichButton, text?.ToString(), handler);
        public void SetButton2(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text?.ToString(), handler);
        public void SetMessage(string message) { Message = message; }
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { _buttons[whichButton] = Tuple.Create(text, handler); }
        public Android.Widget.Button GetButton(int whichButton) => new Android.Widget.Button(Context) { Text = _buttons.TryGetValue(whichButton, out var b) ? b.Item1 : null };

        /// <summary>Presses one of the dialog's buttons (-1 positive, -2 negative, -3 neutral).</summary>
        public void Click(int whichButton)
        {
            if (_buttons.TryGetValue(whichButton, out var b))
                b.Item2?.Invoke(this, new DialogClickEventArgs(whichButton));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            public Builder(Context context, int themeResId) : this(context) { }
            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) => SetTitle(_dialog.Context.GetString(titleId));
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) => SetMessage(_dialog.Context.GetString(messageId));
            public Builder SetIcon(int iconId) => this;
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetView(View view) => this;
            public Builder SetView(int layoutResId) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-1, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_dialog.Context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-2, text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_dialog.Context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-3, text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_dialog.Context.GetString(textId), handler);
            public AlertDialog Create() => _dialog;
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false, false);
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            DateSet += callBack;
        }
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            _listener = listener;
        }
        readonly IOnDateSetListener _listener;
        public Android.Widget.DatePicker DatePicker { get; }
        public event EventHandler<DateSetEventArgs> DateSet;
        /// <summary>Confirms the picked date, as the dialog's OK button does.</summary>
        public void SetDate()
        {
            _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            DateSet?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            Dismiss();
        }
        public interface IOnDateSetListener : IJavaObject { void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth); }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth) { View = view; Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public Android.Widget.DatePicker View { get; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, [GeneratedEnum] NotificationImportance importance) { Id = id; Name = name?.ToString(); Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>Keeps the posted notifications and channels (nothing is shown).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Shared = new NotificationManager();
        readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        public IReadOnlyDictionary<int, Notification> ActiveNotifications { get { lock (_active) return new Dictionary<int, Notification>(_active); } }
        public void Notify(int id, Notification notification) { lock (_active) _active[id] = notification; }
        public void Cancel(int id) { lock (_active) _active.Remove(id); }
        public void CancelAll() { lock (_active) _active.Clear(); }
        public void CreateNotificationChannel(NotificationChannel channel) { lock (_channels) _channels[channel.Id] = channel; }
        public NotificationChannel GetNotificationChannel(string id) { lock (_channels) return _channels.TryGetValue(id, out var c) ? c : null; }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum) => new List<RunningServiceInfo>();
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo { ProcessName = Application.PackageNameValue, Importance = Importance.Foreground }
        };
        public class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public string ProcessName { get; set; }
            public Importance Importance { get; set; }
        }
        public static void GetMyMemoryState(RunningAppProcessInfo outState) { outState.Importance = Importance.Foreground; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }
    [Flags] public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    public static class Build
    {
        public static string Model => "FENROBEX stand-in";
        public static string Device => "stand-in";
        public static string Manufacturer => "none";
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Release => "10";
        }
    }

    /// <summary>Key/value state passed to activities and fragments.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Bundle() { }
        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public bool IsEmpty => _values.Count == 0;
        public int Size() => _values.Count;
        public void Remove(string key) => _values.Remove(key);
        public void Clear() => _values.Clear();
        public void PutAll(Bundle bundle) { foreach (var kv in bundle._values) _values[kv.Key] = kv.Value; }
        T Get<T>(string key, T def) => _values.TryGetValue(key, out var v) && v is T t ? t : def;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutShort(string key, short value) => _values[key] = value;
        public void PutByte(string key, sbyte value) => _values[key] = value;
        public void PutByte(string key, byte value) => _values[key] = (sbyte)value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => _values[key] = value;
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;
        public void PutSerializable(string key, object value) => _values[key] = value;
        public void PutBundle(string key, Bundle value) => _values[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public short GetShort(string key) => Get(key, (short)0);
        public short GetShort(string key, short defaultValue) => Get(key, defaultValue);
        public sbyte GetByte(string key) => Get(key, (sbyte)0);
        public sbyte GetByte(string key, sbyte defaultValue) => Get(key, defaultValue);
        public double GetDouble(string key) => Get(key, 0.0);
        public float GetFloat(string key) => Get(key, 0f);
        public IList<string> GetStringArrayList(string key) => Get<IList<string>>(key, null);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Get<IParcelable>(key, null) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);
        public object Get(string key) => Get<object>(key, null);
    }

    public interface IParcelable : IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    /// <summary>A parcel: values written and read back in order.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> _values = new List<object>();
        int _read;
        public static Parcel Obtain() => new Parcel();
        public void Recycle() { _values.Clear(); _read = 0; }
        public int DataPosition() => _read;
        public void SetDataPosition(int pos) => _read = pos;
        public void WriteInt(int v) => _values.Add(v);
        public void WriteLong(long v) => _values.Add(v);
        public void WriteString(string v) => _values.Add(v);
        public void WriteByte(sbyte v) => _values.Add(v);
        public void WriteDouble(double v) => _values.Add(v);
        public void WriteFloat(float v) => _values.Add(v);
        public void WriteParcelable(IParcelable p, ParcelableWriteFlags flags) => _values.Add(p);
        object Next() => _values[_read++];
        public int ReadInt() => (int)Next();
        public long ReadLong() => (long)Next();
        public string ReadString() => (string)Next();
        public sbyte ReadByte() => (sbyte)Next();
        public double ReadDouble() => (double)Next();
        public float ReadFloat() => (float)Next();
    }

    public interface IBinder : IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
    }

    /// <summary>The main looper: one thread that runs posted work in order, with a SynchronizationContext, so
    /// awaits and TaskScheduler.FromCurrentSynchronizationContext() on it come back to it.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Lazy<Looper> _main = new Lazy<Looper>(() => new Looper());
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static Looper MainLooper => _main.Value;
        public static Looper MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;
        public Thread Thread => _thread;
        public bool IsCurrentThread => Thread.CurrentThread == _thread;
        internal System.Threading.SynchronizationContext SynchronizationContext { get; }

        void Loop()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(ex, false)); }
            }
        }

        /// <summary>Exceptions that escaped work run on the main thread (an app would crash on them).</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        public void Post(Action action) => _queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it; exceptions come back to the caller.</summary>
        public void Run(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                throw new System.Reflection.TargetInvocationException(error.Message, error);
        }

        /// <summary>Waits until the work queued so far (and what it queues meanwhile) has run.</summary>
        public void Idle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            do
            {
                Run(() => { });
            } while (_queue.Count > 0 && DateTime.UtcNow < end);
        }

        sealed class LooperSynchronizationContext : System.Threading.SynchronizationContext
        {
            readonly Looper _looper;
            public LooperSynchronizationContext(Looper looper) { _looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _looper.Run(() => d(state));
            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;
        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper ?? Looper.MainLooper; }
        public bool Post(Action action) { _looper.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable r) => Post(r.Run);
        public bool PostDelayed(Action action, long delayMillis)
        {
            System.Threading.Tasks.Task.Delay((int)delayMillis).ContinueWith(_ => _looper.Post(action));
            return true;
        }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
    }

    public class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";
        public static string DirectoryDocuments => "Documents";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.Path, type));
    }

    public abstract class AsyncTask : Java.Lang.Object { }
}
