using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Investigation.Services
{
    /// <summary>
    /// Gathers the per-component results of one investigation query that was sent to several servers at once:
    /// each server's reply (or its failure, one entry per requested component) is added under the server's URL
    /// by the task that awaited it, so the container is complete once those tasks are done. Status is Success
    /// unless a reply reported that the query was cancelled.
    /// </summary>
    public class SyncronizedMultiServerContainer<TKey, TData>
    {
        private readonly object _lock = new object();
        private readonly List<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<TKey, TData>>>> _items =
            new List<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<TKey, TData>>>>();
        private PQZStatus _status = PQZStatus.OK;

        public void AddItems(string serverKey, PQZStatus status, IEnumerable<ObjectConfigurationContainer<TKey, TData>> items)
        {
            lock (_lock)
            {
                _items.Add(new ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<TKey, TData>>>(serverKey, status, items));
            }
        }

        public IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<TKey, TData>>>> GetItems()
        {
            lock (_lock)
            {
                return new List<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<TKey, TData>>>>(_items);
            }
        }

        /// <summary>
        /// The item a server returned for one component; false when the server or the component is not there.
        /// </summary>
        public bool TryGetCompData(string serverKey, TKey componentKey, out ObjectConfigurationContainer<TKey, TData> componentData)
        {
            lock (_lock)
            {
                componentData = _items.Where(s => s.Key == serverKey && s.Configuration != null)
                    .SelectMany(s => s.Configuration)
                    .FirstOrDefault(c => EqualityComparer<TKey>.Default.Equals(c.Key, componentKey));
            }
            return componentData != null;
        }

        public void SetOperationCancelStatus()
        {
            lock (_lock)
            {
                _status = PQZStatus.CanceledOperationFromCancellationToke;
            }
        }

        public PQZStatus Status
        {
            get
            {
                lock (_lock)
                {
                    return _status;
                }
            }
        }

        /// <summary>
        /// Every reply is added by the call that awaited it, so whatever has been added when the caller
        /// reads the container is the whole result.
        /// </summary>
        public bool IsFinished
        {
            get { return true; }
        }
    }

    /// <summary>The component data (measurement values, events, statistics...) each server returned.</summary>
    public class SyncronizedMultiServerComponentDataContainer : SyncronizedMultiServerContainer<Guid, IComponentData>
    {
    }

    /// <summary>The configuration (supported parameters) each server returned per component.</summary>
    public class SyncronizedMultiServerComponentConfigurationContainer : SyncronizedMultiServerContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>
    {
    }
}
