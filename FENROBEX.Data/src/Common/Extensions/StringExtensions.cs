/*
 * Null-tolerant string tests that treat a null or empty argument as a non-match instead of
 * throwing. The prefix and suffix checks ignore case under the current culture, since a null
 * culture means the current one, and the substring check ignores case by default.
 */
using System;

namespace FENROBEX.Data.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return String.IsNullOrEmpty(str);
        }

        public static bool IsEndsWith(this string str, string endsWith)
        {
            if (str.IsNullOrEmpty() || endsWith.IsNullOrEmpty())
            {
                return false;
            }

            return str.EndsWith(endsWith, ignoreCase: true, culture: null);
        }

        public static bool IsStartWith(this string str, string startsWith)
        {
            if (str.IsNullOrEmpty() || startsWith.IsNullOrEmpty())
            {
                return false;
            }

            return str.StartsWith(startsWith, ignoreCase: true, culture: null);
        }

        public static bool IsEndsWithAny(this string str, params string[] endsWithes)
        {
            if (str.IsNullOrEmpty() || endsWithes.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var endsWith in endsWithes)
            {
                // Unlike IsEndsWith, an empty entry in the array matches any non-empty string,
                // because EndsWith with an empty suffix is true.
                if (str.EndsWith(endsWith, ignoreCase: true, culture: null))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsContains(this string source, string str,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (source.IsNullOrEmpty() || str.IsNullOrEmpty())
            {
                return false;
            }

            // IndexOf returns -1 when the text is absent; for example "Voltage".IsContains("TAG")
            // is true under the default comparison.
            return source.IndexOf(str, stringComparison) >= 0;
        }
    }
}
