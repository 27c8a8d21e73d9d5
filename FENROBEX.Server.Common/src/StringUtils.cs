using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// String helpers for splitting, joining and Base64 encoding. Null or empty inputs give an
    /// empty result instead of throwing, except in TextToBase64.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Splits a string to a collection of strings using the provided separator
        /// </summary>
        /// <param name="String">The string to split.</param>
        /// <param name="Separator">The separator.</param>
        /// <returns>The parts of the string.</returns>
        public static List<string> StringToCollection(string String, string Separator)
        {
            List<string> retVal = new List<string>();

            // A null or empty input gives an empty list, not a list holding one empty string.
            if (string.IsNullOrEmpty(String))
                return retVal;
            // Without a separator the whole input is the single part.
            if (string.IsNullOrEmpty(Separator))
            {
                retVal.Add(String);
                return retVal;
            }

            int StringLength = String.Length;
            int SepLength = Separator.Length;
            int Start = 0;
            int SepIndex = String.IndexOf(Separator, 0);

            // Empty parts are kept, so separators that sit next to each other produce empty
            // entries. For example, "a,,b" split on "," gives "a", "", "b".
            while (SepIndex >= 0 && SepIndex < StringLength)
            {
                retVal.Add(String.Substring(Start, SepIndex - Start));

                // Skipping the full separator length lets separators longer than one character
                // work. For example, "a::b" split on "::" gives "a", "b".
                Start = SepIndex + SepLength;

                SepIndex = String.IndexOf(Separator, Start);
            }

            // When the loop ends, SepIndex is -1, so the final part is always added. A trailing
            // separator therefore adds an empty last entry: "a,b," gives "a", "b", "".
            if (SepIndex < StringLength)
                retVal.Add(String.Substring(Start, StringLength - Start));

            return retVal;
        }

        /// <summary>
        /// Converts a non-typed collection to a string value using the provided separator.
        /// </summary>
        /// <remarks>
        /// This method uses the items' ToString for string conversion
        /// </remarks>
        /// <param name="Collection">The collection to convert.</param>
        /// <param name="Separator">The separator.</param>
        /// <returns>The joined string.</returns>
        public static string CollectionToString(ICollection Collection, string Separator)
        {
            string retVal;

            if (Collection == null || Collection.Count == 0)
                return string.Empty;

            if (Separator == null)
                Separator = string.Empty;

            StringBuilder sb = new StringBuilder();

            string strItem;
            // The lock on SyncRoot only guards against writers that take the same lock while the
            // items are enumerated.
            lock (Collection.SyncRoot)
            {
                foreach (object item in Collection)
                {
                    // Null items are skipped entirely and add no separator, so [1, null, 3] joined
                    // with ", " gives "1, 3".
                    if (item == null) continue;

                    strItem = item.ToString();
                    // Every item is preceded by the separator, and the leading one is cut off
                    // afterwards. For example, ", 1, 3" becomes "1, 3".
                    sb.Append(Separator);
                    sb.Append(strItem);
                }
            }

            // This covers the case where every item was null and the builder stayed empty.
            if (Separator.Length > sb.Length) retVal = string.Empty;
            else retVal = sb.ToString(Separator.Length, sb.Length - Separator.Length);

            return retVal;
        }

        /// <summary>
        /// Converts a Typed collection to a string value using the provided separator.
        /// </summary>
        /// <remarks>
        /// This method uses the items' ToString for string conversion
        /// </remarks>
        /// <param name="Collection">The collection to convert.</param>
        /// <param name="Separator">The separator.</param>
        /// <param name="ItemPrefix">Text written before each item.</param>
        /// <param name="ItemPostfix">Text written after each item.</param>
        /// <returns>The joined string.</returns>
        public static string CollectionToString<T>(ICollection<T> Collection, string Separator, string ItemPrefix, string ItemPostfix)
        {
            string retVal;

            if (Collection == null || Collection.Count == 0)
                return string.Empty;

            if (Separator == null)
                Separator = string.Empty;

            StringBuilder sb = new StringBuilder();

            string strItem;
            // This locks the collection instance itself, so it only blocks writers that lock the
            // same object.
            lock (Collection)
            {
                foreach (T item in Collection)
                {
                    if (item == null) continue;

                    strItem = item.ToString();
                    sb.Append(Separator);
                    // The prefix and postfix sit inside the separators. For example, with "'" on
                    // both sides, ["a","b"] joined with "," gives "'a','b'".
                    if(!string.IsNullOrEmpty(ItemPrefix)) sb.Append(ItemPrefix);
                    sb.Append(strItem);
                    if (!string.IsNullOrEmpty(ItemPostfix)) sb.Append(ItemPostfix);
                }
            }

            if (Separator.Length > sb.Length) retVal = string.Empty;
            else retVal = sb.ToString(Separator.Length, sb.Length - Separator.Length);

            return retVal;
        }

        /// <summary>
        /// Converts the provided Ascii string to Base64 encoded string.
        /// </summary>
        /// <param name="sAscii">The text to encode.</param>
        /// <returns>The Base64 encoded string.</returns>
        public static string TextToBase64(string sAscii)
        {
            // UTF-8 encoding without a byte-order mark is used, so non-ASCII characters are
            // encoded as multiple bytes. A null input throws ArgumentNullException from GetBytes.
            // For example, "abc" encodes to "YWJj".
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            var encodedDataAsBytes = encoding.GetBytes(sAscii);

            return System.Convert.ToBase64String(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
        }
    }
}
