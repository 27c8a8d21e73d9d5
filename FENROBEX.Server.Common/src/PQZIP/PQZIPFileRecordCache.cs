using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.PerformanceMonitor;
using System.Diagnostics;

namespace FENROBEX.Server.Common.PQZIP
{
    /// <summary>
    /// PQZIPFileRecordCache는 일종의 LRU(Least Recently Used)형식의 Cache로서, CacheMaxElements 만큼의 PQZIP 파일에 대한
    /// PQZIPFileRecordCollection을 가진다.
    /// 이는 서버가 PQZIP파일을 검색하는데 소요되는 시간을 줄일 수 있도록 한다.
    /// </summary>
    internal class PQZIPFileRecordCache
    {
        /// <summary>
        /// Directory의 정보를 캐쉬하기 위한 Hashtable. 
        /// Key는 Path, Value는 디스크의 DirectoryList
        /// </summary>
        private Dictionary<string, PQZIPFileRecordCollection> _DirectoryListCache;
        /// <summary>
        /// Directory의 정보가 캐쉬된 순서를 나타내기 위한 Queue.
        /// 제한된 크기 이하로 유지되도록 하기 위해 첫번째로 만들어진 Object를 지운다.
        /// 값은 Path.
        /// </summary>
        private Queue<string> _FIFOCounter;        
        /// <summary>
        /// Cache를 사용하면서 Access가 일어난 횟수
        /// </summary>
        private int _AccessCount;
        /// <summary>
        /// Cache를 사용하면서 Cache에 정보가 있어서 되돌려진 횟수
        /// </summary>
        private int _Hits;
        /// <summary>
        /// 캐쉬에 담을 수 있는 최대 수
        /// </summary>
        private int _MaxCachedRecods;
        /// <summary>
        /// 캐쉬에 저장되었던 시각
        /// </summary>
        private Dictionary<string, Stopwatch> _CreationTime;
        /// <summary>
        /// Cache가 만들어진 상태로 유지되는 최대 시간
        /// </summary>
        private TimeSpan _MaxTimeSpanForCacheItem;

