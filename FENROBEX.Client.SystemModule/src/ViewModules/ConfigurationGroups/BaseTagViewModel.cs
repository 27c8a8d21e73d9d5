/*
 * Holds the shared display state of a tag item in the configuration views: a visual state, whether
 * it can be removed, and whether it is selected. Changes to State and IsRemovable raise
 * PropertyChanged, while a selection change raises SelectionChanged. Items sort alphabetically by
 * DisplayName through IComparable.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class BaseTagViewModel : BaseWorkspaceViewModel, IComparable
    {
        private ItemVisualState _state;
        private bool _isRemovable;
        private bool _isSelected;
        /// <summary>
        /// With no arguments, an item starts as Invalid and not removable.
        /// </summary>
        public BaseTagViewModel(ItemVisualState state = ItemVisualState.Invalid,
            bool isRemovable = false)
        {
            State = state;
            IsRemovable = isRemovable;

        }
        public ItemVisualState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        public bool IsRemovable
        {
            get { return _isRemovable; }
            set
            {
                _isRemovable = value;
                RaisePropertyChanged("IsRemovable");
            }
        }
        /// <summary>
        /// Raises SelectionChanged rather than PropertyChanged, with this item as sender and null
        /// event args, on every set even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (this.SelectionChanged != null)
                    this.SelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Orders items by DisplayName using the string's culture-aware CompareTo, so "Alpha" sorts
        /// before "Beta"; an argument that is null or not a BaseTagViewModel makes this item sort
        /// first (-1).
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as BaseTagViewModel;

            if (other != null)
            {
                return this.DisplayName.CompareTo(other.DisplayName);
            }
            return -1;
        }

        public event EventHandler SelectionChanged;
    }
}
