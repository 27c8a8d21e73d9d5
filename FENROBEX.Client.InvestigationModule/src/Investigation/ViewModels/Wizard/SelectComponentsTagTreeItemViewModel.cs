/*
 * Adds a selection flag to tag nodes of the component selection tree, and the flag cascades down
 * to child tags and components and up to parent tags. Setting IsSelected pushes the value to every
 * child, unless the one-shot DoNotUpdateChildsOnSelection flag is set, in which case the flag is
 * cleared instead. The parent tag is then updated: a deselection clears the parent, and a
 * selection selects the parent once all its children are selected tags. Both parent updates set
 * the one-shot flag first, so the parent does not push the value back down onto this tag's
 * siblings.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using System;
using System.Linq;


namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    class SelectComponentsTagTreeItemViewModel : TagTreeItemViewModel
    {
        private bool _isSelected;

        /// <summary>
        /// One-shot flag: while true, the next IsSelected assignment skips the children and resets
        /// the flag to false.
        /// </summary>
        public bool DoNotUpdateChildsOnSelection { get; set; } = false;

        public SelectComponentsTagTreeItemViewModel(ServerCompositeKey rootServerKey,
            ConfigurationParameterAndValue tagAndValue,
            IDataService dataService,
            ITreeItemFactory treeItemFactory, TreeViewModel tvm):base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if(!DoNotUpdateChildsOnSelection)
                {
                    try
                    {
                        // An error while walking the children is logged, and the rest of the
                        // setter still runs.
                        foreach (var child in Children)
                        {
                            if (child is SelectComponentsTagTreeItemViewModel)
                                (child as SelectComponentsTagTreeItemViewModel).IsSelected = value;
                            else if (child is SelectComponentsComponentTreeItemViewModel)
                                (child as SelectComponentsComponentTreeItemViewModel).IsSelected = value;
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                    
                }
                else
                {
                    DoNotUpdateChildsOnSelection = false;
                }
                // This runs even when the children were skipped, so a change keeps climbing. A
                // deselection, for instance, clears every ancestor tag in turn up to the top.
                MarkParentAsSelectedIfNeeded(value);
                RaisePropertyChanged("IsSelected");
            }
        }

        private void MarkParentAsSelectedIfNeeded(bool value)
        {
            try
            {
                // Only a parent of this same selection-aware tag type is updated; any other parent
                // is left alone.
                if (Parent is SelectComponentsTagTreeItemViewModel)
                {
                    if (value == false)
                    {
                        if (Parent != null)
                        {
                            var par = Parent as SelectComponentsTagTreeItemViewModel;
                            par.DoNotUpdateChildsOnSelection = true;
                            par.IsSelected = false;
                        }
                        else
                            DoNotUpdateChildsOnSelection = false;
                    }
                    else
                    {
                        if (Parent != null)
                        {
                            var par = Parent as SelectComponentsTagTreeItemViewModel;
                            // A parent that has any component item among its children is never
                            // selected from here, because every child must be a selected tag.
                            if (par != null && par.Children != null
                                && par.Children.All(x => x is SelectComponentsTagTreeItemViewModel && (x as SelectComponentsTagTreeItemViewModel).IsSelected))
                            {
                                par.DoNotUpdateChildsOnSelection = true;
                                par.IsSelected = true;
                            }
                        }
                        else
                            DoNotUpdateChildsOnSelection = false;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
