using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// Provides utilities for serialization activities.
    /// </summary>
    public static class SerializationUtils
    {
        /// <summary>
        /// Serializes an IDictionary containing string, object pairs to a byte array.
        /// </summary>
        /// <param name="data">The param value dictionary that needs to be serialized </param>
        /// <returns> The byte[] containing the serialized result </returns>
        public static byte[] SerializeDictionary(IDictionary data)
        {
            // A null dictionary returns null, not an empty array.
            byte[] serialized = null;
            if (data != null)
            {

                // We need to serialize a hashtable to a byte array. We do this by first forming a NameValueCollection since it is Serializable. 
                NameValueCollection writeData = new NameValueCollection();
                foreach (DictionaryEntry de in data)
                {
                    // NameValueCollection will not tolerate null keys or values, so lets add protection.
                    // Enforce that it must be a string pair because of this reason.
                    object key = de.Key;
                    // A null value becomes an empty string. Entries whose key or value is not a
                    // string are dropped silently, so {"a":"1", "b":2, "c":null} is stored as
                    // a="1", c="".
                    object value = (de.Value == null) ? String.Empty : de.Value;
                    if ((key is string) && (value is string))
                    {
                        // The indexer replaces rather than appends, and a default
                        // NameValueCollection compares keys case-insensitively, so "Key" and "key"
                        // collapse into one entry and the last one written wins.
                        writeData[(string)key] = (string)value;
                    }
                }

                // Serialize the NameValueCollection to an array of bytes.
                serialized = SerializeObject(writeData);
            }

            return serialized;
        }

        /// <summary>
        /// Deserializes a byte array to an IDictionary containing string pairs.
        /// </summary>
        /// <param name="data">The param value dictionary that needs to be deserialized </param>
        /// <returns> The IDictionary object that is the result of the deserialization </returns>
        public static IDictionary DeserializeDictionary(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            // The bytes must come from SerializeDictionary, since any other type fails this cast.
            // An empty array makes DeserializeObject return null here.
            NameValueCollection deserialized = (NameValueCollection)DeserializeObject(data);
            IDictionary result = new Hashtable();
            foreach (string key in deserialized.AllKeys)
            {
                // Each key holds a single value because SerializeDictionary sets values through
                // the indexer. Keys come back with the casing of their first insert.
                result[key] = deserialized[key];
            }

            return result;
        }

        /// <summary>
        /// Serializes an object a byte array using binary formatting -- so it is an operation in both directions.
        /// </summary>
        /// <param name="obj">The object that needs to be serialized </param>
        /// <returns> The byte[] containing the serialized result </returns>
        public static byte[] SerializeObject(object obj)
        {
            byte[] serialized = null;
            if (obj != null)
            {

                MemoryStream memStream = new MemoryStream();
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStream, obj);
                // ToArray copies only the bytes written, not the stream's whole internal buffer.
                serialized = memStream.ToArray();
            }

            return serialized;
        }

        /// <summary>
        /// Deserializes a serialized object from a byte array using binary deformatting -- so
        /// it is an operation in both directions.
        /// </summary>
        /// <param name="data">The byte[] that needs to be deserialized </param>
        /// <returns> The object that results from the deserialization. </returns>
        public static object DeserializeObject(byte[] data)
        {
            object deserialized = null;
            // Both null and empty input return null, and no exception is thrown for them.
            if ((data != null) && (data.Length > 0))
            {
                MemoryStream memStream = new MemoryStream(data);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                deserialized = binaryFormatter.Deserialize(memStream);
            }

            return deserialized;
        }
    }
}
