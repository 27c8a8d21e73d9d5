/*
 * Gathers map providers from several servers and reports completion once every server has
 * answered. Each answer, whether a provider batch or an error, increments one counter under a
 * shared lock, and IsFinished compares that counter with the server count given at construction.
 * For 3 servers, two AddMapProviders calls and one AddError make IsFinished true.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Map;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class SynchronizedMultiServerMapProvidersContainer
    {
        private IEnumerable<MapProvider> _providers;
        private object _lock;
        /// <summary>
        /// Total number of servers
        /// </summary>
        private int _totalCount;
        private int _currentCount;
        private Dictionary<ServerCompositeKey, PQZStatus> _errors;

        public SynchronizedMultiServerMapProvidersContainer(int numberOfServers)
        {
            _providers = new List<MapProvider>();
            _lock = new object();
            _errors = new Dictionary<ServerCompositeKey, PQZStatus>();

            _totalCount = numberOfServers;
        }

        /// <summary>
        /// Union is deferred, so Providers is a query over every batch added so far that drops
        /// duplicates when it is enumerated.
        /// </summary>
        public void AddMapProviders(IEnumerable<MapProvider> providers)
        {
            lock(_lock)
            {
                //The 'MapProvider' class need to override 'GetHashCode()' and 'Equals()' functions to work with Union.
                _providers = _providers.Union(providers);
                _currentCount++;
            }
        }

        public void AddError(ServerCompositeKey serverKey, PQZStatus status)
        {
            lock (_lock)
            {
                // The indexer keeps only the last status per server key, yet every call still
                // counts toward completion.
                _errors[serverKey] = status;
                _currentCount++;
            }
        }

        public IEnumerable<MapProvider> Providers
        {
            get { return _providers; }
        }

        public Dictionary<ServerCompositeKey, PQZStatus> Errors
        {
            get { return _errors; }
        }

        public Boolean IsFinished
        {
            get
            {
                Boolean result = true;
                lock (_lock)
                {
                    result = _totalCount == _currentCount;
                }
                return result;
            }
        }
    }
}
