/*
 * Converts objects to and from byte arrays with BinaryFormatter; the dictionary pair passes its
 * content through a NameValueCollection, so only string keys with string or null values survive a
 * round trip, and a null input yields null.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public static class SerializationUtils
    {
        /// <summary> 딕셔너리 오브젝트 시리얼라이징 </summary>
        public static Byte[] SerializeDictionary(IDictionary data)
        {
            Byte[] ret = null;

            if (data != null)
            {
                NameValueCollection nvc = new NameValueCollection();
                foreach (DictionaryEntry item in data)
                {
                    object k = item.Key;
                    // Null values become empty strings and are kept, while entries with a
                    // non-string key or value are dropped: {"a": null, "b": 5} stores only a = "".
                    object v = item.Value == null ? String.Empty : item.Value;

                    if (k is string && v is string)
                    {
                        nvc[(string)k] = (string)v;
                    }
                }
                ret = SerializeObject(nvc);
            }

            return ret;
        }

        /// <summary> 딕셔너리 오브젝트 디시리얼라이징 </summary>
        public static IDictionary DeserializeDictionary(Byte[] data)
        {
            if (data == null)
                return null;
            // The cast throws InvalidCastException when the bytes hold some other type.
            NameValueCollection nvc = (NameValueCollection)DeserializeObject(data);
            if (nvc == null)
                return null;
            IDictionary ret = new Hashtable();
            foreach (string item in nvc.AllKeys)
            {
                ret[item] = nvc[item];
            }

            return ret;
        }

        /// <summary> 오브젝트를 시리얼라이징 </summary>
        public static Byte[] SerializeObject(object obj)
        {
            Byte[] ret = null;
            if (obj != null)
            {
                MemoryStream ms = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                ret = ms.ToArray();
            }
            return ret;
        }

        /// <summary> 시리얼 라이징된 오브젝트를 디시리얼라이징 </summary>
        public static object DeserializeObject(Byte[] data)
        {
            object ret = null;
            // An empty array is treated like null and returns null.
            if (data != null && data.Length > 0)
            {
                MemoryStream ms = new MemoryStream(data);
                BinaryFormatter bf = new BinaryFormatter();
                ret = bf.Deserialize(ms);
            }
            return ret;
        }
    }
}
