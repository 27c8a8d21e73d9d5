using Quartz;
using System;
using System.Collections;
using System.Globalization;

namespace FENROBEX.Scheduler
{
    /// <summary>
    /// Thin wrapper over a Quartz.JobDataMap. Every call is forwarded to the inner map, so the
    /// typed getters and setters behave as Quartz defines them. This class adds only the generic
    /// Get&lt;T&gt; and TryGet on top.
    /// </summary>
    public class JobDataMap
    {
        /// <summary>
        /// Every constructor sets this and nothing else assigns it, so it is not null once
        /// construction succeeds.
        /// </summary>
        private Quartz.JobDataMap _JobDataMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobDataMap"/> class.
        /// </summary>
        /// <param name="prmJobDataMap">The PRM job data map.</param>
        internal JobDataMap(Quartz.JobDataMap prmJobDataMap)
        {
            // Null is rejected here, so a wrapper never holds a null inner map.
            if (prmJobDataMap == null)
            {
                throw new ArgumentException("prmJobDataMap");
            }
            // The given map itself is wrapped, not a copy, so writes through this wrapper land in
            // the map that owns it, such as a trigger's own data map.
            this._JobDataMap = prmJobDataMap;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobDataMap"/> class.
        /// </summary>
        public JobDataMap()
        {
            // Starts with an empty map of its own, not tied to any trigger until assigned through
            // Trigger.JobDataMap.
            this._JobDataMap = new Quartz.JobDataMap();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobDataMap"/> class.
        /// </summary>
        /// <param name="prmMap">The PRM map.</param>
        public JobDataMap(IDictionary prmMap)
        {
            _JobDataMap = new Quartz.JobDataMap(prmMap);
        }

        /// <summary>
        /// Returns all the keys in this JobDataMap.
        /// </summary>
        /// <returns></returns>
        public string[] GetKeys()
        {
            return _JobDataMap.GetKeys();
        }

        /// <summary>
        /// Copies all of the entries from the given <see cref="IDictionary" /> into
        /// this JobDataMap, 
        /// </summary>
        /// <param name="prmMap"></param>
        public void PutAll(IDictionary prmMap)
        {
            _JobDataMap.PutAll(prmMap);
        }

        /// <summary>
        /// Put an int value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The int value.</param>
        public void Put(string key, int value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a long value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The long value.</param>
        public void Put(string key, long value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a float value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The float value.</param>
        public void Put(string key, float value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a double value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The double value.</param>
        public void Put(string key, double value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a boolean value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The bool value.</param>
        public void Put(string key, bool value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a char value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The char value.</param>
        public void Put(string key, char value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Put a string value into this map.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The String value.</param>
        public void Put(string key, string value)
        {
            _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Puts the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public object Put(object key, object value)
        {
            // Untyped overload for keys or values that none of the typed Put overloads above
            // match.
            return _JobDataMap.Put(key, value);
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, bool value)
        {
            // The PutAsString overloads pair with the FromString getters below, which parse a
            // stored string back into the requested type.
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary> 
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, char value)
        {
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, double value)
        {
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, float value)
        {
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, int value)
        {
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void PutAsString(string key, long value)
        {
            _JobDataMap.PutAsString(key, value);
        }

        /// <summary>
        /// Retrieve the identified <see langword="int" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an int type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public int GetInt(string key)
        {
            return _JobDataMap.GetInt(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="int" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an int type, then the String value is parsed
        /// to the int.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public int GetIntFromString(string key)
        {
            return _JobDataMap.GetIntFromString(key);
        }


        /// <summary>
        /// Retrieve the identified <see langword="int" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an int type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public int GetIntValue(string key)
        {
            return _JobDataMap.GetIntValue(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="int" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an int type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public int GetIntegerFromString(string key)
        {
            return _JobDataMap.GetIntegerFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="bool" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an bool type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool GetBoolean(string key)
        {
            return _JobDataMap.GetBoolean(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="bool" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an bool type, then the String value is parsed
        /// to the bool with <see cref="Boolean.Parse(string)"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool GetBooleanValueFromString(string key)
        {
            return _JobDataMap.GetBooleanValueFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="bool" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an bool type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool GetBooleanValue(string key)
        {
            return _JobDataMap.GetBooleanValue(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="bool" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an bool type, then the String value is parsed
        /// to the bool with <see cref="Boolean.Parse(string)"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool GetBooleanFromString(string key)
        {
            return _JobDataMap.GetBooleanFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="char" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an char type, then a ClassCastException is thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public char GetChar(string key)
        {
            return _JobDataMap.GetChar(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="char" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an char type, then if its a string then the first character
        /// is returned, otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public char GetCharFromString(string key)
        {
            return _JobDataMap.GetCharFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="double" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an double type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        public double GetDouble(string key)
        {
            return _JobDataMap.GetDouble(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="double" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an double type, then the String value is parsed
        /// to the double with <see cref="Double.Parse(string)"/>.
        /// </summary>
        public double GetDoubleValueFromString(string key)
        {
            return _JobDataMap.GetDoubleValueFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="double" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an double type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        public double GetDoubleValue(string key)
        {
            return _JobDataMap.GetDoubleValue(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="double" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not a double, then the String value is parsed
        /// to the double with <see cref="Double.Parse(string)"/>.
        /// </summary>
        public double GetDoubleFromString(string key)
        {
            return _JobDataMap.GetDoubleFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="float" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not a float, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        public float GetFloat(string key)
        {
            return _JobDataMap.GetFloat(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="float" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not an float, then the String value is parsed to the
        /// float with <see cref="Single.Parse(string)"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        public float GetFloatValueFromString(string key)
        {
            return _JobDataMap.GetFloatValueFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="float" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an float type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        public float GetFloatValue(string key)
        {
            return _JobDataMap.GetFloatValue(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="float" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an float type, then the String value is parsed
        /// to the float with <see cref="Single.Parse(string)"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        public float GetFloatFromString(string key)
        {
            return _JobDataMap.GetFloatFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="long" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an long type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        public long GetLong(string key)
        {
            return _JobDataMap.GetLong(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="long" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an long type, then the String value is parsed
        /// to the long with <see cref="Int64.Parse(string)"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        public long GetLongValueFromString(string key)
        {
            return _JobDataMap.GetLongValueFromString(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="long" /> value from the <see cref="JobDataMap"/>. If the value
        /// exists in the <see cref="JobDataMap"/> but is not of an long type, then the parsed value of it is
        /// returned (if its a String), otherwise a ClassCastException thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        public long GetLongValue(string key)
        {
            return _JobDataMap.GetLongValue(key);
        }

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public DateTime GetDateTime(string key)
        {
            return _JobDataMap.GetDateTime(key);
        }

        /// <summary>
        /// Retrieve the identified <see langword="String" /> value from the <see cref="JobDataMap"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetString(string key)
        {
            return _JobDataMap.GetString(key);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public object Get(object key)
        {
            return _JobDataMap.Get(key);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Key">The key.</param>
        /// <returns></returns>
        public T Get<T>(string Key)
        {
            T mObject;
            // Missing keys, null values and failed conversions all fall through to the exception
            // below.
            if (TryGet<T>(Key, out mObject))
                return mObject;

            // Callers cannot tell a missing key from a value that would not convert. Use TryGet<T>
            // to avoid the exception or to test first.
            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Tries to get an object.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="Value">The object.</param>
        /// <returns></returns>
        public bool TryGet(String Key, out object Value)
        {
            // A key mapped to null and a key that is absent both give false here.
            Value = _JobDataMap.Get(Key);
            return (Value != null);
        }

        /// <summary>
        /// Try Gets a value for the specified key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool TryGet<T>(String Key, out T Value)
        {
            object nObject;
            nObject = _JobDataMap.Get(Key);
            // Missing or null entries return default(T) and false without attempting a conversion.
            if (nObject == null)
            {
                Value = default(T);
                return false;
            }

            try
            {
                // Invariant culture keeps string parsing independent of the server's culture. A
                // stored "1.5" read as double gives 1.5 even where the local decimal separator is
                // a comma, and a stored int 5 read as long gives 5L.
                Value = (T)Convert.ChangeType(nObject, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
                Value = default(T);
                return false;
            }
            catch (FormatException)
            {
                Value = default(T);
                return false;
            }
            catch (OverflowException)
            {
                Value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Gets the inner object.
        /// </summary>
        /// <value>The inner object.</value>
        internal Quartz.JobDataMap InnerObject
        {
            get
            {
                // Hands out the wrapped map itself. Trigger.JobDataMap's setter installs this very
                // instance on the Quartz trigger.
                return _JobDataMap;
            }
        }

    }
}
