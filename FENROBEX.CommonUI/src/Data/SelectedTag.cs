/*
 * Describes one tag chosen in the UI, together with the parent tags that place it within its type,
 * a display name and an optional add-or-remove flag. The first constructor takes the display name
 * as given; the second builds it from the hierarchy values and the tag itself. A null hierarchy
 * becomes an empty list, so equality and name building can iterate it. Hashing uses only the tag
 * entry, while equality also checks the parent tags.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class SelectedTag
    {

        public List<ConfigurationParameterAndValue> TagHierarchy { get; set; }//needed for creating scope with the related parent tags (a tag belongs to a specific type)
        public ConfigurationParameterAndValue TagParameterAndValue { get; set; }
        public bool? DoAddTagOrRemove { get; set; }
        public string DisplayName { get; private set; }
        public SelectedTag(string displayName, ConfigurationParameterAndValue tagParamAndValue, List<ConfigurationParameterAndValue> tagHierarchy, bool? doAddTagOrRemove = null)
        {
            if (tagHierarchy != null)
            {
                TagHierarchy = tagHierarchy;
            }
            else
            {
                TagHierarchy = new List<ConfigurationParameterAndValue>();
            }
            TagParameterAndValue = tagParamAndValue;
            DoAddTagOrRemove = doAddTagOrRemove;
            DisplayName = displayName;

        }
        public SelectedTag(ConfigurationParameterAndValue tagParamAndValue, List<ConfigurationParameterAndValue> tagHierarchy, bool? doAddTagOrRemove = null)
        {
            if (tagHierarchy != null)
            {
                TagHierarchy = tagHierarchy;
            }
            else
            {
                TagHierarchy = new List<ConfigurationParameterAndValue>();
            }
            TagParameterAndValue = tagParamAndValue;
            DoAddTagOrRemove = doAddTagOrRemove;
            // Called after TagHierarchy is set, so a null hierarchy argument yields just the
            // "parameter: value" part.
            DisplayName = this.CreateDisplayName(TagHierarchy, tagParamAndValue);

        }

        public override int GetHashCode()
        {
            return this.TagParameterAndValue.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SelectedTag other = obj as SelectedTag;
            if (other == null)
            {
                return false;
            }
            // Each parent tag of this instance must appear in the other's hierarchy. List.Contains
            // does the check, so the entries' own Equals decides the match.
            bool isHierarchyEqueals = true;
            foreach (var parentTag in TagHierarchy)
            {
                if (!other.TagHierarchy.Contains(parentTag))
                {
                    isHierarchyEqueals = false;
                }
            }
            // The tag entries must also be equal; the hash uses that entry alone, so any two equal
            // instances hash from equal entries.
            return other.TagParameterAndValue.Equals(this.TagParameterAndValue) && isHierarchyEqueals;
        }

        private string CreateDisplayName(List<ConfigurationParameterAndValue> tagHierarchy, ConfigurationParameterAndValue tagParamAndValue)
        {
            string displayName = "";
            foreach (var item in tagHierarchy)
            {
                var configVal = item.ConfigurationValue;
                // For example, parents with values "Site" and "Floor" and a tag with parameter P
                // and value V give "Site, Floor, P: V". Each part uses its object's string form.
                displayName += configVal + ", ";
            }
            displayName += tagParamAndValue.ConfigurationParameter + ": " + tagParamAndValue.ConfigurationValue;
            return displayName;
        }

    }
}
