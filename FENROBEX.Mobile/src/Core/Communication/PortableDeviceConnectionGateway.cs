/*
 * Reads and writes the power-quality configuration of a portable device through the
 * FENROBEXApplication singleton. It keeps two caches: PQConfigurationParametersVal for the whole
 * device view, and PQCurrentConfigurationParametersVal for the one channel being edited. Each load
 * first fetches standard parameters with GetInstantConfiguration, then fetches the clamp's own
 * parameters with an operation request, merges them, and writes nominal voltages into the
 * inherited PhaseToNominalMap. Edits are tracked in ConfValueAndState maps built from those
 * caches, so each Get...ConfValState method must run before its matching Set... method, which
 * sends only entries flagged IsUpdated. Clamp-simulation edits are sent as a separate clamp
 * operation after the plain values are written.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Connection gateway for portable devices.
    /// </summary>
    public class PortableDeviceConnectionGateway : G4DeviceConnectionGateway
    {
        /// <summary>
        /// Edit-tracking map for the single-channel view, with one ConfValueAndState per parameter
        /// in PQCurrentConfigurationParametersVal. GetCurrentConfValState rebuilds it, and
        /// SetCurrentPowerQualityConfs reads a copy of it.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _PQCurrentConfEditedMap;
        /// <summary>
        /// Edit-tracking map for the device-wide view. GetPQConfValState builds it once, and
        /// SetPowerQualityConfs reads it. It stays null until GetPQConfValState is first called.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _PQConfEditedMap;
        /// <summary>
        /// Values for one channel. After a device load it holds everything the
        /// instant-configuration record returned plus the clamp values. After a load from another
        /// window it holds only the channel's entries copied from PQConfigurationParametersVal.
        /// </summary>
        public ConfigurationParameterAndValueContainer PQCurrentConfigurationParametersVal { get; set; }
        /// <summary>
        /// Device-wide cache of standard and clamp values. LoadPowerQualityConfs replaces it.
        /// LoadCurrentPowerQualityConfs overwrites single entries in it through the indexer,
        /// keeping it in step with a channel reload.
        /// </summary>
        public ConfigurationParameterAndValueContainer PQConfigurationParametersVal { get; set; }

        /// <summary>
        /// Raised with null event args, only at the end of a successful device load in
        /// LoadCurrentPowerQualityConfs.
        /// </summary>
        public event EventHandler RefreshPortablePQWindow;

        /// <summary>
        /// Builds one request set covering the feeder type, the phase topologies, and the voltage,
        /// polarity and ratio parameters of channels 5 to 9, fetches it in one call, then merges
        /// the clamp parameters. Returns the get status when the get fails, ResponseRecordNotFound
        /// when the record has no configuration, and otherwise the clamp status.
        /// </summary>
        public override async Task<PQZStatus> LoadPowerQualityConfs()
        {
            // A HashSet, so a parameter that compares equal to one already added is requested only
            // once.
            HashSet<ConfigurationParameterBase> confParametersList = new HashSet<ConfigurationParameterBase>();

            //Device Configuration
            ConfigurationParameterBase FeederTypeConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FeederTypeConf);
            confParametersList.Add(FeederTypeConf);

            //Phase 1 Configuration
            StandardConfiguration primaryNominalVoltagegPhase1 = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalVoltage);
            // Nominal voltage on channel 12. Its value later feeds the DeltaU entries of the
            // nominal map.
            ChannelConfiguration secNominalVoltagegPh1Ch12 = new ChannelConfiguration(primaryNominalVoltagegPhase1, 12u);
            confParametersList.Add(secNominalVoltagegPh1Ch12);

            //Phase 2 configuration
            ConfigurationParameterBase phase2TopologyConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Phase2Topology);
            confParametersList.Add(phase2TopologyConf);

            //Phase 3 configuration
            ConfigurationParameterBase phase3TopologyConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Phase3Topology);
            confParametersList.Add(phase3TopologyConf);

            // Phase 4 topology is requested with phases 2 and 3 but is not read back anywhere in
            // this method.
            ConfigurationParameterBase phase4TopologyConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Phase4Topology);
            confParametersList.Add(phase4TopologyConf);

            //Nominal voltages
            StandardConfiguration primaryNominalVoltagegResidual = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrimaryNominalVoltage);

            // The same local is reused for each channel. Each instance is added before the next
            // one replaces it, so the primary-nominal entries for channels 5, 6, 7 and 8 all reach
            // the set.
            ChannelConfiguration secNominalVoltagegResidualCh5 = new ChannelConfiguration(primaryNominalVoltagegResidual, 5u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(primaryNominalVoltagegResidual, 6u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(primaryNominalVoltagegResidual, 7u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(primaryNominalVoltagegResidual, 8u);
            confParametersList.Add(secNominalVoltagegResidualCh5);

            // Secondary nominal voltage for channels 5 to 8, added the same way as the primary
            // values above.
            StandardConfiguration secondaryNominalVoltageResidual = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SecondaryNominalVoltage);

            secNominalVoltagegResidualCh5 = new ChannelConfiguration(secondaryNominalVoltageResidual, 5u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(secondaryNominalVoltageResidual, 6u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(secondaryNominalVoltageResidual, 7u);
            confParametersList.Add(secNominalVoltagegResidualCh5);
            secNominalVoltagegResidualCh5 = new ChannelConfiguration(secondaryNominalVoltageResidual, 8u);
            confParametersList.Add(secNominalVoltagegResidualCh5);

            // These four nominal-voltage objects are kept in their own locals because they are
            // used again below as lookup keys when filling the nominal map.
            StandardConfiguration primaryNominalVoltage = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalVoltage);

            ChannelConfiguration nominalVoltageCh5 = new ChannelConfiguration(primaryNominalVoltage, 5u);
            confParametersList.Add(nominalVoltageCh5);
            ChannelConfiguration nominalVoltageCh6 = new ChannelConfiguration(primaryNominalVoltage, 6u);
            confParametersList.Add(nominalVoltageCh6);
            ChannelConfiguration nominalVoltageCh7 = new ChannelConfiguration(primaryNominalVoltage, 7u);
            confParametersList.Add(nominalVoltageCh7);
            ChannelConfiguration nominalVoltageCh8 = new ChannelConfiguration(primaryNominalVoltage, 8u);
            confParametersList.Add(nominalVoltageCh8);

            // Polarity reaches channel 9, while the nominal voltages above stop at channel 8.
            StandardConfiguration polarityCh = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Polarity);
            ChannelConfiguration polarityCh5 = new ChannelConfiguration(polarityCh, 5u);
            confParametersList.Add(polarityCh5);
            ChannelConfiguration polarityCh6 = new ChannelConfiguration(polarityCh, 6u);
            confParametersList.Add(polarityCh6);
            ChannelConfiguration polarityCh7 = new ChannelConfiguration(polarityCh, 7u);
            confParametersList.Add(polarityCh7);
            ChannelConfiguration polarityCh8 = new ChannelConfiguration(polarityCh, 8u);
            confParametersList.Add(polarityCh8);
            ChannelConfiguration polarityCh9 = new ChannelConfiguration(polarityCh, 9u);
            confParametersList.Add(polarityCh9);

            //Ratio Configuration
            StandardConfiguration VRatioStd = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VRatio);
            StandardConfiguration IRatioStd = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IRatio);

            StandardConfiguration VRatioCurrentCh;
            StandardConfiguration IRatioCurrentCh;
            // Inclusive range, so five channels each add a VRatio and an IRatio entry, ten
            // parameters in all.
            for(uint ch = 5; ch <= 9; ch++)
            {
                VRatioCurrentCh = new ChannelConfiguration(VRatioStd, ch);
                confParametersList.Add(VRatioCurrentCh);

                IRatioCurrentCh = new ChannelConfiguration(IRatioStd, ch);
                confParametersList.Add(IRatioCurrentCh);
            }

            // Guid.Empty is passed as the first argument on every device call in this class. Item1
            // carries the response and Item2 the status.
            var getInstantConfigurationResult = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confParametersList);

            PQZStatus getConfStatus = getInstantConfigurationResult.Item2;

            if (getConfStatus == PQZStatus.OK)
            {
                FENROBEXResponse response = getInstantConfigurationResult.Item1;
                InstantConfigurationRecord instRecord = (InstantConfigurationRecord)response.GetRecord(0);
                ConfigurationParameterAndValueContainer clampConfValContainer = new ConfigurationParameterAndValueContainer();
                // The clamp request uses -1 as the operation code instead of a channel number. It
                // runs before the null check below, so it is issued even when that check then
                // returns ResponseRecordNotFound.
                PQZStatus loadClampConfStatus = await LoadClampData(-1, clampConfValContainer);

                if (instRecord.Configuration == null)
                {
                    return PQZStatus.ResponseRecordNotFound;
                }

                // From here on the cache refers to the record's configuration, even if the clamp
                // step below fails.
                this.PQConfigurationParametersVal = instRecord.Configuration;

                // When the clamp load fails, the cache keeps the standard values only, the
                // topology and nominal maps stay unchanged, and the clamp status is returned.
                if (loadClampConfStatus == PQZStatus.OK)
                {
                    this.PQConfigurationParametersVal.AddRange(clampConfValContainer);

                    // The feeder type is read as a byte and cast to TopologyEnum. It is stored
                    // under feeder key 1, the same key this method uses for the nominal map.
                    if (this.PQConfigurationParametersVal.TryGetConfigurationValue<byte>(FeederTypeConf, out byte feederTypeValue))
                    {
                        this.FeederToTopologyMAP[1u] = (TopologyEnum)feederTypeValue;
                    }

                    // Entries are written only if PhaseToNominalMap already holds a dictionary for
                    // key 1. This method never creates that dictionary.
                    if (this.PhaseToNominalMap.TryGetValue(1u, out Dictionary<PhaseMeasurementEnum, float> phase2NominalMap))
                    {
                        // The device stores doubles and the map holds floats. For example, 230.0
                        // on channel 12 becomes 230f in DeltaU12, DeltaU21 and DeltaU1. A missing
                        // value leaves those entries as they were.
                        if (this.PQConfigurationParametersVal.TryGetConfigurationValue<double>(secNominalVoltagegPh1Ch12, out double nominalPh1))
                        {
                            phase2NominalMap[PhaseMeasurementEnum.DeltaU12] = (float)nominalPh1;
                            phase2NominalMap[PhaseMeasurementEnum.DeltaU21] = (float)nominalPh1;
                            phase2NominalMap[PhaseMeasurementEnum.DeltaU1] = (float)nominalPh1;
                        }

                        // Each of channels 5 to 7 sets both a phase entry and a residual entry.
                        // For example, channel 5 feeds PhaseU10 and ResidualU10.
                        if (this.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalVoltageCh5, out double nominalCh5))
                        {
                            phase2NominalMap[PhaseMeasurementEnum.PhaseU10] = (float)nominalCh5;
                            phase2NominalMap[PhaseMeasurementEnum.ResidualU10] = (float)nominalCh5;
                        }

                        if (this.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalVoltageCh6, out double nominalCh6))
                        {
                            phase2NominalMap[PhaseMeasurementEnum.PhaseU11] = (float)nominalCh6;
                            phase2NominalMap[PhaseMeasurementEnum.ResidualU11] = (float)nominalCh6;
                        }

                        if (this.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalVoltageCh7, out double nominalCh7))
                        {
                            phase2NominalMap[PhaseMeasurementEnum.PhaseU12] = (float)nominalCh7;
                            phase2NominalMap[PhaseMeasurementEnum.ResidualU12] = (float)nominalCh7;
                        }

                        // Channel 8 sets only PhaseU13, with no residual entry.
                        if (this.PQConfigurationParametersVal.TryGetConfigurationValue<double>(nominalVoltageCh8, out double nominalCh8))
                        {
                            phase2NominalMap[PhaseMeasurementEnum.PhaseU13] = (float)nominalCh8;
                        }
                    }

                    // Clearing these locals does not touch PQConfigurationParametersVal, which
                    // holds its own reference to the configuration.
                    instRecord = null;
                    clampConfValContainer = null;
                }

                // Once the get succeeded, the clamp status decides the result.
                return loadClampConfStatus;
            }

            // Reached only when the get failed. A previously loaded cache is kept, and a null one
            // becomes empty, so GetPQConfValState can still enumerate it.
            if (this.PQConfigurationParametersVal == null)
            {
                this.PQConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return getConfStatus;
        }

        /// <summary>
        /// Sends every device-wide edit marked IsUpdated in one SetInstantConfiguration call.
        /// GetPQConfValState must have created _PQConfEditedMap first.
        /// </summary>
        public async Task<PQZStatus> SetPowerQualityConfs()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            try
            {
                // Runs before the edits are collected, so it happens even when collecting then
                // fails.
                this.RefreshRealTimeCharts();
                // If GetPQConfValState was never called, this map is null. Enumerating it throws,
                // and the catch below turns that into PQZPlatformError.
                foreach (KeyValuePair<ConfigurationParameterBase, ConfValueAndState> confAndState in this._PQConfEditedMap)
                {
                    ConfigurationParameterBase conf = confAndState.Key;
                    ConfValueAndState valueAndState = confAndState.Value;

                    // Untouched entries are skipped, so only edited parameters are written.
                    if (valueAndState.IsUpdated)
                    {
                        string value = valueAndState.ConfVal;
                        // GetConfAndVal turns the edited string into a typed parameter-value pair
                        // for this parameter.
                        ConfigurationParameterAndValue confAndVal = GetConfAndVal(conf, value, '0');

                        container.Add(confAndVal);
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception while collecting, including one thrown by GetConfAndVal, means
                // nothing at all is sent.
                return PQZStatus.PQZPlatformError;
            }

            // An empty container is still sent when no entry was edited.
            var setConfResult = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            PQZStatus status = setConfResult.Item2;
            return status;
        }

        /// <summary>
        /// Creates the device-wide edit map lazily, with one fresh ConfValueAndState per cached
        /// parameter. Later calls return the same map, so edits persist between calls and a later
        /// reload does not rebuild it.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetPQConfValState()
        {
            if (this._PQConfEditedMap == null)
            {
                this._PQConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                // Enumerates PQConfigurationParametersVal, which must be non-null on the first
                // call. A failed LoadPowerQualityConfs still leaves it non-null.
                foreach (ConfigurationParameterAndValue confAndVal in this.PQConfigurationParametersVal)
                {
                    this._PQConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }
            return this._PQConfEditedMap;
        }


        /// <summary>
        /// Loads one channel's standard and clamp parameters into
        /// PQCurrentConfigurationParametersVal. With isFromAnotherWindow it copies them from the
        /// device-wide cache without a device call and returns OK. Otherwise it queries the device
        /// and writes the fresh values back into PQConfigurationParametersVal.
        /// </summary>
        public async Task<PQZStatus> LoadCurrentPowerQualityConfs(uint chNum, bool isFromAnotherWindow)
        {
            HashSet<ConfigurationParameterBase> confParametersList = new HashSet<ConfigurationParameterBase>();

            StandardConfiguration configuration_primaryNominalVoltage6 = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrimaryNominalVoltage);
            ChannelConfiguration primaryChConf = new ChannelConfiguration(configuration_primaryNominalVoltage6, chNum);
            confParametersList.Add(primaryChConf);

            StandardConfiguration configuration_secondaryNominalVoltage6 = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SecondaryNominalVoltage);
            ChannelConfiguration secondaryChConf = new ChannelConfiguration(configuration_secondaryNominalVoltage6, chNum);
            confParametersList.Add(secondaryChConf);

            StandardConfiguration configurationRangevoltage = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalVoltage);
            ChannelConfiguration nominalChConf = new ChannelConfiguration(configurationRangevoltage, chNum);
            confParametersList.Add(nominalChConf);

            var Connectiontypes_polarity6 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Polarity);
            ChannelConfiguration polarityChConf = new ChannelConfiguration((StandardConfiguration)Connectiontypes_polarity6, chNum);
            confParametersList.Add(polarityChConf);

            StandardConfiguration configuration_VRatio = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VRatio);
            StandardConfiguration configuration_IRatio = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IRatio);
            StandardConfiguration VRatioCurrentCh = new ChannelConfiguration(configuration_VRatio, chNum);
            StandardConfiguration IRatioCurrentCh = new ChannelConfiguration(configuration_IRatio, chNum);
            confParametersList.Add(VRatioCurrentCh);
            confParametersList.Add(IRatioCurrentCh);

            // A single out variable shared by every TryGetValue below, so it always holds the
            // result of the latest lookup.
            ConfigurationParameterAndValue val = default;

            ConfigurationParameterBase portableClampTypeConf;
            ConfigurationParameterBase clampSimulationConf;
            ConfigurationParameterBase HWRangeConf;
            ConfigurationParameterBase clampSimulationOptionsConf;
            ConfigurationParameterBase HWRangeOptionsConf;
            // Picks the five clamp-related custom parameters for channels 5 to 9. Any other chNum
            // uses the channel 5 parameters.
            switch (chNum)
            {
                case 5:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh5ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh5, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh5, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh5, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh5, FENROBEXType.MultipleString);
                        break;

                    }
                case 6:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh6ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh6, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh6, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh6, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh6, FENROBEXType.MultipleString);
                        break;

                    }
                case 7:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh7ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh7, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh7, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh7, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh7, FENROBEXType.MultipleString);
                        break;

                    }
                case 8:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh8ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh8, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh8, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh8, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh8, FENROBEXType.MultipleString);
                        break;

                    }
                case 9:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh9ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh9, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh9, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh9, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh9, FENROBEXType.MultipleString);
                        break;

                    }
                // For example, chNum 12 still looks up and writes the channel 5 clamp parameters.
                default:
                    {
                        portableClampTypeConf = new CustomConfiguration(CustomConfigurationEnum.PortableCh5ClampType, FENROBEXType.INT2);
                        clampSimulationConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationCh5, FENROBEXType.INT2);
                        HWRangeConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeCh5, FENROBEXType.REAL4);
                        clampSimulationOptionsConf = new CustomConfiguration(CustomConfigurationEnum.ClampSimulationOptionsCh5, FENROBEXType.SubHWDetection);
                        HWRangeOptionsConf = new CustomConfiguration(CustomConfigurationEnum.HWRangeOptionsCh5, FENROBEXType.MultipleString);
                        break;
                    }
            }

            // This branch only reads the cached device-wide values and makes no device call.
            if (isFromAnotherWindow)
            {
                bool ok = false;
                if (PQCurrentConfigurationParametersVal != null) //not the first time is opening the window, so we save the clamp information, to do not lose it when we reload the device configuration from the other window
                {
                    ok = PQCurrentConfigurationParametersVal.TryGetValue(portableClampTypeConf, out val);
                }
                // The channel cache is replaced here, even if the device-wide cache turns out to
                // be null.
                PQCurrentConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
                if (this.PQConfigurationParametersVal != null) //avoid crash if the connection has been broken
                {
                    // Copies each standard and clamp parameter for the channel that exists in the
                    // cache. Missing ones are skipped, so the result may hold fewer than eleven
                    // entries.
                    if (PQConfigurationParametersVal.TryGetValue(primaryChConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(secondaryChConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(nominalChConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(polarityChConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(VRatioCurrentCh, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(IRatioCurrentCh, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }

                    if (PQConfigurationParametersVal.TryGetValue(portableClampTypeConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(clampSimulationConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(HWRangeConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(clampSimulationOptionsConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                    if (PQConfigurationParametersVal.TryGetValue(HWRangeOptionsConf, out val))
                    {
                        PQCurrentConfigurationParametersVal.Add(val);
                    }
                }

            }
            else
            {
                // Requests only the six standard parameters here. The clamp values come from the
                // separate operation below.
                var getInstantConfigurationResult = await FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confParametersList);
                PQZStatus status = getInstantConfigurationResult.Item2;
                if (status == PQZStatus.OK)
                {
                    FENROBEXResponse response = getInstantConfigurationResult.Item1;
                    InstantConfigurationRecord instRecord = (InstantConfigurationRecord)response.GetRecord(0);
                    ConfigurationParameterAndValueContainer clampConfValContainer = new ConfigurationParameterAndValueContainer();

                    // Unlike LoadPowerQualityConfs, the clamp request here names the channel, for
                    // example 7 for chNum 7.
                    PQZStatus loadClampConfStatus = await LoadClampData((int)chNum, clampConfValContainer);


                    // This returns before the channel cache is touched, so the previous
                    // PQCurrentConfigurationParametersVal stays in place.
                    if (instRecord.Configuration == null)
                    {
                        return PQZStatus.ResponseRecordNotFound;
                    }

                    //Here we get all the configuration from the PQ, not just the specified in current configuration.
                    PQCurrentConfigurationParametersVal = instRecord.Configuration;

                    // Each fetched standard value overwrites the matching entry in the device-wide
                    // cache, so both views agree after a reload.
                    if (PQCurrentConfigurationParametersVal.TryGetValue(primaryChConf, out val))
                    {
                        PQConfigurationParametersVal[primaryChConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(secondaryChConf, out val))
                    {
                        PQConfigurationParametersVal[secondaryChConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(nominalChConf, out val))
                    {
                        PQConfigurationParametersVal[nominalChConf] = val;
                    }

                    if (PQCurrentConfigurationParametersVal.TryGetValue(polarityChConf, out val))
                    {
                        PQConfigurationParametersVal[polarityChConf] = val;
                    }

                    if (PQCurrentConfigurationParametersVal.TryGetValue(VRatioCurrentCh, out val))
                    {
                        PQConfigurationParametersVal[VRatioCurrentCh] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(IRatioCurrentCh, out val))
                    {
                        PQConfigurationParametersVal[IRatioCurrentCh] = val;
                    }

                    // A clamp failure returns after the standard values have been synchronised,
                    // but before the clamp values are merged, the nominal map is updated and the
                    // refresh event is raised.
                    if (loadClampConfStatus != PQZStatus.OK)
                    {
                        return loadClampConfStatus;
                    }

                    // Clamp values join the channel cache first, then the five per-channel clamp
                    // parameters are copied into the device-wide cache the same way.
                    PQCurrentConfigurationParametersVal.AddRange(clampConfValContainer);
                    if (PQCurrentConfigurationParametersVal.TryGetValue(portableClampTypeConf, out val))
                    {
                        PQConfigurationParametersVal[portableClampTypeConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(clampSimulationConf, out val))
                    {
                        PQConfigurationParametersVal[clampSimulationConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(HWRangeConf, out val))
                    {
                        PQConfigurationParametersVal[HWRangeConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(clampSimulationOptionsConf, out val))
                    {
                        PQConfigurationParametersVal[clampSimulationOptionsConf] = val;
                    }
                    if (PQCurrentConfigurationParametersVal.TryGetValue(HWRangeOptionsConf, out val))
                    {
                        PQConfigurationParametersVal[HWRangeOptionsConf] = val;
                    }

                    // Needs both an existing nominal dictionary for CurFeederID and a readable
                    // nominal voltage for the channel. Otherwise the map is left unchanged.
                    if (this.PhaseToNominalMap.TryGetValue(CurFeederID, out Dictionary<PhaseMeasurementEnum, float> nominalMap) && PQCurrentConfigurationParametersVal.TryGetConfigurationValue<double>(nominalChConf, out double nominalV))
                    {
                        // Channels 5 to 7 set a phase entry and a residual entry. Channels 8 and 9
                        // set one phase entry each, for example 230.0 on channel 9 becomes
                        // PhaseU20 = 230f. Other values of chNum set nothing.
                        switch (chNum)
                        {
                            case 5:
                                {
                                    nominalMap[PhaseMeasurementEnum.PhaseU10] = (float)nominalV;
                                    nominalMap[PhaseMeasurementEnum.ResidualU10] = (float)nominalV;
                                    break;

                                }
                            case 6:
                                {
                                    nominalMap[PhaseMeasurementEnum.PhaseU11] = (float)nominalV;
                                    nominalMap[PhaseMeasurementEnum.ResidualU11] = (float)nominalV;
                                    break;
                                }
                            case 7:
                                {
                                    nominalMap[PhaseMeasurementEnum.PhaseU12] = (float)nominalV;
                                    nominalMap[PhaseMeasurementEnum.ResidualU12] = (float)nominalV;
                                    break;
                                }
                            case 8:
                                {
                                    nominalMap[PhaseMeasurementEnum.PhaseU13] = (float)nominalV;
                                    break;
                                }
                            case 9:
                                {
                                    nominalMap[PhaseMeasurementEnum.PhaseU20] = (float)nominalV;
                                    break;
                                }
                        }
                    }

                    // Raised only on this fully successful path.
                    RefreshPortablePQWindow?.Invoke(this, null);
                }
                else
                {
                    // On a failed get an existing channel cache is kept, and a null one becomes
                    // empty so GetCurrentConfValState can enumerate it.
                    if (PQCurrentConfigurationParametersVal == null)
                    {
                        PQCurrentConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
                    }
                }

                // The device status is returned here, so the OK at the end is reached only from
                // the isFromAnotherWindow branch.
                return status;

            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Sends the single-channel edits. Plain parameters go in one SetInstantConfiguration call.
        /// Clamp-simulation edits are collected into a separate container and sent with a
        /// SetConfParamInClamp operation, only after that write succeeds. GetCurrentConfValState
        /// must have built _PQCurrentConfEditedMap first.
        /// </summary>
        public async Task<PQZStatus> SetCurrentPowerQualityConfs()
        {
            // Edited parameters that are not clamp-simulation ones.
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            // Parameters for the clamp operation: for each edited clamp simulation, the clamp
            // type, the simulation value and an operation code naming the channel.
            ConfigurationParameterAndValueContainer confOp = new ConfigurationParameterAndValueContainer();
            try
            {
                // The loop reads a copy, so changes to the shared map made while it runs cannot
                // break the enumeration.
                Dictionary<ConfigurationParameterBase, ConfValueAndState> local_PQCurrentConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>(this._PQCurrentConfEditedMap);
                foreach (KeyValuePair<ConfigurationParameterBase, ConfValueAndState> confAndState in local_PQCurrentConfEditedMap)
                {
                    ConfigurationParameterBase conf = confAndState.Key;
                    ConfValueAndState valueAndState = confAndState.Value;

                    if (valueAndState.IsUpdated)
                    {
                        string value = valueAndState.ConfVal;
                        // Converted before the branches below, so a clamp-simulation value is
                        // prepared the same way as a plain one.
                        ConfigurationParameterAndValue confAndVal = GetConfAndVal(conf, value, '0');

                        // For example, if only ClampSimulationCh5 was edited and the clamp type
                        // was not, confOp ends up as the last loaded PortableCh5ClampType, the new
                        // ClampSimulationCh5 value, and OperationCode 5.
                        if (conf is CustomConfiguration && ((CustomConfiguration)conf).ParameterEnum == CustomConfigurationEnum.ClampSimulationCh5)
                        {
                            ConfigurationParameterBase confTrend = new CustomConfiguration(CustomConfigurationEnum.PortableCh5ClampType, FENROBEXType.INT2);
                            // A clamp type missing from the edit map is treated as unedited, with
                            // "-1" as its value.
                            if (!local_PQCurrentConfEditedMap.TryGetValue(confTrend, out ConfValueAndState presentValueTrend))
                            {
                                presentValueTrend = new ConfValueAndState(false, "-1");
                            }

                            ConfigurationParameterAndValue confAndValTrend;
                            // An edited clamp type takes its new value, and an unedited one takes
                            // the value last loaded into PQCurrentConfigurationParametersVal. The
                            // "-1" placeholder is converted only if neither exists.
                            if (presentValueTrend.IsUpdated)
                            {
                                confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                            }
                            else
                            {
                                //this is the case of a disconnected device, presentValue cannot be retrieved, so we need the last saved from the background.
                                if (!this.PQCurrentConfigurationParametersVal.TryGetValue(confTrend, out confAndValTrend))
                                {
                                    //this should not happen
                                    confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                                }
                            }
                            // The clamp type is added before the simulation value and the
                            // operation code.
                            confOp.Add(confAndValTrend);

                            confOp.Add(confAndVal);

                            // The operation code carries the channel number, 5 here.
                            confOp.AddParamWithValue<int>(StandardConfigurationEnum.OperationCode, 5);
                            continue;//the operation request will be done afterwards
                        }
                        else if (conf is CustomConfiguration && ((CustomConfiguration)conf).ParameterEnum == CustomConfigurationEnum.ClampSimulationCh6)
                        {
                            // Same pairing as for channel 5, with the channel 6 clamp type and
                            // OperationCode 6.
                            ConfigurationParameterBase confTrend = new CustomConfiguration(CustomConfigurationEnum.PortableCh6ClampType, FENROBEXType.INT2);
                            if (!local_PQCurrentConfEditedMap.TryGetValue(confTrend, out ConfValueAndState presentValueTrend))
                            {
                                presentValueTrend = new ConfValueAndState(false, "-1");
                            }

                            ConfigurationParameterAndValue confAndValTrend;
                            if (presentValueTrend.IsUpdated)
                            {
                                confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                            }
                            else
                            {
                                //this is the case of a disconnected device, presentValue cannot be retrieved, so we need the last saved from the background.
                                if (!this.PQCurrentConfigurationParametersVal.TryGetValue(confTrend, out confAndValTrend))
                                {
                                    //this should not happen
                                    confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                                }
                            }
                            confOp.Add(confAndValTrend);

                            confOp.Add(confAndVal);

                            confOp.AddParamWithValue<int>(StandardConfigurationEnum.OperationCode, 6);
                            continue;//the operation request will be done afterwards
                        }
                        else if (conf is CustomConfiguration && ((CustomConfiguration)conf).ParameterEnum == CustomConfigurationEnum.ClampSimulationCh7)
                        {
                            // Same pairing as for channel 5, with the channel 7 clamp type and
                            // OperationCode 7.
                            ConfigurationParameterBase confTrend = new CustomConfiguration(CustomConfigurationEnum.PortableCh7ClampType, FENROBEXType.INT2);
                            if (!local_PQCurrentConfEditedMap.TryGetValue(confTrend, out ConfValueAndState presentValueTrend))
                            {
                                presentValueTrend = new ConfValueAndState(false, "-1");
                            }

                            ConfigurationParameterAndValue confAndValTrend;
                            if (presentValueTrend.IsUpdated)
                            {
                                confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                            }
                            else
                            {
                                //this is the case of a disconnected device, presentValue cannot be retrieved, so we need the last saved from the background.
                                if (!this.PQCurrentConfigurationParametersVal.TryGetValue(confTrend, out confAndValTrend))
                                {
                                    //this should not happen
                                    confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                                }
                            }
                            confOp.Add(confAndValTrend);

                            confOp.Add(confAndVal);

                            confOp.AddParamWithValue<int>(StandardConfigurationEnum.OperationCode, 7);
                            continue;//the operation request will be done afterwards
                        }
                        else if (conf is CustomConfiguration && ((CustomConfiguration)conf).ParameterEnum == CustomConfigurationEnum.ClampSimulationCh8)
                        {
                            // Same pairing as for channel 5, with the channel 8 clamp type and
                            // OperationCode 8.
                            ConfigurationParameterBase confTrend = new CustomConfiguration(CustomConfigurationEnum.PortableCh8ClampType.ToString(), FENROBEXType.INT2);
                            if (!local_PQCurrentConfEditedMap.TryGetValue(confTrend, out ConfValueAndState presentValueTrend))
                            {
                                presentValueTrend = new ConfValueAndState(false, "-1");
                            }

                            ConfigurationParameterAndValue confAndValTrend;
                            if (presentValueTrend.IsUpdated)
                            {
                                confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                            }
                            else
                            {
                                //this is the case of a disconnected device, presentValue cannot be retrieved, so we need the last saved from the background.
                                if (!this.PQCurrentConfigurationParametersVal.TryGetValue(confTrend, out confAndValTrend))
                                {
                                    //this should not happen
                                    confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                                }
                            }
                            confOp.Add(confAndValTrend);

                            confOp.Add(confAndVal);

                            confOp.AddParamWithValue<int>(StandardConfigurationEnum.OperationCode, 8);
                            continue;//the operation request will be done afterwards
                        }
                        else if (conf is CustomConfiguration && ((CustomConfiguration)conf).ParameterEnum == CustomConfigurationEnum.ClampSimulationCh9)
                        {
                            // Same pairing as for channel 5, with the channel 9 clamp type and
                            // OperationCode 9.
                            ConfigurationParameterBase confTrend = new CustomConfiguration(CustomConfigurationEnum.PortableCh9ClampType, FENROBEXType.INT2);
                            if (!local_PQCurrentConfEditedMap.TryGetValue(confTrend, out ConfValueAndState presentValueTrend))
                            {
                                presentValueTrend = new ConfValueAndState(false, "-1");
                            }

                            ConfigurationParameterAndValue confAndValTrend;
                            if (presentValueTrend.IsUpdated)
                            {
                                confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                            }
                            else
                            {
                                //this is the case of a disconnected device, presentValue cannot be retrieved, so we need the last saved from the background.
                                if (!this.PQCurrentConfigurationParametersVal.TryGetValue(confTrend, out confAndValTrend))
                                {
                                    //this should not happen
                                    confAndValTrend = GetConfAndVal(confTrend, presentValueTrend.ConfVal, '0');
                                }
                            }
                            confOp.Add(confAndValTrend);

                            confOp.Add(confAndVal);

                            confOp.AddParamWithValue<int>(StandardConfigurationEnum.OperationCode, 9);
                            continue;//the operation request will be done afterwards
                        }

                        // Only non-clamp-simulation edits reach this line.
                        container.Add(confAndVal);

                    }
                }
            }
            catch(Exception e)
            {
                // Any exception while collecting means neither the write nor the clamp operation
                // is sent, and the charts are not refreshed.
                return PQZStatus.PQZPlatformError;
            }

            // Sent even when container is empty, for example when only a clamp simulation was
            // edited. The clamp operation below depends on its status.
            var setConfResult = await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            PQZStatus status = setConfResult.Item2;

            // The clamp operation runs only after a successful write and only when at least one
            // clamp-simulation edit was collected. Its status then replaces the write status.
            if (status == PQZStatus.OK && 0 < confOp.Count)
            {
                var operationResponse = await FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.SetConfParamInClamp, confOp);
                status = operationResponse.Item2;
            }
            
            // Runs after both sends, whatever status they returned.
            this.RefreshRealTimeCharts();
            return status;
        }

        /// <summary>
        /// Rebuilds the channel edit map on every call, so any unsent edits from an earlier call
        /// are dropped. It must run after a load has set PQCurrentConfigurationParametersVal.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetCurrentConfValState()
        {
            this._PQCurrentConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
            // One untouched ConfValueAndState per parameter currently in the channel cache,
            // including the extra parameters a device load brings in.
            foreach (ConfigurationParameterAndValue confAndVal in this.PQCurrentConfigurationParametersVal)
            {
                this._PQCurrentConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
            }
            return this._PQCurrentConfEditedMap;
        }

        /// <summary>
        /// Asks the clamp for its configuration through a GetConfParamFromClamp operation and
        /// appends each returned pair to the caller's container. Values are appended only when the
        /// status is OK, and the status is returned either way.
        /// </summary>
        private async Task<PQZStatus> LoadClampData(int chNum, ConfigurationParameterAndValueContainer confContainerForResult)
        {
            StandardConfiguration configuration_deviceDefinition = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OperationCode);
            // The channel number goes through GetConfAndVal as text, for example 7 becomes "7" and
            // the device-wide load's -1 becomes "-1".
            ConfigurationParameterAndValue val = GetConfAndVal(configuration_deviceDefinition, chNum.ToString(), '0');
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>()
            {
                val
            });
            
            // Callers pass a fresh container, so after this call it holds only the clamp results.
            var loadClampResult = await FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.GetConfParamFromClamp, container);
            PQZStatus status = loadClampResult.Item2;
            if (status == PQZStatus.OK)
            {
                // The first record of the response is read as an OperationResponseRecord.
                OperationResponseRecord opResponseRecord = ((FENROBEXRecordsContainer)loadClampResult.Item1).GetRecord(0) as OperationResponseRecord;

                // Pairs are appended in the order the response lists them.
                foreach (ConfigurationParameterAndValue confAndVal in opResponseRecord.OperationConfigurationResult)
                {
                    confContainerForResult.Add(confAndVal);
                }
            }

            return status;
        }
    }
}
