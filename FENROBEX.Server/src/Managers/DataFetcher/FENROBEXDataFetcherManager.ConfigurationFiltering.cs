/*
 * Filters and reshapes device configuration data for the data fetcher, both around sending a
 * configuration fetch request and after configurations come back. On the sending side, it builds
 * parameter lists, works out which channels, feeders and networks are enabled (from the fetch info
 * or from stored values near the fetch start time), and registers a request under a write lock
 * before sending it. On the receiving side, it drops values that repeat the previous value of the
 * same parameter, and moves selected parameter types into a separate time-keyed dictionary. From
 * that dictionary it builds per-feeder timelines of topology changes and of channel-to-feeder
 * assignments, then keeps only the assignments that come before a feeder's first known topology.
 */
using Common.Logging;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Handle Sent Configuration 

        /// <summary>
        /// Builds a new list on each call holding eight standard parameter definitions from
        /// StandardConfigurationMapping, in a fixed order: resolution, averaging time, the two
        /// nominal frequency limits, nominal voltage, step triggering, event hysteresis and event
        /// dead time. Callers get their own list and may change it.
        /// </summary>
        private List<ConfigurationParameterBase> GetInstantConfs()
        {
            List<ConfigurationParameterBase> confs = new List<ConfigurationParameterBase>();

            var paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Resolution);
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AvgTime); // (867)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalFreqOver60); //  (281)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalFreqUnder50); // (865)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalVoltage); // (874)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.StepValueTriggering); //(67)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EventHysteresis); // (866)
            confs.Add(paramBase);

            paramBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EventDeadTime); // (864)
            confs.Add(paramBase);

            return confs;
        }
        /// <summary>
        /// Registers a fetch request and sends it to the component. With no request, it only clears
        /// the component's fetching flag.
        /// </summary>
        private void FinishHandleConfiguration(FENROBEXPhysicalComponent localComp, FENROBEXRequest newRequest, FetchConfsInfo fetchConfsInfo)
        {
            if (newRequest != null)
            {
                // Both dictionaries are keyed by the request ID. Dictionary.Add throws on an ID
                // that is already there, and the finally block still releases the lock in that
                // case.
                SentRequestItem sentRequestItem = new SentRequestItem(newRequest);
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    // The entries go in before SendRequestAsync is called, so they already exist
                    // when the send starts.
                    _sentRequests.Add(newRequest.ID, sentRequestItem);
                    _reqIDToFetchConfsInfo.Add(newRequest.ID, fetchConfsInfo);

                }
                finally
                {
                   _sentRequestsLock.ExitWriteLock();
                }

                // With a null component, the request stays registered but nothing is sent.
                if (localComp != null)
                {
                       try
                    {
                        // Only exceptions thrown by this call itself reach the catch below. If
                        // that happens, the registered entries are left in place and the component
                        // is marked as no longer fetching, with the failure time recorded.
                        SendRequestAsync(localComp, newRequest);
                    }
                    catch (Exception ex)
                    {
                        // The exception message is the only detail carried in the raised and
                        // stored event.
                        SystemEvent systemEvent = new SystemEvent(localComp.CompGuid, EventClass.Data_Fetch_Failed_To_Send_Request_To_PQZIP, PQZDateTime.UtcNowTelroLor, new List<string> { ex.Message }, 120);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                        localComp.LastTimeFetchingConfigurations = PQZDateTime.UtcNowTelroLor;
                        localComp.IsComponentFetchingConfiguration = false;
                    }
                }
            }
            else
            {
                localComp.IsComponentFetchingConfiguration = false;
            }


        }

        /// <summary>
        /// Produces the sets of enabled channels, feeders and networks for a fetch. The starting
        /// sets come from the fetch info, or from stored values at FetchStartTime when the fetch
        /// info has no channel set. Every ID whose Enable parameter is true in any time entry of
        /// the dictionary is then added. A value of false is not acted on, so the sets only grow
        /// here.
        /// </summary>
        private void GetAllEnabledCh(FENROBEXPhysicalComponent localComp, Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> timeToConfigurationContainerDictionary,
            FetchConfsInfo fetchConfInfo, out HashSet<uint> totalEnabledCh, out HashSet<uint> totalEnabledFeeders, out HashSet<uint> totalEnabledNetworks)
        {
            //if enabledCh wasnt collected then take the information from the database
            if (fetchConfInfo.EnabledCh == null)
            {
                // The out arguments are passed in the callee's order (channels, networks,
                // feeders), which differs from this method's own order.
                GetRelevantEnabledConfStatus(localComp, fetchConfInfo.FetchStartTime, out totalEnabledCh, out totalEnabledNetworks, out totalEnabledFeeders);
            }
            else
            {
                // HashSet is a reference type, so these are the fetch info's own sets. The
                // additions below show up in fetchConfInfo as well.
                totalEnabledCh = fetchConfInfo.EnabledCh;
                totalEnabledFeeders = fetchConfInfo.EnabledFeeders;
                totalEnabledNetworks = fetchConfInfo.EnabledNetworks;
            }

            //find the last values (before the loop of the begin of the record) that indicates whether the specific CH is enabled or not. 
            foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> curTimeToConfDic in timeToConfigurationContainerDictionary)
            {
                foreach (ConfigurationParameterAndValue confParameterAndValue in curTimeToConfDic.Value)
                {
                    var curConfParam = confParameterAndValue.ConfigurationParameter;
                    if (curConfParam is ChannelConfiguration)
                    {
                        ChannelConfiguration chConf = curConfParam as ChannelConfiguration;
                        if ((int)(chConf).ParameterEnum == (int)StandardConfigurationEnum.Enable)
                        {
                            try
                            {
                                // A value that is not a boolean value type makes this cast throw.
                                // The empty catch skips that entry, so it is treated as not
                                // enabled.
                                if (((FENROBEX.Data.Common.Values.FENROBEXValue<bool>)confParameterAndValue.ConfigurationValue).Value == true)
                                {
                                    totalEnabledCh.Add(chConf.Channel);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (curConfParam is NetworkFeederConfiguration)
                    {
                        NetworkFeederConfiguration feederNetworkConf = curConfParam as NetworkFeederConfiguration;
                        if ((int)(feederNetworkConf).ParameterEnum == (int)StandardConfigurationEnum.Enable)
                        {
                            try
                            {
                                if (((FENROBEX.Data.Common.Values.FENROBEXValue<bool>)confParameterAndValue.ConfigurationValue).Value == true)
                                {
                                    // Feeder and network Enable entries share one parameter type.
                                    // IsNetworkConfig decides which set receives the ID.
                                    if (feederNetworkConf.IsNetworkConfig == false)
                                        totalEnabledFeeders.Add(feederNetworkConf.NetworkFeederID);
                                    else
                                        totalEnabledNetworks.Add(feederNetworkConf.NetworkFeederID);
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the enabled channels and networks that actually appear in at least one received
        /// configuration. For example, with enabledCh {1,2,3} and configurations only for channels
        /// 2 and 7, relevantEnabledCh is {2}. Feeders are not collected: only entries with
        /// IsNetworkConfig true are checked against enabledNetworks.
        /// </summary>
        private void GetRelevantNetCh(Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> timeToConfigurationContainerDictionary,
            HashSet<uint> enabledCh, HashSet<uint> enabledNetworks, out HashSet<uint> relevantEnabledCh, out HashSet<uint> relevantEnabledNetworks)
        {
            relevantEnabledCh = new HashSet<uint>();
            relevantEnabledNetworks = new HashSet<uint>();
            foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> curTimeToConfDic in timeToConfigurationContainerDictionary)
            {
                foreach (ConfigurationParameterAndValue confParameterAndValue in curTimeToConfDic.Value)
                {
                    var curConfParam = confParameterAndValue.ConfigurationParameter;
                    if (curConfParam is ChannelConfiguration)
                    {
                        ChannelConfiguration chConf = curConfParam as ChannelConfiguration;
                        if (enabledCh.Contains(chConf.Channel))
                        {
                            relevantEnabledCh.Add(chConf.Channel);
                        }
                    }
                    else if (curConfParam is NetworkFeederConfiguration)
                    {
                        NetworkFeederConfiguration feederNetworkConf = curConfParam as NetworkFeederConfiguration;
                        if (feederNetworkConf.IsNetworkConfig == true && enabledNetworks.Contains(feederNetworkConf.NetworkFeederID))
                        {
                            relevantEnabledNetworks.Add(feederNetworkConf.NetworkFeederID);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds a new time-keyed dictionary for saving. Times are visited in ascending order, and
        /// an entry is dropped when its value equals the last kept value of the same parameter. For
        /// example, t1 {Res=1}, t2 {Res=1, Avg=10}, t3 {Res=2} gives t1 {Res=1}, t2 {Avg=10}, t3
        /// {Res=2}. A time whose entries are all dropped is left out. Parameter matching uses the
        /// parameter type's Equals and GetHashCode.
        /// </summary>
        private Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> FilterConfsBeforeSavingToDB(FENROBEXPhysicalComponent localComp,
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> timeToConfigurationContainerDictionary,
            FetchConfsInfo fetchConfInfo)
        {
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> updatedTimeToConfigurationContainerDictionary = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            HashSet<uint> enabledCh = fetchConfInfo.EnabledCh;

            //we need to eliminate configurations of channels that weren't enabled or not allowed.
            //the proble is that in case of invokation we might still receive configurations of channels that are not allowed.
            //And in that case add this configurations to a change list if the channel is not allowed and just reject the configurations if it's not enabled.
            var otherChNotInDict = FindTopologyNotExistInCh(localComp, fetchConfInfo.EnabledCh);
            // Sorting matters because the dictionary's own enumeration order is not time order.
            // Without sorting, "previous value" would not mean the earlier value.
            var sortedTime = timeToConfigurationContainerDictionary.OrderBy(x => x.Key);
            //remove duplicates

            HashSet<ConfigurationParameterBase> distinctConfigurationsHashSet = new HashSet<ConfigurationParameterBase>();
            // Holds the latest value kept for each parameter across all times seen so far. It is
            // not reset per time.
            Dictionary<ConfigurationParameterBase, BaseValue> confParamToConfValuesDictionary = new Dictionary<ConfigurationParameterBase, BaseValue>();

            //(for the dashboard to be set)
            foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> curTimeToConfDic in sortedTime)
            {
                ConfigurationParameterAndValueContainer newConfigurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                foreach (ConfigurationParameterAndValue confParameterAndValue in curTimeToConfDic.Value)
                {
                    BaseValue baseValue;
                    if (confParamToConfValuesDictionary.TryGetValue(confParameterAndValue.ConfigurationParameter, out baseValue))
                    {
                        // An equal value is a repeat and is skipped, including any work for
                        // channel entries.
                        if (baseValue.Equals(confParameterAndValue.ConfigurationValue) == true)
                        {
                            continue;
                        }
                        else
                        {
                            // A changed value replaces the stored one, so later times are compared
                            // with this newest value.
                            confParamToConfValuesDictionary[confParameterAndValue.ConfigurationParameter] = confParameterAndValue.ConfigurationValue;
                        }
                    }
                    else
                    {
                        confParamToConfValuesDictionary.Add(confParameterAndValue.ConfigurationParameter, confParameterAndValue.ConfigurationValue);
                    }

                    if (confParameterAndValue.ConfigurationParameter is ChannelConfiguration)
                    {
                        ChannelConfiguration chConf = confParameterAndValue.ConfigurationParameter as ChannelConfiguration;

                        //add the types to the container (this is specificly for the dashboard to be working)
                        AddPHYAndPQZIPTypeConf(fetchConfInfo, enabledCh, otherChNotInDict, distinctConfigurationsHashSet, chConf, confParameterAndValue, ref newConfigurationParameterAndValueContainer);

                        // AddPHYAndPQZIPTypeConf runs before the channel entry itself is added.
                        // Any entries it puts into the container come first, and it may change the
                        // container because it is passed by ref.
                        newConfigurationParameterAndValueContainer.Add(confParameterAndValue);
                    }
                    else
                    {
                        newConfigurationParameterAndValueContainer.Add(confParameterAndValue);
                    }
                }
                // Containers left empty after filtering are never stored, so every key in the
                // result has at least one entry.
                if (newConfigurationParameterAndValueContainer.Count > 0)
                {
                    updatedTimeToConfigurationContainerDictionary.Add(curTimeToConfDic.Key, newConfigurationParameterAndValueContainer);
                }
            }

            return updatedTimeToConfigurationContainerDictionary;
        }

        /// <summary>
        /// Reads stored Enable values for a fixed range of IDs: channels 1 to 368, feeders 1 to 16
        /// and networks 1 to 16. The range bounds are exclusive upper limits in the loops. An ID
        /// ends up in a set only when the last value returned for it is a boolean true. False,
        /// missing or non-boolean values leave it out.
        /// </summary>
        private void GetRelevantEnabledConfStatus(FENROBEXPhysicalComponent localComp, long reqTime, out HashSet<uint> enabledCh, out HashSet<uint> enabledNetworks, out HashSet<uint> enabledFeeders)
        {
            enabledCh = new HashSet<uint>();
            enabledNetworks = new HashSet<uint>();
            enabledFeeders = new HashSet<uint>();
            List<ConfigurationParameterBase> confBaseList = new List<ConfigurationParameterBase>();
            for (uint curCh = 1; curCh < 369; curCh++)
            {
                ChannelConfiguration newChConf = new ChannelConfiguration(StandardConfigurationEnum.Enable, FENROBEXType.UINT1, curCh);
                confBaseList.Add(newChConf);
            }
            for (uint curFeeder = 1; curFeeder < 17; curFeeder++)
            {
                NetworkFeederConfiguration newFeederConf = new NetworkFeederConfiguration(StandardConfigurationEnum.Enable, FENROBEXType.UINT1, curFeeder, false);
                confBaseList.Add(newFeederConf);
            }
            for (uint curnet = 1; curnet < 17; curnet++)
            {
                NetworkFeederConfiguration newNetworkConf = new NetworkFeederConfiguration(StandardConfigurationEnum.Enable, FENROBEXType.UINT1, curnet, true);
                confBaseList.Add(newNetworkConf);
            }

            // The window runs from one tick before reqTime up to reqTime, so the values found are
            // the ones in effect at the request time.
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> confToListVal = localComp.GetConfigurationByTime(confBaseList, reqTime - 1, reqTime);
            foreach (KeyValuePair<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> insertedPair in confToListVal)
            {
                var confBase = insertedPair.Key;
                // Last() takes the final value in each parameter's returned list as the newest.
                // The "as" cast gives null for non-boolean values, and the null check then skips
                // them.
                var newestValue = insertedPair.Value.Last().Value as FENROBEX.Data.Common.Values.FENROBEXValue<bool>;
                if (newestValue != null && newestValue.Value == true)
                {
                    if (confBase is ChannelConfiguration)
                    {
                        ChannelConfiguration chConf = confBase as ChannelConfiguration;
                        enabledCh.Add(chConf.Channel);
                    }
                    else if (confBase is NetworkFeederConfiguration)
                    {
                        NetworkFeederConfiguration netFdrConf = confBase as NetworkFeederConfiguration;
                        // Networks and feeders can share the same numeric ID. IsNetworkConfig
                        // keeps them apart.
                        if (netFdrConf.IsNetworkConfig == true)
                        {
                            enabledNetworks.Add(netFdrConf.NetworkFeederID);
                        }
                        else
                        {
                            enabledFeeders.Add(netFdrConf.NetworkFeederID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one channel version of the given standard parameter for each enabled channel in
        /// the inclusive range firstCh to lastCh. For example, firstCh 1, lastCh 4 and enabledCh
        /// {2,4,9} add entries for channels 2 and 4 only. A range with firstCh above lastCh adds
        /// nothing.
        /// </summary>
        private void GetChConfs(ConfigurationParameterBase conf, HashSet<uint> enabledCh, List<ConfigurationParameterBase> confBaseList, uint firstCh, uint lastCh)
        {
            for (uint curch = firstCh; curch <= lastCh; curch++)
            {
                if (enabledCh.Contains(curch) == true)
                {
                    ChannelConfiguration opType = new ChannelConfiguration(conf as StandardConfiguration, curch);
                    confBaseList.Add(opType);
                }
            }
        }

        /// <summary>
        /// Same pattern as GetChConfs for feeders: the range is inclusive, only IDs present in
        /// enabledFeeders are added, and each entry is built with IsNetworkConfig false.
        /// </summary>
        private void GetFeederConfs(ConfigurationParameterBase conf, HashSet<uint> enabledFeeders, List<ConfigurationParameterBase> confBaseList, uint firstFeeder, uint lastFeeder)
        {
            for (uint curFeeder = firstFeeder; curFeeder <= lastFeeder; curFeeder++)
            {
                if (enabledFeeders.Contains(curFeeder) == true)
                {
                    NetworkFeederConfiguration opType = new NetworkFeederConfiguration(conf as StandardConfiguration, curFeeder, false);
                    confBaseList.Add(opType);
                }
            }
        }

        /// <summary>
        /// Same pattern for networks, with each entry built with IsNetworkConfig true. This keeps
        /// the entries separate from feeder entries with the same ID.
        /// </summary>
        private void GetNetConfs(ConfigurationParameterBase conf, HashSet<uint> enabledNet, List<ConfigurationParameterBase> confBaseList, uint firstNet, uint lastNet)
        {
            for (uint curNet = firstNet; curNet <= lastNet; curNet++)
            {
                if (enabledNet.Contains(curNet) == true)
                {
                    NetworkFeederConfiguration opType = new NetworkFeederConfiguration(conf as StandardConfiguration, curNet, true);
                    confBaseList.Add(opType);
                }
            }
        }

        #endregion
        #region Handle Received Configuration  
        /// <summary>
        /// Copies the entries of chFeederIDConfs whose parameter is a StandardConfiguration with an
        /// enum in confEnumSet. The KeyValuePair is passed by value, but its Value is the caller's
        /// container, so the copies land in that container.
        /// </summary>
        private static void AddConfsOfSpecificTypeToCollection(HashSet<StandardConfigurationEnum> confEnumSet, ConfigurationParameterAndValueContainer chFeederIDConfs, KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> configurations)
        {
            foreach (var curConfigurationParameterAndValue in chFeederIDConfs.GetAllConfigurationsParameterAndValues().Where(x => x.ConfigurationParameter is StandardConfiguration && confEnumSet.Contains((x.ConfigurationParameter as StandardConfiguration).ParameterEnum)))
            {
                configurations.Value.Add(curConfigurationParameterAndValue);
            }
        }

        /// <summary>
        /// Moves the entries whose standard parameter enum is in confEnumSet out of allConfs and
        /// into a new container, stored under curDate. Nothing is stored when no entry matches.
        /// Entries whose parameter is not a StandardConfiguration always stay in allConfs.
        /// </summary>
        private void FilterConfigurationsThatNeedToBeHandeledSeperately(PQZDateTime curDate, ConfigurationParameterAndValueContainer allConfs,
            HashSet<StandardConfigurationEnum> confEnumSet, ref Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confThatNeedToBeHandeledSperately)
        {
            // ToList fixes the matches before any Remove on allConfs. This keeps the removals
            // working from a stable list rather than from the container being changed.
            var filteredConf = allConfs.GetAllConfigurationsParameterAndValues().Where(x =>
            {
                var stdConf = x.ConfigurationParameter as StandardConfiguration;
                if (stdConf != null && confEnumSet.Contains(stdConf.ParameterEnum))
                {
                    return true;
                }
                return false;
            }).ToList();

            if (0 < filteredConf.Count())
            {
                ConfigurationParameterAndValueContainer newConfContainer = new ConfigurationParameterAndValueContainer();
                foreach (var curConf in filteredConf)
                {
                    newConfContainer.Add(curConf);
                    allConfs.Remove(curConf.ConfigurationParameter);
                }
                // Dictionary.Add throws ArgumentException if curDate is already a key. Each date
                // can therefore contribute one container only.
                confThatNeedToBeHandeledSperately.Add(curDate, newConfContainer);
            }
        }

        //key = feeder ID, Value = sorted by time list of topologies.
        private Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> GetFeederTopologyTypeSorted(Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confThatNeedToBeHandeledSperately)
        {
            // Only TOPOLOGY entries with a byte value are used, keyed by NetworkFeederID whether
            // the entry is for a feeder or a network. A new item is recorded only when the
            // topology differs from that feeder's last recorded one. For example, feeder 3 with A
            // at t1, A at t2 and B at t3 gives [(t1,A),(t3,B)]. Every list created here starts
            // with one item.
            Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederToTopologyChanges = new Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>>();
            // Times are sorted first so each feeder's list is in ascending time order. The "last
            // recorded" comparison depends on that order.
            var confThatNeedToBeHandeledSperatelySorted = confThatNeedToBeHandeledSperately.OrderBy(x => x.Key).ToList();
            for (int isortedConfLoop = 0; isortedConfLoop < confThatNeedToBeHandeledSperately.Count; isortedConfLoop++)
            {
                var curTimeCont = confThatNeedToBeHandeledSperatelySorted[isortedConfLoop];
                foreach (var curPair in curTimeCont.Value)
                {
                    // Entries moved by FilterConfigurationsThatNeedToBeHandeledSeperately are all
                    // StandardConfiguration, so this cast gives a non-null value for such
                    // containers.
                    var stdConf = curPair.ConfigurationParameter as StandardConfiguration;
                    if (stdConf.ParameterEnum == StandardConfigurationEnum.TOPOLOGY)
                    {
                        NetworkFeederConfiguration feederConf = (NetworkFeederConfiguration)stdConf;
                        var fdrVal = curPair.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<byte>;
                        if (fdrVal != null)
                        {
                            List<Tuple<PQZDateTime, TopologyEnum>> curFeederTc;
                            // The byte value is cast straight to TopologyEnum without a range
                            // check.
                            TopologyEnum newTc = (TopologyEnum)fdrVal.Value;

                            if (feederToTopologyChanges.TryGetValue(feederConf.NetworkFeederID, out curFeederTc) == false)
                            {
                                curFeederTc = new List<Tuple<PQZDateTime, TopologyEnum>>();
                                curFeederTc.Add(new Tuple<PQZDateTime, TopologyEnum>(confThatNeedToBeHandeledSperatelySorted[isortedConfLoop].Key, newTc));
                                feederToTopologyChanges.Add(feederConf.NetworkFeederID, curFeederTc);
                            }
                            else
                            {
                                var lastTC = curFeederTc.Last();
                                if (lastTC.Item2 != newTc)
                                {
                                    curFeederTc.Add(new Tuple<PQZDateTime, TopologyEnum>(confThatNeedToBeHandeledSperatelySorted[isortedConfLoop].Key, newTc));
                                }
                            }
                        }
                    }
                }
            }
            return feederToTopologyChanges;
        }

        // key = feeder, value = sorted list of channel enable time and channel number (this will be filtered later on based on FeederTopologyChanges map)
        private Dictionary<uint, List<Tuple<PQZDateTime, uint>>> GetFeederToChannelConfSorted(Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confThatNeedToBeHandeledSperately)
        {
            // Groups channel assignments by feeder. For each FeederNumberTrendAndDisturbance
            // channel entry with a uint value, the value is the feeder ID, and (time, channel) is
            // added to that feeder's list. Every entry is kept, including repeats. For example,
            // channel 5 at t1 and channel 6 at t2, both set to feeder 2, give feeder 2:
            // [(t1,5),(t2,6)].
            Dictionary<uint, List<Tuple<PQZDateTime, uint>>> feederToChSorted = new Dictionary<uint, List<Tuple<PQZDateTime, uint>>>();

            var confThatNeedToBeHandeledSperatelySorted = confThatNeedToBeHandeledSperately.OrderBy(x => x.Key).ToList();
            // The outer loop runs in ascending time order, so each feeder's list is time-ordered.
            // Within one time, entries follow the container's order.
            for (int isortedConfLoop = 0; isortedConfLoop < confThatNeedToBeHandeledSperatelySorted.Count; isortedConfLoop++)
            {
                var curTimeCont = confThatNeedToBeHandeledSperatelySorted[isortedConfLoop];
                foreach (var curPair in curTimeCont.Value)
                {
                    var stdConf = curPair.ConfigurationParameter as StandardConfiguration;
                    if (stdConf.ParameterEnum == StandardConfigurationEnum.FeederNumberTrendAndDisturbance)
                    {
                        ChannelConfiguration newChConf = (ChannelConfiguration)stdConf;
                        FENROBEX.Data.Common.Values.FENROBEXValue<uint> chVal = curPair.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<uint>;
                        if (chVal != null)
                        {
                            List<Tuple<PQZDateTime, uint>> curChTime;
                            var curFeederId = chVal.Value;
                            if (feederToChSorted.TryGetValue(curFeederId, out curChTime) == false)
                            {
                                curChTime = new List<Tuple<PQZDateTime, uint>>();
                                curChTime.Add(new Tuple<PQZDateTime, uint>(confThatNeedToBeHandeledSperatelySorted[isortedConfLoop].Key, newChConf.Channel));
                                feederToChSorted.Add(curFeederId, curChTime);
                            }
                            else
                            {
                                curChTime.Add(new Tuple<PQZDateTime, uint>(confThatNeedToBeHandeledSperatelySorted[isortedConfLoop].Key, newChConf.Channel));
                            }
                        }
                    }
                }
            }

            return feederToChSorted;
        }

        /// <summary>
        /// Keeps only the channel assignments made before each feeder's first recorded topology
        /// time. Such assignments have no known topology. For example, with a first topology at t5
        /// and assignments at t3, t5 and t7, only t3 remains. Feeders with no topology entry keep
        /// every assignment. The input dictionary is changed and returned, not copied.
        /// </summary>
        private Dictionary<uint, List<Tuple<PQZDateTime, uint>>> GetChMapWithUnknownTopology(Dictionary<uint, List<Tuple<PQZDateTime, uint>>> feederToChSorted, Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederIDToTopologyMap)
        {
            //catch up to the differences between topology, make sure the datetime of the deniables is between the net topology of it's feeder
            foreach (KeyValuePair<uint, List<Tuple<PQZDateTime, TopologyEnum>>> curTopologyKvp in feederIDToTopologyMap)
            {
                var curFeederID = curTopologyKvp.Key;
                // First() relies on each topology list having at least one item, which
                // GetFeederTopologyTypeSorted guarantees for the lists it builds.
                var dateTimeOfFirstConf = curTopologyKvp.Value.First().Item1;
                List<Tuple<PQZDateTime, uint>> curFeederOrigindeniables;
                if (feederToChSorted.TryGetValue(curFeederID, out curFeederOrigindeniables) == true)
                {
                    // Walking backwards lets RemoveAt shift only indices already visited. No entry
                    // is skipped.
                    for (int idateTimeLoop = curFeederOrigindeniables.Count - 1; 0 <= idateTimeLoop; idateTimeLoop--)
                    {
                        var curDenialDateTime = curFeederOrigindeniables[idateTimeLoop].Item1;
                        if (dateTimeOfFirstConf <= curDenialDateTime)
                        {
                            curFeederOrigindeniables.RemoveAt(idateTimeLoop);
                        }
                    }

                    //if no denials remain, remove the feeder from the dictionary
                    if (curFeederOrigindeniables.Count == 0)
                    {
                        // Feeders whose assignments were all at or after their first topology are
                        // removed entirely. Every remaining key therefore has at least one
                        // assignment.
                        feederToChSorted.Remove(curFeederID);
                    }
                }
            }
            return feederToChSorted;
        }
        #endregion
    }
}
