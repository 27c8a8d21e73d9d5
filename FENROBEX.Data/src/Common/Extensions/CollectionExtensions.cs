using FENROBEX.Data.Common.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Common.Extensions
{
    /// <summary>
    /// Extension methods for working with collections
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Checks whether the collection is null or empty
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        /// <summary>
        /// Both inputs are enumerated lazily when the result is iterated, and a null input counts
        /// as empty.
        /// </summary>
        public static IEnumerable<T> Concats<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            foreach (T item in first.ToEnumerable())
            {
                yield return item;
            }

            foreach (T item in second.ToEnumerable())
            {
                yield return item;
            }
        }

        /// <summary>
        /// A null first collection yields only second.
        /// </summary>
        public static IEnumerable<T> Concats<T>(this IEnumerable<T> first, T second)
        {
            foreach (T item in first.ToEnumerable())
            {
                yield return item;
            }

            yield return second;
        }

        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return Enumerable.Empty<T>();
            }

            return collection;
        }

        /// <summary>
        /// Compares each item as a substring, ignoring case in the current culture, not by
        /// equality. For example, {"Voltage"} contains "volt".
        /// </summary>
        public static bool IsContains(this IEnumerable<string> collection, string target)
        {
            if (collection.IsNullOrEmpty() || target.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var item in collection)
            {
                if (item.IsContains(target))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether a collection contains an entity or not using the default equality comparer
        /// </summary>
        public static bool IsContains<T>(this IEnumerable<T> collection, T target)
        {
            if (collection.IsNullOrEmpty())
            {
                return false;
            }

            // For reference and nullable types a null target never matches, even when the
            // collection holds null.
            if (default(T) == null && target == null)
            {
                return false;
            }

            foreach (var item in collection)
            {
                if (EqualityComparer<T>.Default.Equals(item, target))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cheks whether one collection contains all the items passed to the method
        /// </summary>
        public static bool IsContainsAll<T>(this IEnumerable<T> collection, params T[] strs)
        {
            // An empty or null list of items gives false, not true.
            if (collection.IsNullOrEmpty() || strs == null || !strs.Any())
            {
                return false;
            }

            foreach (var str in strs)
            {
                if (!collection.IsContains(str))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsContainsAll<T>(this IEnumerable<T> collection, IEnumerable<T> strs)
        {
            // Throws when strs is null, because ToArray runs before the null check.
            return collection.IsContainsAll(strs.ToArray());
        }

        /// <summary>
        /// Splits the collection by the items that mathes the predicate
        /// The first set of items before the found target. The target is the single item that mathes the predicate. The last set of items is after the target
        /// </summary>
        /// <param name="collection">Items to iterate</param>
        /// <param name="predicate">Function that returns true for the target element</param>
        /// <returns></returns>
        public static (IEnumerable<T> before, T target, IEnumerable<T> after) SingleSplit<T>(this IEnumerable<T> collection,
            Predicate<T> predicate)
        {
            // When nothing matches the predicate, after stays null and target stays default, while
            // the empty-collection case returns an empty after list.
            List<T> before = new List<T>();
            List<T> after = null;
            T target = default(T);

            if (collection.IsNullOrEmpty())
            {
                return (before, target, after: new List<T>());
            }
            int i = 0;
            int n = collection.Count();

            // ElementAt and Count re-enumerate non-list sources, so lazy input is evaluated many
            // times and this loop is quadratic on them.
            while ((i < n) && (!predicate.Invoke(collection.ElementAt(i))))                //Slicing Start
            {
                before.Add(collection.ElementAt(i++));
            }
            if (i < n)
            {
                target = collection.ElementAt(i);                                            //Slicing End
                after = collection.Skip(i + 1).Take(n).ToList();
            }

            return (before, target, after);
        }

        /// <summary>
        /// Items that are not TArget are skipped silently, and so are nulls, because a pattern
        /// match never matches null.
        /// </summary>
        public static List<TArget> ToSafeList<TArget>(this IEnumerable collection)
        {
            var target = new List<TArget>();
            if (collection == null)
            {
                return target;
            }

            foreach (var item in collection)
            {
                if (item is TArget asTargetItem)
                {
                    TArget targetItem = asTargetItem;
                    target.Add(targetItem);
                }
            }

            return target;
        }
    }
}
