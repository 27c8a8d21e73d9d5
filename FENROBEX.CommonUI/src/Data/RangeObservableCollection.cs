using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// An implementation of ObservableCollection that allows adding/removing multiple items while suppressing change events.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        #region private members

        private bool _suppressNotification = false;

        #endregion 

        #region Ctor
        /// <summary>
        /// Constructs a new <c>RangeObservableCollection<typeparamref name="T"/></c>.
        /// </summary>
        public RangeObservableCollection() : base()
        {
        }

        public RangeObservableCollection(IEnumerable<T> range)
            : base(range)
        {
        }

        #endregion //Ctor
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // While a bulk operation is running, per-item events are swallowed and a single Reset
            // event is raised at the end.
            if (!this._suppressNotification) base.OnCollectionChanged(e);
        }

        #region Public API

        /// <summary>
        /// Adds multiple items to <seealso cref="Collection{T}"/>
        /// </summary>
        /// <param name="list">Items to add to collection.</param>
        public void AddRange(IEnumerable<T> list)
        {
            if (list == null) throw new ArgumentNullException("list");
            // An empty list returns before any event is raised. Count() may enumerate the source
            // once before the loop enumerates it again.
            if (list.Count() == 0) return ;

            _suppressNotification = true;

            foreach (var item in list)
            {
                // Items already in the collection are skipped, so AddRange never adds duplicates.
                // Each Contains is a linear scan of the collection.
                if (!this.Contains(item))
                {
                    base.Add(item);
                }
            }
            // If an add throws, this line is never reached and notifications stay suppressed.
            _suppressNotification = false;
            // A Reset event is raised even when no new item was actually added.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes specified itmes from collection.
        /// </summary>
        /// <param name="list">Items to be removed.</param>
        public void RemoveRange(IEnumerable<T> list)
        {
            if (list == null) throw new ArgumentNullException("list");
            if (list.Count() == 0) return;

            _suppressNotification = true;
            foreach (var item in list)
            {
                // Items that are not in the collection are ignored. Each call removes only the
                // first match.
                base.Remove(item);
            }
            _suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion
    }
}
