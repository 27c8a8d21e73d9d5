using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FENROBEX.Translator
{
    /// <summary>
    /// Display texts of enum values, taken from their Description (or LocalizedDescription)
    /// attributes in the current language.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The value's description; a value without one (or not a named member) has no display
        /// text and gives an empty string.
        /// </summary>
        public static string Description(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    return attribute.Description;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Every member of T, in value order.
        /// </summary>
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Every member of T with its description, in value order.
        /// </summary>
        public static IEnumerable<ValueAndDescription> GetAllValuesAndDescriptions<T>()
        {
            return GetValuesAndDescriptions(GetValues<T>());
        }

        /// <summary>
        /// The given values with their descriptions, in the given order.
        /// </summary>
        public static IEnumerable<ValueAndDescription> GetValuesAndDescriptions<T>(IEnumerable<T> values)
        {
            return values.Select(value => new ValueAndDescription { Value = value, Description = Description((Enum)(object)value) }).ToList();
        }
    }
}
