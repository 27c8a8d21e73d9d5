/*
 * Reflection helpers that link enum members to the text of their DescriptionAttribute. They can
 * list every description of a type, read one member's description, or parse a description back
 * into a member. Each reads attributes from the type's public fields, so members without the
 * attribute are skipped or give an empty result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace FENROBEX.Data.Common.Extensions
{
    public static class EnumExtensions
    {
        public static IEnumerable<string> GetDataDescriptions<T>()
        {
            return GetDataDescriptions(typeof(T));
        }

        /// <summary>
        /// Accepts any type, not only enums. Each public field carrying a DescriptionAttribute adds
        /// one entry, so a description shared by two fields appears twice.
        /// </summary>
        public static IEnumerable<string> GetDataDescriptions(Type type)
        {
            var signals = new List<string>();

            var fields = type.GetFields();

            foreach (var field in fields)
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    signals.Add(attribute.Description);
                }
            }

            return signals;
        }

        public static string GetDesctiption<T>(this T signal)
            where T : Enum
        {
            // The field is found by the member name that ToString produces, so only a value equal
            // to a named member finds its field. A named member without the attribute yields an
            // empty string.
            var attribute = Attribute.GetCustomAttribute(typeof(T).GetField(signal.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
            if (attribute != null)
            {
                return attribute.Description;
            }
            return string.Empty;
        }

        public static bool TryParseDescription<T>(string value, out T signal)
            where T : Enum
        {
            Type type = typeof(T);

            var fields = type.GetFields();

            foreach (var field in fields)
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                // The match is ordinal and ignores case, so "volt" finds a member described as
                // "VOLT". The first matching field wins, and a null value matches nothing, which
                // leaves default(T) and false.
                if (attribute != null && attribute.Description.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    signal = (T)Enum.Parse(type, field.Name);
                    return true;
                }
            }

            signal = default(T);
            return false;
        }

        /// <summary>
        /// The member's numeric value, for example -1 for MetricPrefix.Milli.
        /// </summary>
        public static int GetByteT<T>(this T value)
            where T : Enum
        {
            // Convert.ToInt32 reads the enum's underlying value and throws OverflowException when
            // that value lies outside the int range.
            return Convert.ToInt32(value);
        }
    }
}
