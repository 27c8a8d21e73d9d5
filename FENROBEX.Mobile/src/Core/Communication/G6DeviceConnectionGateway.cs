/*
 * Reads one device's configuration from the device itself and from the local database, builds the
 * channel, feeder, net, topology and phase maps, and writes back settings edited in the app's
 * windows. LoadConfMap has to run first: it loads the main settings, the enabled channel list and
 * the per-channel parameters, derives every map and picks the current feeder. RefreshConfMap later
 * swaps only the topology map, under _readWriteConfLock. Each settings area follows a Load,
 * Get...ConfValState, Set sequence: Load fills a parameter container, the getter builds an edit
 * map from it once, and Set turns the entries flagged IsUpdated into writes to the device, the
 * database or both. Voltage, current and power multipliers come from the nominal and ratio values
 * and are recomputed in LoadMainConfsSettings when marked stale.
 */
using Android.Content;
using Android.Graphics;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.DB;
using FENROBEX.Mobile.Core.Enums;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Overrides the base gateway's configuration, credential and multiplier members. The shared
    /// maps, CurFeederID and _readWriteConfLock are inherited and written here.
    /// </summary>
    public class G6DeviceConnectionGateway : PQZDeviceConnectionGateway
    {
        /// <summary>
        /// Network parameters last read from the device. Each successful LoadNetworkConfsSettings
        /// replaces them, and an empty container is created only when a read fails and nothing was
        /// loaded before.
        /// </summary>
        ConfigurationParameterAndValueContainer _2NetConfigurationParametersVal;
        public ConfigurationParameterAndValueContainer NetConfigurationParametersVal { get => _2NetConfigurationParametersVal; set => _2NetConfigurationParametersVal = value; }

        /// <summary>
        /// Holds three derived custom-path parameters: the use flag, the folder and the file.
        /// LoadCustomFolderConfsSettings rebuilds them from the device's combined path value, and
        /// the custom-path edit map is seeded from them.
        /// </summary>
        ConfigurationParameterAndValueContainer _2CustomPathConfigurationParametersVal;
        public ConfigurationParameterAndValueContainer CustomPathConfigurationParametersVal { get => _2CustomPathConfigurationParametersVal; set => _2CustomPathConfigurationParametersVal = value; }

        public Dictionary<TopologyEnum, uint> TopologyToFeederMap { get; protected set; }

        /// <summary>
        /// Per-feeder inverse of FeederChToPhaseMap, mapping phase to channel. Every successful
        /// LoadConfMap rebuilds it from scratch.
        /// </summary>
        public override Dictionary<uint, Dictionary<PhaseMeasurementEnum, uint>> FeederPhaseToChMap { get; protected set; }

        /// <summary>
        /// Builds the configuration maps in a fixed order, and each step feeds the next. The order
        /// is: main settings, the enabled channel list, one batched per-channel read, then the
        /// net/feeder channel map, the feeder-to-net map, the topology map and the channel-to-phase
        /// map. The first failing status is returned at once.
        /// </summary>
        public override async Task<PQZStatus> LoadConfMap()
        {
            PQZStatus retStatus = PQZStatus.OK;
            var dataSource = FENROBEXApplication.Instance.DataSource;
            // A zero device ID means it is not resolved yet. The serial-number lookup in the
            // database repeats only while the ID is still zero, and every later database read in
            // this class uses the result.
            if (DeviceIDForDBConfigurations == 0)
            {
                DeviceIDForDBConfigurations = await dataSource.GetDeviceIDForConfigurations(DeviceSerialNum);
            }
            // Main settings are loaded before the maps because this call fills
            // MainWindowConfigurationParametersVal. The topology byte used below to pick
            // CurFeederID is read from that container.
            retStatus = await LoadMainConfsSettings();
            if (retStatus == PQZStatus.OK)
            {
                var enabledChListReqData = await GetEnabledChannels();
                retStatus = enabledChListReqData.Item1;
                if (retStatus == PQZStatus.OK)
                {
                    // One device request returns the record that all four map builders below read
                    // from.
                    var confsRecord = await GetConfsFromDevice(enabledChListReqData.Item2);
                    retStatus = confsRecord.Item2;
                    if (retStatus == PQZStatus.OK)
                    {
                        var instRec = confsRecord.Item1;
                        // Item2 is the feeder-to-channel map and Item3 the net-to-channel map. The
                        // next three steps reuse both, and both are stored below.
                        var feederAndNetChMap = await GetNetFeederChannelMap(enabledChListReqData.Item2, instRec);
                        if (feederAndNetChMap.Item1 != PQZStatus.OK)
                            return feederAndNetChMap.Item1;
                        var feederToNet = await GetFeederNetMap(feederAndNetChMap.Item3, feederAndNetChMap.Item2);
                        if (feederToNet.Item1 != PQZStatus.OK)
                            return feederToNet.Item1;
                        var feederToTopology = await GetFeedersTopology(feederAndNetChMap.Item2, instRec);
                        if (feederToTopology.Item1 != PQZStatus.OK)
                            return feederToTopology.Item1;
                        var feederChToPhaseMap = await GetChToPhaseMap(feederAndNetChMap.Item2, instRec);
                        if (feederChToPhaseMap.Item1 != PQZStatus.OK)
                            return feederChToPhaseMap.Item1;
                        // All maps are assigned together, and only here. A failure in any earlier
                        // step therefore leaves the previous maps untouched.
                        EnabledChList = enabledChListReqData.Item2;
                        FeederToChMap = feederAndNetChMap.Item2;
                        NetToChMap = feederAndNetChMap.Item3;
                        FeederNetMap = feederToNet.Item2;
                        FeederToTopologyMAP = feederToTopology.Item2;
                        FeederChToPhaseMap = feederChToPhaseMap.Item2;

                        // Inverts each feeder's channel-to-phase map. Example: feeder 1 with {3:
                        // PhaseA, 4: PhaseB} becomes {PhaseA: 3, PhaseB: 4}. If two channels carry
                        // the same phase, the indexer keeps the one enumerated last instead of
                        // throwing.
                        FeederPhaseToChMap = new Dictionary<uint, Dictionary<PhaseMeasurementEnum, uint>>();
                        foreach (var feederItem in FeederChToPhaseMap)
                        {
                            var feederKey = feederItem.Key;
                            var chToPhaseMap = new Dictionary<PhaseMeasurementEnum, uint>();
                            foreach (var pair in feederItem.Value)
                            {
                                chToPhaseMap[pair.Value] = pair.Key;
                            }
                            FeederPhaseToChMap[feederKey] = chToPhaseMap;
                        }

                        // The current feeder becomes the first one whose topology's numeric value
                        // equals the TOPOLOGY byte from the main settings. If no feeder matches,
                        // CurFeederID keeps its previous value.
                        var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TOPOLOGY);
                        MainWindowConfigurationParametersVal.TryGetConfigurationValue(conf, out byte res);
                        foreach (var item in FeederToTopologyMAP)
                        {
                            if (res == (int)item.Value)
                            {
                                CurFeederID = item.Key;
                                break;
                            }
                        }

                        return retStatus;
                    }
                }
            }
            return retStatus;
        }

        /// <summary>
        /// Re-reads the channel list and the per-channel configuration and rebuilds the maps. It
        /// applies only the feeder-to-topology map, and only when that map differs from the current
        /// one. The comparison runs under the read lock and the swap under the write lock.
        /// </summary>
        public override async Task<PQZStatus> RefreshConfMap(bool isRefreshByUser)
        {
            PQZStatus retStatus = PQZStatus.OK;
            var enabledChListReqData = await GetEnabledChannels();
            retStatus = enabledChListReqData.Item1;
            if (retStatus == PQZStatus.OK)
            {
                var confsRecord = await GetConfsFromDevice(enabledChListReqData.Item2);
                retStatus = confsRecord.Item2;
                if (retStatus == PQZStatus.OK)
                {
                    var instRec = confsRecord.Item1;
                    var feederAndNetChMap = await GetNetFeederChannelMap(enabledChListReqData.Item2, instRec);
                    // All three maps are rebuilt, but only the topology map from this step is used
                    // below.
                    var feederToTopology = await GetFeedersTopology(feederAndNetChMap.Item2, instRec);
                    var feederChToPhaseMap = await GetChToPhaseMap(feederAndNetChMap.Item2, instRec);
                    bool is2Refresh = false;
                    _readWriteConfLock.EnterReadLock();
                    try
                    {
                        if (feederChToPhaseMap != null)
                        {
                            // A change is detected when a feeder in the new map is missing from
                            // the current map or has a different topology. Only the new map is
                            // walked, so a feeder present only in the current map does not trigger
                            // a swap.
                            foreach (var feederTopologyPair in feederToTopology.Item2)
                            {
                                var feederID = feederTopologyPair.Key;
                                var newTopologyEnum = feederTopologyPair.Value;

                                if (!FeederToTopologyMAP.TryGetValue(feederID, out var curTopologyEnum))
                                {
                                    is2Refresh = true;
                                    break;
                                }
                                if (curTopologyEnum != newTopologyEnum)
                                {
                                    is2Refresh = true;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        _readWriteConfLock.ExitReadLock();
                    }
                    // The whole dictionary reference is replaced under the write lock. The
                    // real-time charts are refreshed only after that lock is released.
                    if (is2Refresh)
                    {
                        _readWriteConfLock.EnterWriteLock();
                        try
                        {
                            FeederToTopologyMAP = feederToTopology.Item2;
                        }
                        finally
                        {
                            _readWriteConfLock.ExitWriteLock();
                        }
                        RefreshRealTimeCharts();
                    }
                    // Returns OK once the channel list and device record were obtained, whether or
                    // not a swap happened.
                    return PQZStatus.OK;
                }
            }
            return retStatus;


        }

        /// <summary>
        /// Requests four parameters per enabled channel in a single call: TOPOLOGY (UINT1),
        /// Background and EFFECTIVE_18X_TOL (REAL4), and CProtectionEnable (UINT1). Example:
        /// channels {1, 2, 5} produce 12 parameters. The result is (record, OK), or null paired
        /// with an ErrorRecord's status, with INVALID_MESSAGE for any other record type, or with
        /// the request's own failure status.
        /// </summary>
        private async Task<Tuple<InstantConfigurationRecord, PQZStatus>> GetConfsFromDevice(List<uint> enabledChList)
        {
            var retTuple = new Tuple<InstantConfigurationRecord, PQZStatus>(null, PQZStatus.OK);
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();

            foreach (var ch in enabledChList)
            {
                ChannelConfiguration confBase = new ChannelConfiguration(StandardConfigurationEnum.TOPOLOGY, FENROBEXType.UINT1, ch);
                chConfList.Add(confBase);
                confBase = new ChannelConfiguration(StandardConfigurationEnum.Background, FENROBEXType.REAL4, ch);
                chConfList.Add(confBase);
                confBase = new ChannelConfiguration(StandardConfigurationEnum.EFFECTIVE_18X_TOL, FENROBEXType.REAL4, ch);
                chConfList.Add(confBase);
                confBase = new ChannelConfiguration(StandardConfigurationEnum.CProtectionEnable, FENROBEXType.UINT1, ch);
                chConfList.Add(confBase);
            }
            // Task.Run moves the request onto a thread-pool thread, away from the caller.
            var instConfRespData = await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfList));
            if (instConfRespData.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse instRecRes = instConfRespData.Item1;
                // Only the first record of the response is examined.
                var fenrobexRecord = instRecRes.GetRecord(0);
                if (fenrobexRecord is InstantConfigurationRecord instRec)
                {
                    retTuple = new Tuple<InstantConfigurationRecord, PQZStatus>(instRec, PQZStatus.OK);
                }
                else if (fenrobexRecord is ErrorRecord errRec)
                {
                    retTuple = new Tuple<InstantConfigurationRecord, PQZStatus>(null, errRec.Status);
                }
                else
                {
                    retTuple = new Tuple<InstantConfigurationRecord, PQZStatus>(null, PQZStatus.INVALID_MESSAGE);
                }
            }
            else
            {
                retTuple = new Tuple<InstantConfigurationRecord, PQZStatus>(null, instConfRespData.Item2);
            }
            return retTuple;
        }

        /// <summary>
        /// Inverts feeder-to-topology into topology-to-feeder. Dictionary.Add throws
        /// ArgumentException when two feeders share a topology, so the input needs unique topology
        /// values.
        /// </summary>
        private Dictionary<TopologyEnum, uint> GetTopologyToFeederMap(Dictionary<uint, TopologyEnum> feederToTopologyMAP)
        {
            var topologyToFeederMap = new Dictionary<TopologyEnum, uint>();
            foreach (var item in feederToTopologyMAP)
            {
                topologyToFeederMap.Add(item.Value, item.Key);
            }
            return topologyToFeederMap;
        }

        /// <summary>
        /// Finds a nominal value for every channel of every feeder in three tiers. The local
        /// database comes first, then one device request covers all channels the database lacks,
        /// then a per-phase default fills whatever the device lacks too. Values are stored as
        /// float, keyed by each channel's phase, so two channels with the same phase in one feeder
        /// make Dictionary.Add throw.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>> GetPhaseToNominalMap(
                    Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederToChPhaseMap, InstantConfigurationRecord instConfRec, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            List<uint> confChList = new List<uint>();
            Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>> feederToPhaseNominalMap = new Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>();
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();
            Dictionary<uint, List<ConfigurationParameterBase>> feederToChConfListMap = new Dictionary<uint, List<ConfigurationParameterBase>>();
            List<ConfigurationParameterBase> chConfListNotInDB;
            foreach (var feederItem in feederToChPhaseMap)
            {
                var feederID = feederItem.Key;
                // Each feeder gets a list even when it has no channels. The first pass below
                // therefore adds a phase map, possibly empty, for every feeder.
                feederToChConfListMap[feederID] = new List<ConfigurationParameterBase>();
                foreach (var chItem in feederItem.Value.Keys)
                {
                    // NomVoltage is requested per channel as REAL8 and read back as double before
                    // it is narrowed to float.
                    ConfigurationParameterBase confBase = new ChannelConfiguration(StandardConfigurationEnum.NomVoltage, FENROBEXType.REAL8, chItem);
                    chConfList.Add(confBase);
                    feederToChConfListMap[feederID].Add(confBase);
                }
            }
            FENROBEXDataSource dataSource = FENROBEXApplication.Instance.DataSource;
            List<ConfigurationParameterBase> chConfForDeviceReqList = new List<ConfigurationParameterBase>();
            Dictionary<uint, List<ConfigurationParameterBase>> feederToChConfListNotInDBMap = new Dictionary<uint, List<ConfigurationParameterBase>>();
            var confsFromDBReqData = await Task.Run(() => dataSource.GetDeviceConfs(DeviceIDForDBConfigurations, chConfList));

            // If the database read fails, that status is returned with an empty result and the
            // device is not contacted.
            if (confsFromDBReqData.Item1 == PQZStatus.OK)
            {
                ConfigurationParameterAndValueContainer confsFromDB = confsFromDBReqData.Item2;

                PhaseMeasurementEnum phase;
                foreach (var feeder2ChConfItem in feederToChConfListMap)
                {
                    var feederID = feeder2ChConfItem.Key;
                    var chPhaseMap = feederToChPhaseMap[feederID];
                    var phaseNominalMap = new Dictionary<PhaseMeasurementEnum, float>();
                    var chConfListInner = feeder2ChConfItem.Value;
                    for (int i = 0; i < chConfListInner.Count; i++)
                    {
                        var chConfBase = (ChannelConfiguration)chConfListInner[i];
                        var ch = chConfBase.Channel;
                        // A channel missing from the feeder's phase map leaves phase at
                        // default(PhaseMeasurementEnum), and that default then serves as its key.
                        chPhaseMap.TryGetValue(ch, out phase);
                        if (confsFromDB.TryGetConfigurationValue(chConfListInner[i], out double val))
                        {
                            phaseNominalMap.Add(phase, (float)val);
                        }
                        else
                        {
                            // Misses are collected twice. The per-feeder list lets results merge
                            // back per feeder, and the flat list lets the device be asked once for
                            // all feeders together.
                            if (!feederToChConfListNotInDBMap.TryGetValue(feederID, out chConfListNotInDB))
                            {
                                chConfListNotInDB = new List<ConfigurationParameterBase>();
                                feederToChConfListNotInDBMap.Add(feederID, chConfListNotInDB);
                            }
                            chConfListNotInDB.Add(chConfBase);
                            chConfForDeviceReqList.Add(chConfBase);
                        }
                    }
                    feederToPhaseNominalMap.Add(feederID, phaseNominalMap);
                }
                // When the database had every value, the device step is skipped and the database
                // status is returned.
                if (0 < chConfForDeviceReqList.Count)
                {
                    // This request forwards the caller's connection type, which is Binary by
                    // default.
                    var confsFromDeviceReqData = await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfForDeviceReqList, gatewayConnectionTypeEnum));

                    if (confsFromDeviceReqData.Item2 == PQZStatus.OK)
                    {
                        FENROBEXResponse instRecRes = confsFromDeviceReqData.Item1;
                        var fenrobexRecord = instRecRes.GetRecord(0);
                        if (fenrobexRecord is InstantConfigurationRecord instRec)
                        {
                            Dictionary<PhaseMeasurementEnum, float> lastFeederPhaseToNominalMap;
                            // Worked example: feeder 1 has channel 3 as PhaseA and channel 4 as
                            // PhaseB, and the database holds only channel 3 = 230.0. The first
                            // pass gave {PhaseA: 230} and sent channel 4 to the device. If the
                            // device returns 231, the merged map is {PhaseA: 230, PhaseB: 231}. If
                            // it returns nothing for channel 4, PhaseB gets
                            // GetDefaultNominalValue(PhaseB) = 230.
                            foreach (var feeder2ChConfItem in feederToChConfListNotInDBMap)
                            {
                                var feederID = feeder2ChConfItem.Key;
                                var chPhaseMap = feederToChPhaseMap[feederID];
                                var phaseNominalMap = new Dictionary<PhaseMeasurementEnum, float>();
                                var chConfListInner = feeder2ChConfItem.Value;
                                for (int i = 0; i < chConfListInner.Count; i++)
                                {
                                    var chConfBase = (ChannelConfiguration)chConfListInner[i];
                                    var ch = chConfBase.Channel;
                                    chPhaseMap.TryGetValue(ch, out phase);
                                    if (instRec.Configuration.TryGetConfigurationValue(chConfListInner[i], out double confVal))
                                    {
                                        phaseNominalMap.Add(phase, (float)confVal);
                                    }
                                    else
                                    {
                                        var defaultConfVal = GetDefaultNominalValue(phase);
                                        phaseNominalMap.Add(phase, defaultConfVal);
                                    }
                                }
                                // Every feeder already has a map from the first pass, so this
                                // branch normally merges into it. Add throws if the device pass
                                // repeats a phase already filled from the database.
                                if (!feederToPhaseNominalMap.TryGetValue(feederID, out lastFeederPhaseToNominalMap))
                                {
                                    feederToPhaseNominalMap.Add(feederID, phaseNominalMap);
                                }
                                else
                                {
                                    foreach (var item in phaseNominalMap)
                                    {
                                        lastFeederPhaseToNominalMap.Add(item.Key, item.Value);
                                    }
                                }
                            }
                        }
                        else
                        {//the response resource is not according to the given action response state
                            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>(PQZStatus.INVALID_MESSAGE, feederToPhaseNominalMap);
                        }
                    }
                    // A failed device request still returns the partial map built from the
                    // database, paired with the device status.
                    return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>(confsFromDeviceReqData.Item2, feederToPhaseNominalMap);
                }
            }
            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>(confsFromDBReqData.Item1, feederToPhaseNominalMap);
        }

        /// <summary>
        /// Gives the fallback nominal used when neither the database nor the device supplies one.
        /// The listed phase and neutral voltages get 230. The listed phase and neutral currents,
        /// and Frequency, get 50. Ground and zero-sequence quantities get 0. Averages, the
        /// interruption threshold and dips get 400, and any other phase gets 0.
        /// </summary>
        private float GetDefaultNominalValue(PhaseMeasurementEnum phase)
        {

            if ((PhaseMeasurementEnum.PhaseA == phase) || (PhaseMeasurementEnum.PhaseB == phase)
                || (PhaseMeasurementEnum.PhaseC == phase) || (PhaseMeasurementEnum.Neutral == phase)
                || (PhaseMeasurementEnum.PhaseAToC== phase) || (PhaseMeasurementEnum.PhaseBToA == phase)
                || (PhaseMeasurementEnum.PhaseCToB == phase))
                return 230;
            if ((PhaseMeasurementEnum.PhaseAI == phase) || (PhaseMeasurementEnum.PhaseBI== phase)
                || (PhaseMeasurementEnum.PhaseCI == phase) || (PhaseMeasurementEnum.NeutralI == phase)
                || (PhaseMeasurementEnum.PhaseAIToC == phase) || (PhaseMeasurementEnum.PhaseBIToA == phase)
                || (PhaseMeasurementEnum.PhaseCIToB == phase))
                return 50;
           if ((PhaseMeasurementEnum.Frequency== phase))
                return 50;
            if ((PhaseMeasurementEnum.GroundCurrentPrimary == phase) || (PhaseMeasurementEnum.GroundCurrentSecondary== phase)
                || (PhaseMeasurementEnum.ZeroSeqCurrent == phase) || (PhaseMeasurementEnum.ZeroSeqVoltage == phase))
                return 0;
            if ((PhaseMeasurementEnum.AvgRMSVoltage == phase) || (PhaseMeasurementEnum.AvgRMSCurrent == phase)
                || (PhaseMeasurementEnum.InterruptionsThreshold == phase) || (PhaseMeasurementEnum.Dip_V == phase)
                || (PhaseMeasurementEnum.Dip_I == phase))
                return 400;
            return 0;
        }

        protected override void UpdateCredentials(string userName, string password, bool isAdminCradentials)
        {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Reads four Ethernet settings from the device in one binary request: DHCP enable, subnet
        /// mask, default gateway and DNS address. On success the container is replaced with the
        /// device's record. On failure the earlier container is kept, or an empty one is created so
        /// the edit-map getter has something to iterate.
        /// </summary>
        public async Task<PQZStatus> LoadNetworkConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var ip = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetDHCPEnable);
            confPrmSet.Add(ip);
            var subnetMask = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetSubnetMask);
            confPrmSet.Add(subnetMask);
            var gateway = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetDefGateway);
            confPrmSet.Add(gateway);
            var DNSAddress = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetDNSAddr);
            confPrmSet.Add(DNSAddress);

            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet, GatewayConnectionTypeEnum.Binary);
            if (confsRespData.Item2 == PQZStatus.OK)
            {
                var fenrobexRecordRes = confsRespData.Item1;
                var instRec = (InstantConfigurationRecord)fenrobexRecordRes.GetRecord(0);
                NetConfigurationParametersVal = instRec.Configuration;
            }
            else if (NetConfigurationParametersVal == null)
            {
                NetConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }
            return confsRespData.Item2;
        }

        /// <summary>
        /// Writes the edited network settings. Values edited on EthernetSubnetMask,
        /// EthernetDefGateway and EthernetDNSAddr are written through their ...Down counterparts,
        /// and a DHCP change is held in its own container so it can be sent last.
        /// </summary>
        public async Task<PQZStatus> SetNetworkWindowConfs()
        {
            bool isExistDHCPConf = false;
            var confsToDevContainer = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer DHCPConfs = null;
            try
            {
                // Any exception while building the writes, such as a key that is not a
                // StandardConfiguration or a null DHCP value, returns CORRUPTED_DATA and nothing
                // is sent.
                foreach (var pair in _NetworkConfEditedMap)
                {
                    var confAndStateVal = pair.Value;
                    if (confAndStateVal.IsUpdated == true)
                    {
                        var confPrm = pair.Key;
                        var stdConfPrm = (StandardConfiguration)pair.Key;
                        var confVal = confAndStateVal.ConfVal;
                        switch (stdConfPrm.ParameterEnum)
                        {
                            case StandardConfigurationEnum.EthernetDHCPEnable:
                                // Any text equal to "true", ignoring case, becomes "1"; everything
                                // else becomes "0".
                                confVal = confVal.ToLower() == "true" ? "1" : "0";
                                DHCPConfs = new ConfigurationParameterAndValueContainer();
                                // The DHCP container is created afresh whenever the DHCP entry is
                                // seen, so it never holds more than that one value.
                                var confToDevDHCPEnable = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                DHCPConfs.Add(confToDevDHCPEnable);
                                break;
                            case StandardConfigurationEnum.EthernetSubnetMask:
                                confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetSubnetMaskDown);
                                var confToDevSubnetMask = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                confsToDevContainer.Add(confToDevSubnetMask);
                                break;
                            case StandardConfigurationEnum.EthernetDefGateway:
                                confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetDefGatewayDown);
                                var confToDevDefGateway = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                confsToDevContainer.Add(confToDevDefGateway);
                                break;
                            case StandardConfigurationEnum.EthernetDNSAddr:
                                confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EthernetDNSAddrDown);
                                var confToDevDNSAddr = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                confsToDevContainer.Add(confToDevDNSAddr);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return PQZStatus.CORRUPTED_DATA;
            }

            Tuple<FENROBEXResponse, PQZStatus> resToStatus = null;
            // With only a DHCP change, the DHCP change is sent alone. With both kinds of change,
            // the other settings go first and the DHCP change is sent only after that request and
            // every per-parameter status are OK. Otherwise the failing request status, or the
            // first failing parameter status, is returned.
            if (DHCPConfs != null && 0 < DHCPConfs.Count)
            {
                if (confsToDevContainer.Count == 0)
                {
                    resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, DHCPConfs);
                }
                else
                {
                    resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confsToDevContainer);
                    if (resToStatus.Item2 == PQZStatus.OK)
                    {
                        // Each parameter in the reply carries its own status, which can fail even
                        // when the request as a whole is OK.
                        var instRec = (InstantConfigurationRecord)resToStatus.Item1.GetRecord(0);
                        foreach (var conf in instRec.Configuration)
                        {
                            if (conf.Status != PQZStatus.OK)
                            {
                                return conf.Status;
                            }
                        }
                        resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, DHCPConfs);
                    }
                }
            }
            else
            {
                // Without a DHCP change, the remaining container is sent as built.
                resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confsToDevContainer);
            }
            return resToStatus.Item2;
        }

        /// <summary>
        /// Builds the network edit map once from NetConfigurationParametersVal, with a fresh
        /// ConfValueAndState per parameter. Later calls return the same instance, so
        /// LoadNetworkConfsSettings has to run before the first call.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetNetworkWindowConfValState()
        {
            if (this._NetworkConfEditedMap == null)
            {
                _NetworkConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (var item in NetConfigurationParametersVal)
                {
                    _NetworkConfEditedMap.Add(item.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _NetworkConfEditedMap;
        }

        /// <summary>
        /// Reads STD_PQZ_CUSTOM_PATH, a list of strings, and splits it into three window
        /// parameters: GenUseCustomPath, GenCurrentFolderName and GenCurrentInterruptionOutputFile.
        /// </summary>
        public async Task<PQZStatus> LoadCustomFolderConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var pqzCustomPathConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PQZ_CUSTOM_PATH);
            confPrmSet.Add(pqzCustomPathConf);

            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet, GatewayConnectionTypeEnum.Binary);
            if (confsRespData.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse fenrobexResp = confsRespData.Item1;
                var resultFenrobexRecord = (InstantConfigurationRecord)fenrobexResp.GetRecord(0);
                var confsVal = resultFenrobexRecord.Configuration;

                bool isFileFolderUsed = false;
                string folderName = null;
                string fileName = null;
                // Item 0 is the folder and item 1 the file; later items are ignored, and any item
                // at all marks the path as used. Example: ["Data", "out.txt"] gives True, Data,
                // out.txt, and ["Data"] gives True, Data, null. An empty list or a failed lookup
                // gives False with null names, the flag being written with bool.ToString.
                if (confsVal.TryGetConfigurationValue(pqzCustomPathConf, out ListValuesContainer<string> res))
                {
                    for (int i = 0; i < res.Count; i++)
                    {
                        if (i == 0)
                        {
                            folderName = res[i];
                        }
                        else if (i == 1)
                        {
                            fileName = res[i];
                        }
                        isFileFolderUsed = true;
                    }
                }
                // The container is rebuilt on every successful read, so these three parameters are
                // all it holds.
                CustomPathConfigurationParametersVal = new ConfigurationParameterAndValueContainer();

                var isUsedFolderParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GenUseCustomPath);
                var folderParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GenCurrentFolderName);
                var fileParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GenCurrentInterruptionOutputFile);
                var useCustomPath = ConnectionGateway.GetConfAndVal(isUsedFolderParam, isFileFolderUsed.ToString());
                var customFolderName = ConnectionGateway.GetConfAndVal(folderParam, folderName);
                var custonFileName = ConnectionGateway.GetConfAndVal(fileParam, fileName);
                CustomPathConfigurationParametersVal.Add(useCustomPath);
                CustomPathConfigurationParametersVal.Add(customFolderName);
                CustomPathConfigurationParametersVal.Add(custonFileName);
            }
            else if (CustomPathConfigurationParametersVal == null)
            {
                CustomPathConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }
            return confsRespData.Item2;
        }

        /// <summary>
        /// Recombines the custom-path window's entries into one STD_PQZ_CUSTOM_PATH value. All
        /// entries are read, but a write happens only when at least one of them is flagged
        /// IsUpdated.
        /// </summary>
        public async Task<PQZStatus> SetCustomFolderWindowConfs()
        {
            var confsToDevContainer = new ConfigurationParameterAndValueContainer();
            try
            {
                string folderName = string.Empty;
                string fileName = string.Empty;
                bool isPathInConfig = false;
                bool resetPath = false;
                foreach (var pair in _CustomPathConfEditedMap)
                {
                    var confAndStateVal = pair.Value;
                    var stdConfPrm = (StandardConfiguration)pair.Key;
                    var confVal = confAndStateVal.ConfVal;
                    switch (stdConfPrm.ParameterEnum)
                    {
                        case StandardConfigurationEnum.GenUseCustomPath:
                            if (confAndStateVal.IsUpdated)
                            {
                                isPathInConfig = true;
                                // An edited use flag of "false", in any case, makes the method
                                // send an empty string instead of the folder and file.
                                resetPath = confVal.ToLower() == "false" ? true : false;
                            }
                            folderName = confVal;
                            break;
                        case StandardConfigurationEnum.GenCurrentFolderName:
                            if (confAndStateVal.IsUpdated)
                            {
                                isPathInConfig = true;
                            }
                            folderName = confVal;
                            break;
                        case StandardConfigurationEnum.GenCurrentInterruptionOutputFile:
                            if (confAndStateVal.IsUpdated)
                            {
                                isPathInConfig = true;
                            }
                            fileName = confVal;
                            break;
                    }
                }
                if (isPathInConfig)
                {
                    var pqzCustomPathConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PQZ_CUSTOM_PATH);
                    string confVal = string.Empty;
                    if (!resetPath)
                    {
                        // Example: folder "Data" and file "out.txt" become "Data$out.txt", and the
                        // same '$' is passed to GetConfAndVal.
                        confVal = folderName + "$" + fileName;
                    }
                    var customFolderAndFileName = ConnectionGateway.GetConfAndVal(pqzCustomPathConf, confVal, '$');
                    confsToDevContainer.Add(customFolderAndFileName);
                }
            }
            catch (Exception)
            {
                return PQZStatus.CORRUPTED_DATA;
            }

            Tuple<FENROBEXResponse, PQZStatus> resToStatus = null;
            if (confsToDevContainer != null && 0 < confsToDevContainer.Count)
            {
                // Every path write goes out together with StorageMedia set to PATH, in the same
                // binary request.
                confsToDevContainer.AddParamWithValue(StandardConfigurationEnum.StorageMedia, (byte)StorageMedia.PATH);
                resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confsToDevContainer, GatewayConnectionTypeEnum.Binary);
                return resToStatus.Item2;
            }
            // When nothing was edited, no request is made and OK is returned.
            return PQZStatus.OK;
        }

        /// <summary>
        /// Built once from CustomPathConfigurationParametersVal, like the network map, so
        /// LoadCustomFolderConfsSettings has to run first.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetCustomPathWindowConfValState()
        {
            if (this._CustomPathConfEditedMap == null)
            {
                _CustomPathConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (var item in CustomPathConfigurationParametersVal)
                {
                    _CustomPathConfEditedMap.Add(item.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _CustomPathConfEditedMap;
        }

        /// <summary>
        /// Reads CurrentUTC from the device. If the response is OK but has no value, the result is
        /// CURRENT_UTC_TIME_MISSING. If the request itself fails, its status is returned with
        /// PQZDateTime.MinValue.
        /// </summary>
        public override async Task<Tuple<PQZStatus, PQZDateTime>> LoadDeviceTime()
        {
            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentUTC);
            confPrmSet.Add(conf);

            PQZDateTime dateTime = PQZDateTime.MinValue;
            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet);
            if (confsRespData.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse fenrobexResp = confsRespData.Item1;
                var resultFenrobexRecord = (InstantConfigurationRecord)fenrobexResp.GetRecord(0);
                if (resultFenrobexRecord.Configuration.TryGetConfigurationValue(conf, out dateTime))
                {
                    return new Tuple<PQZStatus, PQZDateTime>(PQZStatus.OK, dateTime);
                }
                else
                {
                    return new Tuple<PQZStatus, PQZDateTime>(PQZStatus.CURRENT_UTC_TIME_MISSING, dateTime);
                }
            }
            return new Tuple<PQZStatus, PQZDateTime>(confsRespData.Item2, dateTime);
        }

        /// <summary>
        /// Loads the time settings with two device requests. The first reads CurrentTime and the
        /// two manual-time-request values; the second reads CurrentUTC and appends its entries to
        /// the same container.
        /// </summary>
        public override async Task<PQZStatus> LoadTimeConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentTime);
            confPrmSet.Add(conf);
            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ManualTimeRequest);
            confPrmSet.Add(conf);
            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ManualTimeRequestMinutes);
            confPrmSet.Add(conf);

            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet);
            var status = confsRespData.Item2;
            if (status == PQZStatus.OK)
            {
                FENROBEXResponse fenrobexResp = confsRespData.Item1;
                var resultFenrobexRecord = (InstantConfigurationRecord)fenrobexResp.GetRecord(0);
                // The container is replaced by the first reply before the UTC read. A failed
                // second read then returns its own status while the container already holds the
                // first three values.
                TimeSettingsConfigurationParametersVal = resultFenrobexRecord.Configuration;

                var currentTimeUTCParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentUTC);
                confPrmSet = new HashSet<ConfigurationParameterBase>();
                confPrmSet.Add(currentTimeUTCParam);
                PQZDateTime dateTime = PQZDateTime.MinValue;
                var confsDateRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet);
                status = confsDateRespData.Item2;
                if (status == PQZStatus.OK)
                {
                    var resultSyncDateFenrobexRecord = (InstantConfigurationRecord)confsDateRespData.Item1.GetRecord(0);
                    foreach (var item in resultSyncDateFenrobexRecord.Configuration)
                    {
                        TimeSettingsConfigurationParametersVal.Add(item);
                    }
                }
            }
            else if (TimeSettingsConfigurationParametersVal == null)
            {
                TimeSettingsConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }
            return status;
        }

        /// <summary>
        /// Sends every updated time entry to the device unchanged, in one request. With no edits it
        /// returns OK without contacting the device, and any exception while building the values
        /// gives CORRUPTED_DATA.
        /// </summary>
        public override async Task<PQZStatus> SetTimeSettingsWindowConfs()
        {
            var confPrmValContainer = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var pair in _TimeSettingsConfEditedMap)
                {
                    var confAndStateVal = pair.Value;
                    if (confAndStateVal.IsUpdated == true)
                    {
                        var confPrm = pair.Key;
                        var confVal = confAndStateVal.ConfVal;
                        var confToDev = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                        confPrmValContainer.Add(confToDev);
                    }
                }
            }
            catch (Exception)
            {
                return PQZStatus.CORRUPTED_DATA;
            }

            if (0 < confPrmValContainer.Count)
            {
                var resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confPrmValContainer);
                return resToStatus.Item2;
            }
            return PQZStatus.OK;
        }

        /// <summary>
        /// Built once from TimeSettingsConfigurationParametersVal, so LoadTimeConfsSettings has to
        /// run before the first call.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSettingsWindowConfValState()
        {
            if (this._TimeSettingsConfEditedMap == null)
            {
                _TimeSettingsConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (var item in TimeSettingsConfigurationParametersVal)
                {
                    _TimeSettingsConfEditedMap.Add(item.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _TimeSettingsConfEditedMap;
        }

        /// <summary>
        /// Combines CurrentUTC read from the device with the TimeSyncMode custom setting kept in
        /// the local database. ConfigureAwait(false) lets the rest of the method continue on a
        /// thread-pool thread, so it must not touch UI objects.
        /// </summary>
        public override async Task<PQZStatus> LoadTimeSyncConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentUTC);
            confPrmSet.Add(conf);

            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet).ConfigureAwait(false);
            var status = confsRespData.Item2;
            if (status == PQZStatus.OK)
            {
                FENROBEXResponse fenrobexResp = confsRespData.Item1;
                var resultFenrobexRecord = (InstantConfigurationRecord)fenrobexResp.GetRecord(0);
                TimeSyncSettingsConfigurationParametersVal = resultFenrobexRecord.Configuration;

                var syncTimeModeConf = new CustomConfiguration(CustomConfigurationEnum.TimeSyncMode, FENROBEXType.UINT1);
                HashSet<ConfigurationParameterBase> confPrmSetFromDB = new HashSet<ConfigurationParameterBase>();
                confPrmSetFromDB.Add(syncTimeModeConf);

                var confsRespDataFromDB = await Task.Run(() => FENROBEXApplication.Instance.DataSource.GetDeviceConfs(DeviceIDForDBConfigurations, confPrmSetFromDB));
                // Any database entries are appended. When there are none, a TimeSyncMode value
                // parsed from "0" into the parameter's UINT1 type is added instead, so after a
                // successful device read the container always holds a TimeSyncMode row.
                if (confsRespDataFromDB.Item2.Count > 0)
                {
                    foreach (var item in confsRespDataFromDB.Item2)
                    {
                        TimeSyncSettingsConfigurationParametersVal.Add(item);
                    }
                }
                else
                {
                    var syncTimeModeValue = ConfigurationParametersUtils.GetConfigurationValue(syncTimeModeConf.ParameterType, "0");
                    var confPrm = new ConfigurationParameterAndValue(syncTimeModeConf, syncTimeModeValue, PQZStatus.OK);
                    TimeSyncSettingsConfigurationParametersVal.Add(confPrm);
                }
            }
            else if (TimeSyncSettingsConfigurationParametersVal == null)
            {
                TimeSyncSettingsConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Splits the updated entries by destination. TimeSyncMode goes to the database, an edit on
        /// the CurrentUTC row is written as SNTPServerIP, and other standard parameters go to the
        /// device as they are.
        /// </summary>
        public override async Task<PQZStatus> SetTimeSyncSettingsWindowConfs()
        {
            var confPrmValContainer = new ConfigurationParameterAndValueContainer();
            var confPrmValContainerSync = new ConfigurationParameterAndValueContainer();
            var dbConfs = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var pair in _TimeSyncSettingsConfEditedMap)
                {
                    var confAndStateVal = pair.Value;
                    if (confAndStateVal.IsUpdated == true)
                    {
                        var confPrm = pair.Key;
                        var confVal = confAndStateVal.ConfVal;
                        if (confPrm is CustomConfiguration csConf)
                        {
                            var confToSave = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                            if (csConf.ParameterEnum == CustomConfigurationEnum.TimeSyncMode)
                            {
                                dbConfs.Add(confToSave);
                            }
                        }
                        else
                        {
                            switch (((StandardConfiguration)confPrm).ParameterEnum)
                            {
                                // The text edited in the CurrentUTC row is sent as the
                                // SNTPServerIP value; CurrentUTC itself is not written.
                                case StandardConfigurationEnum.CurrentUTC:
                                    confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SNTPServerIP);
                                    var confToSntpServIP = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                    confPrmValContainer.Add(confToSntpServIP);
                                    break;
                                default:
                                    var confToDev = ConnectionGateway.GetConfAndVal(confPrm, confVal);
                                    confPrmValContainer.Add(confToDev);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return PQZStatus.CORRUPTED_DATA;
            }

            // The device request runs even when no device entries were edited. The database write
            // follows only after it returns OK, so a failed device write leaves the stored
            // TimeSyncMode unchanged.
            var resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confPrmValContainer, GatewayConnectionTypeEnum.Binary);
            if (resToStatus.Item2 == PQZStatus.OK)
            {
                await Task.Run(() => FENROBEXApplication.Instance.DataSource.InsertNewDeviceConf(DeviceIDForDBConfigurations, dbConfs));
            }

            return resToStatus.Item2;
        }

        /// <summary>
        /// Built once from TimeSyncSettingsConfigurationParametersVal, so LoadTimeSyncConfsSettings
        /// has to run before the first call.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSyncSettingsWindowConfValState()
        {
            if (this._TimeSyncSettingsConfEditedMap == null)
            {
                _TimeSyncSettingsConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (var item in TimeSyncSettingsConfigurationParametersVal)
                {
                    _TimeSyncSettingsConfEditedMap.Add(item.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _TimeSyncSettingsConfEditedMap;
        }

        /// <summary>
        /// Builds the main-window container from three sources. Four parameters come from the
        /// device: StorageMedia, PROTOCOL, CurrentConnectionName and STD_PQZ_CUSTOM_PATH. One
        /// PQZFetchType entry is derived from IsHttps, and the thirteen topology, nominal and ratio
        /// parameters come from the local database.
        /// </summary>
        public override async Task<PQZStatus> LoadMainConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmVolatileSet = new HashSet<ConfigurationParameterBase>();
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.StorageMedia);
            confPrmVolatileSet.Add(conf);
            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROTOCOL);
            confPrmVolatileSet.Add(conf);
            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentConnectionName);
            confPrmVolatileSet.Add(conf);
            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PQZ_CUSTOM_PATH);
            confPrmVolatileSet.Add(conf);

            HashSet<ConfigurationParameterBase> confPrmSet = new HashSet<ConfigurationParameterBase>();
            var conf1 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TOPOLOGY);
            confPrmSet.Add(conf1);
            var conf2 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VoltageNominalPrimary);
            confPrmSet.Add(conf2);
            var conf3 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VoltageNominalSecondary);
            confPrmSet.Add(conf3);
            var conf4 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentNominalPrimary);
            confPrmSet.Add(conf4);
            var conf5 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentNominalSecondary);
            confPrmSet.Add(conf5);
            var conf6 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VRatio);
            confPrmSet.Add(conf6);
            var conf7 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IRatio);
            confPrmSet.Add(conf7);
            var conf8 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalPrimary);
            confPrmSet.Add(conf8);
            var conf9 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalSecondary);
            confPrmSet.Add(conf9);
            var conf10 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalPrimary);
            confPrmSet.Add(conf10);
            var conf11 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalSecondary);
            confPrmSet.Add(conf11);
            var conf12 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralRatio);
            confPrmSet.Add(conf12);
            var conf13 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INeutralRatio);
            confPrmSet.Add(conf13);


            // The device reply replaces the container first, and the fetch type and database
            // entries are then appended to that new container.
            var confsRespData = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmVolatileSet, GatewayConnectionTypeEnum.Binary);
            var status = confsRespData.Item2;
            if (status == PQZStatus.OK)
            {
                FENROBEXResponse fenrobexResp = confsRespData.Item1;
                var resultFenrobexRecord = (InstantConfigurationRecord)fenrobexResp.GetRecord(0);
                MainWindowConfigurationParametersVal = resultFenrobexRecord.Configuration;
                // PQZFetchType is not read from the device. It is built as Https or Http from
                // IsHttps, and the enum name is parsed into the parameter's type.
                FetchTypeEnum fetchTypeEnum = IsHttps ? FetchTypeEnum.Https : FetchTypeEnum.Http;
                var confFetchType = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQZFetchType);
                var confFetchTypeVal = ConfigurationParametersUtils.GetConfigurationValue(confFetchType.ParameterType, fetchTypeEnum.ToString());
                var confFetchTypeValAndConf = new ConfigurationParameterAndValue(confFetchType, confFetchTypeVal, PQZStatus.OK);

                MainWindowConfigurationParametersVal.Add(confFetchTypeValAndConf);



                // Each of the thirteen parameters missing from the database gets
                // GetDefaultConfVal's value, so a fully successful load holds all thirteen. A
                // failed database read returns its own status, and the container keeps only the
                // device entries and the fetch type.
                var volatileDBRBResp = await Task.Run(() => FENROBEXApplication.Instance.DataSource.GetDeviceConfs(DeviceIDForDBConfigurations, confPrmSet));
                status = volatileDBRBResp.Item1;
                if (status == PQZStatus.OK)
                {
                    var confsFromDB = volatileDBRBResp.Item2;
                    foreach (var item in confPrmSet)
                    {
                        if (!confsFromDB.TryGetValue(item, out var val))
                        {
                            var defConfVal = GetDefaultConfVal((StandardConfiguration)item);
                            var confToContainer = ConnectionGateway.GetConfAndVal(item, defConfVal.ToString());
                            MainWindowConfigurationParametersVal.Add(confToContainer);
                        }
                        else
                        {
                            MainWindowConfigurationParametersVal.Add(val);
                        }
                    }
                }
            }
            else if (MainWindowConfigurationParametersVal == null)
            {
                MainWindowConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            // Runs on every path, failures included. It recomputes only when a SetMainWindowConfs
            // edit marked the factors stale or they were never computed.
            UpdateMultFactor();

            return status;
           
        }

        /// <summary>
        /// Recomputes the phase and neutral multipliers from the main-window container, and any
        /// parameter that cannot be read counts as 0. Example with the defaults: 400/400 gives a
        /// voltage factor of 1 and (50/50)×(1/1) a current factor of 1. With 11000 primary and 110
        /// secondary voltage, the voltage factor is 100.
        /// </summary>
        private void UpdateMultFactor()
        {
            if (_isNeedToUpdateMultFactors || float.IsNaN(_voltMultFactor))
            {
                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VoltageNominalPrimary),
                    out double VnomPrim))
                    VnomPrim = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VoltageNominalSecondary),
                    out double VnomSec))
                    VnomSec = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentNominalPrimary),
                    out double CnomPrim))
                    CnomPrim = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurrentNominalSecondary),
                    out double CnomSec))
                    CnomSec = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VRatio),
                    out double VRatio))
                    VRatio = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IRatio),
                    out double IRatio))
                    IRatio = 0;


                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalPrimary),
                    out double VnomPrimNeutral))
                    VnomPrimNeutral = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalSecondary),
                    out double VnomSecNeutral))
                    VnomSecNeutral = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalPrimary),
                    out double CnomPrimNeutral))
                    CnomPrimNeutral = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalSecondary),
                    out double CnomSecNeutral))
                    CnomSecNeutral = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralRatio),
                    out double VNeutralRatio))
                    VNeutralRatio = 0;

                if (!MainWindowConfigurationParametersVal.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INeutralRatio),
                 out double INeutralRatio))
                    INeutralRatio = 0;



                // The flag is cleared before computing. If both voltage nominals are 0, the double
                // division yields NaN, and the NaN check above then forces the next call to
                // recompute. A nonzero primary over a zero secondary gives Infinity instead.
                _isNeedToUpdateMultFactors = false;

                _voltMultFactor = CalcVoltMultFactor(VnomPrim, VnomSec);
                _currentMultFactor = CalcCurrentMultFactor(CnomPrim, CnomSec, VRatio, IRatio);

                _voltMultFactorNeutral = CalcVoltMultFactor(VnomPrimNeutral, VnomSecNeutral);
                _currentMultFactorNeutral = CalcCurrentMultFactor(CnomPrimNeutral, CnomSecNeutral, VNeutralRatio, INeutralRatio);
            }
        }

        /// <summary>
        /// Neutral counterparts of _voltMultFactor and _currentMultFactor. UpdateMultFactor
        /// computes them from the neutral nominal and ratio parameters.
        /// </summary>
        private float _voltMultFactorNeutral;
        private float _currentMultFactorNeutral;


        /// <summary>
        /// Routes each updated main-window entry. StorageMedia, CurrentConnectionName and
        /// STD_PQZ_CUSTOM_PATH go to the device; TOPOLOGY goes to the database and may switch
        /// CurFeederID. Everything else goes to the database and marks the multipliers stale.
        /// UpdateMultFactor is private and called only from LoadMainConfsSettings, so new factors
        /// take effect on the next load.
        /// </summary>
        public override async Task<PQZStatus> SetMainWindowConfs(bool isCheckBoxChecked)
        {
            ConfigurationParameterAndValueContainer confsToDevContainer = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer dbConfs = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var pair in _MainWindowConfEditedMap)
                {
                    var confAndStateVal = pair.Value;
                    if (confAndStateVal.IsUpdated == true)
                    {
                        var stdConfPrm = (StandardConfiguration)pair.Key;
                        var confVal = confAndStateVal.ConfVal;
                        var confToDev = ConnectionGateway.GetConfAndVal(stdConfPrm, confVal);
                        if (stdConfPrm.ParameterEnum == FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.StorageMedia ||
                            stdConfPrm.ParameterEnum == FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.CurrentConnectionName ||
                            stdConfPrm.ParameterEnum == FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_PQZ_CUSTOM_PATH)
                        {
                            confsToDevContainer.Add(confToDev);
                        }
                        else if (stdConfPrm.ParameterEnum == StandardConfigurationEnum.TOPOLOGY)
                        {
                            // If the text is neither a TopologyEnum name nor a number, TryParse
                            // leaves topoEnum at the enum's default, and the search below matches
                            // whichever feeder has that topology.
                            Enum.TryParse(confVal, out TopologyEnum topoEnum);
                            _readWriteConfLock.EnterReadLock();
                            try
                            {
                                // The first feeder with the chosen topology becomes current, and
                                // the charts are refreshed while the read lock is still held. With
                                // no match CurFeederID is unchanged, and the value is stored in
                                // the database either way.
                                foreach (var item in FeederToTopologyMAP)
                                {
                                    if (topoEnum == item.Value)
                                    {
                                        CurFeederID = item.Key;
                                        RefreshRealTimeCharts();
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                _readWriteConfLock.ExitReadLock();
                            }
                            dbConfs.Add(confToDev);
                        }
                        else
                        {
                            _isNeedToUpdateMultFactors = true;
                            // With the box unchecked, the neutral parameters follow their phase
                            // counterparts. Direct neutral edits are dropped, and each phase
                            // nominal or ratio is stored twice: once as itself and once as its
                            // neutral twin with the same text. Example: VoltageNominalPrimary =
                            // "11000" also stores VNeutralNominalPrimary = "11000".
                            if (!isCheckBoxChecked)
                            {
                                StandardConfiguration stdConf = stdConfPrm;
                                switch (stdConf.ParameterEnum)
                                {
                                    case StandardConfigurationEnum.CNeutralNominalPrimary:
                                        // continue inside this switch moves on to the next foreach
                                        // item. The add after the switch is therefore reached only
                                        // when the box is checked.
                                        continue;
                                    case StandardConfigurationEnum.CNeutralNominalSecondary:
                                        continue;
                                    case StandardConfigurationEnum.VNeutralNominalPrimary:
                                        continue;
                                    case StandardConfigurationEnum.VNeutralNominalSecondary:
                                        continue;
                                    case StandardConfigurationEnum.INeutralRatio:
                                        continue;
                                    case StandardConfigurationEnum.VNeutralRatio:
                                        continue;
                                    case StandardConfigurationEnum.VoltageNominalPrimary:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalPrimary);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    case StandardConfigurationEnum.VoltageNominalSecondary:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralNominalSecondary);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    case StandardConfigurationEnum.CurrentNominalPrimary:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalPrimary);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    case StandardConfigurationEnum.CurrentNominalSecondary:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CNeutralNominalSecondary);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    case StandardConfigurationEnum.VRatio:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VNeutralRatio);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    case StandardConfigurationEnum.IRatio:
                                        dbConfs.Add(confToDev);
                                        stdConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INeutralRatio);
                                        confToDev = ConnectionGateway.GetConfAndVal(stdConf, confVal);
                                        dbConfs.Add(confToDev);
                                        continue;
                                    default:
                                        dbConfs.Add(confToDev);
                                        continue;
                                }
                            }
                            // With the box checked, every entry, neutral ones included, is stored
                            // exactly as edited.
                            dbConfs.Add(confToDev);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return PQZStatus.CORRUPTED_DATA;
            }
            // The returned status reflects only the device write. The database insert runs
            // afterwards whatever that status was, even when dbConfs is empty.
            PQZStatus pqzStatus = PQZStatus.OK;
            if (0 < confsToDevContainer.Count)
            {
                var resToStatus = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, confsToDevContainer, GatewayConnectionTypeEnum.Binary);
                pqzStatus = resToStatus.Item2;
            }
            await Task.Run(() => FENROBEXApplication.Instance.DataSource.InsertNewDeviceConf(DeviceIDForDBConfigurations, dbConfs));
            return pqzStatus;
        }

        /// <summary>
        /// Built once from MainWindowConfigurationParametersVal. The edit map therefore also holds
        /// the synthesised PQZFetchType and the database entries present at the first call.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetMainWindowConfValState()
        {
            if (this._MainWindowConfEditedMap == null)
            {
                _MainWindowConfEditedMap = new Dictionary<FENROBEX.Data.Configurations.ConfigurationParameterBase, ConfValueAndState>();
                foreach (var item in MainWindowConfigurationParametersVal)
                {
                    _MainWindowConfEditedMap.Add(item.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _MainWindowConfEditedMap;
        }

        /// <summary>
        /// Gives defaults for the database-backed main settings. Topology gets Radial's numeric
        /// value, voltage nominals 400, current nominals 50, ratios 1, and any other parameter 400.
        /// The caller turns the float into text, so 400 becomes "400".
        /// </summary>
        private float GetDefaultConfVal(StandardConfiguration conf)
        {
            switch (conf.ParameterEnum)
            {
                case StandardConfigurationEnum.TOPOLOGY:
                    return (float)TopologyEnum.Radial;
                case StandardConfigurationEnum.VoltageNominalPrimary:
                case StandardConfigurationEnum.VoltageNominalSecondary:
                    return 400;
                case StandardConfigurationEnum.CurrentNominalPrimary:
                case StandardConfigurationEnum.CurrentNominalSecondary:
                    return 50;
                case StandardConfigurationEnum.VRatio:
                case StandardConfigurationEnum.IRatio:
                    return 1;
                case StandardConfigurationEnum.VNeutralNominalPrimary:
                case StandardConfigurationEnum.VNeutralNominalSecondary:
                    return 400;
                case StandardConfigurationEnum.CNeutralNominalPrimary:
                case StandardConfigurationEnum.CNeutralNominalSecondary:
                    return 50;
                case StandardConfigurationEnum.VNeutralRatio:
                case StandardConfigurationEnum.INeutralRatio:
                    return 1;
                default:
                    return 400;
            }
        }

        /// <summary>
        /// Returns the factors last computed by UpdateMultFactor, phase or neutral as chosen by the
        /// flag.
        /// </summary>
        public override float GetVoltMult(bool isNeutral)
        {
            if (!isNeutral)
                return _voltMultFactor;
            return _voltMultFactorNeutral;
        }

        public override float GetCurrentMult(bool isNeutral)
        {
            if (!isNeutral)
                return _currentMultFactor;
            return _currentMultFactorNeutral;
        }

        /// <summary>
        /// The power factor is the product of the current and voltage factors. Example: 100 × 200
        /// gives 20000. Before the first UpdateMultFactor call the voltage factor is still NaN, so
        /// the product is NaN as well.
        /// </summary>
        public override float GetPowerMult(bool isNeutral)
        {
            if (!isNeutral)
                return _currentMultFactor * _voltMultFactor;
            return _currentMultFactorNeutral * _voltMultFactorNeutral;
        }

        /// <summary>
        /// Maps an electrical parameter type to its factor. Any type not listed gets 1, which
        /// leaves values unscaled.
        /// </summary>
        public override float GetMultFactor(ElectricalParamTypeEnum electricalParamTypeEnum)
        {
            switch (electricalParamTypeEnum)
            {
                case ElectricalParamTypeEnum.Volt: return GetVoltMult(false);
                case ElectricalParamTypeEnum.Current: return GetCurrentMult(false);
                case ElectricalParamTypeEnum.Power: return GetPowerMult(false);

                case ElectricalParamTypeEnum.VoltNeutral: return GetVoltMult(true);
                case ElectricalParamTypeEnum.CurrentNeutral: return GetCurrentMult(true);
                case ElectricalParamTypeEnum.PowerNeutral: return GetPowerMult(true);

                default: return 1;
            }
        }

        /// <summary>
        /// Phase and line voltages, average RMS voltage and voltage swells and dips use the phase
        /// voltage factor. Phase currents, NeutralICal, average RMS current, the interruption
        /// threshold and current swells and dips use the phase current factor, and the listed
        /// powers use the phase power factor. Only Neutral, NeutralI and NeutralPower use neutral
        /// factors; anything else, such as Frequency, gets 1.
        /// </summary>
        public override float GetMultFactor(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.PhaseA:
                case PhaseMeasurementEnum.PhaseB:
                case PhaseMeasurementEnum.PhaseC:
                case PhaseMeasurementEnum.PhaseAToB:
                case PhaseMeasurementEnum.PhaseBToC:
                case PhaseMeasurementEnum.PhaseCToA:
                case PhaseMeasurementEnum.PhaseAToC:
                case PhaseMeasurementEnum.PhaseBToA:
                case PhaseMeasurementEnum.PhaseCToB:
                case PhaseMeasurementEnum.AvgRMSVoltage:
                case PhaseMeasurementEnum.Swell_V:
                case PhaseMeasurementEnum.Dip_V:
                    return GetVoltMult(false);
                case PhaseMeasurementEnum.Neutral:
                    return GetVoltMult(true);
                case PhaseMeasurementEnum.PhaseAI:
                case PhaseMeasurementEnum.PhaseBI:
                case PhaseMeasurementEnum.PhaseCI:
                case PhaseMeasurementEnum.NeutralICal:
                case PhaseMeasurementEnum.PhaseAIToC:
                case PhaseMeasurementEnum.PhaseBIToA:
                case PhaseMeasurementEnum.PhaseCIToB:
                case PhaseMeasurementEnum.AvgRMSCurrent:
                case PhaseMeasurementEnum.InterruptionsThreshold:
                case PhaseMeasurementEnum.Swell_I:
                case PhaseMeasurementEnum.Dip_I:
                    return GetCurrentMult(false);
                case PhaseMeasurementEnum.NeutralI:
                    return GetCurrentMult(true);
                case PhaseMeasurementEnum.PositiveActivePower:
                case PhaseMeasurementEnum.PositiveReactivePower:
                case PhaseMeasurementEnum.PositiveSafetyPower:
                case PhaseMeasurementEnum.NegativeActivePower:
                case PhaseMeasurementEnum.NegativeReactivePower:
                case PhaseMeasurementEnum.NegativeSafetyPower:
                case PhaseMeasurementEnum.TotalActivePower:
                case PhaseMeasurementEnum.TotalReactivePower:
                    return GetPowerMult(false);
                case PhaseMeasurementEnum.NeutralPower:
                    return GetPowerMult(true);

                default: return 1;
            }
        }

        /// <summary>
        /// Divides primary by secondary in double precision and narrows the result to float. A zero
        /// secondary gives Infinity or NaN rather than an exception. Example: 11000 / 110 = 100.
        /// </summary>
        private float CalcVoltMultFactor(double primaryPT, double secondaryPT)
        {
            return (float)(primaryPT / secondaryPT);
        }

        /// <summary>
        /// The CT ratio scaled by IRatio over VRatio. Example: CT 500/5 with IRatio 2 and VRatio 1
        /// gives 100 × 2 = 200.
        /// </summary>
        private float CalcCurrentMultFactor(double primaryCT, double secondaryCT, double VRatio, double IRatio)
        {
            return (float)((primaryCT / secondaryCT) * (IRatio / VRatio));
        }

        /// <summary>
        /// Starts as NaN so that UpdateMultFactor computes on its first call even when no edit has
        /// set _isNeedToUpdateMultFactors.
        /// </summary>
        private float _voltMultFactor = float.NaN;
        private float _currentMultFactor;

        /// <summary>
        /// Set by SetMainWindowConfs for any edited entry other than the device-bound ones and
        /// TOPOLOGY, and cleared by UpdateMultFactor.
        /// </summary>
        private bool _isNeedToUpdateMultFactors;

        /// <summary>
        /// These edit maps are created once by their getters and reused afterwards. Parameters that
        /// later loads add to the source containers do not appear in them.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _TimeSettingsConfEditedMap;
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _NetworkConfEditedMap;
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _CustomPathConfEditedMap;
    }
}
