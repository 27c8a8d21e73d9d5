/*
 * Picks which waveform current parameters to plot from the topology and three phase checkboxes,
 * turns the stored values of chosen parameters into chart points, and builds lists of harmonic
 * voltage parameters. GetCurrentPrms first remaps the topology when there is no differential
 * current. It then turns the checkbox states into a selection, through UpdateWaveformSelectionType
 * where more than one box counts, and filters the given parameter list by phase. The same three
 * boxes mean L1, L2 and L3 on some topologies and N, Diff and Max on others. PrepareDataForChart
 * fills a dictionary owned by the caller, keyed by phase, pairing each value with the date string
 * at the same index.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using SharedApp.RealTimeData.Enums;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Returns the subset of allWaveformMsrPrms that matches the checked boxes and reports the
        /// chosen selection through waveformPrmSelectionType. When nothing counts as checked, a new
        /// empty list is returned and allWaveformMsrPrms is not read; otherwise it is filtered with
        /// Where, which keeps the input order.
        /// </summary>
        public static List<NetworkFeederMeasurementParameter> GetCurrentPrms(TopologyEnum topology, bool isDifferentialCurrentExist, List<NetworkFeederMeasurementParameter> allWaveformMsrPrms, bool isCurrent1Checked,
                                                                    bool isCurrent2Checked, bool isCurrent3Checked, out WaveformPrmSelectionType waveformPrmSelectionType)
        {
            waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
            List<NetworkFeederMeasurementParameter> measurementPrmList = null;
            TopologyEnum topologyType = topology;

            // Without a differential current, Aron is handled like monophase, where only box 1
            // counts and only L1 can be kept, and OpenDelta like three-phase open delta. Example:
            // OpenDelta, no differential current, boxes 2 and 3 checked gives SecondAndThirdPhase
            // and keeps the L2 and L3 parameters.
            if (!isDifferentialCurrentExist)
            {
                if (topologyType == TopologyEnum.Aron)
                    topologyType = TopologyEnum.MONOPHASE;
                else if (topologyType == TopologyEnum.OpenDelta)
                    topologyType = TopologyEnum.ThreePhaseOpenDelta;
            }

            // These topologies are filtered by L1, L2 and L3; every other topology falls through
            // to the N, Diff and Max mapping further down.
            if (topologyType == TopologyEnum.ThreePhaseOpenDelta || topologyType == TopologyEnum.WYE || topologyType == TopologyEnum.MONOPHASE)
            {
                // Monophase has a single current, so the state of boxes 2 and 3 is ignored.
                if (topologyType == TopologyEnum.MONOPHASE)
                {
                    if (isCurrent1Checked)
                        waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                    else
                        waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
                }
                else
                {
                    // For WYE and three-phase open delta, all three boxes count.
                    waveformPrmSelectionType = UpdateWaveformSelectionType(isCurrent1Checked, isCurrent2Checked, isCurrent3Checked);
                }

                switch (waveformPrmSelectionType)
                {
                    case WaveformPrmSelectionType.FirstPhaseOnly:
                        // Parameters of any other phase, including N, Diff and Max, are dropped by
                        // these filters.
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L1).ToList();
                        break;
                    case WaveformPrmSelectionType.SecondPhaseOnly:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L2).ToList();
                        break;
                    case WaveformPrmSelectionType.ThirdPhaseOnly:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L3).ToList();
                        break;
                    case WaveformPrmSelectionType.FirstAndSecondPhase:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L1 || msrPrm.Phase == PhaseMeasurementEnum.L2).ToList();
                        break;
                    case WaveformPrmSelectionType.FirstAndThirdPhase:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L1 || msrPrm.Phase == PhaseMeasurementEnum.L3).ToList();
                        break;
                    case WaveformPrmSelectionType.SecondAndThirdPhase:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L2 || msrPrm.Phase == PhaseMeasurementEnum.L3).ToList();
                        break;
                    case WaveformPrmSelectionType.ThreePhases:
                        measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.L1 || msrPrm.Phase == PhaseMeasurementEnum.L2 || msrPrm.Phase == PhaseMeasurementEnum.L3).ToList();
                        break;
                    case WaveformPrmSelectionType.NoPhase:
                        measurementPrmList = new List<NetworkFeederMeasurementParameter>();
                        break;
                }
                // Returning here keeps the N, Diff and Max switch below from replacing this list.
                return measurementPrmList;
            }
            else if (topologyType == TopologyEnum.Aron)
            {
                // Reached only for Aron with a differential current; only box 1 counts, so this
                // path can select N or nothing, never Diff or Max.
                if (isCurrent1Checked)
                    waveformPrmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
                else
                    waveformPrmSelectionType = WaveformPrmSelectionType.NoPhase;
            }
            else
            {
                // Reached for OpenDelta with a differential current and for any topology not
                // handled above.
                waveformPrmSelectionType = UpdateWaveformSelectionType(isCurrent1Checked, isCurrent2Checked, isCurrent3Checked);
            }

            // Here box 1 stands for N, box 2 for Diff and box 3 for Max. Example: boxes 1 and 3
            // checked gives FirstAndThirdPhase, which keeps the N and Max parameters.
            switch (waveformPrmSelectionType)
            {
                case WaveformPrmSelectionType.FirstPhaseOnly:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.N).ToList();
                    break;
                case WaveformPrmSelectionType.SecondPhaseOnly:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.Diff).ToList();
                    break;
                case WaveformPrmSelectionType.ThirdPhaseOnly:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.Max).ToList();
                    break;
                case WaveformPrmSelectionType.FirstAndSecondPhase:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.N || msrPrm.Phase == PhaseMeasurementEnum.Diff).ToList();
                    break;
                case WaveformPrmSelectionType.FirstAndThirdPhase:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.N || msrPrm.Phase == PhaseMeasurementEnum.Max).ToList();
                    break;
                case WaveformPrmSelectionType.SecondAndThirdPhase:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.Diff || msrPrm.Phase == PhaseMeasurementEnum.Max).ToList();
                    break;
                case WaveformPrmSelectionType.ThreePhases:
                    measurementPrmList = allWaveformMsrPrms.Where(msrPrm => msrPrm.Phase == PhaseMeasurementEnum.N || msrPrm.Phase == PhaseMeasurementEnum.Diff || msrPrm.Phase == PhaseMeasurementEnum.Max).ToList();
                    break;
                // An empty list rather than null, so callers can iterate the result directly.
                case WaveformPrmSelectionType.NoPhase:
                    measurementPrmList = new List<NetworkFeederMeasurementParameter>();
                    break;
            }
            return measurementPrmList;
        }


         
        /// <summary>
        /// For each parameter in netFeederMsrPrmList that prmsContainer holds with a non-null value
        /// list, adds one list of points to phToDataMap under that parameter's phase. Parameters
        /// not found, or found with null values, are skipped and add no key. Nothing is returned;
        /// all output goes into the caller's dictionary.
        /// </summary>
        public static void PrepareDataForChart(List<string> dateStringList,
            Dictionary<PhaseMeasurementEnum, List<LineDataPoint>> phToDataMap, List<NetworkFeederMeasurementParameter> netFeederMsrPrmList,  MeasurementParameterAndValuesContainer prmsContainer)
        {         
            for (int index = 0; index < netFeederMsrPrmList.Count; index++)
            {
                var msrPrm = netFeederMsrPrmList[index];
                if (prmsContainer.TryGetValue(msrPrm, out MeasurementParameterAndValues msrPrmAndValues))
                {

                    var measuredValues = msrPrmAndValues.MeasurementValues;
                    float value = 0;
                    if (measuredValues != null)
                    {
                        var dataPoints = new List<LineDataPoint>();
                        // Dictionary.Add throws if the phase is already a key, so the map must not
                        // already hold it and no two parameters in the list may share a phase. The
                        // list is stored before it is filled, and points added afterwards are
                        // visible through the map.
                        phToDataMap.Add(msrPrm.Phase, dataPoints);
                        // dateStringList is read at the same index as the values, so it needs at
                        // least as many entries as each value list. The i-th value is paired with
                        // the i-th date string.
                        for (int msrValueIndex = 0; msrValueIndex < measuredValues.Count; msrValueIndex++)
                        {
                            // Every value must be a BaseDataValue<float>: for any other type the
                            // as cast gives null, and reading Status then throws.
                            var floatBaseValue = measuredValues[msrValueIndex] as BaseDataValue<float>;

                            // A value flagged MeasureError becomes NaN, so the number stored with
                            // a failed reading is not plotted as if it were real.
                            if (floatBaseValue.Status == DataValueStatus.MeasureError)
                                value = float.NaN;
                            else
                                value = floatBaseValue.Value;

                            dataPoints.Add(new LineDataPoint(dateStringList[msrValueIndex], value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps the three checkbox states to a selection, testing combinations with more boxes
        /// before those with fewer. Each of the eight combinations reaches exactly one branch, so
        /// the initial FirstPhaseOnly is always overwritten. Example: only box 2 gives
        /// SecondPhaseOnly; no box gives NoPhase.
        /// </summary>
        private static WaveformPrmSelectionType UpdateWaveformSelectionType(bool is1ChBoxChecked, bool is2ChBoxChecked, bool is3ChBoxChecked)
        {
            WaveformPrmSelectionType prmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;

            if (is1ChBoxChecked && is2ChBoxChecked && is3ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.ThreePhases;
            else if (is1ChBoxChecked && is2ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.FirstAndSecondPhase;
            else if (is2ChBoxChecked && is3ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.SecondAndThirdPhase;
            else if (is1ChBoxChecked && is3ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.FirstAndThirdPhase;
            else if (is1ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.FirstPhaseOnly;
            else if (is2ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.SecondPhaseOnly;
            else if (is3ChBoxChecked)
                prmSelectionType = WaveformPrmSelectionType.ThirdPhaseOnly;
            else
                prmSelectionType = WaveformPrmSelectionType.NoPhase;

            return prmSelectionType;
        }
        /// <summary>
        /// Appends to msrPrmList one voltage parameter per phase of the topology for each harmonic
        /// order from harmonicNum up to and including maxHarmonicNum, in steps of incrementBy.
        /// Example: 3, 9 and 2 on WYE add orders 3, 5, 7 and 9, each as L1N, L2N and L3N, which
        /// makes 12 parameters ordered by harmonic, then phase. If harmonicNum is above
        /// maxHarmonicNum nothing is added, and incrementBy must be positive or the loop never
        /// ends. Topologies without a case add nothing.
        /// </summary>
        private static void AddHarmonicVoltPrms(uint feederNum, TopologyEnum topologyType, List<MeasurementParameterBase> msrPrmList, Group group,
            SyncInterval syncInterval, CalculationBase calcBase, int harmonicNum, int maxHarmonicNum, int incrementBy)
        {
            switch (topologyType)
            {
                case TopologyEnum.MONOPHASE:
                    {
                        while (harmonicNum <= maxHarmonicNum)
                        {
                            // Source and network numbers are fixed at 0, and the average
                            // calculation type is derived from the group.
                            MeasurementParameterBase msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L1N, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            // harmonicNum is a by-value parameter, so advancing it does not change
                            // the caller's variable.
                            harmonicNum += incrementBy;
                        }
                    }
                    break;
                case TopologyEnum.WYE:
                // Three-phase open delta gets the same three phase-to-neutral voltages as WYE.
                case TopologyEnum.ThreePhaseOpenDelta:
                    {
                        while (harmonicNum <= maxHarmonicNum)
                        {
                            MeasurementParameterBase msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L1N, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L2N, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L3N, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            harmonicNum += incrementBy;
                        }
                    }
                    break;
                // Aron gets only the L1_L2 line-to-line voltage for each order.
                case TopologyEnum.Aron:
                    {
                        while (harmonicNum <= maxHarmonicNum)
                        {
                            MeasurementParameterBase msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L1_L2, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            harmonicNum += incrementBy;
                        }
                    }
                    break;
                // OpenDelta gets three line-to-line voltages for each order, added in the order
                // L1_L2, L1L3, L2_L3.
                case TopologyEnum.OpenDelta:
                    {
                        while (harmonicNum <= maxHarmonicNum)
                        {
                            MeasurementParameterBase msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L1_L2, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L1L3, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);
                            msrPrm = new NetworkFeederMeasurementParameter(
                                srcNumber: 0, networkNumber: 0, feederNum, PhaseMeasurementEnum.L2_L3, group, syncInterval, calcBase,
                                QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), harmonicNum);
                            msrPrmList.Add(msrPrm);

                            harmonicNum += incrementBy;
                        }
                    }
                    break;
            }

        }
    }
}
