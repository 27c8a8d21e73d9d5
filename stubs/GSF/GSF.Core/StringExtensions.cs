// Stand-in for GSF.Core (Grid Solutions Framework; no registry serves it): the string helpers the PDC parts call.
using System;
using System.Collections.Generic;

namespace GSF
{
    public static class StringExtensions
    {
        /// <summary>
        /// "key1=value1; key2=value2" as a dictionary (keys without case, values trimmed); a pair without "=" is
        /// skipped, a later key replaces an earlier one.
        /// </summary>
        public static Dictionary<string, string> ParseKeyValuePairs(this string value, char parameterDelimiter = ';', char keyValueDelimiter = '=')
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (value == null)
                return pairs;
            foreach (string pair in value.Split(parameterDelimiter))
            {
                int index = pair.IndexOf(keyValueDelimiter);
                if (index < 0)
                    continue;
                pairs[pair.Substring(0, index).Trim()] = pair.Substring(index + 1).Trim();
            }
            return pairs;
        }

        /// <summary>
        /// true, yes, on or a non-zero number (without case) are true.
        /// </summary>
        public static bool ParseBoolean(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            if (int.TryParse(value, out int number))
                return number != 0;
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
                value.Equals("on", StringComparison.OrdinalIgnoreCase) || value.Equals("t", StringComparison.OrdinalIgnoreCase) ||
                value.Equals("y", StringComparison.OrdinalIgnoreCase);
        }

        public static string ToNonNullNorEmptyString(this string value, string nonNullNorEmptyValue = " ")
        {
            return string.IsNullOrEmpty(value) ? nonNullNorEmptyValue : value;
        }
    }
}
