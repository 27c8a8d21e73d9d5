using System.Collections.Generic;

namespace FENROBEX.Data.Common.Extensions
{
    public static class HashSetExtensions
    {
        /// <summary>
        /// This method will return the result for addition range operation.
        /// Returns: true if all the elements in the range were added successfully, false if any of the elements was not added to the hashset
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static bool AddRange<T>(this HashSet<T> source, IEnumerable<T> items)
        {
            bool operationResult = true;
            foreach (var item in items)
            {
                // The &= keeps adding after a duplicate, so all new items are still added even
                // when the result is false.
                operationResult &= source.Add(item);
            }
            return operationResult;
        }

        public static HashSet<T> ToSafeHashSet<T>(this IEnumerable<T> items)
        {
            if (items.IsNullOrEmpty())
            {
                return new HashSet<T>();
            }
            else
            {
                return new HashSet<T>(items);
            }
        }
    }
}
