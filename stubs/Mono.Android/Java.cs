// Stand-in for Xamarin's Java interop types (Java.Lang, Java.Util, Java.IO, Java.Text, Java.Interop, Javax.Net.Ssl,
// Android.Runtime): no Java VM runs here, so a "Java object" is a plain .NET object and a handle is never used.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>The Java name a type is bound to; the layout inflater maps XML tags through it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    /// <summary>Names the generated Resource class of an assembly (written by the build into Resource.designer.cs).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class Extensions
    {
        /// <summary>No Java peers here: the object is already of its .NET type, so this is a checked cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return instance == null ? null : (TResult)(object)instance;
        }
    }

    public class JavaList : Java.Lang.Object, IList
    {
        readonly List<object> _items = new List<object>();
        public JavaList() { }
        public JavaList(IEnumerable items) { foreach (var i in items) _items.Add(i); }
        public object this[int index] { get => _items[index]; set => _items[index] = value; }
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public int Count => _items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public int Add(object value) { _items.Add(value); return _items.Count - 1; }
        public void Clear() => _items.Clear();
        public bool Contains(object value) => _items.Contains(value);
        public void CopyTo(Array array, int index) => ((IList)_items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(object value) => _items.IndexOf(value);
        public void Insert(int index, object value) => _items.Insert(index, value);
        public void Remove(object value) => _items.Remove(value);
        public void RemoveAt(int index) => _items.RemoveAt(index);
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject
            => Android.Runtime.Extensions.JavaCast<TResult>(instance);
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    [Register("java/lang/Object")]
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public Java.Lang.Class Class => new Java.Lang.Class(GetType());
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(long value) => new Long(value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    public class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
        public static Class FromType(Type type) => new Class(type);
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value ?? string.Empty; }
        public char CharAt(int index) => _value[index];
        public int Length() => _value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s ? s._value == _value : obj is string str && str == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _value.GetEnumerator();
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public int IntValue() => Value;
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
        public override int GetHashCode() => Value;
        public static int ParseInt(string s) => int.Parse(s);
    }

    public sealed class Long : Object
    {
        public Long(long value) { Value = value; }
        public long Value { get; }
        public long LongValue() => Value;
        public override string ToString() => Value.ToString();
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public bool BooleanValue() => Value;
        public override string ToString() => Value ? "true" : "false";
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public virtual string LocalizedMessage => Message;
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action();
    }

    public class Thread : Object
    {
        readonly System.Threading.Thread _thread;
        public Thread(Action action) { _thread = new System.Threading.Thread(() => action()) { IsBackground = true }; }
        public Thread(IRunnable runnable) : this(runnable.Run) { }
        public void Start() => _thread.Start();
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static string GetProperty(string key) => null;
    }
}

namespace Java.Util
{
    public enum CalendarField { Era = 0, Year = 1, Month = 2, WeekOfYear = 3, DayOfMonth = 5, DayOfYear = 6, DayOfWeek = 7, AmPm = 9, Hour = 10, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14 }

    /// <summary>A Gregorian calendar over the local time (Java months count from 0).</summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime _time = DateTime.Now;
        public static Calendar Instance => new Calendar();
        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year: return _time.Year;
                case CalendarField.Month: return _time.Month - 1;
                case CalendarField.DayOfMonth: return _time.Day;
                case CalendarField.DayOfYear: return _time.DayOfYear;
                case CalendarField.DayOfWeek: return (int)_time.DayOfWeek + 1;
                case CalendarField.HourOfDay: return _time.Hour;
                case CalendarField.Hour: return _time.Hour % 12;
                case CalendarField.AmPm: return _time.Hour < 12 ? 0 : 1;
                case CalendarField.Minute: return _time.Minute;
                case CalendarField.Second: return _time.Second;
                case CalendarField.Millisecond: return _time.Millisecond;
                default: return 0;
            }
        }
        public void Set(int year, int month, int day) { _time = new DateTime(year, month + 1, day, _time.Hour, _time.Minute, _time.Second); }
        public long TimeInMillis
        {
            get => new DateTimeOffset(_time).ToUnixTimeMilliseconds();
            set => _time = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime;
        }
    }

    public class Date : Java.Lang.Object
    {
        public Date() { Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        public Date(long time) { Time = time; }
        public long Time { get; set; }
    }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default => new TimeZone();
        public string ID => System.TimeZoneInfo.Local.Id;
        public int RawOffset => (int)System.TimeZoneInfo.Local.BaseUtcOffset.TotalMilliseconds;
    }

    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();
        public string Language => System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }
}

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        public SimpleDateFormat(string pattern) { Pattern = pattern; }
        public string Pattern { get; }
        public string Format(Java.Util.Date date) =>
            DateTimeOffset.FromUnixTimeMilliseconds(date.Time).LocalDateTime.ToString(Pattern.Replace("a", "tt"));
    }

    /// <summary>The locale's date symbols; AM/PM texts from the current culture.</summary>
    public class DateFormatSymbols : Java.Lang.Object
    {
        public string[] GetAmPmStrings()
        {
            var f = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            return new[] { string.IsNullOrEmpty(f.AMDesignator) ? "AM" : f.AMDesignator, string.IsNullOrEmpty(f.PMDesignator) ? "PM" : f.PMDesignator };
        }
    }

    public abstract class DateFormat : Java.Lang.Object
    {
        public abstract string Format(Java.Util.Date date);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";
        public File(string path) { Path = path; }
        public File(File dir, string name) { Path = System.IO.Path.Combine(dir.Path, name); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        public bool Delete() { if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; } return false; }
        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Javax.Net.Ssl
{
    public interface IHostnameVerifier : Android.Runtime.IJavaObject
    {
        bool Verify(string hostname, ISSLSession session);
    }

    public interface ISSLSession : Android.Runtime.IJavaObject { }

    public abstract class SSLSocketFactory : Java.Lang.Object
    {
        public static SSLSocketFactory Default => null;
    }

    public abstract class HttpsURLConnection : Java.Lang.Object
    {
        public static IHostnameVerifier DefaultHostnameVerifier { get; set; }
        public static SSLSocketFactory DefaultSSLSocketFactory { get; set; }
    }
}
