using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    /// <summary>
    /// Interaction logic for SelectedEventControlWithEventLog.xaml
    /// </summary>
    public partial class SelectedEventControlWithEventLog : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each change is copied into SourceDisplayName, which the header text block binds to.
        /// </summary>
        public static readonly DependencyProperty SourceNameProperty =
            DependencyProperty.Register("SourceName", typeof(string),
                typeof(SelectedEventControlWithEventLog), new UIPropertyMetadata(null, SourceNamePropertyChanged));

        public string SourceName
        {
            get
            {
                return GetValue(SourceNameProperty) as string;
            }
            set { SetValue(SourceNameProperty, value); }
        }

        /// <summary>
        /// Event that is raised if the dependency property of this control are changed from outside
        /// </summary>
        private static void SourceNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SelectedEventControlWithEventLog;
            if (ctrl == null)
            {
                return;
            }
            // SourceDisplayName is a plain auto-property, so the event must be raised by hand or
            // the bound header keeps its old text.
            ctrl.SourceDisplayName = e.NewValue as string;
            ctrl.OnPropertyChanged("SourceDisplayName");
        }

        public static readonly DependencyProperty DestinationNameProperty =
            DependencyProperty.Register("DestinationName", typeof(string),
                typeof(SelectedEventControlWithEventLog), new UIPropertyMetadata(null, DestinationNamePropertyChanged));

        public string DestinationName
        {
            get
            {
                return GetValue(DestinationNameProperty) as string;
            }
            set { SetValue(DestinationNameProperty, value); }
        }

        /// <summary>
        /// Event that is raised if the dependency property of this control are changed from outside
        /// </summary>
        private static void DestinationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SelectedEventControlWithEventLog;
            if (ctrl == null)
            {
                return;
            }
            ctrl.DestinationDisplayName = e.NewValue as string;
            ctrl.OnPropertyChanged("DestinationDisplayName");
        }

        /// <summary>
        /// The grid never binds this collection directly. It shows a copy held in
        /// FilteredSourceItemsCollection, and every move updates both.
        /// </summary>
        public static readonly DependencyProperty SourceItemsProperty =
            DependencyProperty.Register("SourceItems", typeof(ObservableCollection<ISelectableGroupItem>),
                typeof(SelectedEventControlWithEventLog), new UIPropertyMetadata(null, SourceItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> SourceItems
        {
            get
            {
                return GetValue(SourceItemsProperty) as ObservableCollection<ISelectableGroupItem>;
            }
            set { SetValue(SourceItemsProperty, value); }
        }

        /// <summary>
        /// Event that is raised if the dependency property of this control are changed from outside
        /// </summary>
        private static void SourceItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SelectedEventControlWithEventLog;
            if (ctrl == null)
            {
                return;
            }
            // Setting null leaves the previous copy in place, so the list keeps showing the old
            // items.
            if (e.NewValue != null)
            {
                // This is a snapshot. Later adds or removes made by the owner on SourceItems do
                // not appear in the list until the property is assigned again.
                ctrl.FilteredSourceItemsCollection = new ObservableCollection<ISelectableGroupItem>(e.NewValue as ObservableCollection<ISelectableGroupItem>);
                ctrl.OnPropertyChanged("FilteredSourceItemsCollection");
            }
        }

        public static readonly DependencyProperty DestinationItemsProperty =
            DependencyProperty.Register("DestinationItems", typeof(ObservableCollection<ISelectableGroupItem>),
                typeof(SelectedEventControlWithEventLog), new UIPropertyMetadata(null, DestinationItemsPropertyChanged));

        public ObservableCollection<ISelectableGroupItem> DestinationItems
        {
            get
            {
                return GetValue(DestinationItemsProperty) as ObservableCollection<ISelectableGroupItem>;
            }
            set { SetValue(DestinationItemsProperty, value); }
        }

        /// <summary>
        /// Event that is raised if the dependency property of this control are changed from outside
        /// </summary>
        private static void DestinationItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SelectedEventControlWithEventLog;
            if (ctrl == null)
            {
                return;
            }
            if (e.NewValue != null)
            {
                // Same snapshot rule as the source side. The grid shows
                // DestinationItemsCollection, not DestinationItems.
                ctrl.DestinationItemsCollection = new ObservableCollection<ISelectableGroupItem>(e.NewValue as ObservableCollection<ISelectableGroupItem>);
                ctrl.OnPropertyChanged("DestinationItemsCollection");
            }
        }

        #region Properties

        /// <summary>
        /// Set only from the SourceName change callback.
        /// </summary>
        public string SourceDisplayName
        {
            get;
            private set;
        }

        public string DestinationDisplayName
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter raises no PropertyChanged. Replacing the instance directly leaves the bound
        /// list on the old collection unless OnPropertyChanged is called.
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> FilteredSourceItemsCollection
        {
            get;
            set;
        }

        public ObservableCollection<ISelectableGroupItem> DestinationItemsCollection
        {
            get;
            set;
        }
        #endregion

        public SelectedEventControlWithEventLog()
        {
            this.InitializeComponent();
        }

        #region Event handling

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used only for the plain CLR properties above. Dependency properties notify bindings on
        /// their own.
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
        /// Moves one item or multiple items, that are selected in the source data grid
        /// from this grid (grid one) to the second grid (grid two).
        /// </summary>
        /// <remarks>
        /// 'DestinationGridControl.Items.DataView.Add()' will not update the binding.
        /// </remarks>
        private void MoveItemFromSourceToDestination()
        {
            // Does nothing when no item is selected.
            if (SourceGridControl == null || SourceGridControl.SelectedItems == null ||
                SourceGridControl.SelectedItems.Count == 0)
            {
                return;
            }
            // Copy the selection first. Removing an item from the bound collection also drops it
            // from SelectedItems, which would change the list while it is being enumerated.
            var itemsToMove = new List<ISelectableGroupItem>();
            foreach (ISelectableGroupItem item in SourceGridControl.SelectedItems)
            {
                itemsToMove.Add(item);
            }
            foreach (ISelectableGroupItem item in itemsToMove)
            {
                // Both SourceItems and DestinationItems must have been set before a move, or these
                // calls hit a null collection and throw.
                FilteredSourceItemsCollection.Remove(item);

                // Don't forget to update the original items collection. 
                // Otherwise moving the item back to the other grid will raise a seach error on the second pulse, because the item was not removed from the DestinationItems
                SourceItems.Remove(item);

                // The item goes into both the displayed copy and the owner's collection, so the
                // two stay in step for the next move.
                DestinationItemsCollection.Add(item);
                DestinationItems.Add(item);
            }
            DestinationGridControl.SelectedItems.Clear();
        }

        private void FromSourceToDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSourceButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItemFromDestinationToSource();
        }

        /// <summary>
        /// Moves one item or multiple items, that are selected in the to-grid
        /// to the from-grid.
        /// <remarks>
        /// 'SourceGridControl.Items.DataView.Add()' will not update the binding.
        /// </remarks>
        /// </summary>
        private void MoveItemFromDestinationToSource()
        {
            if (DestinationGridControl == null || DestinationGridControl.SelectedItems == null ||
                DestinationGridControl.SelectedItems.Count == 0)
            {
                return;
            }

            // Same snapshot reason as the other direction, here over the DevExpress grid's
            // SelectedItems.
            var itemsToMove = new List<ISelectableGroupItem>();
            foreach (ISelectableGroupItem item in DestinationGridControl.SelectedItems)
            {
                itemsToMove.Add(item);
            }
            foreach (ISelectableGroupItem item in itemsToMove)
            {
                // Order mirrors the other direction: remove from both destination collections,
                // then add to both source collections.
                DestinationItemsCollection.Remove(item);

                // Don't forget to update the original items collection. 
                // Otherwise moving the item back to the other grid will raise a seach error on the second pulse, because the item was not removed from the DestinationItems
                DestinationItems.Remove(item);

                FilteredSourceItemsCollection.Add(item);
                SourceItems.Add(item);
            }
            SourceGridControl.SelectedItems.Clear();
        }

        #endregion

        #region Double click on itemn from the data grid to move it

        /// <summary>
        /// Takes EventArgs so it serves both the list-level and the per-item MouseDoubleClick
        /// wiring in XAML. A call with nothing selected returns early.
        /// </summary>
        private void FromSourceToDestination_DoubleClick(object sender, EventArgs e)
        {
            MoveItemFromSourceToDestination();
        }

        private void FromDestinationToSource_DoubleClick(object sender, EventArgs e)
        {
            MoveItemFromDestinationToSource();
        }
        #endregion

    }
}
