// Stand-in for DevExpress.Data.Extensions (DevExpress 19.1): no registry serves DevExpress and Mono has
// none. The WPF clients use these list helpers to read an element only when its index is in range.
using System.Collections.Generic;

namespace DevExpress.Data.Extensions
{
    public static class ListExtensions
    {
        /// <summary>Whether the index points at an element of the list.</summary>
        public static bool IsValidIndex<T>(this IList<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count;
        }

        /// <summary>The element at the index, when the index is in range; otherwise false and the default value.</summary>
        public static bool TryGetValue<T>(this IList<T> list, int index, out T value)
        {
            if (list.IsValidIndex(index))
            {
                value = list[index];
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
