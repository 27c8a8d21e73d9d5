/*
 * Caches one item per key and, on a miss, lets only one caller per key run the factory. Other
 * callers for that key block until it finishes, then read the stored value. A per-key semaphore
 * from a concurrent dictionary guards creation, and the memory cache holds the results.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace FENROBEX.Jalrino.Gateway.Caching
{
    public class WaitToFinishMemoryCache<TItem> : IDisposable
    {
        private readonly IMemoryCache _cache;
        private readonly ConcurrentDictionary<object, SemaphoreSlim> _locks;
        private bool disposedValue;

        public WaitToFinishMemoryCache()
        {
            _cache = new MemoryCache(new MemoryCacheOptions());
            _locks = new ConcurrentDictionary<object, SemaphoreSlim>();
        }
        public WaitToFinishMemoryCache(IMemoryCache cache)
        {
            _cache = cache;
            _locks = new ConcurrentDictionary<object, SemaphoreSlim>();
        }
        

        public TItem GetOrCreate(object key, Func<TItem> createItem)
        {
            if (!_cache.TryGetValue(key, out TItem cacheEntry))
            {
                // Under contention GetOrAdd may build extra semaphores, but only one is stored and
                // returned, so every caller for this key shares it.
                SemaphoreSlim mylock = _locks.GetOrAdd(key, k => new SemaphoreSlim(1, 1));

                mylock.Wait();
                try
                {
                    // Checked again under the lock, so a caller that waited while another created
                    // the item finds it here and skips createItem.
                    if (!_cache.TryGetValue(key, out cacheEntry))
                    {
#pragma warning disable CS8601 // Possible null reference assignment.
                        cacheEntry = createItem();
#pragma warning restore CS8601 // Possible null reference assignment.
                        _cache.Set(key, cacheEntry);
                    }
                }
                finally
                {
                    // Released in finally so a throwing factory does not leave the key locked; the
                    // exception propagates and nothing is cached.
                    mylock.Release();
                }
            }
            return cacheEntry;
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _locks.Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Не изменяйте этот код. Разместите код очистки выше в методе Dispose(bool disposing).
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
