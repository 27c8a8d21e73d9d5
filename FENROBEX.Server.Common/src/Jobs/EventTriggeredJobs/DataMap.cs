/*
 * A string-keyed store of arbitrary values that can be copied, read with type conversion, and
 * turned into bytes for storage. Put inserts or overwrites, and PutAll repeats Put for every entry
 * of another map. The typed TryGet and Get convert stored values through Convert.ChangeType.
 * Serialize hands the inner dictionary to SerializationUtils, and Deserialize reverses that,
 * treating a single zero byte as an empty map.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    public class DataMap
    {
        private Dictionary<string, object> _Data;

        public DataMap()
        {
            _Data = new Dictionary<string, object>();
        }

        /// <summary>
        /// The copy is shallow: the dictionary is new, but the values are the same object
        /// references as in the source map.
        /// </summary>
        public DataMap(DataMap DataMap):
            this()
        {
            PutAll(DataMap);
        }

        /// <summary>
        /// An existing key is overwritten in place, so a key never appears twice.
        /// </summary>
        public void Put(string Key, object Value)
        {
            if (_Data.ContainsKey(Key))
            {
                _Data[Key] = Value;
                return;
            }
            _Data.Add(Key, Value);
        }

        public bool TryGet(string Key, out object Value)
        {
            return _Data.TryGetValue(Key, out Value);
        }

        /// <summary>
        /// Get a value for a key, or default if the value is not found or can not be converted to the desire type.
        /// Because generic type casting is nearly impossible (as of 4.0) the conversion is done using System.Convert.ChangeType.
        /// The function will return true if the value was found and converted (even if the value is null) and false in any other case.
        /// </summary>
        public bool TryGet<T>(string Key, out T Value)
        {
            object value;

            if (_Data.TryGetValue(Key, out value) == false)
            {
                Value = default(T);
                return false;
            }

            // A stored null counts as found. For example, a null read as int returns true with a
            // value of 0.
            if (value == null)
            {
                Value = default(T);
                return true;
            }

            try
            {
                // The stored value must implement IConvertible. A stored string "42" read as int
                // gives 42. "abc" raises FormatException, and 300 read as byte raises
                // OverflowException; both end in false with the default value.
                Value =  (T)Convert.ChangeType(value, typeof(T));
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



        public string[] GetKeys()
        {
            return _Data.Keys.ToArray();
        }

        public object Get(string Key)
        {
            object value;
            if (TryGet(Key, out value)) return value;
            // Missing keys surface as IndexOutOfRangeException rather than KeyNotFoundException.
            throw new IndexOutOfRangeException();
        }

        public T Get<T>(string Key)
        {
            T value;
            if (this.TryGet<T>(Key, out value))
                return value;
            // The typed Get also throws when a key is present but cannot be converted, so the two
            // cases look the same to the caller.
            throw new IndexOutOfRangeException();
        }

        public void PutAll(DataMap DataMap)
        {
            // Reads the other map's private dictionary directly. An entry whose key already exists
            // here replaces the old value.
            foreach (KeyValuePair<string, object> kvp in DataMap._Data)
                this.Put(kvp.Key, kvp.Value);
        }

        public static byte[] Serialize(DataMap DataMap)
        {
            try
            {
                return SerializationUtils.SerializeObject(DataMap._Data);
            }
            catch (SerializationException ex)
            {
                // Rewrapping adds context to the message and keeps the original failure as the
                // inner exception.
                throw new SerializationException("Unable to serialize DataMap for insertion into database because the value of one of the properties is not serializable", ex);
            }
        }

        public static DataMap Deserialize(byte[] Data)
        {
            // A one-byte array holding zero stands for an empty map. A null array fails here on
            // the Length access.
            if (Data.Length == 1 &&
                    Data[0] == (byte)(0))
            {
                return new DataMap();
            }

            Dictionary<string, object> tmp = (Dictionary<string, object>)SerializationUtils.DeserializeObject(Data);
            DataMap dataMap = new DataMap();
            // The deserialized dictionary is adopted as is, without copying. If the bytes hold
            // some other type, the cast above throws InvalidCastException.
            dataMap._Data = tmp;
            return dataMap;
        }
    }
}
