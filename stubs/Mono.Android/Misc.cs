// Stand-in for the smaller Android namespaces the app calls (Mono.Android): preferences, SQLite (over Mono.Data.Sqlite, not
// System.Data.SQLite but Mono's own Mono.Data.Sqlite), network state, telephony, settings, and Xamarin.Android.Net's HTTP handler (over the
// framework's HttpClientHandler).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Util
{
    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Default = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }
}

namespace Android.Preferences
{
    /// <summary>The default preferences are the store named "&lt;package&gt;_preferences", as on a device.</summary>
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);

        /// <summary>Writes each android:defaultValue of the preference XML that is not set yet (once, unless readAgain).</summary>
        public static void SetDefaultValues(Context context, int resId, bool readAgain)
        {
            var prefs = GetDefaultSharedPreferences(context);
            const string done = "_has_set_default_values";
            if (!readAgain && prefs.GetBoolean(done, false))
                return;
            System.Xml.Linq.XNamespace a = "http://schemas.android.com/apk/res/android";
            var editor = prefs.Edit();
            foreach (var e in ResourceTable.OpenXml(resId).Descendants())
            {
                string key = (string)e.Attribute(a + "key");
                string def = (string)e.Attribute(a + "defaultValue");
                if (key == null || def == null || prefs.Contains(key))
                    continue;
                string tag = e.Name.LocalName;
                if (tag.EndsWith("CheckBoxPreference") || tag.EndsWith("SwitchPreference") || tag.EndsWith("SwitchPreferenceCompat"))
                    editor.PutBoolean(key, def == "true");
                else if (tag.EndsWith("MultiSelectListPreference"))
                    editor.PutStringSet(key, def.StartsWith("@") ? context.Resources.GetStringArray(ResourceTable.GetIdentifier(def)).ToList() : new List<string>());
                else if (int.TryParse(def, out int i) && tag.Contains("NumberPicker"))
                    editor.PutInt(key, i);
                else
                    editor.PutString(key, ResourceTable.ResolveText(def));
            }
            editor.PutBoolean(done, true);
            editor.Apply();
        }
    }

    public class Preference : Java.Lang.Object
    {
        public Preference(Context context) { Context = context; }
        public Preference(Context context, IAttributeSet attrs) : this(context) { }
        public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected Preference(IntPtr javaReference, JniHandleOwnership transfer) { }
        public Context Context { get; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public bool Enabled { get; set; } = true;
        public ISharedPreferences SharedPreferences => PreferenceManager.GetDefaultSharedPreferences(Context ?? Android.App.Application.Context);
        protected virtual Java.Lang.Object OnGetDefaultValue(Android.Content.Res.TypedArray a, int index) => null;
        protected virtual void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue) { }
        protected bool PersistInt(int value) { SharedPreferences.Edit().PutInt(Key, value).Apply(); return true; }
        protected int GetPersistedInt(int defaultReturnValue) => SharedPreferences.GetInt(Key, defaultReturnValue);
        protected bool PersistString(string value) { SharedPreferences.Edit().PutString(Key, value).Apply(); return true; }
        protected string GetPersistedString(string defaultReturnValue) => SharedPreferences.GetString(Key, defaultReturnValue);
        protected virtual void NotifyChanged() { }
    }

    public class DialogPreference : Preference
    {
        public DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DialogPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DialogPreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string DialogTitle { get; set; }
        protected virtual Android.Views.View OnCreateDialogView() => null;
        protected virtual void OnBindDialogView(Android.Views.View view) { }
        protected virtual void OnDialogClosed(bool positiveResult) { }
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int Count { get; }
        int ColumnCount { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        short GetShort(int columnIndex);
        double GetDouble(int columnIndex);
        float GetFloat(int columnIndex);
        byte[] GetBlob(int columnIndex);
        bool IsNull(int columnIndex);
        bool IsAfterLast { get; }
        void Close();
    }
}

namespace Android.Database.Sqlite
{
    using Mono.Data.Sqlite;
    using Android.Database;

    public enum Conflict { None = 0, Rollback = 1, Abort = 2, Fail = 3, Ignore = 4, Replace = 5 }

    public abstract class SQLiteClosable : Java.Lang.Object
    {
        public virtual void Close() { }
    }

    public class SQLiteException : Java.Lang.RuntimeException
    {
        public SQLiteException(string message) : base(message) { }
    }

    /// <summary>An SQLite database file, through Mono's Mono.Data.Sqlite (libsqlite3).</summary>
    public class SQLiteDatabase : SQLiteClosable
    {
        readonly SqliteConnection _connection;
        readonly Stack<Tuple<SqliteTransaction, bool>> _transactions = new Stack<Tuple<SqliteTransaction, bool>>();
        bool _successful;

