/*
 * Collects small helpers used across the data layer. They cover string-to-byte conversion, list
 * joining, phase classification, power factor conversion, dictionary and array extensions, update
 * version text, and splitting a pair of GUIDs joined by '$'. ParseUpdateVersion and
 * ConvertUpdateVersionToString read and write the same major.minor text.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Common
{
    public static class Utils
    {
        /// <summary>
        /// Each char is cast to its low byte, so characters above U+00FF lose their high byte. With
        /// isNullTerminatedString, an extra zero byte ends the array.
        /// </summary>
        public static Byte[] GetBytesFromString(String value, bool isNullTerminatedString)
        {
            Byte[] bytes;
            if (isNullTerminatedString)
                bytes = new Byte[value.Length + 1];
            else
                bytes = new Byte[value.Length];
            Char[] chars = value.ToCharArray();
            Char nullChar = new Char();
            int i;
            for (i = 0; i < value.Length; i++)
            {
                bytes[i] = (byte)chars[i];
            }
            if (isNullTerminatedString)
                bytes[i] = (byte)nullChar;

            return bytes;
        }


        /// <summary>
        /// Joins with ", "; null or empty lists give an empty string.
        /// </summary>
        public static string ListToString(List<string> list)
        {
            string str = string.Empty;
            if (list != null && list.Count > 0)
            {
                str = list[0];
                for (int i = 1; i < list.Count; i++)
                {
                    str += ", " + list[i];
                }
            }

            return str;
        }

        public static bool IsSinglePhase(EventsPhasesEnum phase)
        {
            switch (phase)
            {
                case EventsPhasesEnum.PH1:
                case EventsPhasesEnum.PH2:
                case EventsPhasesEnum.PH3:
                case EventsPhasesEnum.NE:
                case EventsPhasesEnum.GND_FREQUENCY:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// pfValue takes the sign of pfSign, then the source side uses 1 + pf and the load side
        /// uses 1 - pf, followed by a sign flip that depends on isCAP. For example, source, pfSign
        /// 1, not CAP, 0.2 gives 1.2. Load, pfSign 1, not CAP, 0.2 gives 0.8, flipped to -0.8.
        /// </summary>
        public static float ConvertOriginalPFValueRangeFENROBEXRange(int pfSign, bool isCAP, bool isSource, float pfValue)
        {
            pfValue = Math.Abs(pfValue);
            pfValue = pfValue * pfSign;
            float newValue;
            if (isSource)
            {
                newValue = 1 + pfValue;
                if ((pfSign < 0 && !isCAP) || (pfSign >= 0 && isCAP)) { newValue = newValue * -1; ; }
            }
            else
            {
                newValue = 1 - pfValue;
                if ((pfSign < 0 && isCAP) || (pfSign >= 0 && !isCAP)) { newValue = newValue * -1; }
            }
            return newValue;
        }

        /// <summary>
        /// Copies only keys missing from destination; on a duplicate key the destination's value is
        /// kept.
        /// </summary>
        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> destination, Dictionary<TKey, TValue> source)
        {
            foreach (var kvp in source)
            {
                if (!destination.ContainsKey(kvp.Key))
                {
                    destination.Add(kvp.Key, kvp.Value);
                }
            }
        }

        public static T[] SubArray<T>(this T[] array, int startIndex, int length)
        {
            // A negative length returns null instead of throwing; a range past the array end makes
            // Array.Copy throw.
            if (length < 0) { return null; }
            T[] subArray = new T[length];
            Array.Copy(array, startIndex, subArray, 0, length);
            return subArray;
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return (array == null || array.Length == 0);
        }

        /// <summary>
        /// convert string of the format X.XXX to version - MIS01
        /// example: 1.001 => Version of 1 and 1
        /// example: 10 => Version of 10 and 0
        /// example: 10.004 => Version of 10 and 4
        /// </summary>
        public static Version ParseUpdateVersion(this string updateVerStr)
        {
            Version retVersion;
            string[] parts = updateVerStr.Split('.');
            int major = 0;
            int minor = 0;
            // A single part gives (major, 0), and an empty string gives new Version(), whose parts
            // are 0. Unparsable text falls through to (0, 0).
            if (parts.Length == 1)
            {
                if (string.IsNullOrEmpty(parts[0])) { return retVersion = new Version(); }
                if (int.TryParse(parts[0], out major)) { return retVersion = new Version(major, 0); }
            }
            else
            {
                // With dots, even-index parts set major and odd-index parts set minor, so later
                // pairs overwrite earlier ones; for example, "1.2.3" gives major 3, minor 2. A
                // part that fails to parse sets its field to 0.
                for (int i = 0; i < parts.Length; i++)
                {
                    var part = parts[i];
                    if (i % 2 == 0)
                    {
                        int.TryParse(part, out major);
                    }
                    else
                    {
                        int.TryParse(part, out minor);
                    }
                }
            }
            retVersion = new Version(major, minor);
            return retVersion;
        }

        public static string ConvertUpdateVersionToString(this Version version)
        {
            return ConvertUpdateVersionToString(version.Major, version.Minor);
        }

        /// <summary>
        /// Major 0 prints nothing and minor 0 is dropped, so (10, 4) gives "10.4" and (10, 0) gives
        /// "10". ParseUpdateVersion reads both forms back to the same numbers.
        /// </summary>
        public static string ConvertUpdateVersionToString(int major, int minor)
        {
            if (major == 0)
            {
                return string.Empty;
            }
            if (minor == 0)
            {
                return major.ToString();
            }
            return string.Format("{0}.{1}", major, minor);
        }

        /// <summary>
        /// Expects at least two '$'-separated GUIDs and ignores any further parts. On failure it
        /// returns false, and any out value not parsed is Guid.Empty.
        /// </summary>
        public static bool ParseTransferToData(string transferInfo, out Guid serverIDToPush, out Guid componentIDToPush)
        {
            serverIDToPush = Guid.Empty;
            componentIDToPush = Guid.Empty;

            string[] serverComponetIds = transferInfo.Split('$');
            if(serverComponetIds.Length < 2) { return false; }

            if(!Guid.TryParse(serverComponetIds[0], out serverIDToPush)) { return false; }
            if (!Guid.TryParse(serverComponetIds[1], out componentIDToPush)) { return false; }

            return true;
        }
    }
}
