/*
 * Loads the device's channel and feeder configuration into the gateway's lookup maps and reads
 * per-phase nominal voltages. LoadConfMap chains the steps in order: the enabled channel list
 * drives one batched instant-configuration request, and that record feeds the feeder/net channel
 * mapping, topology, feeder-name and channel-to-phase lookups. Each device request here sends all
 * its parameter objects in a single call and reads only record 0 of the response, turning an
 * ErrorRecord into its status and any other record type into UnknownDeviceCommand. Results go onto
 * the shared inherited properties only after every step succeeds, and RefreshConfMap reruns the
 * load on a user refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using Object = Java.Lang.Object;

namespace FENROBEX.Mobile.Core.Communication
{
    public class G5DeviceConnectionGateway : PQZDeviceConnectionGateway
    {
      /// <summary>
      /// Read only by SetMainWindowConfs, which copies a nonzero value into CurFeederID; zero
      /// leaves the current feeder unchanged.
      /// </summary>
      public uint TempFeederID { get; set; }

        /// <summary>
        /// Filled by LoadConfMap from GetFeedersName, keyed by the name read from the device or by
        /// the "Feeder N" fallback.
        /// </summary>
        public Dictionary<string, uint> FeederNameToFeederID { get; protected set; }
        /// <summary>
        /// The inverse of FeederChToPhaseMap per feeder, rebuilt from scratch on each successful
        /// LoadConfMap.
        /// </summary>
        public override Dictionary<uint, Dictionary<PhaseMeasurementEnum, uint>> FeederPhaseToChMap { get; protected set; }

        /// <summary>
        /// The steps must run in this order because each one consumes earlier results: the enabled
        /// channels select which parameters are read, and the returned record plus the channel maps
        /// feed topology, names and phases.
        /// </summary>
        public override async Task<PQZStatus> LoadConfMap()
        {
            PQZStatus status = PQZStatus.OK;
            Tuple<PQZStatus, List<uint>> enabledChList = await GetEnabledChannels();
            status = enabledChList.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            // One request carries four parameters per enabled channel, so three channels give
            // twelve parameters in a single device call.
            Tuple<InstantConfigurationRecord, PQZStatus> tup = await GetConfsFromDevice(enabledChList.Item2);
            status = tup.Item2;
            if (status != PQZStatus.OK)
            {
                return status;
            }
            InstantConfigurationRecord instRec = tup.Item1;

            // The status of every step is checked, and any failed step stops the load early.
            Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>> feederAndNetChMap =
               await GetNetFeederChannelMap(enabledChList.Item2, instRec);
            status = feederAndNetChMap.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            // Item3 (net to channels) and Item2 (feeder to channels) are passed in that order,
            // which is the reverse of how the tuple lists them.
            Tuple<PQZStatus, Dictionary<uint, uint>> feederToNet =
                await GetFeederNetMap(feederAndNetChMap.Item3, feederAndNetChMap.Item2);
            status = feederToNet.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            Tuple<PQZStatus, Dictionary<uint, TopologyEnum>> feederToTopology =
                await GetFeedersTopology(feederAndNetChMap.Item2, instRec);
            status = feederToTopology.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            Tuple<PQZStatus, Dictionary<string, uint>> feederNameToFeederID =
                await GetFeedersName(feederToNet.Item2);
            status = feederNameToFeederID.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            Tuple<PQZStatus, Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>> chToPhases =
                await GetChToPhaseMap(feederAndNetChMap.Item2, instRec);
            status = chToPhases.Item1;
            if (status != PQZStatus.OK)
            {
                return status;
            }

            // All properties are assigned only here, after every step returned OK, so any early
            // return above leaves the previously loaded maps untouched instead of half-updated.
            EnabledChList = enabledChList.Item2;
            FeederToChMap = feederAndNetChMap.Item2;
            NetToChMap = feederAndNetChMap.Item3;
            FeederNetMap = feederToNet.Item2;
            FeederNameToFeederID = feederNameToFeederID.Item2;
            FeederToTopologyMAP = feederToTopology.Item2;
            FeederChToPhaseMap = chToPhases.Item2;
            FeederPhaseToChMap = new Dictionary<uint, Dictionary<PhaseMeasurementEnum, uint>>();
            // Inverts each feeder's channel-to-phase map: feeder 1 with {ch 1: X, ch 2: Y} becomes
            // {X: 1, Y: 2}. If two channels share a phase, the one enumerated later overwrites the
            // earlier entry.
            foreach (var item in FeederChToPhaseMap)
            {
                uint feed = item.Key;
                Dictionary<PhaseMeasurementEnum, uint> phaseToCh = new Dictionary<PhaseMeasurementEnum, uint>();
                foreach (var item2 in item.Value)
                {
                    phaseToCh[item2.Value] = item2.Key;
                }
                FeederPhaseToChMap[feed] = phaseToCh;
            }
            return status;
        }

        /// <summary>
        /// Non-user refreshes return OK without touching the device or the maps.
        /// </summary>
        public override async Task<PQZStatus> RefreshConfMap(bool isRefreshByUser)
        {
            PQZStatus status = PQZStatus.OK;
            if (isRefreshByUser)
            {
                status = await LoadConfMap();
                // Runs whatever status LoadConfMap returned, so the charts redraw from whichever
                // maps are current.
                RefreshRealTimeCharts();
            }
            return status;
        }

        /// <summary>
        /// Builds the request from ChannelConfiguration objects for every enabled channel; an empty
        /// channel list sends an empty parameter list. The returned record is what later steps
        /// query for these same parameters.
        /// </summary>
        private async Task<Tuple<InstantConfigurationRecord, PQZStatus>> GetConfsFromDevice(List<uint> enabledChList)
        {
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();
            ChannelConfiguration chConf = null;
            foreach (uint ch in enabledChList)
            {
                chConf = new ChannelConfiguration(StandardConfigurationEnum.RatedPrimaryVoltageLN, FENROBEXType.SingleFloat, ch);
                chConfList.Add(chConf);

                chConf = new ChannelConfiguration(StandardConfigurationEnum.NetFeederChannelMapping, FENROBEXType.UINT1, ch);
                chConfList.Add(chConf);

                chConf = new ChannelConfiguration(StandardConfigurationEnum.NetFeederOrderValue, FENROBEXType.UINT1, ch);
                chConfList.Add(chConf);

                chConf = new ChannelConfiguration(StandardConfigurationEnum.PhaseOrder, FENROBEXType.SingleFloat, ch);
                chConfList.Add(chConf);
            }
            Tuple<FENROBEXResponse, PQZStatus> resTuple =
                await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfList));
            // A transport-level failure is passed straight through with a null record; only an OK
            // response is inspected further.
            if (resTuple.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse response = resTuple.Item1;
                FENROBEXRecordBase record = response.GetRecord(0);
                InstantConfigurationRecord instConfRecord = record as InstantConfigurationRecord;
                if (instConfRecord != null)
                {
                    return new Tuple<InstantConfigurationRecord, PQZStatus>(instConfRecord, PQZStatus.OK);
                }
                if (record is ErrorRecord)
                {
                    ErrorRecord errRecord = record as ErrorRecord;
                    return new Tuple<InstantConfigurationRecord, PQZStatus>(null, errRecord.Status);
                }
                return new Tuple<InstantConfigurationRecord, PQZStatus>(null, PQZStatus.UnknownDeviceCommand);
            }
            return new Tuple<InstantConfigurationRecord, PQZStatus>(null, resTuple.Item2);
        }

        /// <summary>
        /// Requests the name parameter for each key of the given map, using the NetworkFeederName
        /// definition as a template, and maps each returned name back to that key.
        /// </summary>
        private async Task<Tuple<PQZStatus, Dictionary<string, uint>>> GetFeedersName(Dictionary<uint, uint> feederToNet)
        {
            StandardConfiguration confFeederName =
                (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NetworkFeederName);

            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();
            // The same confList objects are reused below as lookup keys into the returned record,
            // so the request and the lookup stay matched one to one.
            foreach (var item in feederToNet)
            {
                uint netId = item.Key;
                StandardConfiguration stdConf = new NetworkFeederConfiguration(confFeederName, netId, false);
                confList.Add(stdConf);
            }
            Dictionary<string, uint> feederNameToFeederIDMap = new Dictionary<string, uint>();
            Tuple<FENROBEXResponse, PQZStatus> resTuple =
               await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confList);
            PQZStatus status = resTuple.Item2;
            if (status == PQZStatus.OK)
            {
                FENROBEXResponse response = resTuple.Item1;
                // An ErrorRecord at index 0 is turned into its status; any other record type is
                // reported as UnknownDeviceCommand.
                FENROBEXRecordBase record = response.GetRecord(0);
                InstantConfigurationRecord instRec =
                    record as InstantConfigurationRecord;
                if (instRec == null)
                {
                    ErrorRecord errRecord = record as ErrorRecord;
                    return new Tuple<PQZStatus, Dictionary<string, uint>>(
                        errRecord != null ? errRecord.Status : PQZStatus.UnknownDeviceCommand, feederNameToFeederIDMap);
                }
                string feedName;
                foreach (var conf in confList)
                {
                    NetworkFeederConfiguration conf1 = (NetworkFeederConfiguration)conf;
                    uint feederID = conf1.NetworkFeederID;
                    // A feeder whose name is absent from the record gets a generated name; feeder
                    // 3 becomes "Feeder 3".
                    if (!instRec.Configuration.TryGetConfigurationValue(conf, out feedName))
                    {
                        feedName = "Feeder " + feederID;
                    }
                    // Keys are names, so two feeders reporting the same name leave a single entry
                    // holding the later feeder ID.
                    feederNameToFeederIDMap[feedName] = feederID;
                }
            }
            // On a non-OK transport status the map returned is empty.
            return new Tuple<PQZStatus, Dictionary<string, uint>>(status, feederNameToFeederIDMap);
        }

        /// <summary>
        /// Requests NominalVoltage for every channel of every feeder in one call, then groups the
        /// answers back by feeder and phase.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>>
            GetPhaseToNominalMap(Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederToChPhaseMap, InstantConfigurationRecord instConfRec, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>> feederToPhaseNominalMap =
                new Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>();
            // Keeps each feeder's own parameter objects alongside the flat request list; the same
            // instances are later used to look up values in the response, which ties each answer
            // to its feeder and channel.
            Dictionary<uint, List<ConfigurationParameterBase>> feederToChConfListMap =
                new Dictionary<uint, List<ConfigurationParameterBase>>();
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();
            foreach (var item in feederToChPhaseMap)
            {
                uint feederId = item.Key;
                feederToChConfListMap[feederId] = new List<ConfigurationParameterBase>();
                foreach (var ch in item.Value.Keys)
                {
                    ChannelConfiguration conf;
                    // Requested as a double and narrowed to float when stored, so a reading of
                    // 230.0 becomes 230f.
                    conf = new ChannelConfiguration(StandardConfigurationEnum.NominalVoltage, FENROBEXType.DoubleFloat, ch);
                    chConfList.Add(conf);
                    feederToChConfListMap[feederId].Add(conf);
                }
            }

            Tuple<FENROBEXResponse, PQZStatus> tup =
                await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfList, gatewayConnectionTypeEnum));
            PQZStatus status = tup.Item2;
            if (status == PQZStatus.OK)
            {
                FENROBEXResponse res = tup.Item1;
                FENROBEXRecordBase record = res.GetRecord(0);
                InstantConfigurationRecord resInstRec = record as InstantConfigurationRecord;
                if (resInstRec != null)
                {
                    foreach (var item in feederToChConfListMap)
                    {
                        uint feederId = item.Key;
                        Dictionary<uint, PhaseMeasurementEnum> chToPhaseMap = feederToChPhaseMap[feederId];
                        Dictionary<PhaseMeasurementEnum, float> phaseToNomMap = new Dictionary<PhaseMeasurementEnum, float>();
                        List<ConfigurationParameterBase> curFeederConfList = item.Value;
                        for (int i = 0; i < curFeederConfList.Count; ++i)
                        {
                            double nomVal;
                            // Channels with no value in the response are skipped, so a feeder's
                            // phase map can hold fewer phases than it has channels, or none at
                            // all.
                            if (!resInstRec.Configuration.TryGetConfigurationValue(curFeederConfList[i], out nomVal))
                            {
                                continue;
                            }
                            ChannelConfiguration conf = (ChannelConfiguration)curFeederConfList[i];
                            uint chId = conf.Channel;
                            PhaseMeasurementEnum phaseType;
                            chToPhaseMap.TryGetValue(chId, out phaseType);
                            // If two channels of one feeder resolve to the same phase, the later
                            // channel overwrites the earlier one. A channel missing from the phase
                            // map falls back to the default PhaseMeasurementEnum value and can
                            // collide in the same way.
                            phaseToNomMap[phaseType] = (float)nomVal;
                        }
                        // Add cannot hit a duplicate key here because feeder IDs come from the
                        // keys of a dictionary.
                        feederToPhaseNominalMap.Add(feederId, phaseToNomMap);
                    }
                }
                else if (record is ErrorRecord)
                {
                    ErrorRecord errRec = record as ErrorRecord;
                    // Error paths return the map built so far, which is empty here because
                    // grouping happens only on success.
                    return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>
                        (errRec.Status, feederToPhaseNominalMap);
                }
                else
                {
                    return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>
                       (PQZStatus.UnknownDeviceCommand, feederToPhaseNominalMap);
                }
                return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>
                    (PQZStatus.OK, feederToPhaseNominalMap);
            }
            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>(tup.Item2, feederToPhaseNominalMap);
        }

        /// <summary>
        /// Only the user name and password are stored; the admin flag does not affect what is
        /// saved.
        /// </summary>
        protected override void UpdateCredentials(string userName, string password, bool isAdminCradentials)
        {
            UserName = userName;
            Password = password;
        }
        /// <summary>
        /// Completes immediately with OK; no device settings are read.
        /// </summary>
        public override async Task<PQZStatus> LoadMainConfsSettings() {
          
            return PQZStatus.OK;
        }

        /// <summary>
        /// The check-box argument does not change the result; the only effect is adopting
        /// TempFeederID when it is nonzero.
        /// </summary>
        public override async Task<PQZStatus> SetMainWindowConfs(bool isCheckBoxChecked=true) {
            if (TempFeederID!=0) {
                CurFeederID = TempFeederID;
            }
          
            return PQZStatus.OK;
        }
        /// <summary>
        /// Always returns null, so callers must handle a missing map.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetMainWindowConfValState() {
          return null;
        }
    }
}
