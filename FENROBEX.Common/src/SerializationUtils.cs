/*
 * Turns objects into byte arrays and back with BinaryFormatter over an in-memory stream.
 * Dictionaries are copied into a NameValueCollection before they are serialized, and they come
 * back as a Hashtable of string keys and string values. A null argument gives null from every
 * method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace FENROBEX.Common
{
  public static class SerializationUtils
  {
    public static byte[] SerializeDictionary( IDictionary data )
		{
      byte[] ar = null;
			if( data != null )
			{
				NameValueCollection col = new NameValueCollection();
				object key, value;
				foreach( DictionaryEntry kvp in data )
				{
					key = kvp.Key;
					// A null value becomes an empty string so that it passes the string check
					// below and is kept; for example, "a" mapped to null is stored as "a" mapped
					// to "".
					value = kvp.Value == null ? String.Empty : kvp.Value;

					// Any entry whose key or value is not a string is dropped without an error;
					// for example, a value of 5 is skipped.
					if( key is string && value is string )
            col[(string)key] = (string)value;
				}

        ar = SerializeObject( col );
			}
      return ar;
		}

    public static IDictionary DeserializeDictionary( byte[] data )
    {
      if( data == null )
        return null;

      NameValueCollection col = (NameValueCollection)DeserializeObject( data );

      IDictionary dict = new Hashtable();
      foreach( string key in col.AllKeys )
        dict[key] = col[key];

      return dict;
    }

    public static byte[] SerializeObject( object obj )
    {
      byte[] ar = null;
      if( obj != null )
      {
        MemoryStream myStream = new MemoryStream();
        BinaryFormatter myFormatter = new BinaryFormatter();
        myFormatter.Serialize( myStream, obj );

        ar = myStream.ToArray();
      }
      return ar;
    }

    public static object DeserializeObject( byte[] data )
    {
      object obj = null;
      // An empty array gives null, just as a null array does, and the formatter is not called.
      if( data != null && data.Length > 0 )
      {
        MemoryStream myStream = new MemoryStream( data );
        BinaryFormatter myFormatter = new BinaryFormatter();
        obj = myFormatter.Deserialize( myStream );
      }
      return obj;
    }
	}
}
