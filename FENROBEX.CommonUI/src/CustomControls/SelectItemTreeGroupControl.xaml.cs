/*
 * Lets a user move grouped events between a source tree and a destination tree, and narrow both
 * trees with a text filter. Each side is kept twice: once in the bound
 * SourceItems/DestinationItems dependency properties and once in the internal
 * SourceItemsCollection/DestinationItemsCollection built from them. Every move updates both in
 * step, matching groups by GroupEnum. A tree entry whose Events is null is treated as a single
 * event, and any other entry as a group whose whole event list moves. Filtering moves non-matching
 * events out of the visible collections into hidden ones, matching groups by DisplayName, and
 * moves them back once they match again.
 */
using MultiSelectionTreeView;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace FENROBEX.CommonUI.CustomControls
{
    public partial class SelectItemTreeGroupControl : UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fileds

        /// <summary>
        /// Translated watermark text for the search box. The view predicate,
        /// FilteredSourceItemsCollection and FilterEvents all compare Filter with it, so watermark
        /// text in the box counts as no filter.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Common_SearchFilterWatermark", "Search...");
        /// <summary>
        /// Current search text. A null, empty or watermark value means every item passes.
        /// </summary>
        private string _filter;
        /// <summary>
        /// Default collection views over the collections created in the constructor. Both views
        /// group by the Group property, and only the source view has a filter predicate.
        /// </summary>
        private ICollectionView _sourceItemsView;
        private ICollectionView _destinationItemsView;
        /// <summary>
        /// Internal working copies of the bound SourceItems and DestinationItems. They are rebuilt
        /// whenever those properties change, and the move methods keep them and the bound
        /// collections in step.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem> _soureItemsCollection;
        private System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem> _destinationItemsCollection;
        private List<ISelectableGroupItem> _hiddenDestinationItemsCollection = new List<ISelectableGroupItem>();
        /// <summary>
        /// Source groups holding events that FilterEvents hid because they do not match the filter.
        /// Destination events are hidden in HiddenDestinationItems instead.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem> _hiddenSoureItemsList = new System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem>();
        private const string NON_ASCII_CHARS_REX = "[^ -~]";
        /// <summary>
        /// Longest search text kept. ValidateFilter cuts anything longer to this many characters,
        /// so a 60-character paste keeps only its first 50.
        /// </summary>
        private const int MAX_CHARS_ALLOWED_SEARCH_FIELD = 50;

        #endregion Private Fileds

        #region Dependency Properties

        /// <summary>
        /// Name shown over the source tree. The change callback copies it into SourceDisplayName.
        /// </summary>
        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register("SourceName", typeof(string), typeof(SelectItemTreeGroupControl), new UIPropertyMetadata(null, SourceNamePropertyChanged));

        public string SourceName
        {
            get { return this.GetValue(SourceNameProperty) as string; }
            set { this.SetValue(SourceNameProperty, value); }
        }

        /// <summary>
        /// SourceDisplayName is a plain property with a private setter, so the callback raises
        /// PropertyChanged itself to let bindings pick up the new name. A null new value is copied
        /// as is.
        /// </summary>
        private static void SourceNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectItemTreeGroupControl control = d as SelectItemTreeGroupControl;
            if (control == null)
                return;

            control.SourceDisplayName = (string)e.NewValue;
            control.OnPropertyChanged("SourceDisplayName");
        }

        /// <summary>
        /// Destination counterpart of SourceName, mirrored into DestinationDisplayName by its
        /// callback.
        /// </summary>
        public static readonly DependencyProperty DestinationNameProperty = DependencyProperty.Register("DestinationName", typeof(string), typeof(SelectItemTreeGroupControl), new UIPropertyMetadata(null, DestinationNamePropertyChanged));

        public string DestinationName
        {
            get { return this.GetValue(DestinationNameProperty) as string; }
            set { this.SetValue(DestinationNameProperty, value); }
        }

        /// <summary>
        /// Same as SourceNamePropertyChanged, for the destination title.
        /// </summary>
        private static void DestinationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectItemTreeGroupControl control = d as SelectItemTreeGroupControl;
            if (control == null)
                return;

            control.DestinationDisplayName = (string)e.NewValue;
            control.OnPropertyChanged("DestinationDisplayName");
        }

        /// <summary>
        /// Bound source groups. Moves and filtering change this collection in place, adding and
        /// removing groups and events, rather than replacing it.
        /// </summary>
        public static readonly DependencyProperty SourceItemsProperty = DependencyProperty.Register("SourceItems", typeof(ObservableCollection<ISelectableGroupItem>), typeof(SelectItemTreeGroupControl), new UIPropertyMetadata(null, SourceItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> SourceItems
        {
            get { return this.GetValue(SourceItemsProperty) as ObservableCollection<ISelectableGroupItem>; }
            set { this.SetValue(SourceItemsProperty, value); }
        }

        /// <summary>
        /// Replaces the internal copy with a new collection holding the same items as the new
        /// value. Setting SourceItemsCollection then applies the current filter at once, because
        /// SourceItems already returns the new value when this callback runs. A null value leaves
        /// the previous internal copy untouched.
        /// </summary>
        private static void SourceItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectItemTreeGroupControl control = d as SelectItemTreeGroupControl;
            if (control == null)
                return;

            if (e.NewValue != null)
            {
                control.SourceItemsCollection = new ObservableCollection<ISelectableGroupItem>(e.NewValue as ObservableCollection<ISelectableGroupItem>);
                control.OnPropertyChanged("FilteredSourceItemsCollection");
                control.OnPropertyChanged("SourceItemsCollection");
            }
        }

        /// <summary>
        /// Bound destination groups, changed in place by moves and filtering just like SourceItems.
        /// </summary>
        public static readonly DependencyProperty DestinationItemsProperty = DependencyProperty.Register("DestinationItems", typeof(ObservableCollection<ISelectableGroupItem>), typeof(SelectItemTreeGroupControl), new UIPropertyMetadata(null, DestinationItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> DestinationItems
        {
            get { return this.GetValue(DestinationItemsProperty) as ObservableCollection<ISelectableGroupItem>; }
            set { this.SetValue(DestinationItemsProperty, value); }
        }

        /// <summary>
        /// Builds a new internal destination copy from the new value. The
        /// DestinationItemsCollection setter then hides events that fail the current filter. A null
        /// value changes nothing.
        /// </summary>
        private static void DestinationItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectItemTreeGroupControl control = d as SelectItemTreeGroupControl;
            if (control == null)
                return;

            if (e.NewValue != null)
            {
                control.DestinationItemsCollection = new ObservableCollection<ISelectableGroupItem>(e.NewValue as ObservableCollection<ISelectableGroupItem>);
                control.OnPropertyChanged("DestinationItemsCollection");
            }
        }

        /// <summary>
        /// Destination events hidden by the filter, grouped like DestinationItems. After filtering,
        /// matching events stay in DestinationItems and the rest sit here. The metadata default is
        /// a single collection shared by every instance, so the constructor gives each control its
        /// own.
        /// </summary>
        public static readonly DependencyProperty HiddenDestinationItemsProperty = DependencyProperty.Register("HiddenDestinationItems", typeof(ObservableCollection<ISelectableGroupItem>), typeof(SelectItemTreeGroupControl), new PropertyMetadata(new ObservableCollection<ISelectableGroupItem>()));

        public ObservableCollection<ISelectableGroupItem> HiddenDestinationItems
        {
            get { return (ObservableCollection<ISelectableGroupItem>)this.GetValue(HiddenDestinationItemsProperty); }
            set { this.SetValue(HiddenDestinationItemsProperty, value); }
        }

        #endregion Dependency Properties

        #region Public Properties

        /// <summary>
        /// Display copies of SourceName and DestinationName, set only by the dependency property
        /// callbacks.
        /// </summary>
        public string SourceDisplayName { get; private set; }

        public string DestinationDisplayName { get; private set; }

        /// <summary>
        /// Builds a fresh snapshot sorted by DisplayName on every read, so bindings see a change
        /// only after PropertyChanged is raised for this name. With a filter, only top-level items
        /// whose DisplayName contains the filter, ignoring case, are kept: a filter of "DOOR" keeps
        /// "Door open" and drops "Alarm".
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> FilteredSourceItemsCollection
        {
            get
            {
                // A filter equal to the watermark text counts as empty.
                if (string.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                    return new ObservableCollection<ISelectableGroupItem>(SourceItemsCollection.OrderBy(i => i.DisplayName));

                return new ObservableCollection<ISelectableGroupItem>(SourceItemsCollection
                    .Where(selectedItem => selectedItem.DisplayName.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1)
                    .ToList()
                    .OrderBy(i => i.DisplayName));
            }
        }

        /// <summary>
        /// Exposes the translated watermark so the search box can bind to it.
        /// </summary>
        public string FilterWatermark
        {
            get { return FILTER_WATERMARK_MSG; }
        }

        /// <summary>
        /// Setting the text re-runs the source view predicate and notifies SourceItemsCollection.
        /// Hiding events inside the trees is done separately, by FilterSourceEvents and
        /// FilterDestinationEvents from the text-changed handler.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                _sourceItemsView.Refresh();
                OnPropertyChanged("SourceItemsCollection");
            }
        }

        /// <summary>
        /// Replacing the internal source copy notifies bindings of the filtered snapshot. Once
        /// SourceItems is bound, it also moves events that fail the current filter into the hidden
        /// source list.
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> SourceItemsCollection
        {
            get { return _soureItemsCollection; }
            set
            {
                _soureItemsCollection = value;
                OnPropertyChanged("FilteredSourceItemsCollection");
                if (SourceItems != null)
                    FilterSourceEvents();
            }
        }

        /// <summary>
        /// Replacing the internal destination copy re-runs destination filtering once
        /// DestinationItems is bound. No change notification is raised here.
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> DestinationItemsCollection
        {
            get { return _destinationItemsCollection; }
            set
            {
                _destinationItemsCollection = value;
                if (DestinationItems != null)
                    FilterDestinationEvents();
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// The internal collections must exist before the default views are taken from them.
        /// Because SourceItems and DestinationItems are still null at this point, both setters skip
        /// filtering.
        /// </summary>
        public SelectItemTreeGroupControl()
        {
            this.InitializeComponent();
            // Gives this instance its own hidden-destination collection instead of the shared
            // metadata default. SetCurrentValue leaves the property's value source unchanged, so a
            // binding set on it still works.
            this.SetCurrentValue(HiddenDestinationItemsProperty, new ObservableCollection<ISelectableGroupItem>());
            SourceItemsCollection = new System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem>();
            DestinationItemsCollection = new System.Collections.ObjectModel.ObservableCollection<ISelectableGroupItem>();

            // Each view is tied to the collection instance passed here.
            _sourceItemsView = CollectionViewSource.GetDefaultView(SourceItemsCollection);
            _destinationItemsView = CollectionViewSource.GetDefaultView(DestinationItemsCollection);
            // Grouping by the Group property lets each view show its items under headers taken
            // from that value.
            _sourceItemsView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            _destinationItemsView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // An item passes when there is no filter, when the watermark is shown, or when its
            // Group text contains Filter. string.Contains is case-sensitive here, so "Al" keeps
            // "Alarm" but not "alarm".
            _sourceItemsView.Filter = o => { return string.IsNullOrEmpty(Filter) || Filter.Equals(FilterWatermark) || ((ISelectableGroupItem)o).Group.Contains(Filter); };
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Has the collection-changed handler signature. When attached to a collection, any change
        /// makes bindings re-read the filtered source snapshot.
        /// </summary>
        void NotifyCollecionChange(Object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("FilteredSourceItemsCollection");
        }

        #endregion Private Methods

        #region Public Methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is read into a local once, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// Moves the item from source to destination.
        /// </summary>
        private void MoveItemFromSourceToDestination()
        {
            // Does nothing without a selection, so the button and double-click handlers can call
            // it at any time.
            if (this.SourceListBox == null || this.SourceListBox.SelectedItems == null || this.SourceListBox.SelectedItems.Count == 0)
                return;

            // The selected entries' data is copied into a list first, so the loop below works from
            // a fixed list while the collections behind both trees change. Tree items whose data
            // is not an ISelectableGroupItem are skipped.
            List<ISelectableGroupItem> selectedSourceItems = new List<ISelectableGroupItem>();
            foreach (MultipleSelectionTreeViewItem selectedItem in this.SourceListBox.SelectedItems)
            {
                if (selectedItem.DataContext is ISelectableGroupItem)
                {
                    selectedSourceItems.Add((ISelectableGroupItem)selectedItem.DataContext);
                }
            }
            foreach (ISelectableGroupItem iselectable in selectedSourceItems)
            {
                // A null Events marks a single event. It leaves its group on the source side and
                // joins the group with the same GroupEnum on the destination side.
                if (iselectable.Events == null)
                {
                    // Only the first group with the event's GroupEnum is touched, and a group left
                    // empty is removed. The break right after Remove is required: changing a
                    // collection while foreach enumerates it makes the next step throw.
                    foreach (var item2 in SourceItemsCollection)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Remove((SelectedGroupEvent)iselectable);

                            if (item2.Events.Count != 0)
                                break;

                            SourceItemsCollection.Remove(item2);
                            break;
                        }
                    }
                    // The same removal on the bound SourceItems. If one group object is held by
                    // both collections, the event is already gone and this Remove finds nothing,
                    // but the emptied group is still taken out of SourceItems.
                    foreach (var item2 in SourceItems)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Remove((SelectedGroupEvent)iselectable);

                            if (item2.Events.Count != 0)
                                break;

                            SourceItems.Remove(item2);
                            break;
                        }
                    }

                    // Adds the event to an existing group in the internal destination copy and
                    // records whether one was found.
                    bool isFoundInDestination = false;
                    foreach (var item2 in DestinationItemsCollection)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Add((SelectedGroupEvent)iselectable);
                            isFoundInDestination = true;
                            break;
                        }
                    }

                    if (isFoundInDestination)
                    {
                        // The bound collection may lack the group even when the internal copy has
                        // it, so an empty group is created first. Contains then stops an event
                        // that was already added through a shared group object from being added
                        // twice.
                        if (DestinationItems.FirstOrDefault(x => x.GroupEnum == iselectable.GroupEnum) == null)
                            DestinationItems.Add(new SelectedGroupEvent(iselectable.GroupEnum, true));

                        foreach (var item2 in DestinationItems)
                        {
                            if (item2.GroupEnum == iselectable.GroupEnum)
                            {
                                if (!item2.Events.Contains(iselectable))
                                    item2.Events.Add((SelectedGroupEvent)iselectable);

                                // Opens the receiving group and collapses the other destination
                                // tree items, so the moved event is visible.
                                ExpandDestination(item2.GroupEnum);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // No destination group exists yet. A new group with this GroupEnum is
                        // created in each collection as two separate objects, and the event is
                        // added to each.
                        DestinationItemsCollection.Add(new SelectedGroupEvent(iselectable.GroupEnum, true));
                        foreach (var item2 in DestinationItemsCollection)
                        {
                            if (item2.GroupEnum == iselectable.GroupEnum)
                            {
                                item2.Events.Add((SelectedGroupEvent)iselectable);
                                break;
                            }
                        }

                        DestinationItems.Add(new SelectedGroupEvent(iselectable.GroupEnum, true));
                        foreach (var item2 in DestinationItems)
                        {
                            if (item2.GroupEnum == iselectable.GroupEnum)
                            {
                                item2.Events.Add((SelectedGroupEvent)iselectable);
                                ExpandDestination(item2.GroupEnum);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A group entry moves with all its events. The destination is filled before
                    // the source group's events are cleared, since the moved group may be the very
                    // object held by the source collections.
                    SelectedGroupEvent item = iselectable as SelectedGroupEvent;
                    if (item != null)
                    {
                        bool isFoundInDestination = false;
                        foreach (var item2 in DestinationItemsCollection)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                isFoundInDestination = true;
                                break;
                            }
                        }
                        // Events are appended to every matching bound group without a duplicate
                        // check. They are then added to internal groups only where missing, which
                        // covers a group object held by both collections.
                        foreach (var item2 in DestinationItems)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                foreach (var item3 in item.Events)
                                {
                                    item2.Events.Add(item3);
                                }
                            }
                        }
                        foreach (var item2 in DestinationItemsCollection)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                foreach (var item3 in item.Events)
                                {
                                    if (!item2.Events.Contains(item3))
                                        item2.Events.Add(item3);
                                }
                            }
                        }
                        // When no destination group existed, new groups built from the moved group
                        // are added to both collections.
                        if (!isFoundInDestination)
                        {
                            DestinationItemsCollection.Add(new SelectedGroupEvent(item));
                            DestinationItems.Add(new SelectedGroupEvent(item));
                        }
                        // The emptied source group is removed from the internal copy and from the
                        // bound collection. Each loop stops right after its Remove.
                        foreach (var item2 in SourceItemsCollection)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                item2.Events.Clear();
                                SourceItemsCollection.Remove(item2);
                                break;
                            }
                        }
                        foreach (var item2 in SourceItems)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                item2.Events.Clear();
                                SourceItems.Remove(item2);
                                break;
                            }
                        }
                    }
                }
            }
            // Destination events are re-sorted and the source snapshot is announced as changed.
            // Both selections are then cleared, so nothing stays selected in either tree after a
            // move.
            SortDestinationItemsCollection();
            OnPropertyChanged("FilteredSourceItemsCollection");
            OnPropertyChanged("SourceItemsCollection");
            this.SourceListBox.SelectedItems.Clear();
            this.DestinationListBox.SelectedItems.Clear();
        }

        /// <summary>
        /// Expands/minimize tree view and hide/show children of the parent with a given event type
        /// </summary>
        /// <param name="eventType">The event type of the group to expand.</param>
        private void ExpandDestination(EventTypesEnum eventType)
        {
            // Every destination tree item's data is cast to ISelectableGroupItem. Items whose
            // GroupEnum equals eventType are expanded and all others are collapsed.
            foreach (MultipleSelectionTreeViewItem item in this.DestinationListBox.GetTreeViewItems())
            {
                if (((ISelectableGroupItem)item.DataContext).GroupEnum == eventType)
                {
                    item.IsExpanded = true;
                }
                else
                {
                    item.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Sorts each bound destination group's events by DisplayName in place. The sorted order is
        /// taken into a list, then the same Events collection is cleared and refilled, so bindings
        /// keep the same instance and receive change notifications. For example, events "Zone",
        /// "Alarm" come back as "Alarm", "Zone". Every group's Events must be non-null.
        /// </summary>
        private void SortDestinationItemsCollection()
        {
            foreach (var group in this.DestinationItems)
            {
                List<SelectedGroupEvent> sortedEvents = group.Events.OrderBy(x => x.DisplayName).ToList();
                group.Events.Clear();
                foreach (var eventItem in sortedEvents)
                {
                    group.Events.Add(eventItem);
                }
            }
        }

        /// <summary>
        /// The same in-place sort for the bound source groups, used after events return to the
        /// source side.
        /// </summary>
        private void SortSourceItemsCollection()
        {
            foreach (var group in this.SourceItems)
            {
                List<SelectedGroupEvent> sortedEvents = group.Events.OrderBy(x => x.DisplayName).ToList();
                group.Events.Clear();
                foreach (var eventItem in sortedEvents)
                {
                    group.Events.Add(eventItem);
                }
            }
        }

        /// <summary>
        /// Button handlers. Both moves act on the current tree selections.
        /// </summary>
        private void FromSourceToDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            this.MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSourceButton_Click(object sender, RoutedEventArgs e)
        {
            this.MoveItemFromDestinationToSource();
        }

        /// <summary>
        /// Mirror of MoveItemFromSourceToDestination. Selected destination events or groups return
        /// to the source side, matched by GroupEnum, and emptied destination groups are dropped.
        /// </summary>
        private void MoveItemFromDestinationToSource()
        {
            if (this.DestinationListBox == null || this.DestinationListBox.SelectedItems == null || this.DestinationListBox.SelectedItems.Count == 0)
                return;

            List<ISelectableGroupItem> selectedSourceItems = new List<ISelectableGroupItem>();
            foreach (MultipleSelectionTreeViewItem selectedItem in this.DestinationListBox.SelectedItems)
            {
                if (selectedItem.DataContext is ISelectableGroupItem)
                {
                    selectedSourceItems.Add((ISelectableGroupItem)selectedItem.DataContext);
                }
            }
            foreach (ISelectableGroupItem iselectable in selectedSourceItems)
            {
                // A single event is taken out of the first matching group in each destination
                // collection, and a group that ends empty is removed. Each loop breaks right after
                // changing its collection.
                if (iselectable.Events == null)
                {

                    foreach (var item2 in DestinationItemsCollection)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Remove((SelectedGroupEvent)iselectable);

                            if (item2.Events.Count != 0)
                                break;

                            DestinationItemsCollection.Remove(item2);
                            break;
                        }
                    }
                    foreach (var item2 in DestinationItems)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Remove((SelectedGroupEvent)iselectable);

                            if (item2.Events.Count != 0)
                                break;

                            DestinationItems.Remove(item2);
                            break;
                        }
                    }

                    // The event is added to an existing internal source group if one has this
                    // GroupEnum.
                    bool isFoundInSource = false;
                    foreach (var item2 in SourceItemsCollection)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum)
                        {
                            item2.Events.Add((SelectedGroupEvent)iselectable);
                            isFoundInSource = true;
                            break;
                        }
                    }

                    // No source group exists yet. A group is created in the internal copy and
                    // given the event, and a separate empty group is added to the bound
                    // SourceItems for the loop below to fill.
                    if (!isFoundInSource)
                    {
                        SourceItemsCollection.Add(new SelectedGroupEvent(iselectable.GroupEnum, true));
                        foreach (var item2 in SourceItemsCollection)
                        {
                            if (item2.GroupEnum == iselectable.GroupEnum)
                            {
                                item2.Events.Add((SelectedGroupEvent)iselectable);
                                break;
                            }
                        }

                        SourceItems.Add(new SelectedGroupEvent(iselectable.GroupEnum, true));
                    }

                    // The first bound group with this GroupEnum that lacks the event receives it.
                    // A group shared with the internal copy already has the event and is passed
                    // over.
                    foreach (var item2 in SourceItems)
                    {
                        if (item2.GroupEnum == iselectable.GroupEnum && !item2.Events.Contains(iselectable))
                        {
                            item2.Events.Add((SelectedGroupEvent)iselectable);
                            break;
                        }
                    }
                }
                else
                {
                    // For a group entry, its events are added to every matching internal source
                    // group, and only to bound groups that lack them. New groups built from it are
                    // added when no internal group matched.
                    SelectedGroupEvent item = iselectable as SelectedGroupEvent;
                    if (item != null)
                    {
                        bool isFoundInSource = false;
                        foreach (var item2 in SourceItemsCollection)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                foreach (var item3 in item.Events)
                                {
                                    item2.Events.Add(item3);
                                }
                                isFoundInSource = true;
                            }
                        }
                        foreach (var item2 in SourceItems)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                foreach (var item3 in item.Events)
                                {
                                    if (!item2.Events.Contains(item3))
                                        item2.Events.Add(item3);
                                }
                            }
                        }
                        if (!isFoundInSource)
                        {
                            SourceItemsCollection.Add(new SelectedGroupEvent(item));
                            SourceItems.Add(new SelectedGroupEvent(item));
                        }
                        // The moved group's own event list is emptied only after the source side
                        // has its events. The matching groups are then taken out of both
                        // destination collections.
                        item.Events.Clear();
                        foreach (var item2 in DestinationItemsCollection)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                DestinationItemsCollection.Remove(item2);
                                break;
                            }
                        }
                        foreach (var item2 in DestinationItems)
                        {
                            if (item2.GroupEnum == item.GroupEnum)
                            {
                                DestinationItems.Remove(item2);
                                break;
                            }
                        }
                    }
                }
            }

            // Removes at most one empty group from each destination collection. When none is
            // empty, FirstOrDefault yields null and Remove finds nothing to remove.
            DestinationItemsCollection.Remove(DestinationItemsCollection.FirstOrDefault(group => group.Events.Count() == 0));
            DestinationItems.Remove(DestinationItems.FirstOrDefault(group => group.Events.Count() == 0));
            // Source events are re-sorted and both snapshots are announced as changed. Both
            // selections are then cleared.
            SortSourceItemsCollection();
            OnPropertyChanged("FilteredSourceItemsCollection");
            OnPropertyChanged("DestinationItemsCollection");
            this.SourceListBox.SelectedItems.Clear();
            this.DestinationListBox.SelectedItems.Clear();
        }

        /// <summary>
        /// Double-click handlers that reuse the selection-based moves.
        /// </summary>
        private void FromSourceToDestination_DoubleClick(object sender, EventArgs e)
        {
            this.MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSource_DoubleClick(object sender, EventArgs e)
        {
            this.MoveItemFromDestinationToSource();
        }

        /// <summary>
        /// Gets the Error.
        /// </summary>
        public String Error
        {
            // No object-level error is ever reported. Only per-property validation through the
            // indexer is used.
            get { return null; }
        }

        /// <summary>
        /// Gets the item with the specified property name.
        /// Here we validate our Properties.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        String IDataErrorInfo.this[string propertyName]
        {
            // Bindings that validate through IDataErrorInfo read this indexer by property name. It
            // forwards to GetValidationError.
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// returning error  string if there is validaion error in
        /// property and resetting back to null if validation error is
        /// rectified.
        /// We are validating the maximum length of Filter.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private String GetValidationError(String propertyName)
        {
            // Names not in PropertiesToValidate get null, which means no error.
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            String error = null;

            // Filter is the only property with a check.
            if (propertyName == "Filter")
                error = ValidateFilter();
            return error;
        }

        /// <summary>
        /// Only Filter is validated.
        /// </summary>
        private static readonly String[] PropertiesToValidate = new String[]
        {
            "Filter"
        };

        /// <summary>
        /// Validates the Search Text Property.
        /// </summary>
        /// <returns>If the error is found, error string is returned, null otherwise. </returns>
        private String ValidateFilter()
        {
            // Longer search text is cut to the first MAX_CHARS_ALLOWED_SEARCH_FIELD characters
            // instead of being reported as an error, so this method always returns null. Setting
            // Filter here re-runs its setter and refreshes the source view. For example, 55
            // characters become the first 50.
            if (this.Filter.Length > MAX_CHARS_ALLOWED_SEARCH_FIELD)
            {
                this.Filter = this.Filter.Substring(0, MAX_CHARS_ALLOWED_SEARCH_FIELD);
                OnPropertyChanged("Filter");
            }

            return null;
        }

        private void SourceListBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Moves the single entry under the pointer, taken from the clicked TextBlock's data rather
        /// than from the tree selection. Clicks on anything other than a TextBlock are ignored. The
        /// steps mirror MoveItemFromSourceToDestination.
        /// </summary>
        private void SourceListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBlock)) { return; }

            var selection = (SelectedGroupEvent)((TextBlock)e.OriginalSource).DataContext;
            if (selection == null) return;
            // A single event leaves its source group, which is removed if it ends empty, and joins
            // the matching destination group.
            if (selection.Events == null)
            {
                foreach (var item2 in SourceItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Remove(selection);

                        if (item2.Events.Count != 0)
                            break;

                        SourceItemsCollection.Remove(item2);
                        break;
                    }
                }
                foreach (var item2 in SourceItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Remove(selection);

                        if (item2.Events.Count != 0)
                            break;

                        SourceItems.Remove(item2);
                        break;
                    }
                }

                // The event is added to the first internal destination group with its GroupEnum,
                // if there is one.
                bool isFoundInDestination = false;
                foreach (var item2 in DestinationItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Add(selection);
                        isFoundInDestination = true;
                        break;
                    }
                }
                if (isFoundInDestination)
                {
                    if (DestinationItems.FirstOrDefault(x => x.GroupEnum == selection.GroupEnum) == null)
                        DestinationItems.Add(new SelectedGroupEvent(selection.GroupEnum, true));

                    foreach (var item2 in DestinationItems)
                    {
                        if (item2.GroupEnum == selection.GroupEnum)
                        {
                            if (!item2.Events.Contains(selection))
                                item2.Events.Add(selection);

                            ExpandDestination(item2.GroupEnum);
                            break;
                        }
                    }
                }
                else
                {
                    // No internal destination group exists, so one is created and given the event.
                    DestinationItemsCollection.Add(new SelectedGroupEvent(selection.GroupEnum, true));
                    foreach (var item2 in DestinationItemsCollection)
                    {
                        if (item2.GroupEnum == selection.GroupEnum)
                        {
                            item2.Events.Add(selection);
                            break;
                        }
                    }

                    // Unlike the selection-based move, the bound collection gets a new group only
                    // when none with this GroupEnum exists.
                    if (DestinationItems.FirstOrDefault(x => x.GroupEnum == selection.GroupEnum) == null)
                        DestinationItems.Add(new SelectedGroupEvent(selection.GroupEnum, true));

                    foreach (var item2 in DestinationItems)
                    {
                        if (item2.GroupEnum == selection.GroupEnum)
                        {
                            item2.Events.Add(selection);
                            ExpandDestination(item2.GroupEnum);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Group entry. If the internal destination copy already has the group but the
                // bound collection does not, an empty bound group is created so the events below
                // have somewhere to go.
                bool isFoundInDestination = false;
                foreach (var item2 in DestinationItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        isFoundInDestination = true;
                        break;
                    }
                }
                if (isFoundInDestination && DestinationItems.FirstOrDefault(x => x.GroupEnum == selection.GroupEnum) == null)
                    DestinationItems.Add(new SelectedGroupEvent(selection.GroupEnum, true));

                foreach (var item2 in DestinationItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        foreach (var item3 in selection.Events)
                        {
                            item2.Events.Add(item3);
                        }
                    }
                }
                foreach (var item2 in DestinationItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        foreach (var item3 in selection.Events)
                        {
                            if (!item2.Events.Contains(item3))
                                item2.Events.Add(item3);
                        }
                    }
                }
                if (!isFoundInDestination)
                {
                    DestinationItemsCollection.Add(new SelectedGroupEvent(selection));
                    DestinationItems.Add(new SelectedGroupEvent(selection));
                }

                // The source group is emptied and removed only after the destination holds its
                // events.
                foreach (var item2 in SourceItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Clear();
                        SourceItemsCollection.Remove(item2);
                        break;
                    }
                }
                foreach (var item2 in SourceItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Clear();
                        SourceItems.Remove(item2);
                        break;
                    }
                }
            }

            // Destination events are re-sorted and all three properties are announced as changed.
            SortDestinationItemsCollection();
            OnPropertyChanged("FilteredSourceItemsCollection");
            OnPropertyChanged("SourceItemsCollection");
            OnPropertyChanged("DestinationItemsCollection");
            this.SourceListBox.SelectedItems.Clear();
            this.DestinationListBox.SelectedItems.Clear();
        }

        /// <summary>
        /// Moves the entry under the pointer back to the source side. Only TextBlock clicks with
        /// non-null data count.
        /// </summary>
        private void DestinationListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBlock)) return;

            var selection = (SelectedGroupEvent)((TextBlock)e.OriginalSource).DataContext;
            if (selection == null) return;
            // A single event is removed from the first matching group in each destination
            // collection, without dropping the group here. An emptied group is removed by the
            // cleanup after the branches.
            if (selection.Events == null)
            {
                foreach (var item2 in DestinationItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Remove(selection);
                        break;
                    }
                }
                foreach (var item2 in DestinationItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Remove(selection);
                        break;
                    }
                }
                bool isFoundInSource = false;
                foreach (var item2 in SourceItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        item2.Events.Add(selection);
                        isFoundInSource = true;
                        break;
                    }
                }
                // When an internal source group received the event, the matching bound group gets
                // it only if it is still missing.
                if (isFoundInSource)
                {
                    foreach (var item2 in SourceItems)
                    {
                        if ((item2.GroupEnum == selection.GroupEnum) && (!item2.Events.Contains(selection)) && (!item2.Events.Contains(selection)))
                        {
                            item2.Events.Add(selection);
                            break;
                        }
                    }
                }
                else
                {
                    // No source group exists. Separate groups are created in both collections, and
                    // each gets the event.
                    SourceItemsCollection.Add(new SelectedGroupEvent(selection.GroupEnum, true));
                    foreach (var item2 in SourceItemsCollection)
                    {
                        if (item2.GroupEnum == selection.GroupEnum)
                        {
                            item2.Events.Add(selection);
                            break;
                        }
                    }
                    SourceItems.Add(new SelectedGroupEvent(selection.GroupEnum, true));
                    foreach (var item2 in SourceItems)
                    {
                        if ((item2.GroupEnum == selection.GroupEnum) && !item2.Events.Contains(selection))
                        {
                            item2.Events.Add(selection);
                            break;
                        }
                    }
                }
            }
            else
            {
                bool isFoundInSource = false;
                // Groups are created up front when missing, so the loops below always find a
                // target for the group's events.
                if (SourceItemsCollection.FirstOrDefault(x => x.GroupEnum == selection.GroupEnum) == null)
                    SourceItemsCollection.Add(new SelectedGroupEvent(selection.GroupEnum, true));

                foreach (var item2 in SourceItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        foreach (var item3 in selection.Events)
                        {
                            item2.Events.Add(item3);
                        }
                        isFoundInSource = true;
                    }
                }
                if (SourceItems.FirstOrDefault(x => x.GroupEnum == selection.GroupEnum) == null)
                    SourceItems.Add(new SelectedGroupEvent(selection.GroupEnum, true));

                foreach (var item2 in SourceItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        foreach (var item3 in selection.Events)
                        {
                            if (!item2.Events.Contains(item3))
                                item2.Events.Add(item3);
                        }
                    }
                }

                if (!isFoundInSource)
                {
                    SourceItemsCollection.Add(new SelectedGroupEvent(selection));
                    SourceItems.Add(new SelectedGroupEvent(selection));
                }

                // The double-clicked group's events are cleared only after both source collections
                // hold them. Its matching groups then leave both destination collections.
                selection.Events.Clear();
                foreach (var item2 in DestinationItemsCollection)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        DestinationItemsCollection.Remove(item2);
                        break;
                    }
                }
                foreach (var item2 in DestinationItems)
                {
                    if (item2.GroupEnum == selection.GroupEnum)
                    {
                        DestinationItems.Remove(item2);
                        break;
                    }
                }
            }

            // At most one emptied destination group is dropped from each collection. Remove of
            // null does nothing when no group is empty.
            DestinationItemsCollection.Remove(DestinationItemsCollection.FirstOrDefault(group => group.Events.Count() == 0));
            DestinationItems.Remove(DestinationItems.FirstOrDefault(group => group.Events.Count() == 0));
            // Source events are re-sorted, and notifications cover both the internal and the bound
            // collections on each side.
            SortSourceItemsCollection();
            OnPropertyChanged("FilteredSourceItemsCollection");
            OnPropertyChanged("SourceItemsCollection");
            OnPropertyChanged("SourceItems");
            OnPropertyChanged("DestinationItemsCollection");
            OnPropertyChanged("DestinationItems");
            this.SourceListBox.SelectedItems.Clear();
            this.DestinationListBox.SelectedItems.Clear();
        }

        /// <summary>
        /// Handles text changes in filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textFilterChangedEventHandler(object sender, TextChangedEventArgs e)
        {
            // The sending text box's text becomes Filter. Both sides are then re-filtered, which
            // moves events between their visible and hidden collections.
            TextBox txtBox = sender as TextBox;
            this.Filter = txtBox.Text;
            FilterSourceEvents();
            FilterDestinationEvents();
            // Non-empty search text opens every item in both trees so matches are visible, and
            // clearing it collapses them all. Watermark text counts as non-empty here.
            if (string.IsNullOrEmpty(this.Filter)) ExpandAll(false);
            else ExpandAll(true);
        }

        /// <summary>
        /// Sets the same expanded state on every item returned for both trees.
        /// </summary>
        private void ExpandAll(bool isExpanded)
        {
            foreach (MultipleSelectionTreeViewItem item in this.DestinationListBox.GetTreeViewItems())
            {
                item.IsExpanded = isExpanded;
            }
            foreach (MultipleSelectionTreeViewItem item in this.SourceListBox.GetTreeViewItems())
            {
                item.IsExpanded = isExpanded;
            }

        }

        /// <summary>
        /// Destination events are hidden in the bindable HiddenDestinationItems.
        /// </summary>
        private void FilterDestinationEvents()
        {
            FilterEvents(this.DestinationItems, this.HiddenDestinationItems);
        }

        /// <summary>
        /// Source events are hidden in the private hidden list.
        /// </summary>
        private void FilterSourceEvents()
        {
            FilterEvents(this.SourceItems, _hiddenSoureItemsList);
        }

        /// <summary>
        /// Moves events between a visible collection and its hidden counterpart to match Filter.
        /// First, hidden events that now match, or every hidden event when there is no filter, go
        /// back into the visible group with the same DisplayName, creating it if needed. Then
        /// visible events that fail the filter move into hidden groups, and emptied groups are
        /// removed on either side. For example, with filter "door", a group holding "Door open" and
        /// "Alarm" keeps "Door open" and hides "Alarm". Clearing the filter puts "Alarm" back.
        /// </summary>
        private void FilterEvents(ObservableCollection<ISelectableGroupItem> collecion, ObservableCollection<ISelectableGroupItem> hiddenEventsCollection)
        {
            // Removals are collected and applied after each loop, because a collection cannot
            // change while foreach is enumerating it.
            List<ISelectableGroupItem> groupsToRemove = new List<ISelectableGroupItem>();
            List<SelectedGroupEvent> eventsToRemove = new List<SelectedGroupEvent>();

            if (hiddenEventsCollection != null && hiddenEventsCollection.Count > 0)
            {
                foreach (var group in hiddenEventsCollection)
                {
                    foreach (SelectedGroupEvent eventItem in group.Events)
                    {
                        // An event is restored when the filter is empty or the watermark, or when
                        // its DisplayName contains the filter, ignoring case.
                        if ((!string.IsNullOrEmpty(Filter)
                             && !Filter.Equals(FilterWatermark)
                             && eventItem.DisplayName.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) >= 0)
                            || string.IsNullOrEmpty(Filter)
                            || Filter.Equals(FilterWatermark))
                        {
                            // Without a visible collection, nothing is restored.
                            if (collecion == null) continue;

                            // Groups are matched here by DisplayName, not by GroupEnum.
                            var existingGroup = collecion.FirstOrDefault(x => x.DisplayName == group.DisplayName);

                            if (existingGroup == null)
                            {
                                // When the visible collection lacks the group, it is looked up in
                                // the matching internal copy, chosen by reference equality with
                                // SourceItems, and created there if needed. That same object is
                                // then added to the visible collection, so both hold it.
                                ObservableCollection<ISelectableGroupItem> shownCollection = ReferenceEquals(collecion, SourceItems) ? SourceItemsCollection : DestinationItemsCollection;
                                existingGroup = shownCollection.FirstOrDefault(x => x.DisplayName == group.DisplayName);
                                if (existingGroup == null)
                                {
                                    existingGroup = new SelectedGroupEvent(group.GroupEnum, true);
                                    shownCollection.Add(existingGroup);
                                }
                                collecion.Add(existingGroup);
                            }

                            // A group without an event list gets an empty one before the event is
                            // added.
                            if (existingGroup.Events == null && group.Events != null)
                            {
                                existingGroup.Events = new ObservableCollection<SelectedGroupEvent>();
                            }

                            if (existingGroup.Events != null)
                            {
                                existingGroup.Events.Add(eventItem);
                                eventsToRemove.Add(eventItem);
                            }
                        }
                    }
                    // Restored events are removed from the hidden group. A hidden group left
                    // without events is dropped after the loop.
                    foreach (var item in eventsToRemove)
                    {
                        group.Events.Remove(item);
                    }
                    if (group.Events.Count == 0)
                    {
                        groupsToRemove.Add(group);
                    }
                }
            }

            foreach (var item in groupsToRemove)
            {
                hiddenEventsCollection.Remove(item);
            }

            // The lists are emptied for reuse in the hiding phase.
            groupsToRemove.Clear();
            eventsToRemove.Clear();

            if (collecion != null && collecion.Count > 0)
            {
                foreach (var group in collecion)
                {
                    foreach (SelectedGroupEvent eventItem in group.Events)
                    {
                        // The same match test, negated, so only events that fail it are hidden.
                        if ((string.IsNullOrEmpty(Filter)
                             || Filter.Equals(FilterWatermark)
                             || eventItem.DisplayName.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) >= 0) == false)
                        {

                            // Hidden groups are matched by DisplayName and created from the
                            // visible group's GroupEnum when missing.
                            var existingGroup = hiddenEventsCollection.FirstOrDefault(x => x.DisplayName == group.DisplayName);

                            if (existingGroup == null)
                            {
                                existingGroup = new SelectedGroupEvent(group.GroupEnum, true);
                                hiddenEventsCollection.Add(existingGroup);
                            }

                            if (existingGroup.Events == null && group.Events != null)
                            {
                                existingGroup.Events = new ObservableCollection<SelectedGroupEvent>();
                            }

                            if (existingGroup.Events != null)
                            {
                                existingGroup.Events.Add(eventItem);
                                eventsToRemove.Add(eventItem);
                            }
                        }
                    }
                    // Hidden events leave the visible group. A group emptied by filtering is
                    // removed from the visible collection after the loop, and the restore phase
                    // re-creates it when its events match again.
                    foreach (var item in eventsToRemove)
                    {
                        group.Events.Remove(item);
                    }
                    if (group.Events.Count == 0)
                    {
                        groupsToRemove.Add(group);
                    }
                }

            }

            foreach (var item in groupsToRemove)
            {
                collecion.Remove(item);
            }
        }

        #endregion Public Methods
    }
}
