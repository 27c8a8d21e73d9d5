/*
 * Groups components into a tree of tag-value nodes, one level for each pair in a component's
 * ordered tag-value list. AddComponentChild calls itself once per level: at each node it finds or
 * creates the child for the next pair and then passes the component down. When the list runs out,
 * the component is attached at that node. Each node tracks its tag children in a dictionary and
 * its components in a key set. DeleteChild removes entries from these and from Children together,
 * so all three stay in step.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class TagTreeItemViewModel : TreeItemViewModel
    {
        private readonly ConfigurationParameterAndValue _tagAndValue;
        /// <summary>
        /// Maps each tag-value pair to the child node created for it, so components sharing a pair
        /// reuse one branch instead of getting duplicate siblings.
        /// </summary>
        private readonly Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModel> _tagValuesHierarchy;
        private readonly IDataService _dataService;
        private readonly ITreeItemFactory _treeItemFactory;
        private readonly TreeViewModel _tree;
        /// <summary>
        /// Keys of components attached directly to this node, used to reject a second add of the
        /// same component.
        /// </summary>
        private readonly HashSet<Guid> _components;

        public TagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tree)
        {
            _treeItemFactory = treeItemFactory;

            RootServerKey = rootServerKey;
            _tagAndValue = tagAndValue;
            _dataService = dataService;
            _tagValuesHierarchy = new Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModel>();
            _tree = tree;

            var tagName = Common.Translate(tagAndValue.ConfigurationParameter);
            _components = new HashSet<Guid>();
            // The node is labelled with the translated parameter name, a colon and the raw value.
            DisplayName = tagName + ": " + tagAndValue.ConfigurationValue;
        }

        /// <summary>
        /// hierarchyLevel is the index of the pair this node's child must match. With a list [A=1,
        /// B=2] passed at level 0, the component goes down through A=1 (level 1) and then B=2
        /// (level 2). At level 2 the level equals the count, so it attaches there.
        /// </summary>
        public void AddComponentChild(ComponentTreeItemViewModel compVM, List<ConfigurationParameterAndValue> componentAvailableTagsAndValues, int hierarchyLevel)
        {
            // When the list is used up, this node is the destination. An empty list attaches the
            // component to the node the call started on.
            if (hierarchyLevel == componentAvailableTagsAndValues.Count)
            {
                // A repeated component is ignored, and its existing Parent is kept.
                if (!_components.Contains(compVM.ComponentKey))
                {
                    _components.Add(compVM.ComponentKey);
                    compVM.Parent = this;
                    Children.Add(compVM);
                }
                return;
            }

            TagTreeItemViewModel tagChild = null;
            if (!_tagValuesHierarchy.TryGetValue(componentAvailableTagsAndValues[hierarchyLevel], out tagChild))
            {
                // New tag nodes come from the factory and get this node's root server key.
                tagChild = _treeItemFactory.CreateTagTreeItemViewModel(RootServerKey, componentAvailableTagsAndValues[hierarchyLevel],_tree);
                _tagValuesHierarchy.Add(componentAvailableTagsAndValues[hierarchyLevel], tagChild);

                tagChild.Parent = this;
                Children.Add(tagChild);
            }

            tagChild.AddComponentChild(compVM, componentAvailableTagsAndValues, hierarchyLevel + 1);
        }

        internal void DeleteChild(TreeItemViewModel treeItemVM)
        {
            // Tag children are removed through their pair key and component children through their
            // component key. Other item types are left untouched.
            if (treeItemVM is TagTreeItemViewModel)
            {
                TagTreeItemViewModel tvm = treeItemVM as TagTreeItemViewModel;
                if (tvm != null)
                {
                    _tagValuesHierarchy.Remove(tvm._tagAndValue);
                    Children.Remove(treeItemVM);
                }
            }
            else if (treeItemVM is ComponentTreeItemViewModel)
            {
                _components.Remove(((ComponentTreeItemViewModel)treeItemVM).ComponentKey);
                Children.Remove(treeItemVM);
            }
        }

        public ConfigurationParameterAndValue TagValue
        {
            get
            {
                return _tagAndValue;
            }
        }

        /// <summary>
        /// Only tag children count here, so a node holding only components, or no children at all,
        /// is a leaf.
        /// </summary>
        public bool IsLeafTagValue()
        {
            foreach (var child in Children)
            {
                if (child is TagTreeItemViewModel)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
