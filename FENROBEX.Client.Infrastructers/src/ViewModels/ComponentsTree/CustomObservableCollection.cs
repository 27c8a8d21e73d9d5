using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    /// <summary>
    /// This class is a custom ObservableCollection that will only
    /// fire a single notification when it's collection has changed
    /// either by adding or removing a source of items. This is done
    /// instead of the traditional ObservableCollection that will 
    /// fire a notification for each item changed in the collection.
    /// So if 10 objects are added to the ObservableCollection
    /// the ObservableCollection will fire 10 times where as this class
    /// overrides that behavior and will only fire once if 10 items are
    /// added.
    /// </summary>
    /// <typeparam name="T">The type of the object.</typeparam>
    public class CustomObservableCollection<T> : ObservableCollection<T>
    {
        #region Instance Properties

        /// <summary>
        /// Used to suppress the notification of a collection change.
        /// When this is set to false then one notification is fired.
        /// </summary>
        private bool _suppressNotification = false;

        #endregion

        #region ObservableCollection<T> Members

        /// <summary>
        /// Overrides the collection change event so that the base class event
        /// is only fired if the notification isn't suppressed.
        /// </summary>
        /// <param name="e">Information about the collection change.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only raise the event if we aren't supressing the notification
            if (!_suppressNotification)
            {
                // Suppressed changes are dropped, not queued; callers raise a Reset afterwards.
                base.OnCollectionChanged(e);
            }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Adds a range of items to the collection.
        /// </summary>
        /// <param name="list">The range of items to add.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The parameter list is null.
        /// </exception>
        public void AddRange(IEnumerable<T> list)
        {
            // Sanity.
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // Stop the event from firing each time an item is added
            _suppressNotification = true;

            // Add each item
            foreach (T item in list)
            {
                // Items already present are skipped, so AddRange never adds duplicates, unlike
                // Add; each Contains makes the whole call quadratic.
                if (!this.Contains(item))
                {
                    Add(item);
                }
            }

            // Start allowing events to be raised
            _suppressNotification = false;

            // Raise event that the collection has changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes a range of items from the collection.
        /// </summary>
        /// <param name="list">The range of items to remove.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The parameter list is null.
        /// </exception>
        public void RemoveRange(IEnumerable<T> list)
        {
            // Sanity
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // Stop the event from firing each time an item is removed
            _suppressNotification = true;

            // Remove each item
            foreach (T item in list)
            {
                // Items not in the collection are ignored by Remove; only the first occurrence of
                // each is removed.
                Remove(item);
            }

            // Start allowing events to be raised
            _suppressNotification = false;

            // Raise event that the collection has changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        /// <summary>
        /// Setting this to true without later setting it to false stops all change notifications.
        /// </summary>
        public bool SupressNotification
        {
            get
            {
                return _suppressNotification;
            }
            set
            {
                _suppressNotification = value;
            }
        }
    }
}
