/*
 * Builds and filters the waveform measurement parameters used to chart voltage and current traces
 * for one feeder. GetWaveformMsrPrms picks voltage and current phases from the wiring topology,
 * and GetVoltPrms narrows the voltage list to the phases whose checkboxes are set.
 * UpdateSeriesCollectionsLowHigh then pours per-phase point lists into three chart series. Phase
 * choice follows one of two naming schemes: AN/BN/CN with Neutral/NEUTRAL1/NEUTRAL2, or
 * AG0/BG1/CG2 with N0G0/N1G1/N2G2. The three methods share no state; callers pass the lists
 * between them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;

using SharedApp.RealTimeData.Enums;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Fills two out lists for feederNum, voltage phases chosen from topologyType and current
        /// phases from a topology that may be remapped when isDifferentialCurrentExist is false. A
        /// topology not named in a switch yields an empty list rather than an error.
        /// </summary>
        public static void GetWaveformMsrPrms(uint feederNum, TopologyEnum topologyType, bool isDifferentialCurrentExist, out List<NetworkFeederMeasurementParameter> voltMsrPrmList, out List<NetworkFeederMeasurementParameter> currentMsrPrmList)
        {
            // Every parameter built below shares this raw group, the minimum real-time sync
            // interval and the default calculation base. Only the phase differs between entries.
            Group waveformGroup = Group.MSR_RAW;
            SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.MIN_REAL_TIME);
            CalculationBase calculationBase = CalculationBase.Default;

            NetworkFeederMeasurementParameter prm;
            // The averaging type comes from the group through the factory, so it stays consistent
            // with waveformGroup if the group is changed.
            AvgCalculationType calculationType = MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(waveformGroup);
            List<NetworkFeederMeasurementParameter> voltMsrPrms = new List<NetworkFeederMeasurementParameter>();

            // Voltage phases by topology: Topology1P2W gives AN; Topology3P3W and Topology3P4W
            // give AN, BN, CN; Single1P2W gives AG0; Single1P3WUD gives AG0, BG1, CG2.
            switch (topologyType)
            {
                case TopologyEnum.Topology1P2W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.AN, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    break;
                case TopologyEnum.Topology3P3W:
                case TopologyEnum.Topology3P4W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.AN, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.BN, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.CN, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    break;
                case TopologyEnum.Single1P2W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.AG0, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    break;
                case TopologyEnum.Single1P3WUD:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.AG0, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.BG1, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.CG2, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    voltMsrPrms.Add(prm);
                    break;
            }

            // The voltage list is final here; the remapping below affects only the current list.
            voltMsrPrmList = voltMsrPrms;

            // A separate copy keeps the voltage choice tied to the caller's topologyType while the
            // current choice may use a substituted one.
            TopologyEnum realTopologyType = topologyType;

            // Without differential current, the single topologies borrow the Neutral-series
            // current phases. Single1P2W becomes Topology1P2W and yields one Neutral entry, while
            // Single1P3WUD becomes Topology3P3W and yields Neutral, NEUTRAL1, NEUTRAL2.
            if (!isDifferentialCurrentExist)
            {
                switch (realTopologyType)
                {
                    case TopologyEnum.Single1P2W:
                        realTopologyType = TopologyEnum.Topology1P2W;
                        break;
                    case TopologyEnum.Single1P3WUD:
                        realTopologyType = TopologyEnum.Topology3P3W;
                        break;
                }
            }

            List<NetworkFeederMeasurementParameter> currentMsrPrms = new List<NetworkFeederMeasurementParameter>();

            // The Single1P2W and Single1P3WUD cases here are reached only when
            // isDifferentialCurrentExist is true, since otherwise they were remapped above.
            switch (realTopologyType)
            {
                case TopologyEnum.Topology1P2W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.Neutral, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    break;
                // Example: Topology3P4W produces three voltage entries (AN, BN, CN) and three
                // current entries (Neutral, NEUTRAL1, NEUTRAL2), all with the same feederNum.
                case TopologyEnum.Topology3P3W:
                case TopologyEnum.Topology3P4W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.Neutral, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.NEUTRAL1, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.NEUTRAL2, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    break;
                case TopologyEnum.Single1P2W:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.N0G0, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    break;
                // With differential current, Single1P3WUD gives N0G0, N1G1, N2G2, matching the
                // AG0, BG1, CG2 voltage phases by index.
                case TopologyEnum.Single1P3WUD:
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.N0G0, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.N1G1, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    prm = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                        PhaseMeasurementEnum.N2G2, waveformGroup, syncInterval, calculationBase, QuantityEnum.Volt, calculationType);
                    currentMsrPrms.Add(prm);
                    break;
            }
            currentMsrPrmList = currentMsrPrms;
        }

        /// <summary>
        /// Refills the chart series from a phase-to-points map, putting each phase's points into
        /// series 0, 1 or 2 by its position in its trio. Voltage and current phases of the same
        /// position share a series.
        /// </summary>
        public static void UpdateSeriesCollectionsLowHigh(List<ObservableCollection<LineDataPoint>> seriesList, Dictionary<PhaseMeasurementEnum, List<LineDataPoint>> phToDataMap)
        {
            // Every series is emptied first, so a series whose phase is absent from the map ends
            // up empty rather than keeping old points.
            foreach (ObservableCollection<LineDataPoint> collection in seriesList)
            {
                collection.Clear();
            }

            // Declared outside the loop and reassigned per map entry by the switch below.
            ObservableCollection<LineDataPoint> collectionWav = null;
            foreach (var phToDataKey in phToDataMap)
            {
                PhaseMeasurementEnum phase = phToDataKey.Key;
                List<LineDataPoint> data = phToDataKey.Value;

                // Index mapping: AN, AG0, Neutral and N0G0 go to series 0; BN, BG1, NEUTRAL1 and
                // N1G1 to series 1; CN, CG2, NEUTRAL2 and N2G2 to series 2. Example: a map holding
                // BN with 3 points and Neutral with 2 points leaves series 1 with 3 points, series
                // 0 with 2, and series 2 empty. seriesList needs at least three entries whenever a
                // third-position phase is present.
                switch (phase)
                {
                    case PhaseMeasurementEnum.AN:
                    case PhaseMeasurementEnum.AG0:
                        collectionWav = seriesList[0];
                        break;
                    case PhaseMeasurementEnum.BN:
                    case PhaseMeasurementEnum.BG1:
                        collectionWav = seriesList[1];
                        break;
                    case PhaseMeasurementEnum.CN:
                    case PhaseMeasurementEnum.CG2:
                        collectionWav = seriesList[2];
                        break;
                    case PhaseMeasurementEnum.Neutral:
                    case PhaseMeasurementEnum.N0G0:
                        collectionWav = seriesList[0];
                        break;
                    case PhaseMeasurementEnum.NEUTRAL1:
                    case PhaseMeasurementEnum.N1G1:
                        collectionWav = seriesList[1];
                        break;
                    case PhaseMeasurementEnum.NEUTRAL2:
                    case PhaseMeasurementEnum.N2G2:
                        collectionWav = seriesList[2];
                        break;
                }
                // Points are appended one by one in list order. If two map keys share a slot,
                // their points land in the same series in dictionary enumeration order.
                for (int j = 0; j < data.Count; j++)
                {
                    collectionWav.Add(data[j]);
                }
            }
        }

        /// <summary>
        /// Returns the subset of allWaveformMsrPrms whose phase matches the checked voltage boxes,
        /// and reports the resulting selection through waveformPrmSelectionType. The topology
        /// decides whether the N-series or G-series phase names are matched.
        /// </summary>
        public static List<NetworkFeederMeasurementParameter> GetVoltPrms(TopologyEnum topology,
            List<NetworkFeederMeasurementParameter> allWaveformMsrPrms, bool isVolt1Checked, bool isVolt2Checked,
            bool isVolt3Checked, out WaveformPrmSelectionType waveformPrmSelectionType)
        {
            // This starting value is overwritten on every path below before it is used.
            waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
            List<NetworkFeederMeasurementParameter> voltMsrPrms = null;

            // These three topologies use the AN/BN/CN names, matching what GetWaveformMsrPrms puts
            // in the voltage list for them.
            if (topology == TopologyEnum.Topology3P3W || topology == TopologyEnum.Topology3P4W || topology == TopologyEnum.Topology1P2W)
            {
                // A one-phase topology consults only isVolt1Checked, so the other two flags are
                // ignored. For example, Topology1P2W with isVolt1Checked false gives NoPhase and
                // an empty list.
                if (topology == TopologyEnum.Topology1P2W)
                {
                    if (isVolt1Checked)
                    {
                        waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    }
                    else
                    {
                        waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                    }
                }
                else
                {
                    // Three-phase topologies combine all three flags through the shared helper.
                    waveformPrmSelectionType = UpdateWaveformSelectionType(isVolt1Checked, isVolt2Checked, isVolt3Checked);
                }


                // Each case filters with Where, so the result keeps the input order. A requested
                // phase missing from allWaveformMsrPrms simply drops out of the result rather than
                // causing an error.
                switch (waveformPrmSelectionType)
                {
                    case WaveformPrmSelectionType.FirstPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.AN).ToList();
                        break;

                    case WaveformPrmSelectionType.SecondPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.BN).ToList();
                        break;

                    case WaveformPrmSelectionType.ThirdPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.CN).ToList();
                        break;

                    case WaveformPrmSelectionType.FirstAndSecondPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AN || msrPrm.Phase == PhaseMeasurementEnum.BN)).ToList();
                        break;
                    case WaveformPrmSelectionType.FirstAndThirdPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AN || msrPrm.Phase == PhaseMeasurementEnum.CN)).ToList();
                        break;

                    case WaveformPrmSelectionType.SecondAndThirdPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.BN || msrPrm.Phase == PhaseMeasurementEnum.CN)).ToList();
                        break;

                    case WaveformPrmSelectionType.ThreePhases:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AN || msrPrm.Phase == PhaseMeasurementEnum.BN || msrPrm.Phase == PhaseMeasurementEnum.CN)).ToList();
                        break;

                    // NoPhase returns a fresh empty list instead of filtering.
                    case WaveformPrmSelectionType.NoPhase:
                        voltMsrPrms = new List<NetworkFeederMeasurementParameter>();
                        break;
                }
            }
            else
            {
                // This branch covers Single1P2W, Single1P3WUD and any topology not named above,
                // all matched against the AG0/BG1/CG2 names.
                if (topology == TopologyEnum.Single1P2W)
                {
                    // As in the three-wire branch, the single-phase case looks only at the first
                    // flag.
                    if (isVolt1Checked)
                    {
                        waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    }
                    else
                    {
                        waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                    }
                }
                else
                {
                    waveformPrmSelectionType = UpdateWaveformSelectionType(isVolt1Checked, isVolt2Checked, isVolt3Checked);
                }


                // These cases mirror the switch above, with AG0, BG1 and CG2 in place of AN, BN
                // and CN.
                switch (waveformPrmSelectionType)
                {
                    case WaveformPrmSelectionType.FirstPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.AG0).ToList();
                        break;

                    case WaveformPrmSelectionType.SecondPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.BG1).ToList();
                        break;

                    case WaveformPrmSelectionType.ThirdPhaseOnly:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.CG2).ToList();
                        break;

                    case WaveformPrmSelectionType.FirstAndSecondPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AG0 || msrPrm.Phase == PhaseMeasurementEnum.BG1)).ToList();
                        break;
                    case WaveformPrmSelectionType.FirstAndThirdPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AG0 || msrPrm.Phase == PhaseMeasurementEnum.CG2)).ToList();
                        break;

                    case WaveformPrmSelectionType.SecondAndThirdPhase:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.BG1 || msrPrm.Phase == PhaseMeasurementEnum.CG2)).ToList();
                        break;

                    case WaveformPrmSelectionType.ThreePhases:
                        voltMsrPrms = allWaveformMsrPrms.Where(msrPrm => (msrPrm.Phase == PhaseMeasurementEnum.AG0 || msrPrm.Phase == PhaseMeasurementEnum.BG1 || msrPrm.Phase == PhaseMeasurementEnum.CG2)).ToList();
                        break;

                    case WaveformPrmSelectionType.NoPhase:
                        voltMsrPrms = new List<NetworkFeederMeasurementParameter>();
                        break;
                }
            }

            // The list returned is a new list built by ToList or by the NoPhase case, separate
            // from allWaveformMsrPrms, though its elements are the same parameter objects.
            return (voltMsrPrms);
        }

    }
}
