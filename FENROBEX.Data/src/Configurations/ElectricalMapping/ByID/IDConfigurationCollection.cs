/*
 * Keeps time-stamped configuration values for each channel id, with each id mapped to an
 * IDConfigurationCollectionByTime<T> that does the per-enum, per-time work. The add methods either
 * create the channel entry on demand (AddConfigurationlID, the AddIDData overloads,
 * AddIDDataAtRightPlace) or require it to exist already (AddID). The remove methods throw a plain
 * Exception for an unknown id. The Get methods throw when the id is missing or the result is null
 * or empty. Most Try methods instead return false and set the out value to null or to the empty
 * lookup result. Changes run under the write lock and queries under the read lock, so several
 * readers can run together while a writer runs alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System.Threading;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByID
{
    /// <summary>
    /// Per-channel store of time-stamped configuration values, keyed by channel id. Every public
    /// member that touches the dictionary goes through one ReaderWriterLockSlim.
    /// </summary>
    public class IDConfigurationCollection<T>:IDisposable
    {
        /// <summary>
        /// Maps a channel id to its time-ordered configurations. Entries are added lazily by the
        /// add methods and leave the dictionary only through RemoveID or Clear.
        /// </summary>
        private Dictionary<uint, IDConfigurationCollectionByTime<T>> _configurations;
        /// <summary>
        /// Built with the default constructor, so recursion is not allowed. A thread that already
        /// holds the lock and enters it again gets LockRecursionException, so no member here may
        /// call another member while inside its locked section.
        /// </summary>
        private ReaderWriterLockSlim _lock;
        public IDConfigurationCollection() 
        {
            _configurations = new Dictionary<uint, IDConfigurationCollectionByTime<T>>();
            _lock = new  ReaderWriterLockSlim();
        }
        /// <summary>
        /// Registration leaves any existing id and its data untouched. It returns true whether or
        /// not a new entry was made, so the caller cannot tell which case happened.
        /// </summary>
        public bool AddConfigurationlID(uint id)
        {
            // The write lock covers the ContainsKey check as well as the Add. This makes
            // check-then-insert atomic, so two threads registering the same id cannot both try to
            // add it.
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    _configurations.Add(id, new IDConfigurationCollectionByTime<T>());
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return true;
        }
        /// <summary>
        /// Unlike the AddIDData overloads, this does not create the channel. For an unknown id it
        /// returns false without adding anything; otherwise it returns what the per-channel Add
        /// reports for the bare enum.
        /// </summary>
        public bool AddID(uint id, StandardConfigurationEnum configEnum)
        {
            bool added=false;
            _lock.EnterWriteLock();
            try
            {
                if (_configurations.ContainsKey(id))
                {
                    added= _configurations[id].Add(configEnum);
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return added;
        }
        /// <summary>
        /// Creates the channel if needed, then has the per-channel object insert the value into its
        /// sorted list at the position its time requires. The return value is whatever that insert
        /// reports.
        /// </summary>
        public bool AddIDDataAtRightPlace(uint id, StandardConfigurationEnum configEnum,
            ConfigurationValueAndTimes<T> value)
        {
            bool added = false;
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    _configurations.Add(id, new IDConfigurationCollectionByTime<T>());
                }
                added = _configurations[id].AddAtRightPlaceInSortedList(configEnum, value);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return added;
        }
        /// <summary>
        /// Same lazy channel creation as AddIDDataAtRightPlace, but it calls the per-channel plain
        /// Add instead of the sorted insert.
        /// </summary>
        public bool AddIDData(uint id, StandardConfigurationEnum configEnum, ConfigurationValueAndTimes<T> value)
        {
            bool added = false;
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    _configurations.Add(id, new IDConfigurationCollectionByTime<T>());
                }
                added = _configurations[id].Add(configEnum, value);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return added;
        }
        /// <summary>
        /// Hands a whole sorted list for one enum to the channel in a single call. Because it runs
        /// under one write lock, readers of this collection never see part of the list added.
        /// </summary>
        public bool AddIDData(uint id, StandardConfigurationEnum configEnum, IDConfigurationsSortedByTime<T> sortedList)
        {
            bool added = false;
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    _configurations.Add(id, new IDConfigurationCollectionByTime<T>());
                }
                added = _configurations[id].Add(configEnum, sortedList);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return added;
        }
        /// <summary>
        /// An unknown id throws a plain Exception instead of returning. The finally block still
        /// releases the write lock when that throw fires.
        /// </summary>
        public void Remove(uint id, StandardConfigurationEnum configEnum, ConfigurationValueAndTimes<T> value)
        {
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                _configurations[id].Remove(configEnum, value);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Empties the channel's data with Clear before dropping the dictionary entry. An unknown
        /// id throws, so a returned true always means the id was present and removed.
        /// </summary>
        public bool RemoveID(uint id)
        {
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                _configurations[id].Clear();
                _configurations.Remove(id);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return true;
        }
        /// <summary>
        /// Removes one configuration enum from a channel and returns the per-channel result. An
        /// unknown id throws.
        /// </summary>
        public bool RemoveConfiguration(uint id, StandardConfigurationEnum configEnum)
        {
            bool removed=false;
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                removed = _configurations[id].RemoveConfiguration(configEnum);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return removed;
        }
        /// <summary>
        /// Deletes the values of one enum between startTime and endTime, as the per-channel
        /// RemoveFromConfiguration defines that range. An unknown id throws rather than returning
        /// false.
        /// </summary>
        public bool RemoveRangeOfIDData(uint id, StandardConfigurationEnum configEnum, long startTime, long endTime)
        {
            bool removed = false;
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                removed = _configurations[id].RemoveFromConfiguration(configEnum, startTime, endTime);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return removed;

        }
        /// <summary>
        /// Unlike RemoveID, the id stays registered with empty data. IsIDExists therefore still
        /// returns true, and later adds reuse the same entry.
        /// </summary>
        public bool RemoveAllConfigurations(uint id)
        {
            _lock.EnterWriteLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                _configurations[id].Clear();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return true;

        }

        public void Clear()
        {
            _lock.EnterWriteLock();
            try
            {
                // Iterating Keys while calling Clear on each value is allowed, because only the
                // value objects change and the dictionary itself is not modified until the loop
                // ends.
                foreach (uint id in _configurations.Keys)
                {
                    _configurations[id].Clear();
                }
                _configurations.Clear();
            }

            finally
            {
                _lock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Returns the channel's data limited to startTime..endTime. A missing id, a null result or
        /// an empty result each throws, so a normal return always holds at least one entry.
        /// </summary>
        public IDConfigurationCollectionByTime<T> GetIDConfigurations(uint id, long startTime, long endTime)
        {
           
            IDConfigurationCollectionByTime<T> configurations;
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                configurations = _configurations[id].GetInTimeRange(startTime, endTime);
                if (configurations == null || configurations.Count == 0)
                {
                    throw new Exception("Parameter doe's not exist");
                }
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return configurations;
        }
        /// <summary>
        /// Unlike the other range overload, a null or empty lookup result is returned as it is and
        /// not thrown. The instance created up front is replaced by the lookup result.
        /// </summary>
        public IDConfigurationsSortedByTime<T> GetIDConfigurations(uint id, StandardConfigurationEnum configEnum,
            long startTime, long endTime)
        {
            IDConfigurationsSortedByTime<T> configurations = new IDConfigurationsSortedByTime<T>();
            bool isEnable;
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                // The isEnable flag reported by the lookup is discarded here.
                configurations = _configurations[id]
                    .GetInTimeRange(configEnum, startTime, endTime, out isEnable);
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return configurations;

        }

        /// <summary>
        /// Takes the per-channel GetMostUpdatedData result across all enums for the id. A missing
        /// id or a null or empty result throws a plain Exception.
        /// </summary>
        public IDConfigurationCollectionByTime<T> GetMostUpdatedIDConfigurations(uint id)
        {
            IDConfigurationCollectionByTime<T> configurations;
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                configurations = _configurations[id].GetMostUpdatedData();
                if (configurations == null || configurations.Count == 0)
                {
                    throw new Exception("Parameter doe's not exist");
                }
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return configurations;
        }
        /// <summary>
        /// The catch below also catches the throw for an unknown id and any exception from the
        /// lookup, turning them into false with a null result. An empty lookup returns false but
        /// leaves result set to that empty value.
        /// </summary>
        public bool TryGetMostUpdatedConfigurationData(uint id, StandardConfigurationEnum configEnum
            ,out IDConfigurationsSortedByTime<T> result)
        {
            
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                bool isEnable;
                result = _configurations[id]
                    .GetMostUpdatedData(configEnum, out isEnable);
                if (result == null || result.Count == 0)
                {
                    return false;
                }
            }
            catch
            {
                // The finally still releases the read lock after this return, since return inside
                // catch runs the finally first.
                result = null;
                return false;
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return true;
        }
        /// <summary>
        /// Throwing counterpart of TryGetMostUpdatedConfigurationData. A missing id, a null result
        /// or an empty result all raise a plain Exception.
        /// </summary>
        public IDConfigurationsSortedByTime<T> GetMostUpdatedConfigurationData(uint id, StandardConfigurationEnum configEnum)
        {
            IDConfigurationsSortedByTime<T> configurations;
            bool isEnable;
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                configurations = _configurations[id]
                    .GetMostUpdatedData(configEnum, out isEnable);
                if (configurations == null || configurations.Count == 0)
                {
                    throw new Exception("Parameter doe's not exist");
                }
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return configurations;
        }

        /// <summary>
        /// Returns the single value the per-channel lookup selects for the enum at timeStamp. A
        /// missing id throws.
        /// </summary>
        public ConfigurationValueAndTimes<T> GetMostUpdatedConfigurationData(uint id, StandardConfigurationEnum configEnum, long timeStamp)
        {
            ConfigurationValueAndTimes<T> configurations=null;
            bool isEnable;
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    throw new Exception("The channel id doesn't exists in the collection. channel id = " + id);
                }
                // A failed lookup leaves configurations null, which is thrown below.
                configurations = _configurations[id]
                    .GetMostUpdatedData(configEnum, timeStamp, out isEnable);
                if (configurations == null)
                {
                    throw new Exception("Parameter doe's not exist");
                }
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return configurations;
        }

        /// <summary>
        /// Reads the key set under the read lock.
        /// </summary>
        public List<uint> GetIDs()
        {
            _lock.EnterReadLock();
            try
            {
                // ToList copies the keys while the lock is held, so the caller can iterate the
                // returned list after the lock is released, even while other threads add or remove
                // ids.
                return _configurations.Keys.ToList<uint>();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Non-throwing range query for one enum. An unknown id gives null and false. A null or
        /// empty lookup gives false with result left as the lookup returned it. Only a non-empty
        /// result gives true.
        /// </summary>
        public bool TryGetIDConfigurations(uint id, StandardConfigurationEnum configEnum,
            long startTime, long endTime, out IDConfigurationsSortedByTime<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    
                    result = null;
                    return false;
                }
                bool isEnable;
                result = _configurations[id]
                    .GetInTimeRange(configEnum, startTime, endTime, out isEnable);
                if (result == null || result.Count == 0)
                {
                    return false;
                }
            }
            finally
            {
                _lock.ExitReadLock();

            }
            return true;

        }

        /// <summary>
        /// Passes through the result of the per-channel TryGetExactValueIgnoreChannelEnable. An
        /// unknown id gives null and false instead of an exception.
        /// </summary>
        public bool TryGetIDConfigurationsWithExactTimeStamp(uint id, StandardConfigurationEnum configEnum,
            long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    
                    result = null;
                    return false;
                }
                bool exist = _configurations[id]
                    .TryGetExactValueIgnoreChannelEnable(configEnum, timeStamp, out result);
                return exist;
            }
            finally
            {
                _lock.ExitReadLock();

            }

        }
        /// <summary>
        /// Time-based single-value lookup through the per-channel TryGet. Its isEnable output is
        /// dropped and its boolean is returned unchanged; an unknown id gives null and false.
        /// </summary>
        public bool TryGetIDConfiugration(uint id, StandardConfigurationEnum configEnum,
           long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    result = null;
                    return false;
                }
                bool isEnable;
                bool exist =  _configurations[id]
                    .TryGet(configEnum, timeStamp, out result, out isEnable);
                return exist;

            }
            finally
            {
                _lock.ExitReadLock();

            }
        }
        /// <summary>
        /// To return the next config value of this conf. (Closest value in time when the config was exactlly at this
        /// timestamp or after).
        /// </summary>
        public bool TryGetNextIDConfiugration(uint id, StandardConfigurationEnum configEnum,
           long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    result = null;
                    return false;
                }
                bool isEnable;
                // Returning from inside try still runs the finally, so the read lock is released
                // only after the lookup has produced its result.
                return _configurations[id]
                    .TryGetNext(configEnum, timeStamp, out result, out isEnable);
            }
            finally
            {
                _lock.ExitReadLock();

            }
        }
        /// <summary>
        /// To return the first config value in tis conf.  
        /// </summary>
        public bool TryGetIDConfiugrationFirstValOfConf(uint id, StandardConfigurationEnum configEnum,
            out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    result = null;
                    return false;
                }
                bool isEnable;
                return _configurations[id].TryGetFirstValOfConf(configEnum, out result, out isEnable);
            }

            finally
            {
                _lock.ExitReadLock();

            }
        }
        /// <summary>
        /// Makes the same per-channel TryGetFirstValOfConf call, with the same arguments, as
        /// TryGetIDConfiugrationFirstValOfConf, so the two return the same result.
        /// </summary>
        public bool TryGetNextIDConfiugrationValOfConf(uint id, StandardConfigurationEnum configEnum,
            out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    result = null;
                    return false;
                }
                bool isEnable;
                return _configurations[id].TryGetFirstValOfConf(configEnum, out result, out isEnable);

            }
            finally
            {
                _lock.ExitReadLock();

            }
        }

        /// <summary>
        /// Lookup with no time argument. The per-channel TryGet chooses the value and its boolean
        /// is passed through; an unknown id gives null and false.
        /// </summary>
        public bool TryGetIDConfigurations(uint id, StandardConfigurationEnum configEnum,
            out ConfigurationValueAndTimes<T> result)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(id))
                {
                    result = null;
                    return false;
                }
                bool isEnable;

                return _configurations[id].TryGet(configEnum, out result, out isEnable);

            }
            finally
            {
                _lock.ExitReadLock();

            }
        }

        /// <summary>
        /// Reads the dictionary under the read lock.
        /// </summary>
        public bool IsIDExists(uint id)
        {
            _lock.EnterReadLock();
            try
            {
                return _configurations.ContainsKey(id);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

       

        /// <summary>
        /// An unknown id gives false. Otherwise the answer comes only from the isEnable flag that
        /// the most-updated STD_ENABLED lookup reports, and the data that lookup returns is
        /// discarded.
        /// </summary>
        public bool IsChannelEnabled(uint channelID)
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(channelID))
                {
                    return false;
                }
                bool isEnable;
                _configurations[channelID].GetMostUpdatedData(StandardConfigurationEnum.STD_ENABLED, out isEnable);
                return !isEnable;
            }
            finally
            {
                _lock.ExitReadLock();

            }
        }

        /// <summary>
        /// An unknown id, or no STD_ENABLED value found in startTime..endTime, gives false.
        /// Otherwise the answer comes from the isEnable flag reported by
        /// TryGetMostUpdatedInTimeRange; the value it finds is not used.
        /// </summary>
        public bool IsChannelEnabled(uint channelID, long startTime, long endTime) 
        {
            _lock.EnterReadLock();
            try
            {
                if (!_configurations.ContainsKey(channelID))
                {
                    return false;
                }
                bool isEnable;
                ConfigurationValueAndTimes<T> result;
                bool exist=_configurations[channelID].TryGetMostUpdatedInTimeRange(StandardConfigurationEnum.STD_ENABLED, 
                    startTime, endTime,out result, out isEnable);
                if (!exist)
                {
                    return false;
                }
                return !isEnable;
            }
            finally
            {
                _lock.ExitReadLock();

            }
        }

        /// <summary>
        /// Checks that both collections hold the same ids and that every id has equal data.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for an object of another type,
            // so both cases return false here.
            var o = obj as IDConfigurationCollection<T>;
            if(o== null)
            {
                return false;
            }
            // The other collection's lock is taken per id while this collection's lock is
            // not taken here, so the two are read without a common snapshot.
            List<uint> ids = o.GetIDs();
            // The count comparison exits early. When the counts match and every id of the other
            // collection is found here, the two key sets are equal.
            if (ids.Count != this._configurations.Count)
            {
                return false;
            }
            foreach (uint id in ids)
            {
                if (!this._configurations.ContainsKey(id))
                {
                    return false;
                }
                // The full long range fetches all of the other channel's data, which may be empty.
                IDConfigurationCollectionByTime<T> config;
                o._lock.EnterReadLock();
                try
                {
                    if (!o._configurations.ContainsKey(id))
                    {
                        return false;
                    }
                    config = o._configurations[id].GetInTimeRange(long.MinValue, long.MaxValue);
                }
                finally
                {
                    o._lock.ExitReadLock();
                }
                // Each channel is compared with the per-channel Equals against the other
                // collection's full-range copy.
                if (!this._configurations[id].Equals(config))
                {
                    return false;
                }
            }
            return true;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Disposes only the lock; the dictionary and its per-channel objects are left as they are.
        /// Any later call that enters the lock throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _lock.Dispose();
        }
    }
}