        internal SQLiteDatabase(string path)
        {
            Path = path;
            _connection = new SqliteConnection("Data Source=" + path);
            _connection.Open();
        }

        public string Path { get; }
        public bool IsOpen => _connection.State == ConnectionState.Open;
        public int Version
        {
            get { using (var c = new SqliteCommand("PRAGMA user_version", _connection)) return Convert.ToInt32(c.ExecuteScalar()); }
            set { using (var c = new SqliteCommand("PRAGMA user_version = " + value, _connection)) c.ExecuteNonQuery(); }
        }

        public static SQLiteDatabase OpenOrCreateDatabase(string path, ICursorFactory factory) => new SQLiteDatabase(path);

        public void ExecSQL(string sql) { using (var c = new SqliteCommand(sql, _connection)) c.ExecuteNonQuery(); }
        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs) { using (var c = Command(sql, bindArgs?.Select(a => (object)a?.ToString()).ToArray())) c.ExecuteNonQuery(); }

        SqliteCommand Command(string sql, object[] args)
        {
            var c = new SqliteCommand(sql, _connection);
            foreach (var a in args ?? new object[0])
                c.Parameters.Add(new SqliteParameter { Value = a });
            return c;
        }

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            using (var c = Command(sql, selectionArgs))
            using (var reader = c.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return new Cursor(table);
            }
        }

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy)
        {
            string sql = "SELECT " + (columns == null ? "*" : string.Join(",", columns)) + " FROM " + table
                + (selection != null ? " WHERE " + selection : "")
                + (groupBy != null ? " GROUP BY " + groupBy : "")
                + (having != null ? " HAVING " + having : "")
                + (orderBy != null ? " ORDER BY " + orderBy : "");
            return RawQuery(sql, selectionArgs);
        }

        public long Insert(string table, string nullColumnHack, ContentValues values) => InsertWithOnConflict(table, nullColumnHack, values, Conflict.None);

        public long InsertWithOnConflict(string table, string nullColumnHack, ContentValues initialValues, Conflict conflictAlgorithm)
        {
            string verb = conflictAlgorithm == Conflict.None ? "INSERT" : "INSERT OR " + conflictAlgorithm.ToString().ToUpperInvariant();
            var keys = initialValues.KeySet().ToList();
            string sql = verb + " INTO " + table + " (" + string.Join(",", keys) + ") VALUES (" + string.Join(",", keys.Select(k => "?")) + ")";
            try
            {
                using (var c = Command(sql, keys.Select(k => initialValues.Get(k)).ToArray()))
                    c.ExecuteNonQuery();
                using (var c = new SqliteCommand("SELECT last_insert_rowid()", _connection))
                    return Convert.ToInt64(c.ExecuteScalar());
            }
            catch (SQLiteException) { return -1; }
            catch (Mono.Data.Sqlite.SqliteException) { return -1; }
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            var keys = values.KeySet().ToList();
            string sql = "UPDATE " + table + " SET " + string.Join(",", keys.Select(k => k + "=?")) + (whereClause != null ? " WHERE " + whereClause : "");
            using (var c = Command(sql, keys.Select(k => values.Get(k)).Concat(whereArgs ?? new string[0]).ToArray()))
                return c.ExecuteNonQuery();
        }

        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            using (var c = Command("DELETE FROM " + table + (whereClause != null ? " WHERE " + whereClause : ""), whereArgs))
                return c.ExecuteNonQuery();
        }

        public void BeginTransaction() { _transactions.Push(Tuple.Create(_connection.BeginTransaction(), false)); _successful = false; }
        public void SetTransactionSuccessful() { _successful = true; }
        public void EndTransaction()
        {
            var t = _transactions.Pop();
            if (_successful) t.Item1.Commit(); else t.Item1.Rollback();
            _successful = false;
        }

        public override void Close() => _connection.Close();

        public interface ICursorFactory : IJavaObject { }
    }

    /// <summary>Opens (creating or upgrading) the app's database under its data folder.</summary>
    public abstract class SQLiteOpenHelper : SQLiteClosable
    {
        readonly Context _context;
        readonly int _version;
        SQLiteDatabase _db;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            _context = context;
            DatabaseName = name;
            _version = version;
        }

        public string DatabaseName { get; }
        public abstract void OnCreate(SQLiteDatabase db);
        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);
        public virtual void OnOpen(SQLiteDatabase db) { }

        public SQLiteDatabase WritableDatabase => Open();
        public SQLiteDatabase ReadableDatabase => Open();

        SQLiteDatabase Open()
        {
            lock (this)
            {
                if (_db != null && _db.IsOpen)
                    return _db;
                string path = DatabaseName == null ? ":memory:" : _context.GetDatabasePath(DatabaseName).Path;
                if (DatabaseName != null)
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                _db = new SQLiteDatabase(path);
                int current = _db.Version;
                if (current != _version)
                {
                    _db.BeginTransaction();
                    if (current == 0) OnCreate(_db); else OnUpgrade(_db, current, _version);
                    _db.Version = _version;
                    _db.SetTransactionSuccessful();
                    _db.EndTransaction();
                }
                OnOpen(_db);
                return _db;
            }
        }

        public override void Close() { _db?.Close(); _db = null; }
    }

    sealed class Cursor : Java.Lang.Object, ICursor
    {
        readonly DataTable _table;
        int _position = -1;
        public Cursor(DataTable table) { _table = table; }
        public int Count => _table.Rows.Count;
        public int ColumnCount => _table.Columns.Count;
        public bool MoveToFirst() { _position = 0; return Count > 0; }
        public bool MoveToNext() { _position++; return _position < Count; }
        public bool MoveToPosition(int position) { _position = position; return position >= 0 && position < Count; }
        public bool IsAfterLast => _position >= Count;
        public int GetColumnIndex(string columnName) => _table.Columns.IndexOf(columnName);
        public int GetColumnIndexOrThrow(string columnName) { int i = GetColumnIndex(columnName); if (i < 0) throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist"); return i; }
        object Value(int i) => _table.Rows[_position][i];
        public string GetString(int i) => IsNull(i) ? null : Convert.ToString(Value(i), System.Globalization.CultureInfo.InvariantCulture);
        public int GetInt(int i) => IsNull(i) ? 0 : Convert.ToInt32(Value(i));
        public long GetLong(int i) => IsNull(i) ? 0 : Convert.ToInt64(Value(i));
        public short GetShort(int i) => IsNull(i) ? (short)0 : Convert.ToInt16(Value(i));
        public double GetDouble(int i) => IsNull(i) ? 0 : Convert.ToDouble(Value(i));
        public float GetFloat(int i) => (float)GetDouble(i);
        public byte[] GetBlob(int i) => IsNull(i) ? null : (byte[])Value(i);
        public bool IsNull(int i) => Value(i) == DBNull.Value;
        public void Close() { }
    }
}

