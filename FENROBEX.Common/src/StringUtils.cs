/*
 * Static helpers that split strings by a separator, join collections and arrays into separated
 * text, format single values by culture, test for line breaks and convert text to and from Base64
 * over UTF-8. The join helpers share one pattern: each element is appended after a separator, and
 * the leading separator is cut off at the end.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Common.Collections;

namespace FENROBEX.Common
{
    public class StringUtils
    {
        /// <summary>
        /// Splits on the whole separator string and keeps empty pieces; the text after the last
        /// separator, possibly empty, is always added last. For a,,b with a comma separator the
        /// result is a, empty, b, and for a, it is a and one empty string. Null or empty input
        /// gives an empty list, and an empty separator gives the whole string as one item.
        /// </summary>
        public static List<string> StringToCollection(string String, string Separator)
        {
            List<string> collection = new List<string>();

            if(string.IsNullOrEmpty(String))
            {
                return collection;
            }

            if(string.IsNullOrEmpty(Separator))
            {
                collection.Add(String);
                return collection;
            }

            int length = String.Length;
            int separatorLength = Separator.Length;

            int start = 0;
            int index = String.IndexOf(Separator, 0);

            while(index >= 0 && index < length)
            {
                collection.Add(String.Substring(start, index - start));
                start = index + separatorLength;
                index = String.IndexOf(Separator, start);
            }
            if(index < length)
            {
                collection.Add(String.Substring(start, length - start));
            }

            return collection;
        }

        /// <summary>
        /// Same split as StringToCollection, returned as an array; an empty result is a new
        /// zero-length array.
        /// </summary>
        public static string[] StringToArray(string String, string Separator)
        {
            List<string> collection = StringToCollection(String, Separator);
            if(collection.Count == 0)
            {
                return new string[] { };
            }

            string[] items = new string[collection.Count];
            collection.CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// Null items are skipped. Items 1 and 2 with separator ", " build ", 1, 2", and cutting
        /// the first two characters gives "1, 2". The collection's SyncRoot lock is held while
        /// iterating.
        /// </summary>
        public static string CollectionToString(ICollection Collection, string Separator)
        {
            if(Collection == null || Collection.Count == 0)
            {
                return string.Empty;
            }

            if(Separator == null)
            {
                Separator = string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            string element;
            lock(Collection.SyncRoot)
            {
                foreach(object item in Collection)
                {
                    if(item != null)
                    {
                        element = item.ToString();
                        sb.Append(Separator);
                        sb.Append(element);
                    }
                }
            }
            return sb.Length == 0 ? string.Empty : sb.ToString(Separator.Length, sb.Length - Separator.Length);
        }

        public static string CollectionToString<T>(ICollection<T> Collection, string Separator, string ItemPrefix, string ItemPostfix)
        {
            if(Collection == null || Collection.Count == 0)
            {
                return string.Empty;
            }

            if(Separator == null)
            {
                Separator = string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            string element;

            // Locks the collection object itself, which only excludes other code that locks the
            // same object.
            lock(Collection)
            {
                foreach(T item in Collection)
                {
                    if(item != null)
                    {
                        element = item.ToString();
                        sb.Append(Separator);
                        // Prefix and postfix wrap each item but not the separators; null or empty
                        // ones add nothing.
                        if(!string.IsNullOrEmpty(ItemPrefix))
                        {
                            sb.Append(ItemPrefix);
                        }
                        sb.Append(element);
                        if(!string.IsNullOrEmpty(ItemPostfix))
                        {
                            sb.Append(ItemPostfix);
                        }
                    }
                }
            }
            return sb.Length == 0 ? string.Empty : sb.ToString(Separator.Length, sb.Length - Separator.Length);
        }

        /// <summary>
        /// Unlike the collection versions, items whose text is empty are skipped as well as null
        /// ones, and no lock is taken.
        /// </summary>
        public static string ArrayToString<T>(T[] Values, string Separator)
        {
            if(Values == null || Values.Length == 0)
            {
                return string.Empty;
            }

            if(Separator == null)
            {
                Separator = string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            string element;
            int count = Values.Length;
            for(int i = 0; i < count; i++)
            {
                if(Values[i] != null)
                {
                    element = Values[i].ToString();
                    if(!string.IsNullOrEmpty(element))
                    {
                        sb.Append(Separator);
                        sb.Append(element);
                    }
                }
            }
            return sb.Length == 0 ? string.Empty : sb.ToString(Separator.Length, sb.Length - Separator.Length);
        }

        /// <summary>
        /// Strings, dates, ints and decimals are formatted with the given culture, booleans become
        /// Yes or No, and any other object uses its own ToString.
        /// </summary>
        public static string ObjectToString(object Obj, CultureInfo Culture)
        {
            if(Obj == null)
            {
                return string.Empty;
            }

            if(Obj is string)
            {
                return ((string)Obj).ToString(Culture);
            }
            if (Obj is DateTime)
            {
                return ((DateTime)Obj).ToString(Culture);
            }
            if (Obj is int)
            {
                return ((int)Obj).ToString(Culture);
            }
            if (Obj is decimal)
            {
                return ((decimal)Obj).ToString(Culture);
            }
            if(Obj is bool)
            {
                if ((bool)Obj)
                {
                    return "Yes";
                }
                return "No";
            }
            return Obj.ToString();

        }

        /// <summary>
        /// True when the text holds the platform newline or a bare line feed; null gives false.
        /// </summary>
        public static bool IsMultiLine(string Value)
        {
            return Value != null && (Value.Contains(Environment.NewLine) || Value.Contains("\n"));
        }

        /// <summary>
        /// Encodes the UTF-8 bytes, so any Unicode text round-trips through Base64ToText.
        /// </summary>
        public static string TextToBase64(string sAscii)
        {
            // 直接获取UTF8编码的字节流
            byte[] bytes = (new UTF8Encoding()).GetBytes(sAscii);
            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reverses TextToBase64; Convert.FromBase64String throws FormatException for text that is
        /// not valid Base64.
        /// </summary>
        public static string Base64ToText(string sbase64)
        {
            byte[] bytes = Convert.FromBase64String(sbase64);
            return (new UTF8Encoding()).GetString(bytes, 0, bytes.Length);
        }
    }
}
