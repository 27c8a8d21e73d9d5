// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. The data map of jobs and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Quartz
{
    /// <summary>
    /// String-keyed state handed to a job. A missing key reads as null; the typed getters take the
    /// stored value when it has the asked type and parse it when it is a string (invariant culture).
    /// </summary>
    [Serializable]
    public class JobDataMap : Dictionary<string, object>
    {
        [NonSerialized]
        private bool dirty;

        public JobDataMap()
        {
        }

        public JobDataMap(IDictionary map)
        {
            PutAll(map);
            dirty = false;
        }

        protected JobDataMap(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>True once the map was changed after creation or the last ClearDirtyFlag.</summary>
        public virtual bool Dirty
        {
            get { return dirty; }
        }

        public virtual void ClearDirtyFlag()
        {
            dirty = false;
        }

        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { Put(key, value); }
        }

        public new void Add(string key, object value)
        {
            base.Add(key, value);
            dirty = true;
        }

        public new bool Remove(string key)
        {
            bool removed = base.Remove(key);
            dirty |= removed;
            return removed;
        }

        public new void Clear()
        {
            dirty |= Count > 0;
            base.Clear();
        }

        /// <summary>The entries as a plain dictionary (what gets serialized).</summary>
        public virtual IDictionary WrappedMap
        {
            get { return new Dictionary<string, object>(this); }
        }

        public virtual string[] GetKeys()
        {
            return Keys.ToArray();
        }

        public virtual object Put(object key, object value)
        {
            string k = Convert.ToString(key, CultureInfo.InvariantCulture);
            object old = Get(k);
            base[k] = value;
            dirty = true;
            return old;
        }

        public virtual void Put(string key, string value) { Put((object)key, value); }
        public virtual void Put(string key, int value) { Put((object)key, value); }
        public virtual void Put(string key, long value) { Put((object)key, value); }
        public virtual void Put(string key, float value) { Put((object)key, value); }
        public virtual void Put(string key, double value) { Put((object)key, value); }
        public virtual void Put(string key, bool value) { Put((object)key, value); }
        public virtual void Put(string key, char value) { Put((object)key, value); }

        public virtual void PutAll(IDictionary map)
        {
            if (map == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in map)
            {
                Put(entry.Key, entry.Value);
            }
        }

        public virtual void PutAsString(string key, bool value) { Put(key, value.ToString(CultureInfo.InvariantCulture)); }
        public virtual void PutAsString(string key, char value) { Put(key, value.ToString(CultureInfo.InvariantCulture)); }
        public virtual void PutAsString(string key, double value) { Put(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public virtual void PutAsString(string key, float value) { Put(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public virtual void PutAsString(string key, int value) { Put(key, value.ToString(CultureInfo.InvariantCulture)); }
        public virtual void PutAsString(string key, long value) { Put(key, value.ToString(CultureInfo.InvariantCulture)); }

        public virtual object Get(object key)
        {
            object value;
            return key != null && TryGetValue(Convert.ToString(key, CultureInfo.InvariantCulture), out value) ? value : null;
        }

        public virtual string GetString(string key)
        {
            object value = Get(key);
            return value == null ? null : value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The stored value when it is a T, else the stored string parsed to T; anything else (and a
        /// missing key) throws InvalidCastException.
        /// </summary>
        private T Read<T>(string key)
        {
            object value = Get(key);
            if (value is T)
            {
                return (T)value;
            }
            if (value is string)
            {
                if (typeof(T) == typeof(char))
                {
                    return (T)(object)((string)value)[0];
                }
                if (typeof(T) == typeof(DateTime))
                {
                    return (T)(object)DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Identified object '{0}' is not a {1}.", key, typeof(T).Name));
        }

        public virtual int GetInt(string key) { return Read<int>(key); }
        public virtual int GetIntValue(string key) { return Read<int>(key); }
        public virtual int GetIntFromString(string key) { return Read<int>(key); }
        public virtual int GetIntegerFromString(string key) { return Read<int>(key); }
        public virtual bool GetBoolean(string key) { return Read<bool>(key); }
        public virtual bool GetBooleanValue(string key) { return Read<bool>(key); }
        public virtual bool GetBooleanFromString(string key) { return Read<bool>(key); }
        public virtual bool GetBooleanValueFromString(string key) { return Read<bool>(key); }
        public virtual char GetChar(string key) { return Read<char>(key); }
        public virtual char GetCharFromString(string key) { return Read<char>(key); }
        public virtual double GetDouble(string key) { return Read<double>(key); }
        public virtual double GetDoubleValue(string key) { return Read<double>(key); }
        public virtual double GetDoubleFromString(string key) { return Read<double>(key); }
        public virtual double GetDoubleValueFromString(string key) { return Read<double>(key); }
        public virtual float GetFloat(string key) { return Read<float>(key); }
        public virtual float GetFloatValue(string key) { return Read<float>(key); }
        public virtual float GetFloatFromString(string key) { return Read<float>(key); }
        public virtual float GetFloatValueFromString(string key) { return Read<float>(key); }
        public virtual long GetLong(string key) { return Read<long>(key); }
        public virtual long GetLongValue(string key) { return Read<long>(key); }
        public virtual long GetLongValueFromString(string key) { return Read<long>(key); }
        public virtual DateTime GetDateTime(string key) { return Read<DateTime>(key); }

        public virtual JobDataMap Clone()
        {
            JobDataMap copy = new JobDataMap((IDictionary)this);
            copy.dirty = dirty;
            return copy;
        }
    }
}