namespace Android.Content
{
    public sealed class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => _values.Keys;
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public void Put(string key, string value) => _values[key] = value;
        public void Put(string key, int value) => _values[key] = value;
        public void Put(string key, long value) => _values[key] = value;
        public void Put(string key, short value) => _values[key] = value;
        public void Put(string key, bool value) => _values[key] = value;
        public void Put(string key, double value) => _values[key] = value;
        public void Put(string key, float value) => _values[key] = value;
        public void Put(string key, byte[] value) => _values[key] = value;
        public void PutNull(string key) => _values[key] = null;
        public int Size() => _values.Count;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _uri;
        Uri(string uri) { _uri = uri; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => _uri;
        public string Path => new System.Uri(_uri).AbsolutePath;
        public string Host => new System.Uri(_uri).Host;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    /// <summary>This machine's network state: connected.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }

    public class SSLSessionCache : Java.Lang.Object { }

    public class SSLCertificateSocketFactory : Javax.Net.Ssl.SSLSocketFactory
    {
        public static Javax.Net.Ssl.SSLSocketFactory GetDefault(int handshakeTimeoutMillis, SSLSessionCache cache) => new SSLCertificateSocketFactory();
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => true;
        public WifiInfo ConnectionInfo => new WifiInfo();
    }
    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>127.0.0.1 in Android's little-endian int form.</summary>
        public int IpAddress => 0x0100007f;
        public string SSID => "<unknown ssid>";
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => null;
        public string NetworkOperatorName => "";
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Environment.MachineName.ToLowerInvariant() : null;
        }
        public static class System
        {
            public const string Time12_24 = "time_12_24";
            public static string GetString(ContentResolver resolver, string name) => null;
        }
    }
}

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object { }
}

namespace Xamarin.Android.Net
{
    /// <summary>Xamarin's HTTP handler; here the framework's own handler does the work.</summary>
    public class AndroidClientHandler : HttpClientHandler
    {
        protected virtual Javax.Net.Ssl.SSLSocketFactory ConfigureCustomSSLSocketFactory(Javax.Net.Ssl.HttpsURLConnection connection) => null;
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(120);
        public TimeSpan ReadTimeout { get; set; } = TimeSpan.FromSeconds(100);
    }
}
