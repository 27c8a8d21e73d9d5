/*
 * One selectable wizard option that wraps a value with a display name, an optional sort key and a
 * selection flag. Options order by key when both have one and by name when neither does, so a list
 * of them can be sorted for display.
 */
using System;
using System.Windows;
using FENROBEX.CommonUI.ViewModels.Configuration;

namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    public class OptionViewModel<TValue> : BaseWorkspaceViewModel, IComparable<OptionViewModel<TValue>>
    {
        #region Constructors

        /// <summary>
        /// This overload leaves the sort key unset; the chained constructor sets IsSelectionEnabled
        /// to its default, then this body overwrites it with the caller's argument.
        /// </summary>
        public OptionViewModel(string displayName, TValue value, bool isSelectionEnabled = true) : this(displayName, value, UNSET_SORT_VALUE)
        {
            IsSelectionEnabled = isSelectionEnabled;
        }

        public OptionViewModel(string displayName, TValue value, int sortValue, bool isSelectionEnabled = true) :
            base(displayName)
        {
            _value = value;
            _sortValue = sortValue;
            IsSelectionEnabled = isSelectionEnabled;
        }

        #endregion

        #region Properties

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public int SortValue
        {
            get { return _sortValue; }
        }

        public bool IsSelectionEnabled { get; private set; }

        public TValue Value
        {
            get { return _value; }
        }

        public Thickness Margin
        {
            get
            {
                // With no margin assigned, an option gets a default of 2 on the left and 3.5 on
                // top.
                if (!_margin.HasValue)
                    return new Thickness(2, 3.5, 0, 0);
                else
                    return _margin.Value;
            }
            set
            {
                _margin = value;
                RaisePropertyChanged("Margin");
            }
        }

        #endregion

        #region IComparable<OptionViewModel<TValue>> Members

        public int CompareTo(OptionViewModel<TValue> other)
        {
            if (other == null)
                return -1;

            // Keyed options come before unkeyed ones: keys 2 and 5 give -1, and a keyed option
            // against an unkeyed one gives -1 whatever the key. A null other also returns -1.
            if (SortValue == UNSET_SORT_VALUE && other.SortValue == UNSET_SORT_VALUE)
                return DisplayName.CompareTo(other.DisplayName);
            else if (SortValue != UNSET_SORT_VALUE && other.SortValue != UNSET_SORT_VALUE)
                return SortValue.CompareTo(other.SortValue);
            else if (SortValue != UNSET_SORT_VALUE && other.SortValue == UNSET_SORT_VALUE)
                return -1;
            else
                return 1;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Int32.MinValue marks an unset key, so passing that value explicitly to the constructor
        /// is treated the same as giving no key.
        /// </summary>
        private const int UNSET_SORT_VALUE = Int32.MinValue;

        #endregion

        #region Fields
        private readonly string _displayName;
        private bool _isSelected;

        private readonly TValue _value;
        private readonly int _sortValue;
        private Thickness? _margin;

        #endregion
    }
}
