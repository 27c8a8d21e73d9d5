/*
 * A user control that takes a source and a destination name, plus a source and a destination item
 * list, as dependency properties. Each property-changed callback mirrors the new value into a
 * plain companion property and raises PropertyChanged for it by name. For names, the companion
 * gets the value as is. For item lists, it gets a new ObservableCollection holding the same items.
 * Adding to or removing from the caller's collection later does not reach the copy; only assigning
 * a new collection to the dependency property refreshes it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls;
using System.Collections.ObjectModel;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.EventsSelection
{
    /// <summary>
    /// Interaction logic for ComtradeSelectItemsControl.xaml
    /// </summary>
    public partial class ComtradeSelectItemsControl : UserControl, INotifyPropertyChanged
    {
        #region Dependency Properties

        /// <summary>
        /// The default is null, and the callback runs only when the value actually changes, so
        /// ComtradeSourceDisplayName stays null until a non-null name is first set.
        /// </summary>
        public static readonly DependencyProperty ComtradeSourceNameProperty = DependencyProperty.Register("ComtradeSourceName", typeof(string), typeof(ComtradeSelectItemsControl), new UIPropertyMetadata(null, ComtradeSourceNamePropertyChanged));
        public string ComtradeSourceName
        {
            get { return GetValue(ComtradeSourceNameProperty) as string; }
            set { SetValue(ComtradeSourceNameProperty, value); }
        }
        private static void ComtradeSourceNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ComtradeSelectItemsControl control))
                return;
            // The mirror includes null, so clearing the dependency property also clears the
            // display name and notifies.
            control.ComtradeSourceDisplayName = (string)e.NewValue;
            control.OnPropertyChanged(nameof(ComtradeSourceDisplayName));
        }

        public static readonly DependencyProperty ComtradeDestinationNameProperty = DependencyProperty.Register("ComtradeDestinationName", typeof(string), typeof(ComtradeSelectItemsControl), new UIPropertyMetadata(null, ComtradeDestinationNamePropertyChanged));
        public string ComtradeDestinationName
        {
            get { return GetValue(ComtradeDestinationNameProperty) as string; }
            set { SetValue(ComtradeDestinationNameProperty, value); }
        }
        private static void ComtradeDestinationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ComtradeSelectItemsControl control))
                return;
            // Same mirroring as for the source name: null passes through, and the change is
            // announced under the display-name property.
            control.ComtradeDestinationDisplayName = (string)e.NewValue;
            control.OnPropertyChanged(nameof(ComtradeDestinationDisplayName));
        }

        public static readonly DependencyProperty ComtradeSourceItemsProperty = DependencyProperty.Register("ComtradeSourceItems", typeof(ObservableCollection<SelectedEvent>), typeof(ComtradeSelectItemsControl), new UIPropertyMetadata(null, ComtradeSourceItemsPropertyChanged));
        public ObservableCollection<SelectedEvent> ComtradeSourceItems
        {
            get { return GetValue(ComtradeSourceItemsProperty) as ObservableCollection<SelectedEvent>; }
            set { SetValue(ComtradeSourceItemsProperty, value); }
        }
        private static void ComtradeSourceItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ComtradeSelectItemsControl control))
                return;
            // A null new value skips the update, so clearing ComtradeSourceItems leaves the
            // previous filtered copy and its items in place.
            if (e.NewValue != null)
            {
                // Because this is a separate collection, removing items from it does not change
                // the caller's collection. Adding to or removing from the caller's collection does
                // not change it either.
                control.ComtradeFilteredSourceItemsCollection = new ObservableCollection<SelectedEvent>(e.NewValue as ObservableCollection<SelectedEvent>);
                control.OnPropertyChanged(nameof(ComtradeFilteredSourceItemsCollection));
            }
        }

        public static readonly DependencyProperty ComtradeDestinationItemsProperty = DependencyProperty.Register("ComtradeDestinationItems", typeof(ObservableCollection<SelectedEvent>), typeof(ComtradeSelectItemsControl), new UIPropertyMetadata(null, ComtradeDestinationItemsPropertyChanged));
        public ObservableCollection<SelectedEvent> ComtradeDestinationItems
        {
            get { return GetValue(ComtradeDestinationItemsProperty) as ObservableCollection<SelectedEvent>; }
            set { SetValue(ComtradeDestinationItemsProperty, value); }
        }
        private static void ComtradeDestinationItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ComtradeSelectItemsControl control))
                return;
            // Like the source list, a null value leaves the old ComtradeDestinationItemsCollection
            // untouched.
            if (e.NewValue != null)
            {
                control.ComtradeDestinationItemsCollection = new ObservableCollection<SelectedEvent>(e.NewValue as ObservableCollection<SelectedEvent>);
                control.OnPropertyChanged(nameof(ComtradeDestinationItemsCollection));
            }
        }

        #endregion

        /// <summary>
        /// Written only by the property-changed callback above, which also raises the notification.
        /// </summary>
        public string ComtradeSourceDisplayName { get; private set; }

        public string ComtradeDestinationDisplayName { get; private set; }

        #region Properties

        /// <summary>
        /// Assigning these setters directly raises no PropertyChanged. Only the dependency-property
        /// callbacks announce changes, so bindings miss any other assignment.
        /// </summary>
        public ObservableCollection<SelectedEvent> ComtradeFilteredSourceItemsCollection { get; set; }
        public ObservableCollection<SelectedEvent> ComtradeDestinationItemsCollection { get; set; }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bindings to the companion properties rely on this, since those properties have no
        /// notification of their own.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
