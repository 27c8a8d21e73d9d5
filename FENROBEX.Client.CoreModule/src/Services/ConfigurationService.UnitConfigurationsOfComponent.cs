/*
 * Gathers the configuration of one component from a server into a single
 * ConfigurationParameterAndValueContainer, using up to four requests that run one after another on
 * the server's root session. The first request asks for unit-level parameters. Its answer supplies
 * the channel ID lists that drive a second request for the alarm mask and per-channel settings. It
 * also supplies the electrical map string, which is parsed to add network and feeder names, to
 * request feeder types, and to request detailed data for electric, temperature, vibration and
 * optical power channels. An error status comes back only when the server is missing or
 * disconnected, the first request fails or answers empty, or no channel record was queued; later
 * stages add what they receive and otherwise leave the container unchanged.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Returns the merged unit, channel, network, feeder and analog-channel configuration of
        /// componentID. On success the status is OK even when the channel, map or analog stages
        /// added nothing.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetUnitConfigurationsOfComponent(ServerCompositeKey serverKey, Guid componentID)
        {
            // The server supplies both the session ID and the URL used by every request below.
            Server server = _dataService.GetServer(serverKey);

            // With no server or no connection, nothing is sent and the caller gets
            // FailedAPIOperation without a container.
            if (server == null || server.ConnectionState == ConnectionState.NoConnection)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.FailedAPIOperation);
            }

            // Accumulates every configuration gathered by the stages below and is returned at the
            // end.
            ConfigurationParameterAndValueContainer unitConfigContainer = new ConfigurationParameterAndValueContainer();

            // A fresh request GUID per request, while all requests share the root server's session
            // ID.
            FENROBEXRequest unitRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            GetInstantConfigurationRecord unitInfoRequestRec = CreateUnitConfigurationRequest(componentID);
            unitRequest.AddRecord(unitInfoRequestRec);

            // First stage: the unit-level parameters, including the channel lists and the
            // electrical map that drive every later stage.
            var resp = await _communicationService.RequestAsync(unitRequest, server.RootServer.URL, null, null, true, "Get Unit  channels");

            // The server's own status is passed through unchanged, so the caller can tell a
            // communication error apart from an empty answer.
            if (resp.ResponseStatus != PQZStatus.OK)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(resp.ResponseStatus);
            }

            FENROBEXRequest channelReq = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            // Only the first record of the answer is treated as the unit configuration; its object
            // ID is reused later as the target of the analog-channel request.
            var bRecord = resp.Response.GetRecord(0);

            var iRec = bRecord as InstantConfigurationRecord;

            // A missing or empty unit configuration ends the call, because every later request
            // depends on values read from it.
            if (iRec == null || iRec.Configuration == null || iRec.Configuration.Count == 0)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.FailedAPIOperation);
            }

            unitConfigContainer.AddRange(iRec.Configuration);

            FENROBEXRequest errorTypeReq = new FENROBEXRequest();
            errorTypeReq.SessionID = server.RootServer.SessionID;
            // The channel record is built from the unit answer: the alarm mask, physical channels
            // from both switch lists, and virtual channels from the analog IDs.
            GetInstantConfigurationRecord channelRec = CreateChannelConfigurationRequest(iRec);
            channelReq.AddRecord(channelRec);


            // If no record ended up in the request, the unit configuration gathered so far is
            // still returned, paired with FailedAPIOperation.
            if (channelReq.RecordsCount == 0)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(unitConfigContainer, PQZStatus.FailedAPIOperation);
            }


            // Second stage: per-channel settings.
            var errRes = await _communicationService.RequestAsync(channelReq, server.RootServer.URL, null, null, true, "Get Unit  channels configuration");
            // A failed or unexpected answer here is not reported; the container keeps only the
            // unit-level values.
            if (errRes.ResponseStatus == PQZStatus.OK && errRes.Response.GetRecord(0) is InstantConfigurationRecord)
            {
                var eRec = errRes.Response.GetRecord(0) as InstantConfigurationRecord;
                unitConfigContainer.AddRange(eRec.Configuration);
            }

            // Stays null unless the map string parses, which is what turns on the analog-channel
            // stage below.
            SystemElectricalMap networksFeedersAndChannelsMap = null;

            string electricalMapString;
            // The electrical map is read from the unit answer, not from the merged container.
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ElectricalMap, out electricalMapString))
            {
                try
                {
                    // Parsing or any later step in this block may throw; the catch below logs it
                    // and the method goes on, so a map built before the failure still enables the
                    // analog stage.
                    networksFeedersAndChannelsMap = new SystemElectricalMap(electricalMapString);

                    // Network names come from the parsed map itself, with no request; the last
                    // argument true marks the key as a network rather than a feeder.
                    foreach (uint networkID in networksFeedersAndChannelsMap.GetAvailableNetworks())
                    {
                        NetworkFeederConfiguration networkConfigKey = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, networkID, true);
                        unitConfigContainer.Add(networkConfigKey, new FENROBEXValue<string>(networksFeedersAndChannelsMap.GetNetworkName(networkID), FENROBEXType.STRING));
                    }
                    // Feeder names use the same parameter, with false to mark a feeder, so a
                    // network and a feeder with the same numeric ID get separate keys.
                    foreach (uint feederID in networksFeedersAndChannelsMap.GetAvailableFeeders())
                    {
                        NetworkFeederConfiguration feederConfigKey = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, feederID, false);
                        unitConfigContainer.Add(feederConfigKey, new FENROBEXValue<string>(networksFeedersAndChannelsMap.GetFeederName(feederID), FENROBEXType.STRING));
                    }

                    FENROBEXRequest networkFeederNameRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>();
                    // Third stage: one FeederType query (UINT1) per feeder listed in the map, all
                    // in one record for the component.
                    foreach (uint feederID in networksFeedersAndChannelsMap.GetAvailableFeeders())
                    {
                        NetworkFeederConfiguration feederConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.FeederType, FENROBEXType.UINT1, feederID, false);
                        parametersToAsk.Add(feederConfig);
                    }
                    GetInstantConfigurationRecord infoRequestRec = new GetInstantConfigurationRecord(componentID, parametersToAsk);
                    networkFeederNameRequest.AddRecord(infoRequestRec);

                    var networkFeederNameResp = await _communicationService.RequestAsync(networkFeederNameRequest, server.RootServer.URL, null, null, true, "Get Unit  channels");

                    // The first record of the answer is parsed by the shared helper; its values
                    // are added only when the parse reports OK.
                    var currentNetworkFeederParameteVAnd = IfrastructuresUtils.ParseInstantConfigurationResponseRecord(networkFeederNameResp.Response.GetRecord(0));
                    if (currentNetworkFeederParameteVAnd.ResponseStatus == PQZStatus.OK)
                    {
                        unitConfigContainer.AddRange(currentNetworkFeederParameteVAnd.Response);
                    }

                }
                catch (Exception ex)
                {
                    // Logged and swallowed so that a bad map or a failed feeder query still leaves
                    // the unit and channel data to be returned.
                    CommonUI.Utils.UILoggerUtils.LogException(ex, false);

                }
            }


            // Fourth stage: full data for analog channels, built only when the electrical map was
            // parsed.
            FENROBEXRequest analogRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            foreach (FENROBEXRecordBase rec in resp.Response.GetRecords())
            {
                // electricalMapString is always assigned by the TryGet above, so this test depends
                // only on what the map stage produced.
                if (networksFeedersAndChannelsMap != null && !String.IsNullOrEmpty(electricalMapString))
                {
                    try
                    {
                        List<uint> analogChannels;
                        // Collects IDs of the electric, temperature, vibration and optical power
                        // channels from the map.
                        GetAnalogChannelsFromElectricalMap(networksFeedersAndChannelsMap, out analogChannels);

                        // A map with no such channels adds nothing for this record.
                        if (analogChannels.Count == 0)
                        {
                            continue;
                        }
                        List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>();
                        foreach (uint currentAnalogChannelID in analogChannels)
                        {
                            // Nine parameters per channel; for example, three analog channels give
                            // 27 parameters in one record.
                            CreateAnalogchannelFullDataReques(currentAnalogChannelID, ref parametersToAsk);
                        }

                        if (parametersToAsk.Count > 0)
                        {
                            // The record targets the object ID of the first unit answer record.
                            GetInstantConfigurationRecord analogChannelInfoRequestRec = new GetInstantConfigurationRecord(bRecord.ObjectID.Value, parametersToAsk);
                            analogRequest.AddRecord(analogChannelInfoRequestRec);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed like the map stage, so analog-channel failures
                        // never fail the whole call.
                        CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                    }

                }
            }

            // The request is sent only if at least one record was queued; a map without analog
            // channels skips this round trip.
            if (analogRequest.RecordsCount > 0)
            {
                var analogResp = await _communicationService.RequestAsync(analogRequest, server.RootServer.URL, null, null, true, "Get Unit  analog channels");
                if (analogResp.ResponseStatus == PQZStatus.OK)
                {
                    foreach (FENROBEXRecordBase rec in analogResp.Response.GetRecords())
                    {
                        var aRec = rec as InstantConfigurationRecord;
                        // Records that are not configuration records, or that have no
                        // configuration, are skipped one by one instead of ending the loop.
                        if (aRec != null && aRec.Configuration != null)
                        {
                            unitConfigContainer.AddRange(aRec.Configuration);
                        }

                    }
                }
            }
            // OK here means only that the unit stage succeeded; each later stage may have added
            // nothing.
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(unitConfigContainer, PQZStatus.OK);
        }
        /// <summary>
        /// Concatenates the channel IDs of four channel types into a new list, in the order
        /// electric, temperature, vibration, optical power. Types the map lacks add nothing, and
        /// the list is empty rather than null when none match.
        /// </summary>
        private static void GetAnalogChannelsFromElectricalMap(SystemElectricalMap networksFeedersAndChannelsMap, out List<uint> analogChannels)
        {
            analogChannels = new List<uint>();
            List<uint> electricIDs;
            if (networksFeedersAndChannelsMap.TryGetChannelsByType(ChannelTypeEnum.Electric, out electricIDs))
            {
                // AddRange keeps duplicates, so an ID listed under two types appears twice and is
                // requested twice.
                analogChannels.AddRange(electricIDs);
            }
            List<uint> thermoIDs;
            if (networksFeedersAndChannelsMap.TryGetChannelsByType(ChannelTypeEnum.Temperatur, out thermoIDs))
            {
                analogChannels.AddRange(thermoIDs);
            }
            List<uint> vibraIDs;
            if (networksFeedersAndChannelsMap.TryGetChannelsByType(ChannelTypeEnum.Vibration, out vibraIDs))
            {
                analogChannels.AddRange(vibraIDs);
            }

            List<uint> optic;
            if (networksFeedersAndChannelsMap.TryGetChannelsByType(ChannelTypeEnum.OpticalPower, out optic))
            {
                analogChannels.AddRange(optic);
            }
        }
        /// <summary>
        /// Appends the nine per-channel parameters asked for each analog channel: the AE and FE
        /// names and types, the AE bottom value, the physical ID, the name, and the nominal voltage
        /// and frequency. Each one takes its definition from the standard mapping and binds it to
        /// channel id. The list is only appended to, never replaced.
        /// </summary>
        private static void CreateAnalogchannelFullDataReques(uint id, ref List<ConfigurationParameterBase> parametersToAsk)
        {
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelAEName) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelFEName) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelAEType) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelFEType) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelAEBotemValue) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelPhysicalID) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NetworkFeederName) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelNominalVoltage) as StandardConfiguration, id));
            parametersToAsk.Add(new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelNominalFrequency) as StandardConfiguration, id));
        }

        /// <summary>
        /// Builds a request for the AnalogChannelPhysicalID (UINT4) of each ID found in the unit
        /// record's ElectricalMap value when that value reads as a uint list; returns null when no
        /// ID was found, so callers must check before adding the record.
        /// </summary>
        private GetInstantConfigurationRecord CreateAnalogChannelConfigurationRequest(InstantConfigurationRecord iRec)
        {
            List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>();
            ListValuesContainer<uint> analogChannelsIDs;
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ElectricalMap, out analogChannelsIDs))
            {
                foreach (uint analogChannelID in analogChannelsIDs)
                {
                    ChannelConfiguration channelRemoteIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelPhysicalID, FENROBEXType.UINT4, analogChannelID);
                    parametersToAsk.Add(channelRemoteIDKey);
                }
            }

            if (parametersToAsk.Count == 0)
            {
                return null;
            }

            GetInstantConfigurationRecord r = new GetInstantConfigurationRecord(iRec.ObjectID, parametersToAsk);

            return r;
        }

        /// <summary>
        /// Copies all of iRec's configuration into unitConfigContainer, then queues one name
        /// request for the networks and feeders that the analog channels refer to. The request
        /// reads those channel links from values already in the container.
        /// </summary>
        private static void CreateNetworkFeederNameRequest(FENROBEXRequest networkFeederNameRequest, InstantConfigurationRecord iRec, ConfigurationParameterAndValueContainer unitConfigContainer)
        {
            foreach (var parameterAndValue in iRec.Configuration.GetAllConfigurationsParameterAndValues())
            {
                unitConfigContainer.Add(parameterAndValue);
            }

            ListValuesContainer<uint> analogChannelsIDs;
            // Without the AnalogChannelsIDs list, no record is added and the request stays as it
            // was.
            if (unitConfigContainer.TryGetConfigurationValue(StandardConfigurationEnum.AnalogChannelsIDs, out analogChannelsIDs))
            {
                // HashSets remove duplicates: for example, channels 1 and 2 both on network 5 with
                // feeders 3 and 0 give networks {5} and feeders {3, 0}.
                HashSet<uint> armChanIDs = new HashSet<uint>();
                HashSet<uint> netChanIDs = new HashSet<uint>();
                List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>();
                foreach (uint analogChannelID in analogChannelsIDs)
                {
                    ChannelConfiguration channelRemoteIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelNetWorkID, FENROBEXType.UINT2, analogChannelID);
                    ChannelConfiguration channelRemoteIDKey2 = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFeederID, FENROBEXType.UINT2, analogChannelID);
                    uint val;

                    // Looks up the network and feeder IDs already stored for each channel;
                    // channels with no stored value are skipped.
                    if (unitConfigContainer.TryGetConfigurationValue(channelRemoteIDKey, out val))
                    {
                        netChanIDs.Add(val);
                    }
                    if (unitConfigContainer.TryGetConfigurationValue(channelRemoteIDKey2, out val))
                    {
                        armChanIDs.Add(val);
                    }
                }
                foreach (uint remoteid in netChanIDs)
                {
                    // Zero is skipped, so in the example above names are requested for network 5
                    // and feeder 3 only.
                    if (remoteid != 0)
                    {
                        NetworkFeederConfiguration removeRemoteIDKey = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, remoteid, true);
                        parametersToAsk.Add(removeRemoteIDKey);
                    }
                }

                foreach (uint remoteid in armChanIDs)
                {
                    if (remoteid != 0)
                    {
                        NetworkFeederConfiguration removeRemoteIDKey = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, remoteid, false);
                        parametersToAsk.Add(removeRemoteIDKey);
                    }
                }
                // The record is added even when every ID was zero, in which case it carries an
                // empty parameter list.
                GetInstantConfigurationRecord netFeedName = new GetInstantConfigurationRecord(iRec.ObjectID, parametersToAsk);
                networkFeederNameRequest.AddRecord(netFeedName);
            }


        }
        /// <summary>
        /// Builds the second-stage record for the unit's object. It always asks for
        /// SystemAlarmMask, so it never returns null and never has an empty parameter list.
        /// </summary>
        private GetInstantConfigurationRecord CreateChannelConfigurationRequest(InstantConfigurationRecord iRec)
        {
            List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>();

            parametersToAsk.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemAlarmMask));

            ListValuesContainer<uint> physicalChannels;
            // Both switch lists go through the same physical-channel helper; an ID present in both
            // lists is requested twice.
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ChannelSwitch1RemoteNumber, out physicalChannels))
            {
                foreach (uint phyID in physicalChannels)
                {
                    CreatePhysicalChannelConfiguration(parametersToAsk, phyID);
                }
            }

            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ChannelSwitch2RemoteNumber, out physicalChannels))
            {
                foreach (uint phyID in physicalChannels)
                {
                    CreatePhysicalChannelConfiguration(parametersToAsk, phyID);
                }
            }
            // Analog channel IDs get the virtual-channel parameter set instead of the physical
            // one.
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.AnalogChannelsIDs, out physicalChannels))
            {
                foreach (uint analogChannelID in physicalChannels)
                {
                    CreateVirtualChannelConfiguration(parametersToAsk, analogChannelID);
                }
            }

            GetInstantConfigurationRecord infoRequestRec = new GetInstantConfigurationRecord(iRec.ObjectID, parametersToAsk);
            return infoRequestRec;
        }

        /// <summary>
        /// Builds the first-stage record of nine unit-level parameters for componentID. The switch
        /// lists and AnalogChannelsIDs feed CreateChannelConfigurationRequest, and ElectricalMap
        /// feeds the map stage.
        /// </summary>
        private static GetInstantConfigurationRecord CreateUnitConfigurationRequest(Guid componentID)
        {
            List<ConfigurationParameterBase> parametersToAsk = new List<ConfigurationParameterBase>()
            {
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelSwitch2RemoteNumber),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelSwitch1RemoteNumber),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelSwitch2Response),
                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AnalogChannelsIDs),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentTimeFormat),
                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricalMapType),
                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricalMap),
                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemAlarmMask),
                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelSwitch1Response)

            };
            GetInstantConfigurationRecord infoRequestRec = new GetInstantConfigurationRecord(componentID, parametersToAsk);
            return infoRequestRec;
        }

        /// <summary>
        /// Appends fifteen typed parameters for one analog channel: IDs and remote number as INT4;
        /// nominal and not-active values for AE and FE as REAL4; min/max alarm values, network,
        /// feeder and module IDs as UINT2; the type as REAL4; and the name as STRING. For example,
        /// two analog IDs add 30 parameters.
        /// </summary>
        private void CreateVirtualChannelConfiguration(List<ConfigurationParameterBase> channels, uint channelID)
        {
            ChannelConfiguration physicalIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelPhysicalID, FENROBEXType.INT4, channelID);
            channels.Add(physicalIDKey);
            ChannelConfiguration remoteNumberKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelRemoteNumber, FENROBEXType.INT4, channelID);
            channels.Add(remoteNumberKey);
            ChannelConfiguration nominalValue = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelAENominalValue, FENROBEXType.REAL4, channelID);
            channels.Add(nominalValue);
            ChannelConfiguration nominalValue2 = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFENominalValue, FENROBEXType.REAL4, channelID);
            channels.Add(nominalValue2);
            ChannelConfiguration notAcvValue = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelAENotActivValue, FENROBEXType.REAL4, channelID);
            channels.Add(notAcvValue);
            ChannelConfiguration notActiveValue2 = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFENotActivValue, FENROBEXType.REAL4, channelID);
            channels.Add(notActiveValue2);
            ChannelConfiguration minAlarmValue = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelAEMinimumAlarmValue, FENROBEXType.UINT2, channelID);
            channels.Add(minAlarmValue);
            ChannelConfiguration maxAlarmValue = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelAEMaximumAlarmValue, FENROBEXType.UINT2, channelID);
            channels.Add(maxAlarmValue);
            ChannelConfiguration minAlarmValue2 = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFEMinimumAlarmValue, FENROBEXType.UINT2, channelID);
            channels.Add(minAlarmValue2);
            ChannelConfiguration maxAlarmValue2 = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFEMaximumAlarmValue, FENROBEXType.UINT2, channelID);
            channels.Add(maxAlarmValue2);
            ChannelConfiguration type = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelType, FENROBEXType.REAL4, channelID);
            channels.Add(type);
            // The network and feeder IDs fetched here are the values
            // CreateNetworkFeederNameRequest later reads back from the container by channel.
            ChannelConfiguration netIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelNetWorkID, FENROBEXType.UINT2, channelID);
            channels.Add(netIDKey);
            ChannelConfiguration feederIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelFeederID, FENROBEXType.UINT2, channelID);
            channels.Add(feederIDKey);
            ChannelConfiguration moduleIDKey = new ChannelConfiguration(StandardConfigurationEnum.AnalogChannelModuleID, FENROBEXType.UINT2, channelID);
            channels.Add(moduleIDKey);
            // This name is keyed by channel ID through ChannelConfiguration, so it does not
            // collide with the NetworkFeederConfiguration name keys for networks and feeders.
            ChannelConfiguration remoteNetIDKey = new ChannelConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, channelID);
            channels.Add(remoteNetIDKey);
        }
    }
}
