/*
 * Turns per-channel database chunks and channel configurations into MathProcessorDataObject
 * instances for the math processor. ConvertDBDataToChunkData regroups per-channel lists into one
 * ChunkData per chunk index. GetConfigurationsOfChannelsFromDB and GetTopologiesList gather
 * per-channel configurations and per-feeder topologies for a time range. CreateDataObjectList
 * builds one data object for each prepared configuration set and ends each build with
 * InitIsManyHarmonics, InitNumOFSamplesForWaveformCalc and InitSignalsCollections. Most failures
 * are caught per item, so a bad channel, chunk or configuration set is skipped and the rest of the
 * build continues.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// Each list in the dictionary is indexed by chunk position. Chunk i is built from element
        /// i of every list. A chunk that ends up with no formatted channels is dropped, together
        /// with its invalid-channel list, so notValidChannels lines up with the returned list and
        /// not with the input indexes. Example: with three chunks where every channel of chunk 1 is
        /// null, the method returns two ChunkData items and two invalid lists, for chunks 0 and 2.
        /// </summary>
        private static List<ChunkData> ConvertDBDataToChunkData(Dictionary<Tuple<uint, Guid>, List<ChannelDataBase>> channelToBinaryDataDictionary, List<long> startTimeList, List<long> endTimeList, out List<List<uint>> notValidChannels)
        {
            // The chunk count comes from the first dictionary entry only, so an empty dictionary
            // makes First throw. If a later list is shorter, reading past its end throws inside
            // the inner try, and that channel is recorded as invalid for the chunk.
            int numberOfChunks = channelToBinaryDataDictionary.First().Value.Count;
            List<ChunkData> providerChunkDataProcessInterfaceList = new List<ChunkData>(numberOfChunks);
            notValidChannels = new List<List<uint>>();

            for (int i = 0; i < numberOfChunks; i++)
            {
                try
                {
                    ChunkData chunkData = new ChunkData();
                    List<uint> notValidChannelsPerChunkData = new List<uint>();
                    foreach (var keyVal in channelToBinaryDataDictionary)
                    {
                        try
                        {
                            // A null entry, or an entry with null Data, counts as invalid. Only
                            // the channel number (Item1) is recorded, not the component Guid.
                            if (keyVal.Value[i] != null && keyVal.Value[i].Data != null)
                            {
                                // A valid channel goes into both the raw container and the
                                // formatted container. The formatted container is keyed by the
                                // full channel-and-component tuple.
                                chunkData.ChannelBaseDataContainer.AddChannel(keyVal.Key.Item1, keyVal.Key.Item2, keyVal.Value[i]);
                                chunkData.ChannelFormatedDataContainer.AddChannel(keyVal.Key, keyVal.Value[i].GetFormatedData());

                                // If more than one channel in a chunk is flagged as synchronizer,
                                // the last one enumerated sets the value.
                                if (keyVal.Value[i].IsChannelSynchronizer)
                                {
                                    chunkData.SyncronizationChannelNummber = keyVal.Key;
                                }
                            }
                            else
                            {
                                notValidChannelsPerChunkData.Add(keyVal.Key.Item1);
                            }
                        }
                        catch
                        {
                            // Any exception while reading or adding one channel marks only that
                            // channel invalid, and the remaining channels of the chunk are still
                            // processed.
                            notValidChannelsPerChunkData.Add(keyVal.Key.Item1);
                        }
                    }

                    // The formatted-channel count decides whether the chunk is kept, and with it
                    // whether its invalid list is kept.
                    if (chunkData.ChannelFormatedDataContainer.NumOfChannels > 0)
                    {
                        // The start and end lists are indexed with the same i as the channel
                        // lists, so they must be ordered by chunk position.
                        PQZDateTime startPQZDateTime = new PQZDateTime(startTimeList[i]);
                        PQZDateTime endPQZDateTime = new PQZDateTime(endTimeList[i]);

                        chunkData.StartTime = startPQZDateTime;
                        chunkData.EndTime = endPQZDateTime;

                        // The cycle count is read from the first channel whose entry for this
                        // chunk is not null, and the loop stops there. The bool returned by
                        // TryGetNumberOfCycles is not checked; whatever it writes to the out value
                        // is cast to uint below.
                        int numOfCycles = -1;
                        foreach (List<ChannelDataBase> channelToBinaryList in channelToBinaryDataDictionary.Values)
                        {
                            ChannelDataBase channelData = channelToBinaryList[i];
                            if (channelData == null)
                            {
                                continue;
                            }
                            else
                            {
                                channelData.TryGetNumberOfCycles(out numOfCycles);
                                break;
                            }
                        }

                        chunkData.NumOfCycles = (uint)numOfCycles;

                        providerChunkDataProcessInterfaceList.Add(chunkData);
                        notValidChannels.Add(notValidChannelsPerChunkData);
                    }
                }
                catch
                {
                    // An exception at chunk level, such as a short time list, skips the whole
                    // chunk, and no invalid list is added for it.
                    continue;
                }
            }

            return providerChunkDataProcessInterfaceList;
        }

        /// <summary>
        /// Resolves the component that owns each channel by the Guid in Item2 and asks that
        /// component for the channel's configurations over the range. Lookups are cached in a local
        /// dictionary. A channel whose component cannot be found is skipped and appears in neither
        /// output. A channel whose query returns false gets an empty collection. Only channels
        /// whose processing throws are listed in channelsWithoutConfiugrations.
        /// </summary>
        private static Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> GetConfigurationsOfChannelsFromDB(long startTime,
                long endTime,
                FENROBEXLocalComponent localComp,
                HashSet<Tuple<uint, Guid>> channelsList,
                out List<Tuple<uint, Guid>> channelsWithoutConfiugrations)
        {
            var channelsConfigurations = new Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>>();
            channelsWithoutConfiugrations = new List<Tuple<uint, Guid>>();
            Dictionary<Guid, FENROBEXLocalComponent> compsDictionary = new Dictionary<Guid, FENROBEXLocalComponent>();
            // Seeding the cache with localComp means channels of the local component never go
            // through the manager lookup.
            compsDictionary[localComp.CompGuid] = localComp;

            foreach (var channelID in channelsList)
            {
                try
                {
                    FENROBEXLocalComponent currChannelLocalComp;
                    if (!compsDictionary.TryGetValue(channelID.Item2, out currChannelLocalComp))
                    {
                        if (!SolsaVelsManager.Instance.TryGetLocalComponent(channelID.Item2, out currChannelLocalComp))
                        {
                            // An unknown component is skipped without being recorded anywhere.
                            continue;
                        }

                        compsDictionary[channelID.Item2] = currChannelLocalComp;
                    }

                    IDConfigurationCollectionByTime<BaseValue> sortedConfigsByTime;
                    if (currChannelLocalComp.GetChannelConfigurations(channelID.Item1, startTime, endTime, out sortedConfigsByTime))
                    {
                        channelsConfigurations.Add(channelID, sortedConfigsByTime);
                    }
                    else
                    {
                        // An empty collection is stored instead of leaving the key out, so every
                        // channel with a resolved component has an entry in the result.
                        channelsConfigurations.Add(channelID, new IDConfigurationCollectionByTime<BaseValue>());
                    }
                }
                catch
                {
                    channelsWithoutConfiugrations.Add(channelID);
                    continue;
                }

            }

            return channelsConfigurations;
        }

        /// <summary>
        /// First collects the nonzero feeder IDs referenced by the parameters. Channel parameters
        /// yield their FeederID configuration values in the range, and every other parameter is
        /// read as a network-feeder parameter and yields its FeederNumber. It then fetches the
        /// topologies of each feeder for the range, removes duplicates, and falls back to a
        /// Reference topology starting at startTime when a feeder has none.
        /// </summary>
        private static Dictionary<uint, List<TopologyAndStartEndTime>> GetTopologiesList(List<StandardMeasurementParameter> parameters,
            FENROBEXLocalComponent localComp,
            long startTime,
            long endTime)
        {
            var topologiesCollection = new Dictionary<uint, List<TopologyAndStartEndTime>>();
            HashSet<uint> feederIDsNeeded = new HashSet<uint>();
            foreach (MeasurementParameterBase param in parameters)
            {
                if (param is ChannelMeasurementParameter)
                {
                    ChannelMeasurementParameter chParam = param as ChannelMeasurementParameter;

                    try
                    {
                        // Parameters in the ThdToThfAlgInfoEnumStandard group add no feeder.
                        if (chParam.Group == Group.ThdToThfAlgInfoEnumStandard)
                        {
                            continue;
                        }

                        // Only the presence of a FeederActivation configuration is checked here,
                        // not its value.
                        var activationConfig = localComp.GetChannelConfigurationByTime(chParam.ChannelNumber, StandardConfigurationEnum.FeederActivation, FENROBEXType.BOOL, startTime, endTime);
                        if (activationConfig == null)
                        {
                            continue;
                        }

                        var feederConfiguraions = localComp.GetChannelConfigurationByTime(chParam.ChannelNumber, StandardConfigurationEnum.FeederID, FENROBEXType.INT4, startTime, endTime);
                        // A channel with no FeederID configuration in the range adds no feeder.
                        if (feederConfiguraions == null || feederConfiguraions.Count == 0)
                        {
                            continue;
                        }

                        var configurationsList = feederConfiguraions.ConfigurationsList;
                        // Every feeder ID valid at any time in the range is collected. Values that
                        // are not FENROBEXValue<uint> are ignored.
                        for (int i = 0; i < configurationsList.Count; i++)
                        {
                            FENROBEXValue<uint> value = configurationsList[i].Value as FENROBEXValue<uint>;

                            if (value != null)
                            {
                                uint feederID = value.Value;
                                if (feederID != 0)
                                {
                                    feederIDsNeeded.Add(feederID);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failure on one channel parameter skips only that parameter.
                        continue;
                    }

                }
                else
                {
                    NetworkFeederMeasurementParameter netParam = param as NetworkFeederMeasurementParameter;
                    // Feeder number 0 is not collected, the same as feeder ID 0 on the channel
                    // path.
                    if (netParam.FeederNumber != 0)
                    {
                        feederIDsNeeded.Add(netParam.FeederNumber);
                    }
                }
            }

            // Because the IDs come from a HashSet, each feeder's topologies are queried once.
            foreach (var feederID in feederIDsNeeded)
            {
                var topologyList = localComp.GetTopologiesListAcoordingToFeederID(feederID, startTime, endTime);
                List<TopologyAndStartEndTime> feederTopology;
                if (!topologiesCollection.TryGetValue(feederID, out feederTopology))
                {
                    feederTopology = new List<TopologyAndStartEndTime>();
                    topologiesCollection[feederID] = feederTopology;
                }

                if (topologyList != null)
                {
                    foreach (TopologyAndStartEndTime top in topologyList)
                    {
                        // Contains relies on the equality of TopologyAndStartEndTime to drop
                        // repeated entries returned for the feeder.
                        if (!feederTopology.Contains(top))
                        {
                            feederTopology.Add(top);
                        }
                    }
                }

                // This ensures that every collected feeder maps to a non-empty list. Example:
                // feeder 5 with no stored topology gets a single Reference entry at startTime.
                if (feederTopology.Count == 0)
                {
                    feederTopology.Add(new TopologyAndStartEndTime(TopologyEnum.Reference, startTime));
                }
            }

            return topologiesCollection;
        }

        /// <summary>
        /// Builds one MathProcessorDataObject for each entry of configsToBuildDataObjectList, in
        /// order. Values shared by every entry (reference-channel configurations, state reference,
        /// and the two-cycle frequency-sync flag) are read once before the loop. Inside the loop
        /// the order of the Init calls matters, because later steps read fields that earlier steps
        /// set on the object. Any exception drops that entry silently, so the result can be shorter
        /// than the input.
        /// </summary>
        private static List<MathProcessorDataObject> CreateDataObjectList(long startTime, long endTime, FENROBEXLocalComponent localComp, Guid freqCompID,
            Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> channelsConfigurations_Temp, List<ConfigurationsForDataObjectBuilder> configsToBuildDataObjectList,
            Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, int limitNoCalculateParamsIndexCunckData,
            bool buildCyclesOnly, Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters,
            bool calculateBinary, int numOfPoints, bool isForceHalfCycleWaveformCalculations, uint freqChannel, bool allowTrimData)
        {
            List<MathProcessorDataObject> dataObjectList = new List<MathProcessorDataObject>();
            // The reference-channel number and state-reference configurations cover the whole
            // request range and are passed unchanged to every entry's configuration init.
            var StartRefChannelDataConfigs = localComp.GetConfigurationByTime(new StandardConfiguration(StandardConfigurationEnum.My_ChannelNum, FENROBEXType.UINT4), startTime,
                endTime);
            var StateReferenceChannel = localComp.GetConfigurationByTime(new StandardConfiguration(StandardConfigurationEnum.StateReferenceChannel, FENROBEXType.BOOL), startTime, endTime);

            bool isTake2CycleForFrequencyToSync = false;
            ComponentUnitTypeEnum componentType;
            // If UnitType does not parse as a ComponentUnitTypeEnum name, the two-cycle sync flag
            // stays false.
            if (Enum.TryParse(localComp.UnitType, out componentType))
            {
                isTake2CycleForFrequencyToSync = AttributeHelper.IsComponentTake2CycleForFrequencyToSync(componentType);
            }

            for (int i = 0; i < configsToBuildDataObjectList.Count; i++)
            {
                try
                {
                    // These two dictionaries are created fresh for each entry and filled by
                    // InitConfigurationsCollectionsOfTheDataObject through ref.
                    Dictionary<SignalIdentifier, Tuple<uint, Guid>> builderItemMappingToVirtualChannelID = new Dictionary<SignalIdentifier, Tuple<uint, Guid>>();
                    Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations = new Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel>();

                    ConfigurationsForDataObjectBuilder configsForDataObj = configsToBuildDataObjectList[i];
                    ChunkData data = configsForDataObj.ChunkData;
                    List<StandardMeasurementParameter> parametersToCalculateList = configsForDataObj.finalValidParameters;

                    uint a2dFactor;
                    double baseFrequency;
                    float minRangeFreqCh, maxRangeFreqCh;

                    HashSet<StandardMeasurementParameter> unNeeddedParams;
                    InitConfigurationsCollectionsOfTheDataObject(localComp, channelsConfigurations_Temp, configsForDataObj.virtualToPhisicalMapping, configsForDataObj.freqParametersOfNetFeedType, freqChannel, freqCompID, StartRefChannelDataConfigs, StateReferenceChannel,
                        ref builderItemMappingToVirtualChannelID, ref channelsConfigurations, data, out a2dFactor, out minRangeFreqCh, out maxRangeFreqCh, out baseFrequency,
                        out unNeeddedParams);

                    // Unneeded parameters are removed from finalValidParameters itself, which
                    // changes the list held by the configuration entry. If nothing remains, the
                    // entry produces no data object.
                    if(unNeeddedParams.Count > 0)
                    {
                        foreach (var param in unNeeddedParams)
                        {
                            parametersToCalculateList.Remove(param);
                        }

                        if (parametersToCalculateList.Count == 0)
                        {
                            continue;
                        }
                    }

                    Dictionary<uint, TopologyEnum> initTopologyForFeederID;
                    // Topologies are resolved over the full request range, while the
                    // feeder-to-network mapping below uses the chunk's own start and end ticks.
                    InitTopologiesForDataObject(topologiesCollection, startTime, endTime, out initTopologyForFeederID);

                    Dictionary<uint, uint> mappingFeederIDToNetworkID;
                    localComp.GetElectricalMappingFeederToNetwork(data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor, out mappingFeederIDToNetworkID);

                    Dictionary<uint, Tuple<uint, Guid>> feederToRefChannelOfCBC;
                    Dictionary<uint, Tuple<uint, Guid>> feederToRefChannelOfClassA;
                    List<StandardMeasurementParameter> classAParametersList;
                    bool isThereDataOutOfRange;
                    InitParametersCollections(data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor, parametersToCalculateList, localComp, initTopologyForFeederID,
                        mappingFeederIDToNetworkID,  configsForDataObj.virtualToPhisicalMapping, baseFrequency, freqChannel,
                        out isThereDataOutOfRange, out feederToRefChannelOfCBC, out feederToRefChannelOfClassA,
                        out classAParametersList
                        );

                    // Trimming happens only when the chunk has data outside the request range and
                    // the caller allows trimming.
                    isThereDataOutOfRange = isThereDataOutOfRange && allowTrimData;

                    MathProcessorDataObject newDataObject = new MathProcessorDataObject(data, builderItemMappingToVirtualChannelID, channelsConfigurations,
                         mappingFeederIDToNetworkID, initTopologyForFeederID, configsForDataObj.virtualToPhisicalMapping, feederToRefChannelOfCBC, feederToRefChannelOfClassA);

                    #region Trim Data
                    if (isThereDataOutOfRange)
                    {
                        newDataObject.TrimData(startTime, endTime);
                    }
                    #endregion

                    // First and last are judged by position in the input list. If entry 0 fails,
                    // no returned object is marked first.
                    newDataObject.IsFirstDataObject = i == 0;
                    newDataObject.IsLastDataObject = i == configsToBuildDataObjectList.Count - 1;
                    newDataObject.RequestEndTime = endTime;
                    newDataObject.RequestStartTime = startTime;
                    newDataObject.BaseFrequency = baseFrequency;

                    newDataObject.A2DFactor = a2dFactor;
                    newDataObject.MinRangeFreqChannel = minRangeFreqCh;
                    newDataObject.MaxRangeFreqChannel = maxRangeFreqCh;
                    newDataObject.IsBinaryComputedSignalNeeded = calculateBinary;
                    newDataObject.IsForceHalfCycleWaveformCalculation = isForceHalfCycleWaveformCalculations;
                    newDataObject.NumberOfPoints = numOfPoints;
                    newDataObject.FreqChannel = freqChannel;
                    newDataObject.FreqCompID = freqCompID;

                    newDataObject.IsTake2CycleForFrequencyToSync = isTake2CycleForFrequencyToSync;

                    ConfigurationsOfChannel freqChConfigs;
                    BaseFrequencyEnum frequencyNominalEnum;
                    // GetSystemFrequency takes FreqChannel and BaseFrequency from the object, so
                    // both must be assigned above before this call.
                    GetSystemFrequency(channelsConfigurations, freqCompID, newDataObject.FreqChannel, newDataObject.BaseFrequency, out freqChConfigs, out frequencyNominalEnum);
                    newDataObject.FrequencyChannelConfiguration = freqChConfigs;
                    newDataObject.FreqNominalEnum = frequencyNominalEnum;

                    newDataObject.CurrComponentID = localComp.CompGuid;


                    bool retNANIfNotTimeStampNotInRange = false;
                    // The flag is true for entries whose index is below
                    // limitNoCalculateParamsIndexCunckData, and for every entry when
                    // buildCyclesOnly is set. Example: with a limit of 2, entries 0 and 1 get true
                    // and entry 2 onward gets false.
                    if (i < limitNoCalculateParamsIndexCunckData || buildCyclesOnly)
                    {
                        retNANIfNotTimeStampNotInRange = true;
                    }

                    InitRequestedParametersToCalc(classAParametersList, ref newDataObject, retNANIfNotTimeStampNotInRange, posibleNotToCalculateParameters);

                    // InitIsManyHarmonics reads RawData. InitSignalsCollections runs last because
                    // it uses FreqNominalEnum, FreqChannel, the half-cycle flags and the
                    // reference-channel maps set on the object above.
                    InitIsManyHarmonics(ref newDataObject);
                    InitNumOFSamplesForWaveformCalc(ref newDataObject, localComp.CompGuid);

                    InitSignalsCollections(classAParametersList, localComp, freqCompID, ref newDataObject);

                    dataObjectList.Add(newDataObject);
                }
                catch
                {
                }
            }

            return dataObjectList;
        }

        /// <summary>
        /// Finds the largest number of harmonic indexes among the harmonic-average formatted
        /// channels of the chunk. The flag is set only when that count is strictly greater than
        /// MANY_HARMONICS_THRESHOLD, so a count equal to the threshold leaves it false. Channels of
        /// any other formatted type are ignored, and when there are none the maximum stays 0.
        /// </summary>
        private static void InitIsManyHarmonics(ref MathProcessorDataObject dataObject)
        {
            int maxNumberOfHarmonics = 0;
            foreach (IFormatedData formatedData in dataObject.RawData.ChannelFormatedDataContainer.GetChannels())
            {
                ChannelHarmonicsAverageXYFormatedData harmonicAveragesData = formatedData as ChannelHarmonicsAverageXYFormatedData;
                if (harmonicAveragesData != null)
                {
                    List<int> harmonicsIndexes = harmonicAveragesData.GetHarmonicsIndexes();
                    if (harmonicsIndexes.Count > maxNumberOfHarmonics)
                    {
                        maxNumberOfHarmonics = harmonicsIndexes.Count;
                    }
                }
            }

            if (maxNumberOfHarmonics > MANY_HARMONICS_THRESHOLD)
            {
                dataObject.IsManyHarmonics = true;
            }
            else
            {
                dataObject.IsManyHarmonics = false;
            }
        }

        /// <summary>
        /// Builds the staged signal builders and the per-signal parameter collections for one data
        /// object, then writes them to the object. Physical builders are created first, because
        /// each virtual channel builder is obtained from them. CBC reference channels get virtual
        /// builders and simple parameters. Class A reference channels are only added to the Class A
        /// signal set. Each channel parameter is routed by its calculation base and group, and
        /// every other parameter is handled by InitSignalsBuildersForNetFeedParam.
        /// </summary>
        private static void InitSignalsCollections(List<StandardMeasurementParameter> parameters,
            FENROBEXLocalComponent localComp, Guid freqCompID, ref MathProcessorDataObject dataObject)
        {
            HashSet<SignalIdentifier> virtualChannelSignalsClassAInner = new HashSet<SignalIdentifier>();
            HashSet<SignalIdentifier> netFeedBasedOnVirtualChannelsSignalsBuildersClassAInner = new HashSet<SignalIdentifier>();
            Dictionary<SignalIdentifier, VirtualSignalInfo> netFeedInfo = new Dictionary<SignalIdentifier, VirtualSignalInfo>();
            Dictionary<uint, uint> feederIDToNetworkIDDictInner = dataObject.FeederToNetwork;
            var virtualChannelIDToPhysicalToFactorMappingDict = dataObject.VirtualChannelToPhisicalChannelsAndFactors;
            Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelOfNeededFundamentalAngleCBC = dataObject.FeederToReferenceChannelNeededFundamentalAngleCBC;
            Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelOfNeededFundamentalAngleClassA = dataObject.FeederToReferenceChannelNeededFundamentalAngleClassA;

            BuildersCollections builders = new BuildersCollections();

            CalculatedParametersCollections calculateParametersCollections = new CalculatedParametersCollections();

            bool isRemoveDCOffset;
            // When no stored IsRemoveDCOffset or IsAntiAliasingFilter configuration exists, that
            // filter is off.
            if (!localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsRemoveDCOffset, out isRemoveDCOffset))
            {
                isRemoveDCOffset = false;
            }

            bool isAntiAliasingFilter;
            if (!localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsAntiAliasingFilter, out isAntiAliasingFilter))
            {
                isAntiAliasingFilter = false;
            }

            SignalBuiderUtils.InitPhysicalChannels(dataObject, ref builders.Stage2PhysicalBuilders, dataObject.FreqNominalEnum, isRemoveDCOffset, isAntiAliasingFilter);

            HashSet<Tuple<uint, Guid>> referenceChannels = new HashSet<Tuple<uint, Guid>>();
            // Copying into a HashSet makes feeders that share one reference channel produce a
            // single builder.
            foreach(Tuple<uint, Guid> refChannel in feederToReferenceChannelOfNeededFundamentalAngleCBC.Values)
            {
                referenceChannels.Add(refChannel);
            }

            foreach(var refChannel in referenceChannels)
            {
                ChannelSignalIdentifiear channelID = new ChannelSignalIdentifiear(refChannel, false);
                GetOrBuildVirtualChannelSignalBuilder(channelID, dataObject, builders.Stage2PhysicalBuilders, ref builders.Stage3VirtualChannelBuilders);

               
                // Indexer assignment replaces any earlier entry, so a signal reached again gets a
                // new CalculateParameters instead of throwing a duplicate-key error.
                calculateParametersCollections.SimpleVirtualParameters[channelID] = new CalculateParameters();
            }

            foreach (var item in feederToReferenceChannelOfNeededFundamentalAngleClassA)
            {
                // Class A reference channels are only recorded as Class A signals here; no builder
                // is requested for them in this loop.
                virtualChannelSignalsClassAInner.Add(new ChannelSignalIdentifiear(item.Value, false));
            }

            bool isAnyParameterOfClassA = false;

            foreach (StandardMeasurementParameter paramInterface in parameters)
            {
                ChannelMeasurementParameter channelParam = paramInterface as ChannelMeasurementParameter;
                
                if (channelParam != null)
                {
                    uint channelID = channelParam.ChannelNumber;
                    // Only the channel number is compared with FreqChannel; the component is not
                    // part of the check.
                    if (channelID != dataObject.FreqChannel)
                    {
                        if (paramInterface.CalcultionBase == CalculationBase.Voltage ||
                            paramInterface.Group == Group.VoltagesAndCurrentsAngles ||
                            paramInterface.Group == Group.FrequencyAndTime ||
                            paramInterface.Group == Group.Residual)
                        {
                            // Voltage-based parameters and the angle, frequency-and-time and
                            // residual groups need only the plain virtual signal.
                            ChannelSignalIdentifiear channelID2 = new ChannelSignalIdentifiear(new Tuple<uint, Guid>(channelID, localComp.CompGuid), false);
                            GetOrBuildVirtualChannelSignalBuilder(channelID2, dataObject, builders.Stage2PhysicalBuilders, ref builders.Stage3VirtualChannelBuilders);

                            calculateParametersCollections.SimpleVirtualParameters[channelID2] = new CalculateParameters();
                            continue;
                        }
                        else if (paramInterface.CalcultionBase == CalculationBase.HMI_Voltage)
                        {
                            ChannelSignalIdentifiear channelID2 = new ChannelSignalIdentifiear(new Tuple<uint, Guid>(channelID, localComp.CompGuid), false);
                            // HMI voltage needs the plain virtual signal plus a half-cycle builder
                            // fed by that same virtual builder.
                            var hmiChannel = GetOrBuildVirtualChannelSignalBuilder(channelID2, dataObject, builders.Stage2PhysicalBuilders, ref builders.Stage3VirtualChannelBuilders);
                            calculateParametersCollections.SimpleVirtualParameters[channelID2] = new CalculateParameters();


                            // The same channel with the flag set to true forms a separate key, so
                            // the half-cycle signal does not collide with the plain signal of the
                            // channel.
                            ChannelSignalIdentifiear channelID3 = new ChannelSignalIdentifiear(new Tuple<uint, Guid>(channelID, localComp.CompGuid), true);
                            HalfCycleSingleSignalBuilder halfBuilder = new HalfCycleSingleSignalBuilder(channelID3, hmiChannel,dataObject.IsForceHalfCycleWaveformCalculation, dataObject.IsTake2CycleForFrequencyToSync);
                            builders.Stage6HalfCycleBuilders[channelID3] = halfBuilder;

                            calculateParametersCollections.HalfCycleSingleParameters[channelID3] = new CalculateParameters();

                            continue;
                        }
                        else
                        {
                            // All remaining channel parameters get the plain signal, are added to
                            // the Class A set and collections, and set the Class A flag.
                            ChannelSignalIdentifiear channelID2 = new ChannelSignalIdentifiear(new Tuple<uint, Guid>(channelID, localComp.CompGuid), false);
                            GetOrBuildVirtualChannelSignalBuilder(channelID2, dataObject, builders.Stage2PhysicalBuilders, ref builders.Stage3VirtualChannelBuilders);

                         
                            calculateParametersCollections.SimpleVirtualParameters[channelID2] = new CalculateParameters();

                            virtualChannelSignalsClassAInner.Add(channelID2);

                            calculateParametersCollections.ClassAParametersPerSignal[channelID2] = new CalculateParameters();
                            isAnyParameterOfClassA = true;
                        }
                    }
                    else
                    {
                        // The frequency channel is keyed by freqCompID rather than the local
                        // component.
                        var chID = new ChannelSignalIdentifiear(new Tuple<uint, Guid>(channelID, freqCompID), false);
                        
                        // FreqParameters holds one pair, so each frequency-channel parameter
                        // reassigns it with a new CalculateParameters.
                        calculateParametersCollections.FreqParameters = new KeyValuePair<SignalIdentifier, CalculateParameters>(chID, new CalculateParameters());

                        // Only frequency parameters with a Time calculation base make the object
                        // count as having a Class A parameter.
                        if (channelParam.CalcultionBase == CalculationBase.Time)
                        {
                            isAnyParameterOfClassA = true;
                            calculateParametersCollections.ClassAParametersPerSignal[chID] = new CalculateParameters();
                        }
                    }

                }
                else
                {
                    NetworkFeederMeasurementParameter networkParam = paramInterface as NetworkFeederMeasurementParameter;

                    bool isAnyParameterOfClassANetFeed;
                    InitSignalsBuildersForNetFeedParam(networkParam, dataObject, localComp, freqCompID, ref virtualChannelSignalsClassAInner, ref netFeedBasedOnVirtualChannelsSignalsBuildersClassAInner,
                        ref netFeedInfo, ref feederIDToNetworkIDDictInner, ref builders, ref calculateParametersCollections,
                        out isAnyParameterOfClassANetFeed);

                    // The Class A flag accumulates: once any parameter sets it, it stays true.
                    isAnyParameterOfClassA = isAnyParameterOfClassA | isAnyParameterOfClassANetFeed;
                }
            }

            // The feeder-to-network map is written back because the net-feed helper receives it by
            // ref and may change it.
            dataObject.FeederToNetwork = feederIDToNetworkIDDictInner;
            dataObject.VirtualChannelSignalsClassA = virtualChannelSignalsClassAInner;
            dataObject.NetFeedBasedOnVirtualChannelsSignalsClassA = netFeedBasedOnVirtualChannelsSignalsBuildersClassAInner;
            dataObject.NetFeedSignalsInfoClassA = netFeedInfo;
            dataObject.Builders = builders;
            dataObject.CalculateParametersCollections = calculateParametersCollections;
            dataObject.IsExistsClassAParameter = isAnyParameterOfClassA;

            List<uint> currenttChannels = new List<uint>();
            // Collects the channel numbers configured as current channels. The component Guid is
            // dropped, so the same number from two components appears twice.
            foreach (var item in dataObject.ChannelsConfigurations)
            {
                if (item.Value.ChannelType == ChannelTypeEnum.CurrentChannel)
                {
                    currenttChannels.Add(item.Key.Item1);
                }
            }
            dataObject.CurrenttChannels = currenttChannels;
        }
    }
}