        /// <summary>
        /// MaxCachedRecods is used as the initial capacity of the dictionary and queue, so a
        /// negative value throws here.
        /// </summary>
        public PQZIPFileRecordCache(int MaxCachedRecods, TimeSpan MaxTimeSpanForCacheItem)
        {
            _MaxCachedRecods = MaxCachedRecods;
            _DirectoryListCache = new Dictionary<string, PQZIPFileRecordCollection>(_MaxCachedRecods);
            _CreationTime = new Dictionary<string, Stopwatch>();
            _FIFOCounter = new Queue<string>(_MaxCachedRecods);
            _AccessCount = 0;
            _Hits = 0;
            _MaxTimeSpanForCacheItem = MaxTimeSpanForCacheItem;
        }
        /// <summary>
        /// PQZIP파일의 정보를 가진 PQZIPFileRecordCollection을 캐쉬에서 얻는다.
        /// </summary>
        /// <param name="URL"> PQZIP 파일의, 캐쉬의 Key로 사용될 주소. 보통은 파일의 풀 주소로 정함 </param>
        /// <param name="Data"> 캐쉬에 아이템이 존재하는 경우 되돌려받을 객체 </param>
        /// <returns> 캐쉬가 Miss(아이템이 존재하지 않을 경우)되면 false, Hit면 true. </returns>
        public bool TryGet(string URL, out PQZIPFileRecordCollection Data)
        {
            // Every member that touches the dictionaries locks on _DirectoryListCache itself, so
            // all of them share one monitor.
            lock (_DirectoryListCache)
            {
                Data = null;
                PQZIPFileRecordCollection CacheData;
                _AccessCount++;
                if (_DirectoryListCache.TryGetValue(URL, out CacheData))
                {
                    // Entries expire lazily: age is measured from the last Add of that key and
                    // checked only when the key is read.
                    if (_CreationTime[URL].Elapsed > _MaxTimeSpanForCacheItem)
                    {
                        // An expired entry counts as an access but not as a hit or a miss in the
                        // performance counters.
                        Remove(URL);
                        return false;
                    }
                    
                    // A clone is returned so callers cannot change the cached collection.
                    Data = (PQZIPFileRecordCollection)CacheData.Clone();
                    _Hits++;

					// Server Performance Monitor - Cache
					ServerPerformanceMonitor.Instance.SetGlobalStatisticsVariable(
						ServerPerformanceMonitor.Counter.CacheHit, 1);

					return true;
                }
                else
                {
					// Server Performance Monitor - Cache
					ServerPerformanceMonitor.Instance.SetGlobalStatisticsVariable(
						ServerPerformanceMonitor.Counter.CacheMiss, 1);
					return false;
                }
            }
        }
        /// <summary>
        /// PQZIP파일의 정보를 가진 PQZIPFileRecordCollection을 캐쉬에 넣는다.
        /// 캐쉬의 제한된 크기 이하로 유지되도록 하기 위해 첫번째로 만들어진 Object를 지운다.
        /// </summary>
        /// <param name="URL"> PQZIP 파일의, 캐쉬의 Key로 사용될 주소. 보통은 파일의 풀 주소로 정함 </param>
        /// <param name="Data"> 캐쉬에 넣어 둘 PQZIPFileRecordCollection </param>
        public void Add(string URL, PQZIPFileRecordCollection Data)
        {
            lock (_DirectoryListCache)
            {
                // Eviction only starts once Count exceeds the limit, so the cache can hold the
                // limit plus one entry. For a limit of 10, the first eviction happens on the Add
                // after 11 entries exist.
                if (_DirectoryListCache.Count > _MaxCachedRecods)
                {
                    // FIFO counter는 Add를 시도하는 object가 몇개인가와 상관없이, 요청이 시추에션에 있는 파일들에 대해서 요청을 할 경우 캐쉬된 파일들이 없는 경우가 발생한다.
                    // _FIFOCounter에서 가장 첫번째로 넣어진 key를 가지고, _DirectoryListCache에서 그것이 항목으로 존재하는지를 체크한다.
                    string KeyToDelete = string.Empty;

                    if (_FIFOCounter.Count > 0)
                    {
                        KeyToDelete = _FIFOCounter.Dequeue();

                        // Queue entries can be stale because Remove does not dequeue them. This
                        // skips keys that are no longer cached, and Dequeue throws if the queue
                        // runs out first.
                        while  (!_DirectoryListCache.ContainsKey(KeyToDelete))
                        {
                            KeyToDelete = _FIFOCounter.Dequeue();
                        }
                    }
                    else
                    {
                        // 만일 Add를 시도하는 Object의 개수가 Capacity보다 많은 경우, Add되어야 하는 Object를 지우지 않도록 한다.
                        foreach (string CachedKey in _DirectoryListCache.Keys)
                        {
                            // Picks any cached key other than the incoming URL so the new item is
                            // not evicted before it is stored.
                            if (CachedKey != URL)
                            {
                                KeyToDelete = CachedKey;
                                break;
                            }
                        }
                    }

                    // The data entry and its Stopwatch in _CreationTime are removed together.
                    _DirectoryListCache.Remove(KeyToDelete);
                    _CreationTime.Remove(KeyToDelete);
                }
            }

            // The lock is released and taken again, so another thread can add between eviction and
            // insertion.
            lock(_DirectoryListCache)
            {
                // Enqueues only new keys, so re-adding an existing URL keeps its original FIFO
                // position but restarts its timer.
                if (!_DirectoryListCache.ContainsKey(URL))
                {
                    _FIFOCounter.Enqueue(URL);
                }
                _DirectoryListCache[URL] = Data;
                Stopwatch TimeCache = new Stopwatch();
                TimeCache.Start();
                _CreationTime[URL] = TimeCache;
            }
        }

        /// <summary>
        /// Takes no lock itself; TryGet calls it while already holding the lock.
        /// </summary>
        public void Remove(string URL)
        {
            _DirectoryListCache.Remove(URL);
            _CreationTime.Remove(URL);
        }
        /// <summary>
        /// Cache가 사용된 전체 시도 횟수 중, hit가 된 비율.
        /// 이 수치가 높으면 높을 수록 Cache가 효율적으로 기능하는 것을 의미한다.
        /// </summary>
        public double HitRatio
        {
            // Gives NaN before any access, because 0/0 in double is NaN.
            get { return (double)_Hits / (double)_AccessCount; }
        }

        /// <summary>
        /// Cache에 내장된 모든 PQZIPFileRecordCache를 지운다.
        /// </summary>
        public void Clear()
        {
            lock (_DirectoryListCache)
            {
                // _CreationTime is cleared along with the cached data.
                _DirectoryListCache.Clear();
                _FIFOCounter.Clear();
                _CreationTime.Clear();
            }
        }
    }
}
