/*
 * Backs a two-list picker. The bound SourceItems and DestinationItems are copied into
 * SourceItemsCollection and DestinationItemsCollection, and the source side is read through
 * FilteredSourceItemsCollection, which is rebuilt from the search filter on each read. Button
 * clicks and double-clicks move the enabled selected items between sides, updating both the
 * internal copies and the bound collections so the owner sees the result. Plain CLR properties
 * carry the display data, so the class raises PropertyChanged itself whenever a dependency
 * property or the filter changes. The filter's validation hook truncates long search text instead
 * of reporting an error.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// The user control which contains 2 list boxes and allows selecting and moving elements between 
    /// them backwards and forwards. All available ISelectableItems are in the left panel, which we call Source. Items that user 
    /// selects for use should be in the panel to the right, which we call Destination. Every item that should be displayed in this control
    /// has to implement the ISelectableItem interface.
    /// Example:
    ///   <sels:SelectItemsControl 
    ///         SourceName="Select Channels"
    ///         DestinationName="Selected Channels"
    ///         SourceItems="{Binding AvailableChannels}"
    ///         DestinationItems="{Binding SelectedChannels}"/>
    /// </summary>
    public partial class SelectItemsControl : UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Longest search text kept; ValidateFilter cuts anything longer down to this many
        /// characters.
        /// </summary>
        private const int MAX_CHARS_ALLOWED_SEARCH_FIELD = 50;

        /// <summary>
        /// Also serves as the no-filter value: while Filter equals this text,
        /// FilteredSourceItemsCollection returns every source item.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Common_SearchFilterWatermark", "Search...");

        /// <summary>
        /// Set to the watermark in the constructor; it must stay non-null because
        /// FilteredSourceItemsCollection calls _filter.Equals.
        /// </summary>
        private string _filter;

        #endregion Fields

        #region Dependency Properties

        public static readonly DependencyProperty SourceNameProperty =
            DependencyProperty.Register(
                "SourceName", typeof(String), typeof(SelectItemsControl),
                new UIPropertyMetadata(null, SourceNamePropertyChanged));

        public static readonly DependencyProperty DestinationNameProperty =
            DependencyProperty.Register(
                "DestinationName", typeof(String), typeof(SelectItemsControl),
                new UIPropertyMetadata(null, DestinationNamePropertyChanged));

        public static readonly DependencyProperty SourceItemsProperty =
            DependencyProperty.Register(
                "SourceItems", typeof(ObservableCollection<ISelectableItem>), typeof(SelectItemsControl),
                new UIPropertyMetadata(null, SourceItemsPropertyChanged));

        public static readonly DependencyProperty DestinationItemsProperty =
            DependencyProperty.Register(
                "DestinationItems", typeof(ObservableCollection<ISelectableItem>), typeof(SelectItemsControl),
                new UIPropertyMetadata(null, DestinationItemsPropertyChanged));

        public string SourceName
        {
            get => GetValue(SourceNameProperty) as string;

            set => SetValue(SourceNameProperty, value);
        }

        /// <summary>
        /// Copies the new name into SourceDisplayName and raises PropertyChanged for it, since that
        /// is a plain property with a private setter; the destination callback below does the same.
        /// </summary>
        private static void SourceNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectItemsControl control == false)
            {
                return;
            }

            control.SourceDisplayName = (string)e.NewValue;
            control.OnPropertyChanged(nameof(SourceDisplayName));
        }

        public string DestinationName
        {
            get => GetValue(DestinationNameProperty) as string;

            set => SetValue(DestinationNameProperty, value);
        }

        private static void DestinationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectItemsControl control == false)
            {
                return;
            }

            control.DestinationDisplayName = (string)e.NewValue;
            control.OnPropertyChanged(nameof(DestinationDisplayName));
        }

        public ObservableCollection<ISelectableItem> SourceItems
        {
            get => GetValue(SourceItemsProperty) as ObservableCollection<ISelectableItem>;

            set => SetValue(SourceItemsProperty, value);
        }

        private static void SourceItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectItemsControl control == false)
            {
                return;
            }

            if (e.NewValue != null)
            {
                // A copy is taken, so later moves must update both this copy and the bound
                // SourceItems; a null new value leaves the previous copy in place.
                control.SourceItemsCollection = new ObservableCollection<ISelectableItem>(e.NewValue as ObservableCollection<ISelectableItem>);
                // Raised for the filtered view rather than SourceItemsCollection, because that
                // view is rebuilt from the copy on read.
                control.OnPropertyChanged(nameof(FilteredSourceItemsCollection));
            }
        }

        public ObservableCollection<ISelectableItem> DestinationItems
        {
            get => GetValue(DestinationItemsProperty) as ObservableCollection<ISelectableItem>;

            set => SetValue(DestinationItemsProperty, value);
        }

        private static void DestinationItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectItemsControl control == false)
            {
                return;
            }
            
            if (e.NewValue != null)
            {
                var array = e.NewValue as ObservableCollection<ISelectableItem>;
                // The destination copy is sorted by DisplayName with the default string ordering.
                // A null new value keeps the previous copy, and DestinationItemsCollection stays
                // null until a non-null value arrives.
                control.DestinationItemsCollection = new ObservableCollection<ISelectableItem>(array.OrderBy(x => x.DisplayName));
                // nameof(control.DestinationItemsCollection) resolves to
                // "DestinationItemsCollection", the plain property name.
                control.OnPropertyChanged(nameof(control.DestinationItemsCollection));
            }
        }
        
        public string SourceDisplayName { get; private set; }

        public string DestinationDisplayName { get; private set; }

        #endregion Dependency Properties

        #region Properties

        public string FilterWatermark => FILTER_WATERMARK_MSG;

        public string Filter
        {
            get => _filter;

            set
            {
                _filter = value;
                // Every assignment, even of the same text, makes bindings re-read the filtered
                // list.
                OnPropertyChanged(nameof(FilteredSourceItemsCollection));
            }
        }

        /// <summary>
        /// Collection of values displayed in the left panel, filtered by the search text
        /// </summary>
        public ObservableCollection<ISelectableItem> FilteredSourceItemsCollection
        {
            get
            {
                IEnumerable<ISelectableItem> filteredItems;
                // Matching the watermark means the box holds no real search text, so nothing is
                // filtered out.
                if (_filter.Equals(FilterWatermark))
                {
                    filteredItems = SourceItemsCollection;
                }
                else
                {
                    // Case-insensitive substring match: filter "ch" keeps "Channel 1" and "Arch"
                    // but drops "Sensor".
                    filteredItems = SourceItemsCollection.Where(
                        selectedItem => selectedItem.DisplayName.IndexOf(
                        _filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1)
                    .ToList();
                }

                // Sorting happens on every read, so items appended unsorted to
                // SourceItemsCollection still come out in name order.
                filteredItems = filteredItems.OrderBy(x => x.DisplayName);

                // A new collection is returned each time, so edits to it do not reach
                // SourceItemsCollection.
                return new ObservableCollection<ISelectableItem>(filteredItems);
            }
        }

        /// <summary>
        /// Collection of values displayed in the left/source panel. It does not contain items selected for destination list.
        /// </summary>
        public ObservableCollection<ISelectableItem> SourceItemsCollection { get; set; }

        /// <summary>
        /// Collection of values displayed in the right/Destination panel
        /// </summary>
        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }

        #endregion Properties

        #region Constructor

        public SelectItemsControl()
        {
            InitializeComponent();

            // Starts empty so the filtered view can be read before SourceItems is bound.
            SourceItemsCollection = new ObservableCollection<ISelectableItem>();

            // Goes through the setter, giving _filter its non-null no-filter value and raising a
            // change for the filtered view.
            Filter = FILTER_WATERMARK_MSG;
        }

        #endregion Constructor

        #region Public Methods

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a handler removed between the check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        private void MoveItemFromSourceToDestination()
        {
            if (SourceListBox == null || SourceListBox.SelectedItems == null || SourceListBox.SelectedItems.Count == 0)
            {
                return;
            }

            // Selected items are gathered into a separate list first, skipping disabled ones,
            // which stay in the source panel.
            var selectedItems = new List<ISelectableItem>();
            foreach (ISelectableItem selectedItem in SourceListBox.SelectedItems)
            {
                if (selectedItem.IsEnabled)
                {
                    selectedItems.Add(selectedItem);
                }
            }
            
            foreach(var item in selectedItems)
            {
                // Both the internal copy and the bound collection are updated, since
                // SourceItemsPropertyChanged decoupled them.
                SourceItemsCollection.Remove(item);
                SourceItems.Remove(item);

                // The internal destination copy gets the item at its name-ordered position, while
                // the bound DestinationItems simply has it appended.
                Common.AddSorted(DestinationItemsCollection, item, new ISelectableItemComparerByName());
                DestinationItems.Add(item);
            }

            // ObservableCollection raises its own change events for the destination copy, but the
            // source side is shown through a rebuilt view, so that view must be announced again.
            OnPropertyChanged(nameof(FilteredSourceItemsCollection));
            DestinationListBox.SelectedItems.Clear();
        }

        private void FromSourceToDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSourceButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromDestinationToSource();
        }

        private void MoveItemFromDestinationToSource()
        {
            if (DestinationListBox == null || DestinationListBox.SelectedItems == null || DestinationListBox.SelectedItems.Count == 0)
            {
                return;
            }

            // Same two-step move as MoveItemFromSourceToDestination, in reverse; disabled selected
            // items stay in the destination panel.
            var selectedItems = new List<ISelectableItem>();
            foreach (ISelectableItem selectedItem in DestinationListBox.SelectedItems)
            {
                if (selectedItem.IsEnabled)
                {
                    selectedItems.Add(selectedItem);
                }
            }

            foreach (var item in selectedItems)
            {
                DestinationItemsCollection.Remove(item);
                DestinationItems.Remove(item);

                // Appended unsorted; FilteredSourceItemsCollection sorts on read, so the source
                // list still comes out in name order.
                SourceItemsCollection.Add(item);
                SourceItems.Add(item);
            }

            OnPropertyChanged(nameof(FilteredSourceItemsCollection));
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

        /// <summary>
        /// No object-level error is ever reported, only per-property errors through the indexer.
        /// </summary>
        public string Error => null;

        string IDataErrorInfo.this[string propertyName]
        {
            // Queried by data binding for per-property errors through IDataErrorInfo.
            get => GetValidationError(propertyName);
        }

        #endregion Public Methods

        #region Private methods

        // Make static so it`s not created for every instance
        private static readonly string[] PropertiesToValidate = new string[]
        {
            "Filter"
        };

        private string GetValidationError(string propertyName)
        {
            // Names outside PropertiesToValidate get no error.
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            string error = null;

            if (propertyName == nameof(Filter))
            {
                error = ValidateFilter();
            }

            return error;
        }

        private string ValidateFilter()
        {
            // Over-long input is truncated rather than flagged. A 60-character filter becomes its
            // first 50 characters, and null is still returned, so no validation error appears.
            if (Filter.Length > MAX_CHARS_ALLOWED_SEARCH_FIELD)
            {
                Filter = Filter.Substring(0, MAX_CHARS_ALLOWED_SEARCH_FIELD);
                // The Filter setter only announces the filtered view, so Filter itself must be
                // announced here for bindings on it to re-read the cut text.
                OnPropertyChanged(nameof(Filter));
            }
            return null;
        }

        #endregion Private methods
    }
}
