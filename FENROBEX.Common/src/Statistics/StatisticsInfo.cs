/*
 * Records named timings in milliseconds, either measured by its own stopwatch or passed in, with
 * optional extra objects per timing and per operation. StartWatch must be called before the
 * measuring overload of AddStatistics. That overload stores the total time since the watch was
 * started or last reset, not the time since the previous call. Enumerating the generic interface
 * gives a snapshot of the timings as TimeSpan values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using FENROBEX.Common.Collections;
using System.Diagnostics;
using System.Collections;

namespace FENROBEX.Common.Statistics
{
    public class StatisticsInfo : IEnumerable<KeyValuePair<string, TimeSpan>>
    {
        private string _Operation;
        private Dictionary<string, long> _Statistics;
        /// <summary>
        /// Both extra-data dictionaries are created on first write, so the readers treat null as
        /// empty.
        /// </summary>
        private HybridDictionary _StatisticsAdditionalData;
        private HybridDictionary _OperationAdditionalData;
        private Stopwatch _Stopwatch;

        public StatisticsInfo()
        {
            _Statistics = new Dictionary<string, long>();
            _Operation = string.Empty;
            _Stopwatch = new Stopwatch();
        }

        public void StartWatch()
        {
            _Stopwatch.Start();
        }

        public void StopWatch()
        {
            _Stopwatch.Stop();
        }

        public void ResetWatch()
        {
            _Stopwatch.Reset();
        }

        public long ElapsedTime
        {
            get
            {
                return _Stopwatch.ElapsedMilliseconds;
            }
        }

        public string Operation
        {
            get
            {
                return _Operation;
            }
            set
            {
                if(value == null)
                {
                    _Operation = string.Empty;
                }
                else
                {
                    _Operation = value;
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that was never recorded.
        /// </summary>
        public long this[string Key]
        {
            get
            {
                return _Statistics[Key];
            }
        }

        public void AddStatistics(string Key)
        {
            AddStatistics(Key, null);
        }

        /// <summary>
        /// The watch is paused while the entry is stored so the bookkeeping is not counted, and it
        /// is restarted in finally even when storing throws. Example: start, then after 120 ms
        /// AddStatistics("load") stores 120, and 30 ms later AddStatistics("parse") stores 150.
        /// </summary>
        public void AddStatistics(string Key, object AdditionalInfo)
        {
            if(!_Stopwatch.IsRunning)
            {
                throw new InvalidOperationException("The stopeatch is not running. Use the StartWatch() method to start the stopwatch.");
            }
            _Stopwatch.Stop();
            try
            {
                AddStatistics(Key, _Stopwatch.ElapsedMilliseconds, AdditionalInfo);
            }
            finally
            {
                _Stopwatch.Start();
            }
        }

        public void AddStatistics(string Key, long TimeSpan)
        {
            object additionalInfo = null;
            AddStatistics(Key, TimeSpan, additionalInfo);
        }

        /// <summary>
        /// A repeated key overwrites the earlier time. A null AdditionalInfo leaves any extra data
        /// already stored for the key in place instead of clearing it.
        /// </summary>
        public void AddStatistics(string Key, long TimeSpan, object AdditionalInfo)
        {
            if(_Statistics.ContainsKey(Key))
            {
                _Statistics[Key] = TimeSpan;
            }
            else
            {
                _Statistics.Add(Key, TimeSpan);
            }

            if(AdditionalInfo != null)
            {
                if(_StatisticsAdditionalData == null)
                {
                    _StatisticsAdditionalData = new HybridDictionary();
                }
                if(_StatisticsAdditionalData.Contains(Key))
                {
                    _StatisticsAdditionalData[Key] = AdditionalInfo;
                }
                else
                {
                    _StatisticsAdditionalData.Add(Key, AdditionalInfo);
                }
            }
        }

        public object GetStatisticsAdditionalData(string Key)
        {
            if(_StatisticsAdditionalData == null)
            {
                return null;
            }
            if(_StatisticsAdditionalData.Contains(Key) == false)
            {
                return null;
            }
            return _StatisticsAdditionalData[Key];
        }

        /// <summary>
        /// Unlike the per-timing data, a null AdditionalData is stored as a value under its key.
        /// </summary>
        public void AddAdditionalData(string Key, object AdditionalData)
        {
            if(_OperationAdditionalData == null)
            {
                _OperationAdditionalData = new HybridDictionary();
            }
            if(_OperationAdditionalData.Contains(Key))
            {
                _OperationAdditionalData[Key] = AdditionalData;
            }
            else
            {
                _OperationAdditionalData.Add(Key, AdditionalData);
            }
        }

        public object GetAdditionalData(string Key)
        {
            if(_OperationAdditionalData == null)
            {
                return null;
            }
            if(_OperationAdditionalData.Contains(Key) == false)
            {
                return null;
            }
            return _OperationAdditionalData[Key];
        }

        /// <summary>
        /// A live view of the dictionary's keys, so later AddStatistics calls show up in it.
        /// </summary>
        public ICollection<string> Keys
        {
            get
            {
                return _Statistics.Keys;
            }
        }
        /// <summary>
        /// Stops the watch without resetting it, so ElapsedTime keeps its total until ResetWatch is
        /// called.
        /// </summary>
        public void Clear()
        {
            _Operation = string.Empty;
            _Statistics.Clear();
            _OperationAdditionalData = null;
            _Stopwatch.Stop();
        }

        #region IEnumerable<KeyValuePair<string,TimeSpan>> Members

        /// <summary>
        /// Copies every entry into a new list and turns milliseconds into TimeSpan, so changes
        /// after this call are not seen by the enumeration.
        /// </summary>
        public IEnumerator<KeyValuePair<string, TimeSpan>> GetEnumerator()
        {
            List<KeyValuePair<string, TimeSpan>> items = new List<KeyValuePair<string, TimeSpan>>(_Statistics.Count);
            foreach(KeyValuePair<string, long> pair in _Statistics)
            {
                items.Add(new KeyValuePair<string, TimeSpan>(pair.Key, TimeSpan.FromMilliseconds(pair.Value)));
            }
            return new Enumerator<KeyValuePair<string, TimeSpan>>(items.GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic path enumerates the dictionary directly and yields pairs of key and long
        /// milliseconds, not TimeSpan values.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Statistics.GetEnumerator();
        }

        #endregion
    }

}
