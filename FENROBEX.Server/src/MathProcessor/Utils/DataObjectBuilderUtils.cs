/*
 * Turns requested measurement parameters into MathProcessorDataObject instances, either from
 * stored data over a time range or from one binary chunk. The range builder splits the request by
 * master-component spans, then by feeder-topology slices. For each slice it fetches channel data
 * and configurations and passes them to CreateDataObjectList. The chunk builder finds the channels
 * the parameters need and prunes parameters whose channels the chunk lacks. It then builds a
 * single object from the chunk. Helpers resolve parameters to channels, clip topology intervals to
 * a time window and pick the samples per cycle used for waveform calculation.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        #region members

        /// <summary>
        /// Samples per cycle given to a data object that needs no binary computed signal.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM = 1024;

        private const double MAX_SUPPORTED_FREQUENCY = 75;

        /// <summary>
        /// Floor for samples per cycle when a binary computed signal is needed; per-parameter
        /// requests can only raise it.
        /// </summary>
        private const int MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE = 64;
        private const int MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE = 1024;

        private const uint A_2_D_FACOR_DEFAULT = 24;

        private const int MANY_HARMONICS_THRESHOLD = 200;
        private const int MAX_NUMBER_FOR_CLASS_A_EDITION_3 = 50;
        #endregion members

        /// <summary>
        /// Builds data objects for [startTime, endTime] and returns them in span order, then slice
        /// order. Each master-component span is clipped to the request and resolved to a physical
        /// component. The parameters are split into time slices by topology. Each slice gets its
        /// own channel lookup, configuration fetch and CreateDataObjectList call. An exception in
        /// one slice discards only that slice, and the loop moves on.
        /// </summary>
        public static List<MathProcessorDataObject> BuildMathProcessorDataObjects(
            long startTime,
            long endTime,
            List<StandardMeasurementParameter> parametersList,
            FENROBEXLocalComponent localComp,
            int numOfPoints,
            bool calculateBinary,
            bool getIOChannels,
            bool isForceHalfCycleWaveformCalculations,
            Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters,
            bool allowExpandStartTime,
            bool allowExpandEndTime,
            bool allowTrim,
            bool buildCyclesOnly)
        {
            // A null component fails at once, before any lookup is done.
            if (localComp == null)
            {
                throw new Exception("Con't find the local component");
            }
            List<MathProcessorDataObject> dataObjectsList = new List<MathProcessorDataObject>();

            // This dictionary is replaced for every slice by the configuration fetch, so it holds
            // only the current slice's configurations.
            Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> configurations = new Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>>();

            HashSet<Tuple<uint, Guid>> virtualAndPhisicalChannelsList;
            long maxStartTimePhisicalChList;
            long minEndTimePhisicalChList;
            int powerByRangeDeviceType;
            uint a2DFactor;
            Guid deviceSerial;
            // Topologies are read once for the whole request and shared by every span and slice.
            var topologiesList = GetTopologiesList(parametersList, localComp, startTime, endTime);

            // Each entry holds a start tick, an end tick and the master component Guid for that
            // span.
            var masterCompAndTimes = GetMasterComponentByTime(localComp, startTime, endTime);
            for (int j = 0; j < masterCompAndTimes.Count; j++)
            {
                var masterCompAndTime = masterCompAndTimes[j];
                // The span is clipped to the request, e.g. span 10..50 with request 20..40 gives
                // 20..40.
                var compTranslatedStartTime = Math.Max(masterCompAndTime.Item1, startTime);
                var compTranslatedEndTime = Math.Min(masterCompAndTime.Item2, endTime);
                FENROBEXPhysicalComponent phCompToActWith;

                // A master other than the local component is fetched from the manager. Otherwise
                // the local component is used through an 'as' cast, which yields null when it is
                // not a FENROBEXPhysicalComponent.
                if (masterCompAndTime.Item3 != localComp.CompGuid)
                {
                    phCompToActWith = SolsaVelsManager.Instance.GetPhysicalComponent(masterCompAndTime.Item3);
                }
                else
                {
                    phCompToActWith = localComp as FENROBEXPhysicalComponent;
                }

                // Yields one entry per time interval with the parameters valid in it; the interval
                // bounds may differ from the span bounds.
                var parametersWithStartEndTimesList = GetParametersListAccordingToTopologies(compTranslatedStartTime, compTranslatedEndTime, parametersList, topologiesList);


                for (int i = 0; i < parametersWithStartEndTimesList.Count; i++)
                {
                    try
                    {
                        // Copies the slice's parameters into a new list for the channel lookup.
                        var currentParametersList = parametersWithStartEndTimesList[i].Parameters.ToList<StandardMeasurementParameter>();

                        var currentParamStartTime = parametersWithStartEndTimesList[i].StartTime;
                        var currentParamEndTime = parametersWithStartEndTimesList[i].EndTime;



                        // Besides its return value, this call fills the channel set, the channel
                        // time bounds, the value later passed as
                        // limitNoCalculateParamsIndexCunckData, the value passed as freqChannel,
                        // and the device serial.
                        var configurationsForDataObjectBuilderList = GetPhisycalChannelsDataFromDB(currentParamStartTime, currentParamEndTime, currentParametersList, getIOChannels,
                              localComp, phCompToActWith, topologiesList, allowExpandStartTime, allowExpandEndTime, posibleNotToCalculateParameters, out virtualAndPhisicalChannelsList, out maxStartTimePhisicalChList,
                              out minEndTimePhisicalChList, out powerByRangeDeviceType, out a2DFactor, out deviceSerial);

                        // A start bound of long.MaxValue means no channel time was found for this
                        // slice, so nothing is built for it.
                        if (maxStartTimePhisicalChList == long.MaxValue)
                        {
                            continue;
                        }

                        // The channel window is clamped to the slice, e.g. slice 100..200 with
                        // channel bounds 90..210 gives 100..200, while bounds 120..180 stay as
                        // they are.
                        var channelsStartTime = maxStartTimePhisicalChList;
                        var channelsEndTime = minEndTimePhisicalChList;

                        //fixx if the requested time is {5/5/2015 14:59:00 -> 5/5/2015 15:00:00} and the extracted channel's time
                        //is {14:59:00 -> 14:59:05}. then we need the channel's time: {14:59:00 -> 15:00:00}
                        if (maxStartTimePhisicalChList < currentParamStartTime)
                        {
                            channelsStartTime = currentParamStartTime;
                        }
                        if (minEndTimePhisicalChList > currentParamEndTime)
                        {
                            channelsEndTime = currentParamEndTime;
                        }

                        List<Tuple<uint, Guid>> channelsWhereChannelCalibrationIsNeeded;
                        // Configurations are fetched over the clamped channel window for every
                        // virtual and physical channel found above; the calibration list returned
                        // through out is not read here.
                        configurations = GetConfigurationsOfChannelsFromDB(channelsStartTime, channelsEndTime, localComp, virtualAndPhisicalChannelsList, out channelsWhereChannelCalibrationIsNeeded);

                        //NOTE: for trimming - athe start time and end time can exceed the end time.
                        var startTimeList = compTranslatedStartTime;
                        var endTimeList = compTranslatedEndTime;
                        // The build window is the overlap of span and slice, e.g. span 0..100 and
                        // slice 40..120 give 40..100.
                        if (compTranslatedStartTime < currentParamStartTime)
                        {
                            startTimeList = currentParamStartTime;
                        }
                        if (currentParamEndTime < compTranslatedEndTime)
                        {
                            endTimeList = currentParamEndTime;
                        }

                        // Named arguments decide which builder input each gathered value feeds;
                        // the same posibleNotToCalculateParameters dictionary goes to both the
                        // channel lookup and the builder.
                        var subDataObjectsList = CreateDataObjectList(startTimeList, endTimeList, localComp, deviceSerial, configurations,
                            configurationsForDataObjectBuilderList, topologiesList, limitNoCalculateParamsIndexCunckData: powerByRangeDeviceType, buildCyclesOnly: buildCyclesOnly,
                            posibleNotToCalculateParameters: posibleNotToCalculateParameters, calculateBinary: calculateBinary, numOfPoints: numOfPoints,
                            isForceHalfCycleWaveformCalculations: isForceHalfCycleWaveformCalculations, freqChannel: a2DFactor, allowTrimData: allowTrim);

                        // Objects from every slice of every span end up in one flat list.
                        dataObjectsList.AddRange(subDataObjectsList);
                    }
                    catch
                    {
                    }
                }
            }

            // The list is empty when every slice was skipped or threw.
            return dataObjectsList;
        }



        /// <summary>
        /// Builds one data object from a single ChunkData over the chunk's own time range. Channels
        /// found for the parameters are added to the caller's virtualAndPhisicalChannelsList, so
        /// that set grows as a side effect. Parameters whose channels are absent from the chunk,
        /// under both the full key and the Guid.Empty key, are dropped before building.
        /// </summary>
        public static MathProcessorDataObject BuildMathProcessorDataObjects(
            ChunkData chunckData,
            List<StandardMeasurementParameter> parametersList,
            HashSet<Tuple<uint, Guid>> virtualAndPhisicalChannelsList,
            FENROBEXPhysicalComponent localComp)
        {
            if (localComp == null)
            {
                throw new Exception("Con't find the local component");
            }
            List<MathProcessorDataObject> dataObjectsList = new List<MathProcessorDataObject>();

            Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> configurations = new Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>>();
            // Times come from the chunk's TicksTelroLor values, so topologies and channels match
            // the chunk's span.
            var topologiesList = GetTopologiesList(parametersList, localComp, chunckData.StartTime.TicksTelroLor, chunckData.EndTime.TicksTelroLor);

            List<ParametersWithStartEndTimes> allGroupedParameterBySimilarTimesWithTopology;

            HashSet<Tuple<uint, Guid>> topologiesToCalculateAllPhasesParameters;
            List<VirtualToPhysicalChannelsMappingWithStartEndTime> virtualToPhisicalMapping;
            uint powerByRangeDeviceType;
            Guid deviceSerial;
            List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType;
            // The local component is passed both as the local and as the acting physical
            // component, since a chunk has no master-component split.
            var channelsByTime = GetListOfNeededChannels(localComp, localComp, parametersList, chunckData.StartTime.TicksTelroLor, chunckData.EndTime.TicksTelroLor, topologiesList, out allGroupedParameterBySimilarTimesWithTopology, out topologiesToCalculateAllPhasesParameters, out virtualToPhisicalMapping, out powerByRangeDeviceType, out deviceSerial, out freqParametersOfNetFeedType);

            List<Tuple<uint, Guid>> phCompChannels = new List<Tuple<uint, Guid>>();

            HashSet<Tuple<uint, Guid>> currentParameterChannels = new HashSet<Tuple<uint, Guid>>();
            // Every needed channel goes into the caller's set for the configuration fetch and into
            // a local set used to check the channels against the chunk.
            foreach (var channelByTime in channelsByTime)
            {
                foreach (var channel in channelByTime.GetChannels())
                {
                    virtualAndPhisicalChannelsList.Add(channel);
                    currentParameterChannels.Add(channel);
                }

            }

            // Channels needed for all-phases topology parameters are added so their configurations
            // are fetched too.
            foreach (var channel in topologiesToCalculateAllPhasesParameters)
            {
                virtualAndPhisicalChannelsList.Add(channel);
            }
            // The list created for phCompChannels is replaced by the out value of this call.
            configurations = GetConfigurationsOfChannelsFromDB(chunckData.StartTime.TicksTelroLor, chunckData.EndTime.TicksTelroLor, localComp, virtualAndPhisicalChannelsList, out phCompChannels);
            // Only the first parameter group is used, so the code relies on at least one group
            // existing; the copy can be pruned without touching the group.
            List<StandardMeasurementParameter> standardParameterList = new List<StandardMeasurementParameter>(allGroupedParameterBySimilarTimesWithTopology[0].Parameters.ToList<StandardMeasurementParameter>());
            // Copied from the first channels-by-time entry only, in the same way as the parameter
            // list.
            var listOfVirtualChannelsFromC5Hashset = channelsByTime[0].ChannelsToParameters.Keys.ToList();

            //check if not all of the channels that are returned by vm for the wanterd virtual channel exist in the binary...
            if (chunckData.ChannelFormatedDataContainer.NumOfChannels != currentParameterChannels.Count)
            {
                // This runs only when the chunk's channel count differs from the needed count,
                // e.g. 6 needed but 5 stored. Matching counts skip the check entirely.
                foreach (var channel in currentParameterChannels)
                {
                    //iff the channel not exist in the binary
                    if (!chunckData.ChannelFormatedDataContainer.IsChannelExist(channel))
                    {
                        // A channel missing under its own component Guid is tried again under
                        // Guid.Empty; only when both keys are absent is anything pruned.
                        var channelWithEmptyGuid = new Tuple<uint, Guid>(channel.Item1, Guid.Empty);

                        //if the channel with the empty guid not exist in the binary
                        if (!chunckData.ChannelFormatedDataContainer.IsChannelExist(channelWithEmptyGuid))
                        {
                            // List.Remove drops the first matching occurrence of each parameter
                            // tied to the missing channel.
                            foreach (var param in channelsByTime[0].ChannelsToParameters[channel])
                            {
                                standardParameterList.Remove(param);
                            }
                            // Virtual mappings that use the missing physical channel are removed
                            // from the first mapping only. The virtual channels it returns are
                            // then taken out of the all-phases set.
                            var channelsToRemove = virtualToPhisicalMapping[0].RemoveAllVirtualChMappingThatContainsPhyCh(channel);
                            listOfVirtualChannelsFromC5Hashset.Remove(channel);

                            foreach (var channelToremove in channelsToRemove)
                            {
                                topologiesToCalculateAllPhasesParameters.Remove(channelToremove);
                            }
                            // When the missing channel's number equals powerByRangeDeviceType,
                            // which holds the frequency channel, the frequency parameters are
                            // cleared so none are computed.
                            if (channel.Item1 == powerByRangeDeviceType)
                            {
                                freqParametersOfNetFeedType.Clear();
                            }


                        }
                    }
                }

            }

            List<ConfigurationsForDataObjectBuilder> configurationsForDataObjectBuilderList = new List<ConfigurationsForDataObjectBuilder>();
            ConfigurationsForDataObjectBuilder configurationsForDataObjectBuilder = new ConfigurationsForDataObjectBuilder();

            // Channel component ids in the chunk are rewritten to the local component before its
            // base data container is emptied and the chunk is attached to the builder input.
            chunckData.UpdateCompIDInChannels(localComp.CompGuid);
            chunckData.ChannelBaseDataContainer.Clear();
            configurationsForDataObjectBuilder.ChunkData = chunckData;
            configurationsForDataObjectBuilder.finalValidParameters = standardParameterList;


            // With several mappings, the one with the most virtual channels wins, and on a tie the
            // earlier one stays because the test is strict. E.g. counts 2, 5, 5 pick index 1. If
            // every entry has zero virtual channels, the field keeps whatever the constructor set.
            if (virtualToPhisicalMapping.Count > 0)
            {
                if (virtualToPhisicalMapping.Count == 1 && virtualToPhisicalMapping[0].GetVirtualChannels().Count == 0)
                {
                    configurationsForDataObjectBuilder.virtualToPhisicalMapping = new VirtualToPhysicalChannelsMappingWithStartEndTime();
                }
                else
                {
                    int maxVirtualChannels = 0;
                    for (int i = 0; i < virtualToPhisicalMapping.Count; i++)
                    {
                        if (virtualToPhisicalMapping[i].GetVirtualChannels().Count > maxVirtualChannels)
                        {
                            configurationsForDataObjectBuilder.virtualToPhisicalMapping = virtualToPhisicalMapping[i];
                            maxVirtualChannels = virtualToPhisicalMapping[i].GetVirtualChannels().Count;
                        }
                    }
                }

            }
            else
            {
                // No mapping at all gets an empty mapping object rather than null.
                configurationsForDataObjectBuilder.virtualToPhisicalMapping = new VirtualToPhysicalChannelsMappingWithStartEndTime();
            }



            // This may be the list cleared above when the frequency channel was missing.
            configurationsForDataObjectBuilder.freqParametersOfNetFeedType = freqParametersOfNetFeedType;
            // The single builder input is passed with numOfPoints -1, no binary calculation and no
            // trimming. The first resulting object is returned, and First throws when the builder
            // returns none.
            configurationsForDataObjectBuilderList.Add(configurationsForDataObjectBuilder);

            // powerByRangeDeviceType holds the frequency channel, and only the first data object
            // that is built is returned.
            return CreateDataObjectList(chunckData.StartTime.TicksTelroLor, chunckData.EndTime.TicksTelroLor, localComp, deviceSerial, configurations, configurationsForDataObjectBuilderList, topologiesList, limitNoCalculateParamsIndexCunckData: 0, buildCyclesOnly: false,
                posibleNotToCalculateParameters: null, calculateBinary: false, numOfPoints: -1, isForceHalfCycleWaveformCalculations: false,
                freqChannel: powerByRangeDeviceType, allowTrimData: false).First();


        }





        /// <summary>
        /// Resolves one parameter to physical channels by time in two steps: first virtual
        /// channels, then their physical channels. A parameter that is not a
        /// StandardMeasurementParameter becomes a null entry through the 'as' cast.
        /// </summary>
        public static List<ChannelsWithStartEndTime> GetListOfPhysicalChannelsFromParameter(FENROBEXPhysicalComponent localComp, MeasurementParameterBase parameter, long startTime, long endTime)
        {
            List<StandardMeasurementParameter> parametersList = new List<StandardMeasurementParameter>() { parameter as StandardMeasurementParameter };

            // Topologies are read for the same window so feeder parameters resolve to the channels
            // their topology uses.
            var topologiesList = GetTopologiesList(parametersList, localComp, startTime, endTime);
            bool showHeavyRegeDataInSync;
            HashSet<StandardMeasurementParameter> topologiesToCalculateAllPhasesParameters;
            List<StandardMeasurementParameter> virtualChannelsInfo;

            uint powerByRangeDeviceType;
            List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType;

            // Besides the virtual channels, this fills the outputs that the physical lookup below
            // needs, notably powerByRangeDeviceType and virtualChannelsInfo; the rest are not used
            // further.
            List<ChannelsWithStartEndTime> virtualChannels = GetVirtualChannels(localComp, localComp, parametersList, startTime, endTime, topologiesList, out virtualChannelsInfo, out powerByRangeDeviceType, out showHeavyRegeDataInSync, out freqParametersOfNetFeedType, out topologiesToCalculateAllPhasesParameters);

            Guid shortPhaseChannelDeviceSerial;
            uint a2DFactor;
            List<ParametersWithStartEndTimes> virtualParametersInfo;
            List<VirtualToPhysicalChannelsMappingWithStartEndTime> virtualToPhysicalMapping;
            // Only the channels by time are returned; the mapping, parameter info, device serial
            // and factor go out through out parameters and are discarded.
            return GetPhysicalChannels(startTime, endTime, virtualChannels, localComp, localComp.CompGuid, powerByRangeDeviceType, virtualChannelsInfo, out virtualToPhysicalMapping, out virtualParametersInfo, out shortPhaseChannelDeviceSerial, out a2DFactor);
        }

        /// <summary>
        /// Maps a parameter to channel numbers with time bounds. A channel parameter yields its own
        /// number over the whole window. A network/feeder parameter yields one entry per channel
        /// per time interval. Any other parameter type yields an empty list.
        /// </summary>
        public static List<IDAndStartEndTimes> GetListOfChannelsFromParameter(FENROBEXLocalComponent localComp, MeasurementParameterBase parameter, long startTime, long endTime)
        {
            List<IDAndStartEndTimes> channelsList = new List<IDAndStartEndTimes>();

            if (parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter p = (parameter as ChannelMeasurementParameter);
                channelsList.Add(new IDAndStartEndTimes(p.ChannelNumber, startTime, endTime));
            }

            else if (parameter is NetworkFeederMeasurementParameter)
            {
                // The lookups below work on a clone of the parameter, not on the argument.
                NetworkFeederMeasurementParameter p = parameter.Clone() as NetworkFeederMeasurementParameter;
                Dictionary<uint, List<TopologyAndStartEndTime>> topologiesList = null;
                // Feeder number 0 leaves topologiesList null, so the channel lookup gets no
                // topology data.
                if (p.FeederNumber != 0)
                {
                    List<TopologyAndStartEndTime> feederToplotogies = localComp.GetTopologiesListAcoordingToFeederID(p.FeederNumber, startTime, endTime);
                    topologiesList = new Dictionary<uint, List<TopologyAndStartEndTime>>();
                    topologiesList.Add(p.FeederNumber, feederToplotogies);
                }

                List<ChannelsWithStartEndTime> channelsByTime;
                // Frequency-phase parameters use the component's frequency channels instead of the
                // per-parameter channel lookup.
                if (p.Phase == PhaseMeasurementEnum.FREQ)
                {
                    channelsByTime = GetFrequencyChannels(localComp, startTime, endTime);
                }
                else
                {
                    channelsByTime = GetChannelsForOneParameter(localComp.DAL, localComp.CompGuid, p, startTime, endTime, topologiesList);
                }

                var uniqChannelsByTime = channelsByTime.Cast<ElementWithStartEndTime>().ToList();

                if (uniqChannelsByTime.Count > 0)
                {
                    foreach (ChannelsWithStartEndTime channelWithTime in uniqChannelsByTime)
                    {
                        // Only the channel number (Item1) is kept and the Guid is dropped, so the
                        // same number reached through different keys or intervals yields separate
                        // entries.
                        foreach (uint channel in channelWithTime.ChannelsToParameters.Keys.Select(i => i.Item1))
                        {
                            channelsList.Add(new IDAndStartEndTimes(channel, channelWithTime.StartTime, channelWithTime.EndTime));
                        }
                    }
                }

            }

            return channelsList;
        }

        /// <summary>
        /// Reads the master component for each time span of the window. Each stored value is a
        /// string parsed as a Guid.
        /// </summary>
        private static List<Tuple<long, long, Guid>> GetMasterComponentByTime(FENROBEXLocalComponent comp, long startTime, long endTime)
        {
            var masterCompByTime = new List<Tuple<long, long, Guid>>();
            List<ConfigurationValueAndTimes<BaseValue>> baseValueListByTime = comp.GetMasterComponentsByTime(startTime, endTime);
            foreach (var baseValueByTime in baseValueListByTime)
            {
                Guid compGuid;
                // An unparsable string leaves Guid.Empty, which differs from a real local Guid and
                // so is looked up through the manager by the caller.
                Guid.TryParse((baseValueByTime.Value as FENROBEXValue<string>).Value, out compGuid);
                masterCompByTime.Add(new Tuple<long, long, Guid>(baseValueByTime.StartTime, baseValueByTime.EndTime, compGuid));
            }
            return masterCompByTime;
        }

        /// <summary>
        /// Splits parameters into time slices. Feeder parameters are cut by the intervals where
        /// their feeder topology supports their phase. Bus, network and non-electrical parameters
        /// are added to every slice. An electrical parameter that is not a bus parameter and has
        /// feeder and network numbers both 0 lands in neither list and so appears in no slice.
        /// </summary>
        private static List<ParametersWithStartEndTimes> GetParametersListAccordingToTopologies(long requestStartTime, long requestEndTime, List<StandardMeasurementParameter> parametersList,
            Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection)
        {
            List<ElementWithStartEndTime> finalList = new List<ElementWithStartEndTime>();

            List<StandardMeasurementParameter> feederOrBusParameters = new List<StandardMeasurementParameter>();
            List<StandardMeasurementParameter> electricalParameters = new List<StandardMeasurementParameter>();

            // Bus group is tested first, so a bus parameter with a feeder number still counts as
            // bus.
            foreach (var parameter in parametersList)
            {
                NetworkFeederMeasurementParameter electricalParam = parameter as NetworkFeederMeasurementParameter;
                if (electricalParam != null)
                {
                    //Bus
                    if (electricalParam.Group == Group.FEEDER_BUS)
                    {
                        feederOrBusParameters.Add(electricalParam);
                    }
                    //Feeder
                    else if (electricalParam.FeederNumber != 0)
                    {
                        electricalParameters.Add(electricalParam);
                    }
                    //MVTransNetVoltage or MVTransNetCurrent
                    else if (electricalParam.NetworkNumber != 0)
                    {
                        feederOrBusParameters.Add(electricalParam);
                    }

                }
                else
                {
                    // Non-network/feeder parameters have no topology limits and apply over the
                    // whole window.
                    feederOrBusParameters.Add(parameter);
                }
            }


            // Each feeder parameter's valid intervals are merged into finalList, which is shared
            // across all feeder parameters.
            foreach (NetworkFeederMeasurementParameter electricalParameter in electricalParameters)
            {
                UpdateParametersAccordingToTime(electricalParameter, electricalParameter.FeederNumber, requestStartTime, requestEndTime,
                    topologiesCollection, ref finalList);
            }

            // With no feeder intervals, whether there were no feeder parameters or none matched a
            // topology, one slice covers the whole request with the remaining parameters.
            if (finalList.Count == 0)
            {
                ParametersWithStartEndTimes currentParamTimes = new ParametersWithStartEndTimes(requestStartTime,
                                                               requestEndTime);
                currentParamTimes.AddParameters(feederOrBusParameters);
                finalList.Add(currentParamTimes);
            }
            else
            {
                // Otherwise every feeder-derived slice also gets all bus, network and other
                // parameters.
                foreach (ElementWithStartEndTime currentParamInterval in finalList)
                {
                    (currentParamInterval as ParametersWithStartEndTimes).AddParameters(feederOrBusParameters);
                }
            }

            return finalList.Cast<ParametersWithStartEndTimes>().ToList<ParametersWithStartEndTimes>();


        }

        private static void UpdateParametersAccordingToTime(NetworkFeederMeasurementParameter electricalParam, uint feederID, long startTime, long endTime,
            Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, ref List<ElementWithStartEndTime> parametersAccordingToTime)
        {
            // The dictionary indexer throws when the feeder has no topology entry. The caller
            // catches this per slice in the range builder.
            var availableTopologies = GetRelevantTopologiesByTime(startTime, endTime, topologiesCollection[feederID]);
            List<ParametersWithStartEndTimes> validTimeIntervals = new List<ParametersWithStartEndTimes>();
            for (int i = 0; i < availableTopologies.Count; i++)
            {
                TopologyAndStartEndTime current = availableTopologies[i];

                // An interval is kept only if the topology supports the parameter's phase, so gaps
                // appear where it does not.
                if (IsTopologySupportPhaseOrTag.CheckPhaseWithTopology(electricalParam.Phase, current.Topology))
                {
                    ParametersWithStartEndTimes currentParamTimes = new ParametersWithStartEndTimes(electricalParam, current.StartTime,
                                                                    current.EndTime);
                    validTimeIntervals.Add(currentParamTimes);
                }

            }
            // The union util merges the new intervals with the existing ones by time.
            UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref parametersAccordingToTime, validTimeIntervals.Cast<ElementWithStartEndTime>().ToList<ElementWithStartEndTime>());
        }


        /// <summary>
        ///  Get the relevant topologies in the requested time.The inserted topologies must be ordered by time.
        ///  
        ///  For example:
        ///       requested time :    |______________|
        ///       
        ///       if the insrted topologies :   --->  |______________|
        ///                                then the result will be the same.
        ///       
        ///       
        ///       
        ///       if the insrted topologies :   --->  |______________|
        ///                                then the result will be the same.
        ///        
        ///        
        ///        if the insrted topologies :  --->   |______| |______|
        ///                                then the result will be [--->  |______| and |______|>]
        ///                                
        ///                                
        ///                                
        ///        if the insrted topologies :  --->   |______|_______| |______|
        ///                                then the result will be [--->  |______|_______|  and   |______|]          
        /// </summary>
        private static List<TopologyAndStartEndTime> GetRelevantTopologiesByTime(long startTime, long endTime, List<TopologyAndStartEndTime> topologiesByTime)
        {
            // Example: request 10..30 with topologies [0,15), [15,25), [25,40) gives [10,15],
            // [15,25] and [25,30]. Gaps between topologies are not filled.
            List<TopologyAndStartEndTime> availableTopologies = new List<TopologyAndStartEndTime>();
            if (topologiesByTime.Count == 0)
            {
                return availableTopologies;
            }
            int startIndex = 0;
            // Only index 0 is tested here, and it returns at once, so a list whose first topology
            // starts at or after the end yields nothing.
            while (startIndex < topologiesByTime.Count && topologiesByTime[startIndex].StartTime >= endTime)
            {
                return availableTopologies;
            }

            // Topologies that end at or before the requested start are skipped.
            while (startIndex < topologiesByTime.Count && topologiesByTime[startIndex].EndTime <= startTime)
            {
                ++startIndex;
            }
            // Either all topologies ended before the start or the first candidate begins after the
            // end, so nothing overlaps.
            if (startIndex == topologiesByTime.Count || topologiesByTime[startIndex].StartTime >= endTime)
            {
                return availableTopologies;
            }
            else
            {
                long currentStartTime = long.MinValue;
                // long.MinValue marks "use the topology's own start"; only the first overlapping
                // topology can have its start clipped to startTime.
                if (topologiesByTime[startIndex].StartTime < startTime)
                {
                    currentStartTime = startTime;
                }
                // Topologies ending at or before endTime are copied whole, apart from a clipped
                // first start.
                while (startIndex < topologiesByTime.Count && topologiesByTime[startIndex].EndTime <= endTime)
                {
                    if (currentStartTime == long.MinValue)
                    {
                        currentStartTime = topologiesByTime[startIndex].StartTime;
                    }


                    TopologyAndStartEndTime currentValidIndex = new TopologyAndStartEndTime(topologiesByTime[startIndex].Topology, currentStartTime, (topologiesByTime[startIndex]).EndTime);
                    availableTopologies.Add(currentValidIndex);
                    currentStartTime = long.MinValue;
                    ++startIndex;
                }



                // One topology that straddles endTime is added, cut off at endTime.
                if (startIndex != topologiesByTime.Count && (topologiesByTime[startIndex]).EndTime >= endTime && (topologiesByTime[startIndex]).StartTime < endTime)
                {
                    if (currentStartTime == long.MinValue)
                    {
                        currentStartTime = topologiesByTime[startIndex].StartTime;
                    }
                    availableTopologies.Add(new TopologyAndStartEndTime(topologiesByTime[startIndex].Topology, currentStartTime, endTime));
                }
                return availableTopologies;
            }
        }


        /// <summary>
        /// Sets NumberOfSamplesForWavePerCycle on the data object from its flags and requested
        /// calculations.
        /// </summary>
        private static void  InitNumOFSamplesForWaveformCalc(ref MathProcessorDataObject dataObject, Guid localCompGuid)
        {
            // Objects that need no binary computed signal get the default of 1024.
            if (!dataObject.IsBinaryComputedSignalNeeded)
            {
                dataObject.NumberOfSamplesForWavePerCycle = DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM;
                return;
            }
            // NumberOfPoints of -1, as passed by the chunk builder, carries through as -1 samples
            // per cycle.
            if (dataObject.NumberOfPoints == -1)
            {
                dataObject.NumberOfSamplesForWavePerCycle = -1;
                return;
            }

            // The result is the maximum of the floor and every waveform-related request, e.g. a
            // waveform asking for 256 plus a harmonic-analyzer parameter gives 512.
            int numSamplesForWaveForm = MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
            foreach (var currentParameter in dataObject.RequestedCalculations)
            {
                if (currentParameter.Group == Group.WAVEFORMS
                    || currentParameter.Group == Group.DIGITAL
                    || currentParameter.Group == Group.TRANSIENTS)
                {
                    int requestedParameterNumSamplesPerCycle = GetSamplesPerCycleForWaveformParameter(currentParameter, localCompGuid,dataObject);
                    if (requestedParameterNumSamplesPerCycle > numSamplesForWaveForm)
                    {
                        numSamplesForWaveForm = requestedParameterNumSamplesPerCycle;
                    }
                }
                else if (currentParameter.Group == Group.HARMONIC_ANALYZER)
                {
                    // Harmonic-analyzer parameters always ask for 512 samples per cycle.
                    int requestedParameterNumSamplesPerCycle = 512;
                    if (requestedParameterNumSamplesPerCycle > numSamplesForWaveForm)
                    {
                        numSamplesForWaveForm = requestedParameterNumSamplesPerCycle;
                    }
                }
            }
            dataObject.NumberOfSamplesForWavePerCycle = numSamplesForWaveForm;
        }
    }
}
