/*
 * A tag node of the selection tree; its checkbox cascades to its descendants and is reported to
 * the shared data source as a SelectedTag carrying a tag path. A user-set IsSelected notifies the
 * data source first, then pushes its state down to child tags and component leaves, selecting and
 * disabling or unselecting and enabling them. The WithoutRaise methods change state without
 * notifying the data source, for changes that come from elsewhere or from a parent. During a
 * cascade, components already in the data source's selection are left as they are.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;



namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsTagTreeItemViewModelCUI : TagTreeItemViewModelCUI
    {
        private SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource; //it's from Wizard :)
        public SelectComponentsTagTreeItemViewModelCUI(ServerCompositeKeyCUI rootServerKey,
            ConfigurationParameterAndValue tagAndValue,
            ITreeItemFactoryCUI treeItemFactory, SelectComponentsSelectedItemsDataSource selectedComponentsDataSource)
            : base(rootServerKey, tagAndValue, treeItemFactory)
        {
            _selectedComponentsDataSource = selectedComponentsDataSource;
            // Starts enabled; a cascade from a selected ancestor later disables it.
            IsEnabled = true;
        }
        //-----  selected
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;

                List<SelectedTag> tagsList = new List<SelectedTag>();
                List<ConfigurationParameterAndValue> hierarchy = BuildTagHierarchy();
                SelectedTag selTag = new SelectedTag(this.DisplayName, this.TagAndValue, hierarchy, _isSelected);

                tagsList.Add(selTag);
                // Source ComponentTreeItem means server nodes' tag handlers do not skip this
                // request.
                _selectedComponentsDataSource.SelectUnselectTags(tagsList, SelectComponentsSourceType.ComponentTreeItem);

                //must be called after set SelectUnselectTags 
                foreach (TreeItemViewModelCUI child in Children)
                {
                    // Child tags use the disabling setter, which recurses through their own
                    // subtrees.
                    SelectComponentsTagTreeItemViewModelCUI tagChild = child as SelectComponentsTagTreeItemViewModelCUI;

                    if (tagChild != null)
                    {
                        tagChild.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                    }


                    SelectComponentsSingleFeederComponentTreeItemViewModelCUI compChild =
                            child as SelectComponentsSingleFeederComponentTreeItemViewModelCUI;

                    SelectComponentsMultiFeedersComponentTreeItemViewModelCUI compChilMfe =
                          child as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;

                    // Example: a tag is selected over leaves A, which is already in the selection,
                    // and B, which is not. Only B becomes selected and disabled; A keeps its
                    // state.
                    if (compChild != null && !_selectedComponentsDataSource.IsComponentInSelection(compChild.ComponentCompositeKey))
                    {
                        //we dont want disabled comps
                        compChild.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                    }
                    else if (compChilMfe != null)
                    {
                        // Every child of a multi-feeder item is cast to the feeder item type, so
                        // any other child type would throw InvalidCastException.
                        foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feed in compChilMfe.Children)
                        {
                            if (feed != null && !_selectedComponentsDataSource.IsComponentInSelection(feed.ComponentCompositeKey))
                            {
                                //we dont want disabled comps
                                feed.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                            }
                        }
                    }
                }
                RaisePropertyChanged("IsSelected");
            }
        }

        //-----  enabled
        private bool _isEnabled;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        //-----  extended for wizard

        public void SetIsSelectedWithoutRaiseTagIsCheckedChangedEvent(bool value)
        {
            // Only the local flag and its binding change; the data source, IsEnabled and children
            // are untouched.
            _isSelected = value;
            RaisePropertyChanged("IsSelected");
        }

        /// <summary>
        /// A selected node is disabled and an unselected one re-enabled. The same state then
        /// cascades to the whole subtree with the same skip rule for components already in the
        /// selection, and the data source is never notified.
        /// </summary>
        public void SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(bool value)
        {
            // The IsEnabled setter already raises its notification, which is raised again below.
            IsEnabled = !value;
            _isSelected = value;
            RaisePropertyChanged("IsSelected");
            RaisePropertyChanged("IsEnabled");

            foreach (TreeItemViewModelCUI child in Children)
            {
                SelectComponentsTagTreeItemViewModelCUI tagChild = child as SelectComponentsTagTreeItemViewModelCUI;

                if (tagChild != null)
                {
                    tagChild.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                }


                SelectComponentsSingleFeederComponentTreeItemViewModelCUI compChild =
                        child as SelectComponentsSingleFeederComponentTreeItemViewModelCUI;

                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI compChilMfe =
                      child as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;

                if (compChild != null && !_selectedComponentsDataSource.IsComponentInSelection(compChild.ComponentCompositeKey))
                {
                    //we dont want disabled comps
                    compChild.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                }
                else if (compChilMfe != null)
                {
                    foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feed in compChilMfe.Children)
                    {
                        if (feed != null && !_selectedComponentsDataSource.IsComponentInSelection(feed.ComponentCompositeKey))
                        {
                            //we dont want disabled comps
                            feed.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(_isSelected);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Climbs from Parent to the top-most tag ancestor, then descends through each tag's first
        /// child, adding TagAndValue while the node is a tag. Example: North holds Site=A and
        /// Site=B, each holding components; for Site=B this yields [North, Site=A]. A top-level
        /// tag, whose parent is the server, yields an empty list.
        /// </summary>
        private List<ConfigurationParameterAndValue> BuildTagHierarchy()
        {
            List<ConfigurationParameterAndValue> forReturn = new List<ConfigurationParameterAndValue>();
            if (Parent != null)
            {
                TreeItemViewModelCUI tCurrentParent = Parent;

                //go up to the top-most tag
                while (tCurrentParent != null && tCurrentParent is SelectComponentsTagTreeItemViewModelCUI
                       && tCurrentParent.Parent != null && tCurrentParent.Parent is SelectComponentsTagTreeItemViewModelCUI)
                {
                    tCurrentParent = tCurrentParent.Parent;
                }

                //go down through the first child of each tag
                while (tCurrentParent != null && tCurrentParent is SelectComponentsTagTreeItemViewModelCUI)
                {
                    SelectComponentsTagTreeItemViewModelCUI parentTag = tCurrentParent as SelectComponentsTagTreeItemViewModelCUI;

                    forReturn.Add(parentTag.TagAndValue);

                    if (tCurrentParent.Children != null && tCurrentParent.Children.Count > 0)
                    {
                        tCurrentParent = tCurrentParent.Children[0];
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return forReturn;
        }
    }
}
