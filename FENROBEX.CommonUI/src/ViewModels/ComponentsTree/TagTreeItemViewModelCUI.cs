/*
 * Represents one tag/value node of the tag-hierarchy layout and builds the nodes below it.
 * Components whose selected values share a prefix share the nodes for that prefix. A private map,
 * keyed by tag/value, finds existing child nodes before new ones are created through the factory.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    public class TagTreeItemViewModelCUI : TreeItemViewModelCUI
    {
        public ConfigurationParameterAndValue TagAndValue { get; set; }
        /// <summary>
        /// Child tag nodes keyed by tag/value; it holds no component children.
        /// </summary>
        private readonly Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModelCUI> _tagValuesHierarchy;
        private readonly ITreeItemFactoryCUI _treeItemFactory;

        public TagTreeItemViewModelCUI(ServerCompositeKeyCUI rootServerKey, ConfigurationParameterAndValue tagAndValue,
            ITreeItemFactoryCUI treeItemFactory)
        {
            _treeItemFactory = treeItemFactory;
            RootServerKey = rootServerKey;

            TagAndValue = tagAndValue;
            _tagValuesHierarchy = new Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModelCUI>();

            var cperameterName = Common.Translate(
                tagAndValue.ConfigurationParameter);

            // Shown as "translated parameter name: value".
            DisplayName = cperameterName + ": " + tagAndValue.ConfigurationValue.ToString();

        }

        /// <summary>
        /// hierarchyLevel indexes the component's list and must be between 1 and Count. For [A=1,
        /// B=2] called at level 1 on "A: 1", "B: 2" is found or created, and then level 2 equals
        /// Count, so the component attaches there.
        /// </summary>
        public void AddComponentChild(ComponentTreeItemViewModelCUI compVM,
            List<ConfigurationParameterAndValue> componentAvailableTagsAndValues, int hierarchyLevel)
        {
            if (hierarchyLevel == componentAvailableTagsAndValues.Count)
            {
                compVM.Parent = this;
                Children.Add(compVM);
                return;
            }
            var configurationParameterAndValue = componentAvailableTagsAndValues[hierarchyLevel];

            TagTreeItemViewModelCUI newChild = null;
            if (!_tagValuesHierarchy.TryGetValue(configurationParameterAndValue, out newChild))
            {
                newChild = _treeItemFactory.CreateTagTreeItemViewModel(RootServerKey, configurationParameterAndValue);
                _tagValuesHierarchy.Add(configurationParameterAndValue, newChild);
                newChild.Parent = this;
                Children.Add(newChild);
            }

            newChild.AddComponentChild(compVM, componentAvailableTagsAndValues, hierarchyLevel + 1);
        }

        /// <summary>
        /// Removing the map entry as well means a later AddComponentChild with the same value
        /// builds a fresh node; items of other types are ignored.
        /// </summary>
        internal void DeleteChild(TreeItemViewModelCUI treeItemVM)
        {
            if (treeItemVM is TagTreeItemViewModelCUI)
            {
                var tagTreeItemViewModel = treeItemVM as TagTreeItemViewModelCUI;
                if (tagTreeItemViewModel != null)
                {
                    _tagValuesHierarchy.Remove(tagTreeItemViewModel.TagAndValue);
                    Children.Remove(treeItemVM);
                }
            }
            else if (treeItemVM is ComponentTreeItemViewModelCUI)
            {
                Children.Remove(treeItemVM);
            }
        }
    }
}
