// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): contexts, intents,
// shared preferences (kept in memory, one store per name, as the app's process sees them) and resources read
// from the app's embedded resource files.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, Append = 32768 }
    [Flags] public enum ActivityFlags { NewTask = 268435456, ClearTop = 67108864, SingleTop = 536870912, ClearTask = 32768, NoHistory = 1073741824 }
    [Flags] public enum Bind { None = 0, AutoCreate = 1 }

    /// <summary>A context: the application, an activity or a service. Services by name, resources, preferences.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";
        public const string WindowService = "window";
        public const string ClipboardService = "clipboard";

        static readonly Dictionary<string, Dictionary<string, object>> _preferences = new Dictionary<string, Dictionary<string, object>>();
        readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;
        public virtual string PackageName => Android.App.Application.PackageNameValue;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual Android.Content.Res.Resources.Theme Theme => new Android.Content.Res.Resources.Theme();
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
        public virtual System.Threading.SynchronizationContext MainSynchronizationContext => Android.OS.Looper.MainLooper.SynchronizationContext;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (_services)
            {
                if (!_services.TryGetValue(name, out var service))
                {
                    service = CreateSystemService(name);
                    if (service != null)
                        _services[name] = service;
                }
                return service;
            }
        }

        Java.Lang.Object CreateSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                case WindowService: return new Android.Views.WindowManager();
                case NotificationService: return Android.App.NotificationManager.Shared;
                case ActivityService: return new Android.App.ActivityManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case WifiService: return new Android.Net.Wifi.WifiManager();
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                default: return null;
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(Resources.GetString(resId));

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferences)
            {
                if (!_preferences.TryGetValue(name, out var store))
                    _preferences[name] = store = new Dictionary<string, object>();
                return new SharedPreferences(store);
            }
        }

        public virtual void StartActivity(Intent intent) => Android.App.Instrumentation.Record(this, intent);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual ComponentName StartService(Intent service) { Android.App.Instrumentation.Record(this, service); return service.Component; }
        public virtual ComponentName StartForegroundService(Intent service) => StartService(service);
        public virtual bool StopService(Intent service) => true;
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) { Android.App.Instrumentation.Record(this, service); return true; }
        public virtual void UnbindService(IServiceConnection conn) { }
        public virtual void SendBroadcast(Intent intent) => Android.App.Instrumentation.Record(this, intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => null;
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) { }
        public virtual Java.IO.File FilesDir => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "files"));
        public virtual Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "external", type ?? ""));
        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "databases", name));
        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Android.Content.Res.TypedArray(attrs);
        public virtual Android.Content.Res.AssetManager Assets => new Android.Content.Res.AssetManager();
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Context BaseContext { get; protected set; }
    }

    public interface IComponentCallbacks2 : IJavaObject
    {
        void OnTrimMemory([GeneratedEnum] Android.App.TrimMemory level);
    }

    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls) : this(context?.PackageName, cls.Name) { }
        public ComponentName(Context context, Type type) : this(context?.PackageName, type.FullName) { }
        public ComponentName(string package, string cls) { PackageName = package; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public string ShortClassName => ClassName != null && PackageName != null && ClassName.StartsWith(PackageName) ? ClassName.Substring(PackageName.Length) : ClassName;
    }

    /// <summary>An intent: action, target component and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent() { Extras = new Bundle(); }
        public Intent(string action) : this() { Action = action; }
        public Intent(Context context, Type type) : this() { Component = new ComponentName(context, type); TargetType = type; }
        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ComponentName Component { get; set; }
        public Type TargetType { get; }
        public Bundle Extras { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) => this;
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; return this; }
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, short value) { Extras.PutShort(name, value); return this; }
        public Intent PutExtra(string name, byte value) { Extras.PutByte(name, value); return this; }
        public Intent PutExtra(string name, double value) { Extras.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Extras.GetLong(name, defaultValue);
        public short GetShortExtra(string name, short defaultValue) => Extras.GetShort(name, defaultValue);
        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.GetParcelable(name);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { _actions.Add(action); }
        public void AddAction(string action) => _actions.Add(action);
        public bool HasAction(string action) => _actions.Contains(action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class ClipData : Java.Lang.Object
    {
        public static ClipData NewPlainText(string label, string text) => new ClipData { Label = label, Text = text };
        public string Label { get; private set; }
        public string Text { get; private set; }
        public sealed class Item : Java.Lang.Object { }
    }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>Preferences kept in the process: reads see a value once an editor applies or commits it.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly Dictionary<string, object> _store;
        public SharedPreferences(Dictionary<string, object> store) { _store = store; }
        public IDictionary<string, object> All { get { lock (_store) return new Dictionary<string, object>(_store); } }
        public bool Contains(string key) { lock (_store) return _store.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => new Editor(_store);
        T Get<T>(string key, T defValue)
        {
            lock (_store)
            {
                if (!_store.TryGetValue(key, out var v))
                    return defValue;
                if (v is T t)
                    return t;
                throw new InvalidCastException(key + " is a " + v.GetType().Name + ", not a " + typeof(T).Name);
            }
        }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Dictionary<string, object> _store;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;
            public Editor(Dictionary<string, object> store) { _store = store; }
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (_store)
                {
                    if (_clear)
                        _store.Clear();
                    foreach (var kv in _changes)
                    {
                        if (kv.Value == null)
                            _store.Remove(kv.Key);
                        else
                            _store[kv.Key] = kv.Value;
                    }
                }
                return true;
            }
            public ISharedPreferencesEditor Clear() { _clear = true; return this; }
            ISharedPreferencesEditor Put(string key, object value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new List<string>(values));
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, Keyboard = 16, KeyboardHidden = 32, Locale = 4 }
    public enum Permission { Granted = 0, Denied = -1 }
    [Flags] public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Android.App.Application.VersionName, VersionCode = 1 };
        public virtual PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
    }
}

