/*
 * Reads configuration history from the component's configuration cache and from stored
 * configuration values, writes large configuration batches in chunks, and builds the sets of
 * measurement parameters the server can supply. Most cache readers cast _configurationCache to
 * ComponentConfigurationCache and make one cache call while holding the read side of
 * _configurationCacheLock, releasing it in a finally block. A few readers call the cache without
 * taking the lock. The parameter builders first obtain an electrical mapping (channel types,
 * feeder-to-network pairs, feeder topologies and virtual feeder IDs). They pass it to a
 * parameter-generation step and then apply a fixed order of removal, addition and replacement
 * passes to the resulting string set. Small helpers build history index table names and derive the
 * next table name from a numeric suffix.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.DataFetcher;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using MsrGroup = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Called after Log2DB installation only, don't use installation queries 
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region protected methods

        /// <summary>
        /// Builds the index table name by appending the index to a fixed prefix, e.g. 3 gives
        /// "History_Index_3".
        /// </summary>
        protected string GetIndexTableName(int index)
        {
            return string.Concat("History_Index_", index.ToString());
        }

        /// <summary>
        /// Increments the numeric suffix after the last underscore and keeps every earlier segment
        /// unchanged. For example, "History_Index_3" splits into three parts, the last part 3
        /// becomes 4, and the result is "History_Index_4".
        /// </summary>
        protected string GetNextHistoryTableName(string curTableName)
        {
            string[] splitedTableName = curTableName.Split('_');
            int len = splitedTableName.Length;
            // The last segment must be an integer, or int.Parse throws FormatException. A name
            // with no underscore is parsed whole, e.g. "5" gives "6".
            int curIndedOfTheTable = int.Parse(splitedTableName[len - 1]);
            int nextIndex = curIndedOfTheTable + 1;
            string nextTableName = string.Empty;
            // Each earlier segment is written back followed by an underscore, which restores the
            // separators removed by Split. Empty segments from doubled underscores are kept,
            // because Split returns them as empty strings.
            for (int i = 0; i < len - 1; i++)
            {
                nextTableName = string.Concat(nextTableName, splitedTableName[i], "_");
            }
            nextTableName = string.Concat(nextTableName, nextIndex.ToString());
            return nextTableName;
        }

        #endregion

        #region public methods

        /// <summary>
        /// for start initialization ONLY !!!!
        /// </summary>
        /// <returns>returns tuple: (indexedTableID, thier_SyncInterval[can be prepared])</returns>
        public List<Tuple<int, SyncInterval>> GetAllHistoryIndex()
        {
            // The history cache must be loaded first, because the loop reads _indexMappingCache.
            // Its keys are index names and its values are indexed table IDs.
            this.LoadHistoryCache();
            List<Tuple<int, SyncInterval>> retVal = new List<Tuple<int, SyncInterval>>();

            foreach (var item in this._indexMappingCache)
            {
                string indexNameStr = item.Key;
                int indexedTableID = item.Value;
                SyncInterval sync = null;
                // Keys with the "ISX" prefix carry a numeric interval after the three prefix
                // characters. For example, "ISX15" is parsed as 15 and produces an interval-based
                // SyncInterval.
                if (indexNameStr.StartsWith("ISX")) // if not IntervalSynchronized
                {
                    float intervalTime = float.Parse(indexNameStr.Remove(0, 3)); // remove ISX word (that shows that it is not intervalSynchronized)
                    sync = new SyncInterval(intervalTime);
                }
                else
                {
                    IntervalSynchronized intervalSyncEnumValue;
                    // Any other key must be the name of an IntervalSynchronized enum member. If it
                    // is not, sync stays null, but the tuple is still added.
                    if (Enum.TryParse(indexNameStr, out intervalSyncEnumValue))
                    {
                        sync = new SyncInterval(intervalSyncEnumValue);
                    }
                }

                // Every cache entry yields exactly one tuple, so the list has as many entries as
                // the cache, and some SyncInterval values may be null.
                retVal.Add(new Tuple<int, SyncInterval>(indexedTableID, sync));
            }

            return retVal;
        }

        public bool TryGetLastNominalValue(MeasurementParameterBase param, long startTime, long endTime, out float value)
        {
            // Float overload that delegates to the cache under the read lock, so concurrent cache
            // writers cannot change the cache during the lookup.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                return cache.TryGetNominalConfig(param, startTime, endTime, out value);

            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Double overload for standard parameters. Unlike the float overload, it calls the cache
        /// without taking _configurationCacheLock.
        /// </summary>
        public bool TryGetNominalConfig(StandardMeasurementParameter parameter, long startTime, long endTime, out double value)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            return cache.TryGetNominalConfig(parameter, startTime, endTime, out value);
        }

        public bool TryGetNominalConfigList(StandardMeasurementParameter parameter, long startTime, long endTime, out List<long> startTimeList, out List<long> endTimeList, out List<float> valueList)
        {
            // Non-PLT groups are answered by the cache, which assigns all three out lists. The PLT
            // branch below creates its own lists instead.
            var cache = this._configurationCache as ComponentConfigurationCache;

            // For PLT the nominal values come from the stored NOMINAL_VOLTAGE history, not from
            // the cache. Each value is expected to be a FENROBEXValue<double> and is narrowed to float.
            // If no entries fall in the range, the method returns false with empty lists.
            if (parameter.Group == MsrGroup.PLT)
            {
                var nominalConfiguration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NOMINAL_VOLTAGE);

                var nominalConfigValues = this.GetConfigurationByTime(nominalConfiguration, startTime, endTime);

                startTimeList = new List<long>();
                endTimeList = new List<long>();
                valueList = new List<float>();
                if (nominalConfigValues.Count > 0)
                {
                    for (int i = 0; i < nominalConfigValues.Count; i++)
                    {
                        startTimeList.Add(nominalConfigValues[i].StartTime);
                        endTimeList.Add(nominalConfigValues[i].EndTime);
                        // The "as" cast yields null for any value that is not a
                        // FENROBEXValue<double>, and dereferencing that null throws
                        // NullReferenceException.
                        valueList.Add((float)(nominalConfigValues[i].Value as FENROBEXValue<double>).Value);
                    }

                    return true;
                }
                else return false;
            }
            else
                return cache.TryGetNominalConfigList(parameter, startTime, endTime, out startTimeList, out endTimeList, out valueList);
        }

        /// <summary>
        /// Stores numberOfRecords in one of three fields selected by resolution 1, 2 or 3. Any
        /// other resolution value is ignored without an error.
        /// </summary>
        protected void UpdateRcordsForCalculation(int resultion, int numberOfRecords)
        {
            switch (resultion)
            {
                case 1: _numberOfRecordsResultion1 = numberOfRecords; break;
                case 2: _numberOfRecordsResultion2 = numberOfRecords; break;
                case 3: _numberOfRecordsResultion3 = numberOfRecords; break;
            }
        }

        /// <summary>
        /// Calls SetConfigurationAllTogetherWithoutIsValidChange function in chunks
        /// Use it in calculation process that can be in a very large number of configuration parameters.
        /// Mainly for start init only
        /// </summary>
        /// <param name="confAndValues">Configurations and all values to insert</param>
        /// <param name="timeStamp">The time stamp the configurations are valid from</param>
        /// <param name="isChannelCacheBuilded">true if after insertion the channel cache was built</param>
        /// <param name="isElectricalConfsChanged">true if after insertion something in ElectricalConfigurations has changed</param>
        /// <returns>The given configurations parameters with the isValid as calculated in the query</returns>
        public ConfigurationParameterAndValueContainer SetConfigurationAllTogetherInChunksWithoutIsValidChange(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // A null or empty container is rejected with a generic Exception before any insert is
            // attempted.
            if (confAndValues == null || confAndValues.Count == 0)
                throw new Exception("Given container is null or empty");

            // Chunk size limit. Containers of up to this many items go to a single call, and
            // larger ones are split.
            var MAX_NUM = MAX_CONF_NUM_IN_SINGLE_INSERT;
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;

            ConfigurationParameterAndValueContainer res = new ConfigurationParameterAndValueContainer();
            // A count equal to MAX_NUM takes the single-call branch. Only strictly larger counts
            // are split.
            if (confAndValues.Count > MAX_NUM)
            {
                int confCount = 0;
                bool isChannelMapChanged = false;
                List<ConfigurationParameterAndValue> curList = new List<ConfigurationParameterAndValue>();
                foreach (var item in confAndValues)
                {
                    // The flush check runs before the current item is added, so a full chunk is
                    // sent only when the next item arrives, and the final chunk is sent after the
                    // loop. For example, with MAX_NUM 100, 250 items produce calls of 100 and 100
                    // inside the loop, then 50 after it.
                    if (confCount == MAX_NUM)
                    {
                        var newCont = new ConfigurationParameterAndValueContainer(curList);
                        // isChannelCacheBuilded is overwritten by each chunk call, so it reports
                        // the last chunk only. isElectricalConfsChanged is set if any chunk
                        // reports a channel map change.
                        var partialRes = this.SetConfigurationAllTogetherWithoutIsValidChange(newCont, timeStamp, out isChannelCacheBuilded, out isChannelMapChanged);
                        if (isChannelMapChanged)
                            isElectricalConfsChanged = true;

                        // Per-chunk results are appended in chunk order, so the returned container
                        // follows the input order chunk by chunk.
                        foreach (var conf in partialRes.GetAllConfigurationsParameterAndValues())
                        {
                            res.Add(conf);
                        }

                        // A new list is started rather than cleared, because the previous list was
                        // handed to the container built for the finished chunk.
                        curList = new List<ConfigurationParameterAndValue>();
                        confCount = 0;
                    }

                    curList.Add((ConfigurationParameterAndValue)item);
                    confCount++;
                }

                // Flushes the remainder, which is also the last full chunk when the count is an
                // exact multiple of MAX_NUM. For example, 200 items give one call inside the loop
                // and one here.
                if (curList.Count > 0)
                {
                    var partialRes = this.SetConfigurationAllTogetherWithoutIsValidChange(new ConfigurationParameterAndValueContainer(curList), timeStamp, out isChannelCacheBuilded, out isChannelMapChanged);
                    if (isChannelMapChanged)
                        isElectricalConfsChanged = true;

                    foreach (var conf in partialRes.GetAllConfigurationsParameterAndValues())
                    {
                        res.Add((ConfigurationParameterAndValue)conf);
                    }
                }
            }
            else
            {
                // Single-call path: both out flags come straight from the callee.
                res = this.SetConfigurationAllTogetherWithoutIsValidChange(confAndValues, timeStamp, out isChannelCacheBuilded, out isElectricalConfsChanged);
            }

            return res;
        }

        /// <summary>
        /// Calls SetConfigurationAllTogether function in chunks
        /// Use it in calculation process that can be in a very large number of configuration parameters.
        /// Mainly for start init only
        /// </summary>
        /// <param name="confAndValues">Configurations and all values to insert</param>
        /// <param name="timeStamp">The time stamp the configurations are valid from</param>
        /// <param name="isChannelCacheBuilded">true if after insertion the channel cache was built</param>
        /// <param name="isElectricalConfsChanged">true if after insertion something in ElectricalConfigurations has changed</param>
        /// <returns>The given configurations parameters with the isValid as calculated in the query</returns>
        public ConfigurationParameterAndValueContainer SetConfigurationAllTogetherInChunks(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // Same validation as the WithoutIsValidChange variant above; the two methods differ
            // only in the insert method they call per chunk.
            if (confAndValues == null || confAndValues.Count == 0)
                throw new Exception("Given container is null or empty");

            var MAX_NUM = MAX_CONF_NUM_IN_SINGLE_INSERT;
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;

            ConfigurationParameterAndValueContainer res = new ConfigurationParameterAndValueContainer();
            // Same chunking rule as above: only counts above MAX_NUM are split.
            if (confAndValues.Count > MAX_NUM)
            {
                int confCount = 0;
                bool isChannelMapChanged = false;
                List<ConfigurationParameterAndValue> curList = new List<ConfigurationParameterAndValue>();
                foreach (var item in confAndValues)
                {
                    // Flush happens before the current item is added, so the last chunk is always
                    // left for the post-loop call.
                    if (confCount == MAX_NUM)
                    {
                        var newCont = new ConfigurationParameterAndValueContainer(curList);
                        // Each chunk overwrites isChannelCacheBuilded, while
                        // isElectricalConfsChanged is only ever set to true, combining the change
                        // flag across chunks.
                        var partialRes = this.SetConfigurationAllTogether(newCont, timeStamp, out isChannelCacheBuilded, out isChannelMapChanged);
                        if (isChannelMapChanged)
                            isElectricalConfsChanged = true;

                        foreach (var conf in partialRes.GetAllConfigurationsParameterAndValues())
                        {
                            res.Add(conf);
                        }

                        // A new list per chunk, because the old one now belongs to the container
                        // just sent.
                        curList = new List<ConfigurationParameterAndValue>();
                        confCount = 0;
                    }

                    curList.Add((ConfigurationParameterAndValue)item);
                    confCount++;
                }

                // Sends the remaining items, which may be a full chunk when the count is an exact
                // multiple of MAX_NUM.
                if (curList.Count > 0)
                {
                    var partialRes = this.SetConfigurationAllTogether(new ConfigurationParameterAndValueContainer(curList), timeStamp, out isChannelCacheBuilded, out isChannelMapChanged);
                    if (isChannelMapChanged)
                        isElectricalConfsChanged = true;

                    foreach (var conf in partialRes.GetAllConfigurationsParameterAndValues())
                    {
                        res.Add((ConfigurationParameterAndValue)conf);
                    }
                }
            }
            else
            {
                // Small containers take a single call, and its out flags are returned unchanged.
                res = this.SetConfigurationAllTogether(confAndValues, timeStamp, out isChannelCacheBuilded, out isElectricalConfsChanged);
            }

            return res;
        }

        public T GetLastConfiguration<T>(ConfigurationParameterBase confName)
        {
            // The stored value is cast with "as" and then dereferenced. If T does not match the
            // stored FENROBEXValue type, this throws NullReferenceException rather than
            // InvalidCastException.
            return (((ConfigurationParameterAndValue)this.GetLastConfiguration(confName)).ConfigurationValue as FENROBEXValue<T>).Value;
        }

        /// <summary>
        /// Don't use this function for channels - because of double values - please use GetChannelConfiguration that get 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="confEnum"></param>
        /// <returns></returns>
        public T GetLastConfiguration<T>(StandardConfigurationEnum confEnum)
        {
            // Resolves the enum through the singleton mapping, then reads the value the same way
            // as the overload above. A type mismatch therefore fails the same way.
            var confBase = StandardConfigurationMapping.Instance.GetParameterBase(confEnum);
            return (((ConfigurationParameterAndValue)this.GetLastConfiguration(confBase)).ConfigurationValue as FENROBEXValue<T>).Value;
        }

        /// <summary>
        /// Returns false with default(T) when the stored value is not a FENROBEXValue&lt;T&gt;. For
        /// example, asking for string when a uint is stored gives false and null.
        /// </summary>
        public bool TryGetLastConfiguration<T>(ConfigurationParameterBase confName, out T value)
        {
            value = default(T);
            var confParamVal = ((ConfigurationParameterAndValue)this.GetLastConfiguration(confName));
            var getValue = confParamVal.ConfigurationValue as FENROBEXValue<T>;

            if (getValue != null)
            {
                value = getValue.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Don't use this function for channels - because of double values - please use GetChannelConfiguration that get 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="confEnum"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetLastConfiguration<T>(StandardConfigurationEnum confEnum, out T value)
        {
            value = default(T);

            // This enum overload returns false without querying when the database is not
            // connected. The ConfigurationParameterBase overload above has no such check.
            if (_connectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                return false;

            var confBase = StandardConfigurationMapping.Instance.GetParameterBase(confEnum);
            // The last stored value is fetched and then tested with "as", so a mismatched T leaves
            // value at its default instead of throwing.
            var confParamVal = ((ConfigurationParameterAndValue)this.GetLastConfiguration(confBase));
            var getValue = confParamVal.ConfigurationValue as FENROBEXValue<T>;

            if (getValue != null)
            {
                value = getValue.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same cast as the non-timestamp overload, but also returns the time stamp of the last
        /// stored value through the out parameter.
        /// </summary>
        public T GetLastConfiguration<T>(ConfigurationParameterBase confName, out long timeStamp)
        {
            return (((ConfigurationParameterAndValue)this.GetLastConfiguration(confName, out timeStamp)).ConfigurationValue as FENROBEXValue<T>).Value;
        }

        public bool GetChannelConfigurations(UInt32 channelID, long startTime, long endTime, out IDConfigurationCollectionByTime<BaseValue> channelConfig)
        {
            // Returns every configuration of one channel within the time range, read under the
            // cache read lock.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetConfiguration(channelID, startTime, endTime, out channelConfig);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public bool TryGetChannelConfiguration(uint channelID, StandardConfigurationEnum configuration, out BaseValue value)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                // The time stamp of the most recent value is required by the cache call but is not
                // returned to the caller.
                long timeStamp;
                var res = cache.TryGetMostUpdatedChannelConfiguration(channelID, configuration, out value,
                    out timeStamp);

                return res;
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public IDConfigurationsSortedByTime<BaseValue> GetChannelConfigurationByTime(UInt32 channel, StandardConfigurationEnum configurationName, FENROBEXType type, long startTime, long endTime)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            // The lookup key is built from the configuration name, value type and channel, so a
            // wrong type gives a different key than the stored one.
            ChannelConfiguration config = new ChannelConfiguration(configurationName, type, channel);
            // Declared outside the try block so that the result can be returned after the lock is
            // released in finally.
            IDConfigurationsSortedByTime<BaseValue> gVal = null;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                gVal = cache.GetConfiguration(config, startTime, endTime, true);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }

            return gVal;
        }

        public void GetNetworkToFeeders(uint networkId, long startTime, long endTime, out List<uint> feeders)
        {
            // Fills the feeders of one network for the range. No cache lock is taken here.
            var cache = this._configurationCache as ComponentConfigurationCache;
            cache.GetNetworkToFeeders(networkId, startTime, endTime, out feeders);

        }

        public List<IDAndStartEndTimes> GetChannelsAccordingToElectricalConfiguration(uint networkID, uint feederID, TagConfigEnum tag, long startTime, long endTime)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            // Assigned by the cache inside the locked block and returned only after the lock has
            // been released.
            List<IDAndStartEndTimes> resIDConf;
            try
            {
                cache.GetChannelsAccordingToElectricalConfiguration(networkID, feederID, tag, startTime, endTime, out resIDConf, true);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }

            return resIDConf;
        }

        public bool TryGetChannelsMappingByTime(long startTime, long endTime, uint virtualChannel, out ChannelMappingSortedByTime physicalChannelsByTime)
        {
            // Maps a virtual channel to its physical channels over time, read under the read lock.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                return cache.TryGetChannelsMappingByTime(startTime, endTime, virtualChannel, out physicalChannelsByTime);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public Dictionary<uint, ChannelMappingStartEndTime> GetLastChannelsMapping()
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            // The dictionary comes from the cache and is returned after the lock is released.
            Dictionary<uint, ChannelMappingStartEndTime> resDic;
            try
            {
                resDic = cache.GetLastChannelsMapping();
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }

            return resDic;
        }

        public bool GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(uint networkID, uint feederID, TagConfigEnum tag, out uint channelNum)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            // The validity range of the found channel is required by the cache call but is
            // discarded here. Only the channel number is returned.
            long curStart;
            long curEnd;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(networkID, feederID, tag, out channelNum, out curStart, out curEnd);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }

        }

        public bool GetMostUpdateFeederNetworkPhaseAccordingToChannelConfigurationIfExists(uint channelNum, out uint networkID, out uint feederID, out uint source, out PhaseMeasurementEnum phase)
        {
            // Reverse lookup from a channel to its network, feeder, source and phase, read under
            // the read lock.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetMostUpdateFeederNetworkPhaseAccordingToChannelConfigurationIfExists(channelNum, out networkID, out feederID, out source, out phase);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public void GetChannelsOfVdc(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> result)
        {
            // Unlike the other readers, this one casts the cache to PhysicalConfigurationCashe. If
            // the cache is not that type, the cast yields null.
            var cacheNew = this._configurationCache as PhysicalConfigurationCashe;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                cacheNew.GetChannelsOfVdc(feederID, startTime, endTime, out result);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public List<TopologyAndStartEndTime> GetTopologiesListAcoordingToFeederID(uint feederID, long startTime, long endTime)
        {
            // The boolean result of the cache call is ignored; only the out list is returned.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                List<TopologyAndStartEndTime> topoAndTimesList;
                cache.TryGetTopologiesAccordingToFeederIDByTime(feederID, startTime, endTime, out topoAndTimesList);
                return topoAndTimesList;
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public SystemElectricalMappingByTime GetElectricalConfigurationsMapping(long startTime, long endTime)
        {
            // Returns the whole system electrical mapping for the range, read under the read lock.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                SystemElectricalMappingByTime systemElectricalMapping = cache.GetElectricalConfigurationsMapping(startTime, endTime);
                return systemElectricalMapping;
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public bool IsChannelsTypeEmpty()
        {
            // Reports whether the cache holds any channel type entries, read under the read lock.
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            try
            {
                bool isEmpty = cache.IsChannelsTypeEmpty();
                return isEmpty;
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }
        }

        public bool TryGetChannelType(uint channelID, long startTime, out BaseValue value)
        {
            // Reads a channel's type at one point in time. No cache lock is taken.
            var cache = this._configurationCache as ComponentConfigurationCache;
            var res = cache.TryGetChannelType(channelID, startTime, out value);
            return res;
        }

        /// <summary>
        /// Collects all the measurement parameters supported according to the given time range.
        /// </summary> 
        /// <param name="startTime">Start time of the range.</param>
        /// <param name="endTime">End time of the range.</param>
        /// <param name="standardParameters">All the standard parameter supported.</param>
        /// <param name="customParameters">All the non-standard parameter supported.</param>
        public void GetAllMeasurementSupportedParameters(long startTime, long endTime, bool isIgnoreParameterCalculationStatus, string unitType, out string networkToFeederAndVirtualFeedersXMLMapping, out HashSet<string> standardParameters, out string customParameters)
        {
            // The set starts empty, and every later step adds to or removes from this same
            // instance.
            standardParameters = new HashSet<string>();

            Dictionary<uint, ChannelTypeEnum> channelId_Type;
            Dictionary<uint, uint> feedersToNetworksMapping;
            List<uint> physicalFeederIDs;

            Dictionary<uint, TopologyEnum> feedersToTopologyEnum;
            List<uint> virtualFeederIDs;

            // The mapping is taken for the requested range rather than the latest state.
            // physicalFeederIDs is filled but not used by the steps below.
            GetElectricalMappingInTimeRange(startTime, endTime,
                out channelId_Type, 
                out feedersToNetworksMapping,
                out feedersToTopologyEnum,
                out networkToFeederAndVirtualFeedersXMLMapping,
                out virtualFeederIDs,
                out physicalFeederIDs);

            // Produces the base parameter set and the custom parameter string from the mapping.
            // Every later step only filters or extends this set.
            GetSupportedMeasurementParameters(channelId_Type, virtualFeederIDs, feedersToTopologyEnum, feedersToNetworksMapping, false, startTime, endTime, isIgnoreParameterCalculationStatus, false, ref standardParameters, out customParameters);

            // Removals run before the additions below, so derived parameters such as HRMSPER are
            // built only from parameters that survived filtering.
            RemoveParametersWithMissingBaseChannels(startTime, endTime, ref standardParameters);
                        
            RemoveParametersWithEmptyFeeders(startTime, endTime, feedersToNetworksMapping, ref standardParameters);

            // The unit type decides which average power factor parameters are added.
            AddPowerFactorAvgParameters(unitType, ref standardParameters);

            AddDistortionFactorParameters(ref standardParameters);

            // Runs after the filters, so it derives HRMSPER entries only from HRMS entries still
            // present.
            AddHRMSPERParameters(standardParameters);

            // replace Virtual channels to Physical
            ReplaceToleranceParametersToPhysicalChannels(startTime, endTime, ref standardParameters);

            //Remove not supported parameters. e.g. all standard parameters that their str includes "TAG"
            if (!isIgnoreParameterCalculationStatus && (endTime - startTime) < GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
            {
                // Applied only when calculation status is not ignored and the range is shorter
                // than BINARY_MAXIMUM_DURATION. Longer ranges keep these parameters.
                RemoveParametersThatNeedToBeCalculateInBinary(ref standardParameters);
            }
            
            // add non-Electrical channel parameters
            BuildNotElectricalChannelParameters(startTime, endTime, channelId_Type, ref standardParameters);

            // from HarmBTF::m_bClassAis0() it is clear that class A parameters are not calculated for 400Hz nominal frequency unitTypes
            RemoveClassAParametersFor400HzNominal(startTime, endTime, ref standardParameters);
        }

        /// <summary>
        /// Adds a per-entry HRMSPER twin for each HRMS, HRMSG or HRMSINCYC parameter. If any
        /// HRMSPER entry already exists, the set is left unchanged.
        /// </summary>
        private void AddHRMSPERParameters(HashSet<string> standardParameters)
        {
            // add HRMSPER parameters
            if (standardParameters.Any(p => p.Contains("HRMSPER")))
            {
                return;
            }

            // Matches standard and MULTI_ HRMS, HRMSG and HRMSINCYC parameter names, which are the
            // inputs for the HRMSPER copies.
            var hrmsReg = new Regex(@"(?:MULTI_)?STD_(HRMS(?:|G|INCYC))_\w+");
            var harmReg = new Regex(@"STD_HRMS(?:|G|INCYC)_([01])_\w*");
            // Matches multi names of the form MULTI_STD_HRMS..._0:n_ or _1:n_, and captures the 0
            // or 1 before the colon in group 2.
            var harmRegMulti = new Regex(@"(MULTI_)STD_HRMS(?:|G|INCYC)_([01]):\d+_\w*");

            // The matches are copied with ToList because the loop adds to the same HashSet, and
            // changing a HashSet while enumerating it throws InvalidOperationException.
            foreach (var p in standardParameters.Where(p => hrmsReg.IsMatch(p)).ToList())
            {
                var npr = p;
                var hm = harmRegMulti.Match(npr);
                // For multi names, the 0 or 1 before the colon becomes 2. For example,
                // "MULTI_STD_HRMS_1:5_X" becomes "MULTI_STD_HRMS_2:5_X", and then
                // "MULTI_STD_HRMSPER_2:5_X".
                if (hm.Groups[2].Success)
                {
                    npr = p.Replace("" + hm.Groups[2].Value + ":", "2:");
                }
                // Replace changes every "HRMS" in the name. For example, "STD_HRMSG_0_A" becomes
                // "STD_HRMSPERG_0_A". HashSet.Add ignores duplicates.
                standardParameters.Add(npr.Replace("HRMS", "HRMSPER"));
            }
        }

        public Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetAllMeasurementInstantParameters(out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<uint, ChannelTypeEnum> channelId_Type;
            Dictionary<uint, uint> feedersToNetworksMapping;
            List<uint> physicalFeederIDs;
            Dictionary<uint, TopologyEnum> feedersToTopologyEnum;
            List<uint> virtualFeederIDs;

            double nominalFrequency;
            // Each read leaves its default (0 or false) when the database is disconnected or the
            // stored type differs. Nominal frequency is read as double and narrowed to float
            // below.
            this.TryGetLastConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, out nominalFrequency);
            float intervalTime;
            this.TryGetLastConfiguration(StandardConfigurationEnum.INSTANT_INTERVAL_TIME, out intervalTime);
            // The stored interval time is multiplied by 60 before use. For example, a stored 15 is
            // passed on as 900.
            intervalTime *= 60;
            bool isSendHarmonicEnergy;
            this.TryGetLastConfiguration(StandardConfigurationEnum.SEND_INSTANT_HARMONIC_ENERGY, out isSendHarmonicEnergy);

            // This five-out overload orders its outputs as topology before networks, unlike the
            // six-out range overload.
            this.GetLastElectricalMapping(
                out channelId_Type,
                out feedersToTopologyEnum,
                out feedersToNetworksMapping,
                out physicalFeederIDs,
                out virtualFeederIDs);

            // Passes false in the flag position where GetAllMeasurementReportParameters passes
            // true. Otherwise both build instant parameters from the same inputs.
            return GetInstantMeasuerementPrm(channelId_Type, virtualFeederIDs, feedersToTopologyEnum, feedersToNetworksMapping, false, (float) nominalFrequency, intervalTime, isSendHarmonicEnergy, out msrPrmSetForInitSyncUtill);
        }
    
        public HashSet<MeasurementParameterBase> GetAllMeasurementParameters(FetchingMethodEnum fetchingMethodEnum, out string customPrmsString)
        {
            Dictionary<uint, ChannelTypeEnum> channelId_Type;
            Dictionary<uint, uint> feedersToNetworksMapping;
            List<uint> physicalFeederIDs;
            Dictionary<uint, TopologyEnum> feedersToTopologyEnum;
            List<uint> virtualFeederIDs;

            // Uses the latest electrical mapping, not a time range, and passes the fetching method
            // through to parameter generation.
            this.GetLastElectricalMapping(out channelId_Type, out feedersToTopologyEnum, out feedersToNetworksMapping, out physicalFeederIDs, out virtualFeederIDs);
            
            return GetMeasuerementPrm(channelId_Type, virtualFeederIDs, feedersToTopologyEnum, feedersToNetworksMapping, fetchingMethodEnum, out customPrmsString);
        }

        public Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetAllMeasurementReportParameters(out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<uint, ChannelTypeEnum> channelId_Type;
            Dictionary<uint, uint> feedersToNetworksMapping;
            List<uint> physicalFeederIDs;
            Dictionary<uint, TopologyEnum> feedersToTopologyEnum;
            List<uint> virtualFeederIDs;
            // The mapping is fetched before the configuration reads here, the reverse of the
            // instant overload. The calls do not depend on each other.
            this.GetLastElectricalMapping(out channelId_Type, out feedersToTopologyEnum, out feedersToNetworksMapping, out physicalFeederIDs, out virtualFeederIDs);

            float nominalFrequency;
            // Unlike the instant overload, nominal frequency is read here straight as float. A
            // value stored as FENROBEXValue<double> would fail the "as" cast and leave 0.
            this.TryGetLastConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, out nominalFrequency);
            float intervalTime;
            this.TryGetLastConfiguration(StandardConfigurationEnum.INSTANT_INTERVAL_TIME, out intervalTime);
            // Same factor-of-60 scaling as the instant overload, e.g. a stored 5 is passed on as
            // 300.
            intervalTime *= 60;
            bool isSendHarmonicEnergy;
            this.TryGetLastConfiguration(StandardConfigurationEnum.SEND_INSTANT_HARMONIC_ENERGY, out isSendHarmonicEnergy);


            // Passes true where the instant overload passes false, and takes the float nominal
            // frequency directly.
            return GetInstantMeasuerementPrm(channelId_Type, virtualFeederIDs, feedersToTopologyEnum, feedersToNetworksMapping, true, nominalFrequency, intervalTime, isSendHarmonicEnergy, out msrPrmSetForInitSyncUtill);
        }

        /// <summary>
        /// Returns instant measurement parameters. <br/>
        /// Unlike the function with same name, but another signature, the parameters returned unchanged, with physical channels, for fetcher interface configuration.
        /// </summary>
        /// <param name="standardParameters"> (output) all recorded standard parameters</param>
        /// <param name="customParameters"> (output) all recorded custom parameters</param>
        public void GetAllMeasurementInstantParameters(bool isIgnoreParameterCalculationStatus, bool isRealTimeOperation, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping)
        {
            // Builds the string form of instant parameters from the latest electrical mapping
            // rather than from a time range.
            standardParameters = new HashSet<string>();
            Dictionary<uint, ChannelTypeEnum> channelId_Type;
            Dictionary<uint, uint> feedersToNetworksMapping;
            Dictionary<uint, TopologyEnum> feedersToTopologyEnum;
            List<uint> physicalFeederIDs;
            List<uint> virtualFeederIDs;
            
            // This six-out overload takes its outputs in a different order than the five-out
            // overload, with networks before topologies and an XML mapping string.
            this.GetLastElectricalMapping(out channelId_Type, out feedersToNetworksMapping, out feedersToTopologyEnum, out networkToFeederXMLMapping, out virtualFeederIDs, out physicalFeederIDs);
            // The range from 0 to PQZDateTime.MaxValue covers all time, so no parameter is
            // excluded by date.
            this.GetSupportedMeasurementParameters(channelId_Type, virtualFeederIDs, feedersToTopologyEnum, feedersToNetworksMapping, true, 0, PQZDateTime.MaxValue.TicksTelroLor, isIgnoreParameterCalculationStatus, isRealTimeOperation, ref standardParameters, out customParameters);

            // add HARMPST prms
            BuildNotElectricalChannelParameters(PQZDateTime.UtcNowTelroLor.TicksTelroLor, long.MaxValue, null,ref standardParameters);
            
            // An LMM client cannot handle too many parameters at the same time. Non-standard measurements usually specify their metrics in a .mtf file, but this metrics also contain metrics of the LMM standard.
            // Due to LMM architecture, LMM must ignore the predefined standard metrics in loading the .mtf file, so all these parameters will be listed twice causing a problem.
            // LMM3000s are the only ones that configure their own power quality analyzers, so the problem concerns them only. However, other listeners will listen to all loaded parameters, and handle a smaller amount, usually no problem.
            // LMM 4000s control their own measurement units, so this problem exclusively concerns older ones.
            // The solution: LMM3000 will not be able to listen to any non-EN50160 parameter set for EN5060 and Classic A standards, or Class S for Cl S standard, as most PQ standards do not require 50 harmonic limit.
            // Other LMMs would still have to handle these or have their harmonics limited to 49.
            standardParameters = LimitMaxHarmonicNumber(standardParameters);
        }

        /// <summary>
        /// Builds an XML string that lists each feeder of the electrical mapping with its network
        /// and its name.
        /// </summary>
        public void GetFeedersNamesAndNetworks(out string feeedersNamesXML)
        {
            var cache = this._configurationCache as ComponentConfigurationCache;
            this._configurationCacheLock.EnterReadLock();
            Dictionary<uint, uint> feedersToNetworksOfElectricalMapping;

            // The lock covers only the mapping read. The name lookups below run after it has been
            // released, through TryGetLastConfiguration.
            try
            {
                cache.GetFeedersToNetworksOfElectricalMapping(out feedersToNetworksOfElectricalMapping);
            }
            finally
            {
                this._configurationCacheLock.ExitReadLock();
            }

            Dictionary<uint, string> feeder_Name = new Dictionary<uint, string>();
            
            // getting name of each feeder
            foreach (var feeder in feedersToNetworksOfElectricalMapping.Keys)
            {
                // Builds the key for the feeder's stored name configuration from the name enum,
                // the UINT1 type and the feeder ID.
                NetworkFeederConfiguration param = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.UINT1, feeder, false);
                string feederName;
                if (!this.TryGetLastConfiguration(param, out feederName))
                {
                    // A feeder without a readable name falls back to its ID as text, e.g. feeder 7
                    // gets the name "7".
                    feederName = feeder.ToString();
                }

                feeder_Name[feeder] = feederName;
            }

            // Serializes the feeder-to-network pairs and the name dictionary together. Each feeder
            // in the mapping has an entry in feeder_Name.
            feeedersNamesXML = XMLSystemElectricalMappingUtils.WriteToXMLString(feedersToNetworksOfElectricalMapping, feeder_Name, true);
        }

        #endregion
    }
}
