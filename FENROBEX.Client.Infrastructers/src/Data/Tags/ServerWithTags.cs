/*
 * Holds the tag settings remembered for one server URL: a private copy of its sorted tag map and
 * two display flags. Update replaces the map with a copy, or with an empty map for null, so Tags
 * is set once construction finishes. ValidateTags prunes stored tags that a fresh TagMap no longer
 * contains and turns the hierarchy flag off when nothing is left.
 */
using System;
using System.Linq;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.Events;


namespace FENROBEX.Client.Infrastructers.Data.Tags
{
    public class ServerWithTags
    {
        public ServerWithTags(string URL, SortedTagMap tags)
        {
            Update(tags);
            ServerURL = URL;
        }

        public bool IsTagHierarchy
        {
            get;
            set;
        }
        public bool ShowSecondaryServers
        {
            get;
            set;
        }
        public string ServerURL
        {
            get; private set;
        }
        public SortedTagMap Tags
        {
            get;
            private set;
        }

        /// <summary>
        /// Copies the given map instead of keeping the caller's instance, so later edits by the
        /// caller don't change the stored tags.
        /// </summary>
        internal void Update(SortedTagMap tags)
        {
            if (tags != null)
            {
                Tags = new SortedTagMap(tags);
            }
            else
            {
                Tags = new SortedTagMap();
            }
        }

        /// <summary>
        /// Compares the stored tags with the server's current TagMap; if that map returns no tags
        /// at all, everything is cleared and the hierarchy is turned off. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        internal void ValidateTags(TagMap tagMap)
        {
            try
            {
                var tg = tagMap.GetTags();
                if (tg == null)
                {
                    Tags = new SortedTagMap();
                    IsTagHierarchy = false;
                    return;
                }
                var st = Tags.GetTags();
                if (st != null && st.Count() > 0)
                {
                    // Tags present here but missing from the server's list are removed; for
                    // example, stored {A, B, C} against current {A, C} removes only B.
                    var diff = st.Except(tg).ToList();
                    foreach (var item in diff)
                    {
                        Tags.RemoveTag(item);
                    }
                    // With every stored tag gone there is nothing to build a hierarchy from, so
                    // the flag is reset.
                    if (Tags.IsEmpty)
                    {
                        IsTagHierarchy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }
    }
}
