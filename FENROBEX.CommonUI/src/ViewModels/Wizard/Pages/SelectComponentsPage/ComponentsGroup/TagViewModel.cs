/*
 * A display item for one selected tag value, named with the path of its ancestor tag values. For
 * example, hierarchy values "A" and "B" with displayName "C" give "A -> B -> C". The unselect
 * command hands the constructor's hierarchy and tag value back to the supplied callback.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup
{
    public class TagViewModel : NotificationObject
    {
        #region Members

        public string DisplayName { get; private set; }
        public DelegateCommand UnselectCompTagCommand { get; private set; }
        public List<ConfigurationParameterAndValue> TagHierarchy { get; private set; }
        public ConfigurationParameterAndValue TagParamAndValue { get; set; }

        #endregion

        #region Constructor

        public TagViewModel(List<ConfigurationParameterAndValue> tagHierarchy, ConfigurationParameterAndValue tagParamAndValue, string displayName, Action<List<ConfigurationParameterAndValue>, ConfigurationParameterAndValue> unselectTagHierarchy)
        {
            TagParamAndValue = tagParamAndValue;

            TagHierarchy = tagHierarchy;
            DisplayName = displayName;
            // With a null or empty hierarchy no prefix is added and DisplayName stays as passed.
            string previousTags = "";
            if (tagHierarchy != null && tagHierarchy.Count > 0)
            {
                foreach (ConfigurationParameterAndValue tagInHierarchy in tagHierarchy)
                {
                    previousTags += GetNextHierarchyTag(tagInHierarchy);
                }
            }

            DisplayName = previousTags + DisplayName;

            // The lambda captures the constructor arguments, not the properties, so a later change
            // to TagParamAndValue does not change what is unselected.
            UnselectCompTagCommand = new DelegateCommand(() =>
            {
                unselectTagHierarchy(tagHierarchy, tagParamAndValue);
            });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Get next hierarchy tag. implements ->
        /// </summary>
        private string GetNextHierarchyTag(ConfigurationParameterAndValue tagInHierarchy)
        {
            // Each ancestor adds its value text followed by the " -> " separator, so the prefix
            // always ends with a separator before the tag's own name.
            return tagInHierarchy.ConfigurationValue.ToString() + " -> ";
        }

        #endregion
    }
}
