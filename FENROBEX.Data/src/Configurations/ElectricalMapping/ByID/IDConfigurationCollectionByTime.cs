using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByID
{
    /// <summary>
    /// Creates observation configurations. These configurations are sorted for each standard configurations by their time of observation. To get exact value or range of
    /// value we can use Get Functions bellow.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class IDConfigurationCollectionByTime<T>
    {
        private Dictionary<StandardConfigurationEnum, IDConfigurationsSortedByTime<T>> _configurations;

        /// <summary>
        /// Constructor
        /// </summary>
        public IDConfigurationCollectionByTime()
        {
            // One time-sorted list per standard setting. STD_ENABLED is the key whose boolean
            // values decide which time counts for all other settings.
            _configurations = new Dictionary<StandardConfigurationEnum, IDConfigurationsSortedByTime<T>>();
        }

        /// <summary>
        /// Counts all the configuration collections.
        /// </summary>
        public int Count
        {
            // This is the number of settings, not the number of stored values.
            get { return _configurations.Count; }
        }


        #region Modify env

        /// <summary>
        /// Adding configuration collection.
        /// </summary>
        /// <param name="newCollection">New collection that should be added...</param>
        public void Add(IDConfigurationCollectionByTime<T> newCollection)
        {
            foreach (StandardConfigurationEnum configEnum in newCollection.GetListOfStandardConfigurationNames())
            {
                bool isDisabled;
                // Values are read through the source's own enabled filter, so only the enabled
                // parts of each setting are merged in. STD_ENABLED itself comes over unfiltered.
                // The isDisabled result is not needed here.
                IDConfigurationsSortedByTime<T> newConfigSortedList = newCollection.GetInTimeRange(configEnum, 0L, long.MaxValue, out isDisabled);

                if (_configurations.TryGetValue(configEnum, out IDConfigurationsSortedByTime<T> configSortedList))
                {
                    // The existing list for this setting takes the new values, and how they merge
                    // with stored ones is decided by that list.
                    configSortedList.Add(newConfigSortedList);
                }
                else
                {
                    // The list returned by GetInTimeRange is stored directly, and this collection
                    // owns it from here on.
                    _configurations.Add(configEnum, newConfigSortedList);
                }

            }
        }

        /// <summary>
        /// Adding an empty configuration. When the configuration already exists nothing is added.
        /// </summary>
        /// <param name="configEnum">Standard configuration name that should be added to Configurations field.</param>
        public bool Add(StandardConfigurationEnum configEnum)
        {
            // Returns false without touching the stored list, so existing values are never reset
            // by a repeated Add.
            if (_configurations.ContainsKey(configEnum))
            {
                return false;
            }

            _configurations.Add(configEnum, new IDConfigurationsSortedByTime<T>());
            return true;
        }


        /// <summary>
        /// Adding configuration. When there already is a value at some moment, new value will overwrite the old value and is set to be from the old value time stamp to the new value time stamp
        /// </summary>
        /// <param name="value">Value and time configuration that should be added to Configurations field.</param>
        public bool Add(StandardConfigurationEnum configEnum, ConfigurationValueAndTimes<T> value)
        {
            if (!_configurations.ContainsKey(configEnum))
            {
                _configurations.Add(configEnum, new IDConfigurationsSortedByTime<T>());
            }

            // AddAndRemove lets the new value overwrite any stored value it overlaps. A missing
            // setting is created first, so this never fails for an unknown key.
            return _configurations[configEnum].AddAndRemove(value);
        }

        /// <summary>
        /// Adding all other values at the right place in sorted annotation also removes overwritten values.
        /// </summary>
        /// <param name="value">Value and time configuration that should be added to Configurations field.</param>
        public bool AddAtRightPlaceInSortedList(StandardConfigurationEnum configEnum, ConfigurationValueAndTimes<T> value)
        {
            if (!_configurations.ContainsKey(configEnum))
            {
                _configurations.Add(configEnum, new IDConfigurationsSortedByTime<T>());
            }

            // Unlike Add, the value is placed by its time among the stored values, and values it
            // overwrites are removed.
            return _configurations[configEnum].AddAtRightPlaceInSortedList(value);
        }

        /// <summary>
        /// Adding sorted list to specific environmental configuration.
        /// </summary>
        /// <param name="configEnum">Environmental configuration name</param>
        /// <param name="sortedList">Someone else's sorted list.</param>
        public bool Add(StandardConfigurationEnum configEnum, IDConfigurationsSortedByTime<T> sortedList)
        {
            if (_configurations.ContainsKey(configEnum))
            {
                return false;
            }

            // A new instance is built from sortedList instead of storing the argument, and an
            // existing setting is never replaced: it returns false.
            _configurations.Add(configEnum, new IDConfigurationsSortedByTime<T>(sortedList));
            return true;
        }

        /// <summary>
        /// Removing values from Configurations field
        /// </summary>
        /// <param name="value">Value that we are removing</param>
        public void Remove(StandardConfigurationEnum configEnum, ConfigurationValueAndTimes<T> value)
        {
            if (_configurations.ContainsKey(configEnum))
            {
                _configurations[configEnum].Remove(value);
            }
        }

        /// <summary>
        /// Removes entire configuration
        /// </summary>
        /// <param name="configEnum">Wanted name for removing</param>
        /// <returns>Always true</returns>
        public bool RemoveConfiguration(StandardConfigurationEnum configEnum)
        {
            if (_configurations.ContainsKey(configEnum))
            {
                // The list is cleared before its key is dropped, so any other holder of the same
                // list instance also sees it empty.
                _configurations[configEnum].Clear();
                _configurations.Remove(configEnum);
            }

            // Returns true even when configEnum was not present.
            return true;
        }

        /// <summary>
        /// Removes all values for configEnum between start time and end time.
        /// </summary>
        /// <param name="configEnum">Standard configuration name we are sorting file from</param>
        /// <param name="startTime">Start time for removing</param>
        /// <param name="endTime">End time for removing</param>
        /// <returns>False if there is no such configuration, true otherwise.</returns>
        public bool RemoveFromConfiguration(StandardConfigurationEnum configEnum, long startTime, long endTime)
        {
            if (!_configurations.ContainsKey(configEnum))
            {
                return false;
            }

            _configurations[configEnum].RemoveRange(startTime, endTime);
            return true;
        }

        /// <summary>
        /// Clears all collection
        /// </summary>
        public void Clear()
        {
            // Only the values are changed while iterating Keys. The dictionary itself is cleared
            // after the loop ends.
            foreach (StandardConfigurationEnum configEnum in _configurations.Keys)
            {
                _configurations[configEnum].Clear();
            }
            _configurations.Clear();
        }

        #endregion

        /// <summary>
        /// Function which returns list of StandardConfigurationEnums. It is needed for example when we create a new dictionar with configurations...
        /// </summary>
        /// <returns>List of StandardConfigurationEnums</returns>
        public List<StandardConfigurationEnum> GetListOfStandardConfigurationNames()
        {
            return _configurations.Keys.ToList<StandardConfigurationEnum>();
        }

        /// <summary>
        /// Return configurations in specific time range.
        /// </summary>
        /// <param name="configEnum">Enviromental configuration</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="isDisabled">Tells if configuration is disabled while the enable value is false.</param>
        /// <returns></returns>
        public IDConfigurationsSortedByTime<T> GetInTimeRange(StandardConfigurationEnum configEnum, long startTime, long endTime, out bool isDisabled)
        {
            IDConfigurationsSortedByTime<T> returnValue = new IDConfigurationsSortedByTime<T>();
            if (!_configurations.TryGetValue(configEnum, out IDConfigurationsSortedByTime<T> requestedList))
            {
                isDisabled = false;
                return returnValue;
            }

            IDConfigurationsSortedByTime<T> neededConfig = requestedList.Get(startTime, endTime);

            // STD_ENABLED is never filtered by itself. Its values are returned as stored and it is
            // never reported as disabled.
            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref returnValue, out isDisabled);
                // Clipping against enabled periods can only shrink ranges, but the result is cut
                // to the requested range again so values outside startTime..endTime are never
                // returned.
                returnValue = returnValue.Get(startTime, endTime);
            }
            else
            {
                returnValue = neededConfig;
                isDisabled = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets configuration that are enabled for this type: From ElectricalMapping instance 
        ///   - if there are no disable periods theconfiguration is just returned
        ///   - if there are disable periods the configuration is cut with the last enabled period... 
        /// 
        /// New configAndTimeList must be filled with values from neededConfig. Intersection must be found between both of the lists. 
        /// Result is in a finalConfigAndTimeList list.
        /// </summary>
        /// <param name="neededConfig">Neccessary values.</param>
        /// <param name="finalConfigAndTimeList">new Configuration and time list we have to fill.</param>
        void GetConfigurationsOnlyWhenChannelEnableForMostUpdated(IDConfigurationsSortedByTime<T> neededConfig, ref IDConfigurationsSortedByTime<T> finalConfigAndTimeList, out bool isDisabled)
        {
            List<ConfigurationValueAndTimes<T>> neededBasicConfigs = neededConfig.ConfigurationsList;

            // The check is on whether the key exists, not on its contents, so an empty STD_ENABLED
            // list still takes the filtering path.
            if (!_configurations.ContainsKey(StandardConfigurationEnum.STD_ENABLED))
            {
                finalConfigAndTimeList = neededConfig;
                isDisabled = false;
            }
            else
            {
                for (int i = 0; i < neededBasicConfigs.Count; i++)
                {
                    // Only the last STD_ENABLED entry that overlaps this value's range is used, so
                    // the latest enable state wins. A value whose range overlaps no STD_ENABLED
                    // entry counts as disabled.
                    ConfigurationValueAndTimes<T> channelEnable = _configurations[StandardConfigurationEnum.STD_ENABLED].Get(neededBasicConfigs[i].StartTime, neededBasicConfigs[i].EndTime).ConfigurationsList.LastOrDefault();

                    // STD_ENABLED values must be FENROBEXValue<bool>. With the as cast, any other
                    // type gives null and the Value read throws.
                    if (channelEnable != null && (channelEnable.Value as FENROBEXValue<bool>).Value)
                    {
                        long startTime = channelEnable.StartTime;
                        if (startTime < neededBasicConfigs[i].StartTime)
                        {
                            startTime = neededBasicConfigs[i].StartTime;
                        }

                        long endTime = channelEnable.EndTime;
                        if (endTime > neededBasicConfigs[i].EndTime)
                        {
                            endTime = neededBasicConfigs[i].EndTime;
                        }

                        finalConfigAndTimeList.AddAtRightPlaceInSortedList(new ConfigurationValueAndTimes<T>(neededBasicConfigs[i].Value, startTime, endTime));
                    }
                }

                // Same rule as the range variant: disabled only when there was input and nothing
                // survived the filter.
                if (neededBasicConfigs.Count > 0 && finalConfigAndTimeList.Count == 0)
                {
                    isDisabled = true;
                    return;
                }
                isDisabled = false;
            }
        }

        /// <summary>
        /// Method that gets configuration only when channel is enabled. New configAndTimeList must be filled with values from neededConfig. 
        /// Intersection must be found between both of the lists. Result is in a finalConfigAndTimeList list.
        /// </summary>
        /// <param name="neededConfig">Neccessary values.</param>
        /// <param name="finalConfigAndTimeList">new Configuration and time list we have to fill.</param>
        void GetConfigurationsOnlyWhenChannelEnable(IDConfigurationsSortedByTime<T> neededConfig, ref IDConfigurationsSortedByTime<T> finalConfigAndTimeList, out bool isDisabled)
        {
            List<ConfigurationValueAndTimes<T>> neededBasicConfigs = neededConfig.ConfigurationsList;

            // Without any STD_ENABLED entries the channel counts as always enabled. The caller's
            // list is replaced by neededConfig itself, not by a copy.
            if (!_configurations.TryGetValue(StandardConfigurationEnum.STD_ENABLED, out IDConfigurationsSortedByTime<T> enabledChannelValues))
            {
                finalConfigAndTimeList = neededConfig;
                isDisabled = false;
                return;
            }

            for (int i = 0; i < neededBasicConfigs.Count; i++)
            {
                // Every enable entry overlapping the value's range is used, not only the last one.
                // A value can therefore be split into several pieces, one per enabled period.
                List<ConfigurationValueAndTimes<T>> channelList = enabledChannelValues.Get(neededBasicConfigs[i].StartTime, neededBasicConfigs[i].EndTime).ConfigurationsList;

                for (int j = 0; j < channelList.Count; j++)
                {
                    // Entries under STD_ENABLED that are not FENROBEXValue<bool> are skipped here
                    // and count as neither enabled nor disabled.
                    if (channelList[j].Value is FENROBEXValue<bool> channelEnable)
                    {
                        if (channelEnable.Value)
                        {
                            // The piece is the intersection of the enabled period and the value's
                            // range. For example, enabled 5..20 and value 10..30 give a piece from
                            // 10 to 20.
                            long startTime = channelList[j].StartTime;
                            if (startTime < neededBasicConfigs[i].StartTime)
                            {
                                startTime = neededBasicConfigs[i].StartTime;
                            }

                            long endTime = channelList[j].EndTime;
                            if (endTime > neededBasicConfigs[i].EndTime)
                            {
                                endTime = neededBasicConfigs[i].EndTime;
                            }

                            // Each piece keeps the original value but narrower times. Pieces go in
                            // sorted by time, so the result stays ordered even though enable
                            // entries come from several source ranges.
                            finalConfigAndTimeList.AddAtRightPlaceInSortedList(new ConfigurationValueAndTimes<T>(neededBasicConfigs[i].Value, startTime, endTime));
                        }
                    }

                }
            }

            // Disabled means there was something to report but none of it fell in enabled time. An
            // empty input leaves isDisabled false, so "nothing stored" and "all disabled" stay
            // distinguishable.
            if (neededBasicConfigs.Count > 0 && finalConfigAndTimeList.Count == 0)
            {
                isDisabled = true;
                return;
            }
            isDisabled = false;
        }


        /// <summary>
        /// Get all configurations in given time range. Configurations are enabled only at given time range.
        /// </summary>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <returns>Configuration with values and time.</returns>
        public IDConfigurationCollectionByTime<T> GetInTimeRange(long startTime, long endTime)
        {
            IDConfigurationCollectionByTime<T> returnValue = new IDConfigurationCollectionByTime<T>();

            // Each setting is filtered through STD_ENABLED, including STD_ENABLED itself. Unlike
            // GetInTimeRange for one setting, the pieces are not cut back to startTime..endTime
            // here.
            foreach (StandardConfigurationEnum configEnum in _configurations.Keys)
            {
                IDConfigurationsSortedByTime<T> neededConfig = _configurations[configEnum].Get(startTime, endTime);
                IDConfigurationsSortedByTime<T> finalConfigVersion = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref finalConfigVersion, out bool isDisabled);
                // Settings with nothing in enabled time are left out, so the result holds only
                // keys that have data.
                if (finalConfigVersion.Count > 0)
                {
                    returnValue.Add(configEnum, finalConfigVersion);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Get all most updated configurations. 
        /// </summary>
        /// <returns>Most recent configuration for all configuration enums in given value.</returns>
        public IDConfigurationCollectionByTime<T> GetMostUpdatedData()
        {
            IDConfigurationCollectionByTime<T> returnValue = new IDConfigurationCollectionByTime<T>();

            foreach (StandardConfigurationEnum configEnum in _configurations.Keys)
            {
                IDConfigurationsSortedByTime<T> finalConfigVersion = new IDConfigurationsSortedByTime<T>();
                // Each setting contributes only its most recent values, filtered through the
                // single latest enable state overlapping them.
                IDConfigurationsSortedByTime<T> neededConfig = _configurations[configEnum].GetMostUpdated();

                GetConfigurationsOnlyWhenChannelEnableForMostUpdated(neededConfig, ref finalConfigVersion, out bool isDisabled);

                if (finalConfigVersion != null)
                {
                    returnValue.Add(configEnum, finalConfigVersion);
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Get most updated data for one environmental configuration with the check if the config is enabled from the Enabled periods in some electrical mapping file.
        /// </summary>
        /// <param name="configEnum">StandardConfigurationEnum name</param>
        /// <param name="isDisabled">bool value marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns></returns>
        public IDConfigurationsSortedByTime<T> GetMostUpdatedData(StandardConfigurationEnum configEnum, out bool isDisabled)
        {
            if (!_configurations.ContainsKey(configEnum))
            {
                isDisabled = false;
                return new IDConfigurationsSortedByTime<T>();
            }

            IDConfigurationsSortedByTime<T> neededConfig = _configurations[configEnum].GetMostUpdated();
            IDConfigurationsSortedByTime<T> returnValue = new IDConfigurationsSortedByTime<T>();

            GetConfigurationsOnlyWhenChannelEnableForMostUpdated(neededConfig, ref returnValue, out isDisabled);

            return returnValue;
        }

        /// <summary>
        /// Get most updated data for one environmental configuration in it is disable state.
        /// </summary>
        /// <param name="configEnum">StandardConfigurationEnum name</param>
        /// <param name="timestamp"></param>
        /// <param name="isDisabled"></param>
        /// <returns></returns>
        public ConfigurationValueAndTimes<T> GetMostUpdatedData(StandardConfigurationEnum configEnum, long timestamp, out bool isDisabled)
        {
            isDisabled = false;

            if (!_configurations.ContainsKey(configEnum)) return null;

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();
            var temp = _configurations[configEnum].GetMostUpdatedValue(timestamp);

            // No stored value applies at timestamp, so isDisabled stays false and null is
            // returned.
            if (temp == null) return null;//if no good values for timestamp

            // The single value is wrapped in a list so the shared enabled filter can be applied to
            // it.
            neededConfig.AddAndRemove(temp);

            IDConfigurationsSortedByTime<T> returnValue = new IDConfigurationsSortedByTime<T>();

            GetConfigurationsOnlyWhenChannelEnableForMostUpdated(neededConfig, ref returnValue, out isDisabled);

            // Only the first clipped piece is returned. If the value is disabled for its whole
            // range, null comes back with isDisabled set.
            if (returnValue != null && returnValue.Count > 0 )
            {
                return returnValue.ConfigurationsList[0];
            }

            return null;
        }

        /// <summary>
        /// Get exact configuration value for timestamp. If there is no exact value candidate it returns false.
        /// </summary>
        /// <param name="configEnum">StandardConfigurationEnum name</param>
        /// <param name="timeStamp">Time stamp - moment in time</param>
        /// <param name="result">Returned value</param>
        /// <returns>False or TRUE</returns>
        public bool TryGetExactValueIgnoreChannelEnable(StandardConfigurationEnum configEnum, long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            if (!_configurations.TryGetValue(configEnum, out IDConfigurationsSortedByTime<T> exactValue))
            {
                result = null;
                return false;
            }

            // This goes straight to the stored list, so values in disabled time are returned too.
            return exactValue.TryGetExactValue(timeStamp, out result);
        }

        /// <summary>
        /// Try to get exact value for the timestamp. If it does not exist it tries to get at least something below the timestamp ( inside of the 
        /// time range of the configeration variable... ). If there is nothing about the timestamp, the method returns false and the result is null!
        /// </summary>
        /// <param name="configEnum">Configuration name</param>
        /// <param name="timeStamp">Moment in time</param>
        /// <param name="result">Return value for call</param>
        /// <param name="isDisabled">marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns>True if fond value false if not</returns>
        public bool TryGet(StandardConfigurationEnum configEnum, long timeStamp, out ConfigurationValueAndTimes<T> result, out bool isDisabled)
        {
            isDisabled = false;
            if (!_configurations.ContainsKey(configEnum))
            {
                result = null;
                return false;
            }

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();
            // The lookup runs on stored values before filtering. A false here means nothing is
            // stored at timeStamp, not that the channel is disabled.
            if (!_configurations[configEnum].TryGetFirst(timeStamp, out ConfigurationValueAndTimes<T> temp))
            {
                result = null;
                return false;
            }

            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                neededConfig.AddAndRemove(temp);

                IDConfigurationsSortedByTime<T> rez = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref rez, out isDisabled);

                if (rez != null && rez.Count > 0)
                {
                    // The lookup is repeated on the clipped pieces. It can still fail when
                    // timeStamp falls in the part of the value that was cut away as disabled.
                    return rez.TryGetFirst(timeStamp, out result);
                }
                result = null;
                return false;
            }
            else
            {
                result = temp;
                return true;
            }
        }

        /// <summary>
        /// Try to get a value in the future from the given timestamp. If there is nothing in the future from the timestamp the method returns false and the result is null!
        /// </summary>
        /// <param name="configEnum">Configuration name</param>
        /// <param name="timeStamp">Moment in time</param>
        /// <param name="result">Return value for call</param>
        /// <param name="isDisabled">marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns>True if fond value false if not</returns>
        public bool TryGetNext(StandardConfigurationEnum configEnum, long timeStamp, out ConfigurationValueAndTimes<T> result, out bool isDisabled)
        {
            isDisabled = false;
            if (!_configurations.ContainsKey(configEnum))
            {
                result = null;
                return false;
            }

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();

            if (!_configurations[configEnum].TryGetNext(timeStamp, out ConfigurationValueAndTimes<T> temp))
            {
                result = null;
                return false;
            }

            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                neededConfig.AddAndRemove(temp);

                IDConfigurationsSortedByTime<T> rez = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref rez, out isDisabled);

                if (rez != null && rez.Count > 0)
                {
                    // The value found is filtered, then searched again after timeStamp. A next
                    // value lying wholly in disabled time gives false with isDisabled true.
                    return rez.TryGetNext(timeStamp, out result);
                }
                result = null;
                return false;
            }
            else
            {
                result = temp;
                return true;
            }
        }

        /// <summary>
        /// Get the first configuration config value.
        /// </summary>
        /// <param name="configEnum">Configuration name</param>
        /// <param name="result">Return value for call</param>
        /// <param name="isDisabled">marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns>True if fond value false if not</returns>
        public bool TryGetFirstValOfConf(StandardConfigurationEnum configEnum, out ConfigurationValueAndTimes<T> result, out bool isDisabled)
        {
            isDisabled = false;
            if (!_configurations.ContainsKey(configEnum))
            {
                result = null;
                return false;
            }

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();
            if (!_configurations[configEnum].TryGetFirstValOfConf(out ConfigurationValueAndTimes<T> temp))
            {
                result = null;
                return false;
            }

            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                neededConfig.AddAndRemove(temp);

                IDConfigurationsSortedByTime<T> rez = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref rez, out isDisabled);

                if (rez != null && rez.Count > 0)
                {
                    // The first clipped piece can start later than the stored value if its
                    // beginning fell in disabled time.
                    return rez.TryGetFirstValOfConf(out result);
                }
                result = null;
                return false;
            }
            else
            {
                result = temp;
                return true;
            }
        }

        /// <summary>
        /// Get the last configuration config value.
        /// </summary>
        /// <param name="configEnum">Configuration name</param>
        /// <param name="result">Return value for call</param>
        /// <param name="isDisabled">marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns>True if fond value false if not</returns>
        public bool TryGet(StandardConfigurationEnum configEnum, out ConfigurationValueAndTimes<T> result, out bool isDisabled)
        {
            isDisabled = false;
            if (!_configurations.ContainsKey(configEnum))
            {
                result = null;
                return false;
            }

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();
            if (!_configurations[configEnum].TryGet(out ConfigurationValueAndTimes<T> temp))
            {
                result = null;
                return false;
            }

            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                neededConfig.AddAndRemove(temp);

                IDConfigurationsSortedByTime<T> rez = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref rez, out isDisabled);

                if (rez != null && rez.Count > 0)
                {
                    // The last stored value is filtered, so the returned piece can end earlier
                    // than the stored one.
                    return rez.TryGet(out result);
                }
                result = null;
                return false;
            }
            else
            {
                result = temp;
                return true;
            }
        }

        /// <summary>
        /// Get the most updated configuration for given time range for given standard configuration enum.
        /// </summary>
        /// <param name="configEnum">Configuration name</param>
        /// <param name="startTime">Start time in unix time...</param>
        /// <param name="endTime">End time in unix time...</param>
        /// <param name="result">Result that is returned.</param>
        /// <param name="isDisabled">marking if configEnum is enabled - electrical mapping STD_ENABLED is false</param>
        /// <returns>True if fond value false if not</returns>
        public bool TryGetMostUpdatedInTimeRange(StandardConfigurationEnum configEnum, long startTime, long endTime, out ConfigurationValueAndTimes<T> result, out bool isDisabled)
        {
            isDisabled = false;
            if (!_configurations.ContainsKey(configEnum))
            {
                result = null;
                return false;
            }

            IDConfigurationsSortedByTime<T> neededConfig = new IDConfigurationsSortedByTime<T>();
            // The most recent value in the range is chosen before filtering. If it is wholly
            // disabled, false is returned even when an older value in the range was enabled.
            if (!_configurations[configEnum].TryGetMostUpdatedInTimeRange(startTime, endTime, out ConfigurationValueAndTimes<T> temp))
            {
                result = null;
                return false;
            }

            if (configEnum != StandardConfigurationEnum.STD_ENABLED)
            {
                neededConfig.AddAndRemove(temp);

                IDConfigurationsSortedByTime<T> rez = new IDConfigurationsSortedByTime<T>();
                GetConfigurationsOnlyWhenChannelEnable(neededConfig, ref rez, out isDisabled);

                if (rez != null && rez.Count > 0)
                {
                    // After clipping, the most recent piece is taken, since one value can split
                    // into several enabled pieces.
                    result = rez.GetMostUpdatedValue();
                    return true;
                }
                result = null;
                return false;
            }
            else
            {
                result = temp;
                return true;
            }
        }

        /// <summary>
        /// Eqals method
        /// Compares if two observation configurations are the same. If they are not it returns false.
        /// </summary>
        /// <param name="obj">Another observation configuration</param>
        /// <returns>True if they are the same false if not.</returns>
        public override bool Equals(object obj)
        {
            var rez = obj as IDConfigurationCollectionByTime<T>;
            if (rez == null) return false;

            // Every setting with enabled data here must be in obj (obj may be a filtered copy that
            // left out settings without enabled data), and each is read through its own
            // collection's enabled filter over the full long range before comparison.
            foreach (StandardConfigurationEnum configEnum in GetInTimeRange(long.MinValue, long.MaxValue).GetListOfStandardConfigurationNames())
            {
                if (!rez._configurations.ContainsKey(configEnum)) return false;
            }

            foreach (StandardConfigurationEnum configEnum in rez.GetListOfStandardConfigurationNames())
            {
                if (!_configurations.ContainsKey(configEnum)) return false;

                bool disabledQ;
                IDConfigurationsSortedByTime<T> t1 = rez.GetInTimeRange(configEnum, long.MinValue, long.MaxValue, out disabledQ);
                IDConfigurationsSortedByTime<T> t0 = GetInTimeRange(configEnum, long.MinValue, long.MaxValue, out disabledQ);

                if (!t0.Equals(t1)) return false;
            }

            return true;
        }

        /// <summary>
        /// Get hashitem of this class.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Reference based, so two collections that compare equal can still give different hash
            // codes.
            return base.GetHashCode();
        }
    }
}
