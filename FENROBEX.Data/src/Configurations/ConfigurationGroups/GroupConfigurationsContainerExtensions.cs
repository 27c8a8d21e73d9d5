/*
 * Set-union helper that copies every item of one HashSet into another, ignoring duplicates.
 */
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    public static class GroupConfigurationsContainerExtensions
    {
        /// <summary>
        /// Returns the same target set so calls can be chained.
        /// </summary>
        public static HashSet<T> AddRange<T>(this HashSet<T> set, HashSet<T> range)
        {
            foreach(T item in range)
            {
                set.Add(item);
            }

            return set;
        }
    }
}
