/*
 * Builds harmonic-current measurement parameters for one feeder and appends them to a
 * caller-supplied list. The topology decides which phase channels get one parameter for each
 * harmonic order, and the loop walks harmonic orders from harmonicNum up to maxHarmonicNum in
 * steps of incrementBy. Each parameter is created with the same group, sync interval and
 * calculation base. The averaging calculation type for each parameter comes from
 * MeasurementParameterFactory, based on the group.
 */
using System.Collections.Generic;
using FENROBEX.Mobile.Core;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Mobile.Data {
    public partial class DataGridUtils {
        /// <summary>
        /// Computed once, when the DataGridUtils type is first initialized. It is shared by every
        /// part of this partial class.
        /// </summary>
        static readonly int MIN_GRID_ROW_HEIGHT = FENROBEXApplication.DpToPx(47, true);
        /// <summary>
        /// Appends to msrPrmList and never clears or deduplicates it, so calling this twice with
        /// the same arguments adds every parameter twice. incrementBy must be positive for the
        /// loops to end. If harmonicNum starts above maxHarmonicNum, nothing is added. Example:
        /// harmonicNum 2, max 10, incrementBy 2 gives orders 2, 4, 6, 8 and 10. For a three-phase
        /// four-wire topology that yields 15 parameters, ordered A, B, C within each order.
        /// </summary>
        private static void AddHarmonicCurrentPrms(uint feederNum, TopologyEnum topologyType,
                                                List<MeasurementParameterBase> msrPrmList,
                                                Group group, SyncInterval syncInterval,
                                                CalculationBase calcBase, bool isDifferentialCurrentExist,
                                                int harmonicNum, int maxHarmonicNum, int incrementBy) {
            // Each case repeats the same stepping loop. Only the set of phase channels created for
            // each harmonic order differs.
            switch (topologyType) {
                case TopologyEnum.SinglePhaseTwoWires:
                    // Single phase with two wires gives one parameter on phase A-to-neutral for
                    // each order, whatever the value of isDifferentialCurrentExist.
                    while (harmonicNum <= maxHarmonicNum) {
                        NetworkFeederMeasurementParameter msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                        PhaseMeasurementEnum.CurrentPhaseAN, group,
                                                                        syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                        MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                        harmonicNum);
                        msrPrmList.Add(msrParam);

                        harmonicNum += incrementBy;
                    }
                    break;
                // Both four-wire variants share one branch and ignore isDifferentialCurrentExist.
                // They always produce the three phase-to-neutral channels in A, B, C order.
                case TopologyEnum.ThreePhaseFourWires:
                case TopologyEnum.ThreePhaseFourWiresFeederNeutralExist:
                    while (harmonicNum <= maxHarmonicNum) {
                        NetworkFeederMeasurementParameter msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                        PhaseMeasurementEnum.CurrentPhaseAN, group,
                                                                        syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                        MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                        harmonicNum);
                        msrPrmList.Add(msrParam);

                        msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                        PhaseMeasurementEnum.CurrentPhaseBN, group,
                                                                        syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                        MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                        harmonicNum);
                        msrPrmList.Add(msrParam);

                        msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                        PhaseMeasurementEnum.CurrentPhaseCN, group,
                                                                        syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                        MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                        harmonicNum);
                        msrPrmList.Add(msrParam);

                        harmonicNum += incrementBy;
                    }
                    break;
                // One channel for each order. The differential flag picks the A-B channel instead
                // of A-to-neutral.
                case TopologyEnum.SinglePhaseThreeWires:
                    while (harmonicNum <= maxHarmonicNum) {
                        NetworkFeederMeasurementParameter msrParam;
                        if (isDifferentialCurrentExist) {
                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseAB, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                        } else {
                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseAN, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                        }
                        msrPrmList.Add(msrParam);

                        harmonicNum += incrementBy;
                    }
                    break;
                // Three channels for each order. With the differential flag the line pairs AB, BC
                // and CA are used, otherwise the three phase-to-neutral channels. In both cases
                // the order inside a harmonic is fixed, so rows built from the list line up by
                // phase.
                case TopologyEnum.ThreePhaseThreeWires:
                    while (harmonicNum <= maxHarmonicNum) {
                        NetworkFeederMeasurementParameter msrParam;
                        if (isDifferentialCurrentExist) {
                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseAB, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);

                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseBC, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);

                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseCA, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);
                        } else {
                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseAN, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);

                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseBN, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);

                            msrParam = new NetworkFeederMeasurementParameter(0, 0, feederNum,
                                                                            PhaseMeasurementEnum.CurrentPhaseCN, group,
                                                                            syncInterval, calcBase, QuantityEnum.Harmonics,
                                                                            MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group),
                                                                            harmonicNum);
                            msrPrmList.Add(msrParam);
                        }
                        harmonicNum += incrementBy;
                    }
                    break;
                // Any other topology adds nothing, and the list comes back unchanged.
                default:
                    break;
            }
        }

    }
}
