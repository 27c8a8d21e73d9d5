/*
 * Lets a user move items between a source list and a destination list, with a text filter on the
 * source side. Bound SourceItems and DestinationItems are copied into the control's own
 * collections when they are set. Each move then removes the selected items from both the internal
 * and the bound collection of one side, and adds them to both collections of the other side.
 * FilteredSourceItemsCollection is a new sorted copy built on every read, and each Filter change
 * or move raises its change notification so bindings re-read it. The translated watermark text
 * counts as an empty filter, and validation cuts Filter to 50 characters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.CustomControls
{
    public partial class SelectItemsGroupControl : UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Construction

        /// <summary>
        /// Looked up once per instance through the translation manager, with "Search..." as the
        /// fallback text.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG =
            TranslationManager.Instance.TranslateOrSetDefault("Common_SearchFilterWatermark", "Search...");

        public SelectItemsGroupControl()
        {
            InitializeComponent();
            SourceItemsCollection = new ObservableCollection<ISelectableGroupItem>();
            DestinationItemsCollection = new ObservableCollection<ISelectableGroupItem>();
            // Default views wrap the internal collections just created; the source view gets
            // grouping by the Group property and a filter.
            _sourceItemsView = CollectionViewSource.GetDefaultView(SourceItemsCollection);
            _destinationItemsView = CollectionViewSource.GetDefaultView(DestinationItemsCollection);
            _sourceItemsView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            _sourceItemsView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            // The view filter lets every item through when the filter is empty or equals the
            // watermark; otherwise it keeps items whose Group contains the filter text, compared
            // case-sensitively by String.Contains.
            _sourceItemsView.Filter = o => string.IsNullOrEmpty(Filter)
                                           || Filter.Equals(FilterWatermark) ||
                                           ((ISelectableGroupItem) o).Group.Contains(Filter);
            // Must come after the view is created, since the Filter setter refreshes
            // _sourceItemsView; it also gives _filter a value before FilteredSourceItemsCollection
            // is first read.
            Filter = FilterWatermark;
        }
        #endregion

        #region Fields

        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register("SourceName",
            typeof(string), typeof(SelectItemsGroupControl),
            new UIPropertyMetadata(null, SourceNamePropertyChanged));

        public string SourceName
        {
            get { return GetValue(SourceNameProperty) as string; }
            set { SetValue(SourceNameProperty, value); }
        }

        /// <summary>
        /// Mirrors the new name into SourceDisplayName, which has a private setter and raises no
        /// notification of its own, so the change is announced here.
        /// </summary>
        private static void SourceNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SelectItemsGroupControl;
            if (control == null)
            {
                return;
            }
            control.SourceDisplayName = (string) e.NewValue;
            control.OnPropertyChanged("SourceDisplayName");
        }
       
        public static readonly DependencyProperty DestinationNameProperty = DependencyProperty.Register(
            "DestinationName", typeof(string), typeof(SelectItemsGroupControl),
            new UIPropertyMetadata(null, DestinationNamePropertyChanged));

        public string DestinationName
        {
            get { return GetValue(DestinationNameProperty) as string; }
            set { SetValue(DestinationNameProperty, value); }
        }

        /// <summary>
        /// Same pattern as SourceNamePropertyChanged, for the destination caption.
        /// </summary>
        private static void DestinationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SelectItemsGroupControl;
            if (control == null)
            {
                return;
            }
            control.DestinationDisplayName = (string) e.NewValue;
            control.OnPropertyChanged("DestinationDisplayName");
        }

        public static readonly DependencyProperty SourceItemsProperty = DependencyProperty.Register("SourceItems",
            typeof(ObservableCollection<ISelectableGroupItem>), typeof(SelectItemsGroupControl),
            new UIPropertyMetadata(null, SourceItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> SourceItems
        {
            get { return GetValue(SourceItemsProperty) as ObservableCollection<ISelectableGroupItem>; }
            set { SetValue(SourceItemsProperty, value); }
        }

        /// <summary>
        /// Copies the bound collection into a new internal one, so later changes made directly to
        /// SourceItems are not seen in SourceItemsCollection; a null new value leaves the current
        /// internal list as it is.
        /// </summary>
        private static void SourceItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SelectItemsGroupControl;
            if (control == null)
            {
                return;
            }
            if (e.NewValue != null)
            {
                control.SourceItemsCollection =
                    new ObservableCollection<ISelectableGroupItem>(
                        e.NewValue as ObservableCollection<ISelectableGroupItem>);
                // Only FilteredSourceItemsCollection is announced, so bindings to it rebuild the
                // sorted copy from the new items.
                control.OnPropertyChanged("FilteredSourceItemsCollection");
            }
        }

        public static readonly DependencyProperty DestinationItemsProperty = DependencyProperty.Register(
            "DestinationItems", typeof(ObservableCollection<ISelectableGroupItem>), typeof(SelectItemsGroupControl),
            new UIPropertyMetadata(null, DestinationItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> DestinationItems
        {
            get { return GetValue(DestinationItemsProperty) as ObservableCollection<ISelectableGroupItem>; }
            set { SetValue(DestinationItemsProperty, value); }
        }

        /// <summary>
        /// Same copy rule as the source side, but here the internal collection itself is announced.
        /// </summary>
        private static void DestinationItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SelectItemsGroupControl;
            if (control == null)
            {
                return;
            }
            if (e.NewValue != null)
            {
                control.DestinationItemsCollection =
                    new ObservableCollection<ISelectableGroupItem>(
                        e.NewValue as ObservableCollection<ISelectableGroupItem>);
                control.OnPropertyChanged("DestinationItemsCollection");
            }
        }

        public string SourceDisplayName { get; private set; }
        public string DestinationDisplayName { get; private set; }

        /// <summary>
        /// Each read builds a new collection. With the watermark as filter, it holds all source
        /// items sorted by DisplayName; otherwise it holds only those whose DisplayName contains
        /// the filter text, ignoring case, e.g. filter "pump" keeps "Main Pump A" and drops "Valve
        /// 3".
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> FilteredSourceItemsCollection
        {
            get
            {
                if (_filter.Equals(FilterWatermark))
                {
                    return new ObservableCollection<ISelectableGroupItem>(
                        SourceItemsCollection.OrderBy(i => i.DisplayName));
                }
                // This match is on DisplayName, unlike the view filter set in the constructor,
                // which tests Group.
                return new ObservableCollection<ISelectableGroupItem>(
                        SourceItemsCollection.Where(selectedItem =>
                            selectedItem.DisplayName.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase ) > -1
                             ).ToList()
                        .OrderBy(i => i.DisplayName)
                    );
            }
        }

        public string FilterWatermark { get { return FILTER_WATERMARK_MSG; } }
        private string _filter;

        public string Filter
        {
            get { return _filter; }
            set
            {
                // Refreshes the grouped view so its Group filter runs again, then announces the
                // filtered copy; no change notification is raised for Filter itself here.
                _filter = value;
                _sourceItemsView.Refresh();
                OnPropertyChanged("FilteredSourceItemsCollection");
            }
        }

        /// <summary>
        /// Internal working copies; the move methods keep them in step with the bound SourceItems
        /// and DestinationItems.
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> SourceItemsCollection { get; set; }
        public ObservableCollection<ISelectableGroupItem> DestinationItemsCollection { get; set; }

        private readonly ICollectionView _sourceItemsView;
        private readonly ICollectionView _destinationItemsView;
        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local so a handler removed between the null check and the call
        /// cannot lead to a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var ea = new PropertyChangedEventArgs(propertyName);
                handler(this, ea);
            }
        }
        #endregion

        #region Events handlers

        /// <summary>
        /// Works on the source list box's current selection and returns without change when the
        /// list box is missing or nothing is selected.
        /// </summary>
        private void MoveItemFromSourceToDestination()
        {
            if ((SourceListBox == null)
                || (SourceListBox.SelectedItems == null)
                || (SourceListBox.SelectedItems.Count == 0))
            {
                return;
            }
            // The selection is copied first because removing items from the collections can change
            // SelectedItems, and enumerating it while it changes would throw.
            var selectedItems = new List<ISelectableGroupItem>();
            foreach (ISelectableGroupItem selectableItem in SourceListBox.SelectedItems)
            {
                selectedItems.Add(selectableItem);
            }
            // Each item is removed from and added to both the internal and the bound collection of
            // each side, so the pairs stay in step; both bound collections therefore have to be
            // set before a move.
            foreach (ISelectableGroupItem selectableItem in selectedItems)
            {
                SourceItemsCollection.Remove(selectableItem);
                SourceItems.Remove(selectableItem);
                DestinationItemsCollection.Add(selectableItem);
                DestinationItems.Add(selectableItem);
            }
            // Raised once after the whole batch, so the filtered copy is rebuilt without the moved
            // items.
            OnPropertyChanged("FilteredSourceItemsCollection");
            // Clears the selection on the receiving list.
            DestinationListBox.SelectedItems.Clear();
        }


        /// <summary>
        /// The button and the double-click handlers below all route to the same two move methods.
        /// </summary>
        private void FromSourceToDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromSourceToDestination();
        }


        private void FromDestinationToSourceButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromDestinationToSource();
        }

        /// <summary>
        /// Mirrors MoveItemFromSourceToDestination in the other direction, with the same guard and
        /// the same copy-then-move order.
        /// </summary>
        private void MoveItemFromDestinationToSource()
        {
            if ((DestinationListBox == null)
                || (DestinationListBox.SelectedItems == null)
                || (DestinationListBox.SelectedItems.Count == 0))
            {
                return;
            }
            var selectedItems = new List<ISelectableGroupItem>();
            foreach (ISelectableGroupItem selectableItem in DestinationListBox.SelectedItems)
            {
                selectedItems.Add(selectableItem);
            }
            foreach (ISelectableGroupItem selectableItem in selectedItems)
            {
                DestinationItemsCollection.Remove(selectableItem);
                DestinationItems.Remove(selectableItem);
                SourceItemsCollection.Add(selectableItem);
                SourceItems.Add(selectableItem);
            }
            // Moved items rejoin the source, so the filtered copy is rebuilt to include them.
            OnPropertyChanged("FilteredSourceItemsCollection");
            SourceListBox.SelectedItems.Clear();
        }

        private void FromSourceToDestination_DoubleClick(object sender, EventArgs e)
        {
            MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSource_DoubleClick(object sender, EventArgs e)
        {
            MoveItemFromDestinationToSource();
        }

        #endregion
        #region validation

        private const string NON_ASCII_CHARS_REX = @"[^ -~]";
        private const int MAX_CHARS_ALLOWED_SEARCH_FIELD = 50;

        private static readonly string[] PropertiesToValidate = { "Filter" };

        /// <summary>
        /// Always null, so the control never reports an object-level error.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Only names listed in PropertiesToValidate are checked; any other name returns null,
        /// which means no error.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }
            string validationMessage = null;
            if (propertyName == "Filter")
            {
                validationMessage = ValidateFilter();
            }
            return validationMessage;
        }

        /// <summary>
        /// Never returns an error. Instead it cuts an over-long filter to its first 50 characters,
        /// e.g. a 60-character entry keeps characters 0 to 49, and setting Filter here also
        /// refreshes the view and the filtered copy.
        /// </summary>
        private string ValidateFilter()
        {
            if (Filter.Length > MAX_CHARS_ALLOWED_SEARCH_FIELD)
            {
                Filter = Filter.Substring(0, MAX_CHARS_ALLOWED_SEARCH_FIELD);
                // Announced separately because the Filter setter raises no change for Filter
                // itself, and the bound text would otherwise keep showing the longer value.
                OnPropertyChanged("Filter");
            }
            return null;
        }
        #endregion
    }
}