namespace Android.Content.Res
{
    using System.Xml.Linq;

    public class Configuration : Java.Lang.Object
    {
        public int Orientation { get; set; } = 1;
    }

    /// <summary>The app's assets: files shipped embedded in the app assembly under "Assets/".</summary>
    public class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string fileName)
        {
            var asm = Android.Runtime.ResourceTable.AppAssembly;
            string name = asm?.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/').Equals("Assets/" + fileName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw new Java.IO.FileNotFoundException(fileName);
            return asm.GetManifestResourceStream(name);
        }
        public string[] List(string path) =>
            (Android.Runtime.ResourceTable.AppAssembly?.GetManifestResourceNames() ?? new string[0])
                .Select(n => n.Replace('\\', '/')).Where(n => n.StartsWith("Assets/" + (path.Length > 0 ? path + "/" : ""))).Select(n => n.Substring(n.LastIndexOf('/') + 1)).ToArray();
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
        public int DefaultColor => Colors.Length > 0 ? Colors[0] : 0;
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly int[] _attrs;
        public TypedArray(int[] attrs) { _attrs = attrs; }
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.LightGray);
        public int GetDimensionPixelSize(int index, int defValue) => defValue;
        public void Recycle() { }
    }

    /// <summary>The app's resources: values from Resources/values/*.xml, a phone-sized display.</summary>
    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            if (!Android.Runtime.ResourceTable.GetName(id).Item1.Equals("string"))
                throw new NotFoundException("Not a string: #0x" + id.ToString("x"));
            return Android.Runtime.ResourceTable.ResolveText(Android.Runtime.ResourceTable.GetValue(id).Value);
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs) =>
            Java.Lang.StringFormat.Format(GetString(id), formatArgs.Select(a => (object)a?.ToString()).ToArray());

        public string[] GetStringArray(int id) =>
            Android.Runtime.ResourceTable.GetValue(id).Elements("item").Select(e => Android.Runtime.ResourceTable.ResolveText(e.Value)).ToArray();

        public int GetColor(int id) => ParseColor(id).ToArgb();
        public int GetColor(int id, Theme theme) => GetColor(id);

        internal Android.Graphics.Color ParseColor(int id)
        {
            string value = Android.Runtime.ResourceTable.GetValue(id).Value.Trim();
            if (value.StartsWith("@color/"))
                return ParseColor(Android.Runtime.ResourceTable.GetIdentifier(value));
            return Android.Graphics.Color.ParseColor(value);
        }

        public float GetDimension(int id)
        {
            string value = Android.Runtime.ResourceTable.GetValue(id).Value.Trim();
            string number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float f = float.Parse(number, global::System.Globalization.CultureInfo.InvariantCulture);
            return value.EndsWith("dp") || value.EndsWith("dip") || value.EndsWith("sp") ? f * DisplayMetrics.Density : f;
        }

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Android.Runtime.ResourceTable.GetIdentifier("@" + defType + "/" + name);

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            /// <summary>Theme attributes: a 56dp action bar, a blank list divider and item background.</summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                if (resid == Android.Resource.Attribute.ActionBarSize)
                {
                    outValue.Type = Android.Util.DataType.Dimension;
                    outValue.Data = Android.Util.TypedValue.CreateComplexDimension(56, Android.Util.ComplexUnitType.Dip);
                    return true;
                }
                outValue.Type = Android.Util.DataType.Reference;
                outValue.ResourceId = resid;
                return true;
            }

            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(attrs);
        }
    }

}

namespace Java.Lang
{
    static class StringFormat
    {
        /// <summary>Java's %s / %d / %1$s placeholders mapped onto .NET's composite format.</summary>
        public static string Format(string format, object[] args)
        {
            var re = new global::System.Text.RegularExpressions.Regex(@"%(?:(\d+)\$)?[sdf]");
            int next = 0;
            return re.Replace(format, m => { int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++; return i < args.Length ? global::System.Convert.ToString(args[i]) : m.Value; });
        }
    }
}
