/*
 * Builds the list of measurement parameter descriptors a data grid asks for on one feeder, chosen
 * by which grid is selected, the feeder's topology and a few flags. One static method walks an
 * if/else-if chain over the grid selection type, and each arm runs a switch on the topology that
 * appends NetworkFeederMeasurementParameter objects to a local list in a fixed order. The harmonic
 * voltage and harmonic current arms compute a start order and a step, then pass them and the list
 * to AddHarmonicVoltPrms or AddHarmonicCurrentPrms. No state is kept between calls: each call
 * starts from a new empty list and returns it.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Returns the parameters for feederNum in a fixed order. msrPrmType picks the family of
        /// values (PQ/THD, power, power factor, harmonic grids, phasors, harmonic voltages or
        /// currents), and topologyType picks which phase codes are included. In some arms
        /// isDifferentialCurrentExist swaps plain current codes for Phase_DN, Phase_YN and Phase_Dy
        /// on the two Med topologies. phasorPrmsEnum selects the phasor layout, and
        /// harmonicPrmSelectionType, which defaults to All, only affects the HarmonicVoltage and
        /// HarmonicCurrents arms. A selection type or topology that matches no arm yields an empty
        /// list, not an exception.
        /// </summary>
        public static List<MeasurementParameterBase> GetMsrPrms(uint feederNum, TopologyEnum topologyType,
        bool isDifferentialCurrentExist, SecondarySelectionType msrPrmType, PhasorPrmsEnum phasorPrmsEnum, HarmonicPrmSelectionType harmonicPrmSelectionType = HarmonicPrmSelectionType.All)
        {
            // A new list is created on each call and filled only by appending. The order of the
            // Add calls below is exactly the order callers receive, so moving or reordering a
            // block changes the positions of entries in the result. When msrPrmType matches none
            // of the arms in the chain, nothing is appended and this empty list is returned by the
            // final statement.
            List<MeasurementParameterBase> msrPrms = new List<MeasurementParameterBase>();
            // Used as a scratch variable for each constructed parameter. Every value is added to
            // msrPrms directly after it is built, so no block depends on what an earlier block
            // left here, and the variable is never read after its Add.
            MeasurementParameterBase prm;
            // PQ and THD grids share one arm because they differ only in the Group given to each
            // parameter. The phase codes per topology, the 5min_15min sync interval and the
            // SPACIAL_CAlCULATE base are the same for both selections, so a change to one grid's
            // phase layout here also changes the other's.
            if (msrPrmType == SecondarySelectionType.PqGrid ||
                msrPrmType == SecondarySelectionType.THDGrid)
            {
                // PqGrid maps to Group.PqGroup and THDGrid maps to Group.THD. The same group is
                // passed both as the parameter's group and to
                // InitAvgCalculationTypeAccordingToGroup, so the averaging type of every entry in
                // this arm follows whichever group is chosen on this line.
                Group group = (msrPrmType == SecondarySelectionType.PqGrid ? Group.PqGroup : Group.THD);
                // Each case appends a fixed set of phase codes. A topology that is not listed
                // reaches the default case and adds nothing, so the PQ/THD grid comes back empty
                // for it rather than failing.
                switch (topologyType)
                {
                    // PSR yields two entries: voltage PhaseA first, then current Phase_IA.
                    // isDifferentialCurrentExist is not consulted for this topology.
                    case TopologyEnum.PSR:
                        // Every parameter built in this method passes 0 and 0 as its first two
                        // arguments and feederNum as the third; only the phase code, group, sync
                        // interval, calculation base and, for harmonic entries, a trailing order
                        // vary. In this arm a new SyncInterval is allocated for every call instead
                        // of one being shared as in later arms.
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        break;
                    // Commercial3P3WToD and Commercial3P3WToF fall through to the same block and
                    // produce eight entries: PhaseA, PhaseB, PhaseC and Phase_N, then Phase_IA,
                    // Phase_IB, Phase_IC and Phase_IN. The differential flag plays no part for
                    // these two topologies in this arm.
                    case TopologyEnum.Commercial3P3WToD:
                    case TopologyEnum.Commercial3P3WToF:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_N,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);

                        // The current codes follow all four voltage codes, so for a commercial
                        // feeder positions 0 to 3 hold PhaseA, PhaseB, PhaseC and Phase_N and
                        // positions 4 to 7 hold Phase_IA, Phase_IB, Phase_IC and Phase_IN.
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IN,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        break;

                    // MedP4W40LVToD contributes the Phase_AB voltage entry first and then exactly
                    // one current entry whose phase code depends on isDifferentialCurrentExist.
                    case TopologyEnum.MedP4W40LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        // With the flag true the current slot is Phase_DN; with it false the slot
                        // is Phase_IA. Exactly one entry is added on either path, so this
                        // topology's list has two entries whatever the flag says, and position 1
                        // is always the current slot.
                        if (isDifferentialCurrentExist)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                        }
                        else
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                        }
                        break;

                    // MedP3W20LVToD adds the three line-pair voltage codes Phase_AB, Phase_BC and
                    // Phase_CA, then three current codes chosen by the flag, for six entries in
                    // total.
                    case TopologyEnum.MedP3W20LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                         group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                        msrPrms.Add(prm);

                        // True gives Phase_DN, Phase_YN and Phase_Dy in that order; false gives
                        // Phase_IA, Phase_IB and Phase_IC. Both paths add three entries, so
                        // positions 3 to 5 are the current block on either path.
                        if (isDifferentialCurrentExist)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                        }
                        else
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                             group, new SyncInterval(IntervalSynchronized.fskEdge5min_15min), CalculationBase.SPACIAL_CAlCULATE,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                        }

                        break;

                    // Any topology other than the four handled above leaves the list unchanged for
                    // the PQ/THD grids.
                    default:
                        break;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PowerAmpGrid)
            {
                // Power entries use the 10min_30min interval, unlike the PQ/THD and harmonic arms
                // that use 5min_15min. This single SyncInterval and the calculation base below are
                // created once and passed to every parameter built in this arm.
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge10min_30min);
                // AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP is also the base in the power factor arm
                // and in the three MagnitudeAndAngle phasor arms; every other arm uses
                // SPACIAL_CAlCULATE.
                CalculationBase calculateBase = CalculationBase.AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP;
                switch (topologyType)
                {
                    // PSR and MedP4W40LVToD share a block that yields three entries, all on
                    // Phase_QFundamentalSum, one per group in the order FundamentalPower,
                    // FundamentalSignedPower, FundamentalApparentPower. The averaging type is
                    // looked up separately for each group, so the three entries can carry
                    // different averaging types.
                    case TopologyEnum.PSR:
                    case TopologyEnum.MedP4W40LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalSignedPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalSignedPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalApparentPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalApparentPower));
                        msrPrms.Add(prm);
                        break;
                    // Both commercial topologies and MedP3W20LVToD produce twelve entries: four
                    // phase codes, Phase_QFundamentalSum, Phase_QFundamentalDG,
                    // Phase_HVTransferRatio and Phase_LVTransferRatio, each paired with the same
                    // three groups. The layout is phase-major, so entry 0 is QFundamentalSum with
                    // FundamentalPower, entry 4 is QFundamentalDG with FundamentalSignedPower, and
                    // entry 11 is LVTransferRatio with FundamentalApparentPower.
                    case TopologyEnum.Commercial3P3WToD:
                    case TopologyEnum.Commercial3P3WToF:
                    case TopologyEnum.MedP3W20LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalSignedPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalSignedPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalApparentPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalApparentPower));
                        msrPrms.Add(prm);

                        // Second triple, on Phase_QFundamentalDG with the same three groups in the
                        // same order, occupying positions 3 to 5.
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalDG,
                         Group.FundamentalPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalDG,
                         Group.FundamentalSignedPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalSignedPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalDG,
                         Group.FundamentalApparentPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalApparentPower));
                        msrPrms.Add(prm);

                        // Third triple, on Phase_HVTransferRatio, occupying positions 6 to 8.
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_HVTransferRatio,
                         Group.FundamentalPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_HVTransferRatio,
                         Group.FundamentalSignedPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalSignedPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_HVTransferRatio,
                         Group.FundamentalApparentPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalApparentPower));
                        msrPrms.Add(prm);

                        // Last triple, on Phase_LVTransferRatio, occupying positions 9 to 11.
                        // isDifferentialCurrentExist is not read anywhere in the power arm.
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_LVTransferRatio,
                         Group.FundamentalPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_LVTransferRatio,
                         Group.FundamentalSignedPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalSignedPower));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_LVTransferRatio,
                         Group.FundamentalApparentPower, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalApparentPower));
                        msrPrms.Add(prm);
                        break;

                    // Any other topology returns an empty list from the power arm.
                    default:
                        break;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PowerFactorGrid)
            {
                // Power factor entries use the same 10min_30min interval, calculation base and
                // topology grouping as the power arm, but with two groups per phase code instead
                // of three.
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge10min_30min);
                CalculationBase calculateBase = CalculationBase.AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP;
                switch (topologyType)
                {
                    // PSR and MedP4W40LVToD give two entries on Phase_QFundamentalSum:
                    // FundamentalPF first, then FundamentalDisplacementPF.
                    case TopologyEnum.PSR:
                    case TopologyEnum.MedP4W40LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalDisplacementPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalDisplacementPF));
                        msrPrms.Add(prm);
                        break;
                    // The commercial topologies and MedP3W20LVToD give eight entries:
                    // Phase_QFundamentalSum, Phase_QFundamentalDG, Phase_HVTransferRatio and
                    // Phase_LVTransferRatio, each with FundamentalPF followed by
                    // FundamentalDisplacementPF. Tracing the order, entry 0 is Sum with PF, entry
                    // 3 is DG with displacement PF, and entry 4 is HVTransferRatio with PF.
                    case TopologyEnum.Commercial3P3WToD:
                    case TopologyEnum.Commercial3P3WToF:
                    case TopologyEnum.MedP3W20LVToD:
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                              Group.FundamentalPF, syncInterval, calculateBase,
                              QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalSum,
                         Group.FundamentalDisplacementPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalDisplacementPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalDG,
                         Group.FundamentalPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_QFundamentalDG,
                         Group.FundamentalDisplacementPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalDisplacementPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_HVTransferRatio,
                         Group.FundamentalPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_HVTransferRatio,
                         Group.FundamentalDisplacementPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalDisplacementPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_LVTransferRatio,
                         Group.FundamentalPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalPF));
                        msrPrms.Add(prm);
                        prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_LVTransferRatio,
                         Group.FundamentalDisplacementPF, syncInterval, calculateBase,
                         QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.FundamentalDisplacementPF));
                        msrPrms.Add(prm);
                        break;

                    // Unlisted topologies leave the power factor grid empty.
                    default:
                        break;
                }
            }

            else if (msrPrmType == SecondarySelectionType.HarmonicGrid)
            {
                // The harmonic grid covers orders 1 through 25 on voltage phase codes, with
                // Group.Harmonics, the 5min_15min interval and SPACIAL_CAlCULATE shared by each
                // entry. harmonicPrmSelectionType is not read in this arm, so all 25 orders are
                // produced whatever selection was passed.
                Group group = Group.Harmonics;
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;
                switch (topologyType)
                {
                    case TopologyEnum.PSR:
                        // i runs from 1 to 25 inclusive and is passed as the trailing constructor
                        // argument, the only value that differs between these entries. PSR
                        // therefore yields 25 entries on PhaseA, entry k holding order k + 1.
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }

                        break;
                    // For the commercial topologies each order adds PhaseA, PhaseB and PhaseC
                    // before moving to the next order, giving 75 entries grouped by order: entries
                    // 0 to 2 are order 1, entries 3 to 5 are order 2, and entry 74 is PhaseC at
                    // order 25.
                    case TopologyEnum.Commercial3P3WToD:
                    case TopologyEnum.Commercial3P3WToF:
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }

                        break;
                    // MedP4W40LVToD produces 25 entries on Phase_AB only; the differential flag
                    // does not affect voltage harmonics in this arm.
                    case TopologyEnum.MedP4W40LVToD:
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }
                        break;
                    // MedP3W20LVToD produces 75 entries, three per order in the sequence Phase_AB,
                    // Phase_BC, Phase_CA, so entry 3 × (n − 1) is Phase_AB at order n.
                    case TopologyEnum.MedP3W20LVToD:
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);

                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);

                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }
                        break;

                    // Other topologies add no harmonic entries.
                    default:
                        break;
                }
            }
            else if (msrPrmType == SecondarySelectionType.HarmonicCurrentGrid)
            {
                // The current harmonic grid uses the same orders 1 to 25, Harmonics group,
                // 5min_15min interval and SPACIAL_CAlCULATE base as the voltage harmonic grid, but
                // with current phase codes. For the two Med topologies the flag chooses which
                // codes are used, and harmonicPrmSelectionType is again ignored.
                Group group = Group.Harmonics;
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;
                switch (topologyType)
                {
                    // PSR yields 25 entries on Phase_IA, one per order from 1 to 25.
                    case TopologyEnum.PSR:
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, syncInterval, calculateBase, QuantityEnum.Prm,
                             MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }
                        break;
                    // The commercial topologies yield 75 entries, ordered by harmonic order and,
                    // within each order, Phase_IA, Phase_IB, Phase_IC.
                    case TopologyEnum.Commercial3P3WToD:
                    case TopologyEnum.Commercial3P3WToF:
                        for (int i = 1; i <= 25; i++)
                        {
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, syncInterval, calculateBase, QuantityEnum.Prm,
                             MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                             group, syncInterval, calculateBase, QuantityEnum.Prm,
                             MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                             group, syncInterval, calculateBase, QuantityEnum.Prm,
                             MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                            msrPrms.Add(prm);
                        }
                        break;
                    // The flag is tested once, outside the loop, so all 25 entries use the same
                    // code: Phase_DN when true, Phase_IA when false. The count is 25 on either
                    // path.
                    case TopologyEnum.MedP4W40LVToD:
                        if (isDifferentialCurrentExist)
                        {
                            for (int i = 1; i <= 25; i++)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                            }
                        }
                        else
                        {
                            for (int i = 1; i <= 25; i++)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                            }
                        }
                        break;
                    // With the flag true each order adds Phase_DN, Phase_YN and Phase_Dy; with it
                    // false it adds Phase_IA, Phase_IB and Phase_IC. Both paths give 75 entries,
                    // three per order, in order-major sequence.
                    case TopologyEnum.MedP3W20LVToD:
                        if (isDifferentialCurrentExist)
                        {
                            for (int i = 1; i <= 25; i++)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                            }
                        }
                        else
                        {
                            for (int i = 1; i <= 25; i++)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase, QuantityEnum.Prm,
                                 MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), i);
                                msrPrms.Add(prm);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PhasorVoltage ||
                msrPrmType == SecondarySelectionType.PhasorNormalizeVoltage)
            {
                // MagnitudeAndAngle builds one Group.Phasor entry per voltage code, using the
                // 10min_30min interval and the AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP base. Any
                // other phasorPrmsEnum value goes to the else side, which emits pairs of entries
                // per code instead. PhasorVoltage and PhasorNormalizeVoltage take identical paths;
                // nothing in this method tells the two apart.
                if (phasorPrmsEnum == PhasorPrmsEnum.MagnitudeAndAngle)
                {
                    Group group = Group.Phasor;
                    SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge10min_30min);
                    CalculationBase calculateBase = CalculationBase.AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP;
                    switch (topologyType)
                    {
                        // PSR adds a single PhaseA entry.
                        case TopologyEnum.PSR:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);

                            break;
                        // The commercial topologies add PhaseA, PhaseB and PhaseC, three entries.
                        case TopologyEnum.Commercial3P3WToD:
                        case TopologyEnum.Commercial3P3WToF:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;

                        // MedP4W40LVToD adds a single Phase_AB entry; the differential flag is not
                        // used for voltage phasors.
                        case TopologyEnum.MedP4W40LVToD:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;

                        // MedP3W20LVToD adds Phase_AB, Phase_BC and Phase_CA, three entries.
                        case TopologyEnum.MedP3W20LVToD:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // PhasorSeperated produces two entries per code: an order-1 entry from
                    // Group.Harmonics followed by a Group.phasePower entry. A value that is
                    // neither MagnitudeAndAngle nor PhasorSeperated falls to the final else, which
                    // uses signedUnitPowerFactor as the companion group instead.
                    if (phasorPrmsEnum == PhasorPrmsEnum.PhasorSeperated)
                    {
                        // group carries the harmonic entry of each pair and group2 the companion
                        // entry. Each gets its own averaging type from
                        // InitAvgCalculationTypeAccordingToGroup, so the two halves of a pair can
                        // differ in averaging.
                        Group group = Group.Harmonics;
                        Group group2 = Group.phasePower;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        // The companion entries get their own SyncInterval and calculation base,
                        // holding the same values as the first pair; changing these two lines
                        // affects only the phasePower entries.
                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;
                        switch (topologyType)
                        {
                            // PSR gives two entries on PhaseA. The harmonic entry passes order 1
                            // as its trailing argument, while the phasePower entry uses the
                            // constructor form without an order argument.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;
                            // The commercial topologies give six entries interleaved per code:
                            // PhaseA harmonic, PhaseA phasePower, then the same pair for PhaseB
                            // and PhaseC. Even positions therefore hold harmonic entries and odd
                            // positions hold phasePower entries.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                break;

                            // MedP4W40LVToD gives one pair on Phase_AB, harmonic entry first.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                break;

                            // MedP3W20LVToD gives three pairs, for Phase_AB, Phase_BC and
                            // Phase_CA, six entries with the harmonic entry first in each pair.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                break;
                            default:
                                break;
                        }
                    }
                    else 
                    {
                        // Reached for any phasorPrmsEnum value other than MagnitudeAndAngle and
                        // PhasorSeperated. The codes and pairing match the PhasorSeperated arm,
                        // but the companion group is signedUnitPowerFactor.
                        Group group = Group.Harmonics;
                        Group group2 = Group.signedUnitPowerFactor;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;
                        switch (topologyType)
                        {
                            // Here both entries of each pair pass order 1, unlike the
                            // PhasorSeperated arm where the companion entry passes no order. PSR
                            // gives a single pair on PhaseA.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;
                            // The commercial topologies interleave harmonic and
                            // signedUnitPowerFactor entries for PhaseA, PhaseB and PhaseC, six
                            // entries in all.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                break;

                            // MedP4W40LVToD gives one pair on Phase_AB.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                break;

                            // MedP3W20LVToD gives pairs for Phase_AB, Phase_BC and Phase_CA, six
                            // entries.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                break;
                            default:
                                break;
                        }
                    }

                }
            }

            else if (msrPrmType == SecondarySelectionType.PhasorCurrents ||
                msrPrmType == SecondarySelectionType.PhasorNormalizeCurrents)
            {
                // Current phasors in MagnitudeAndAngle form follow the voltage layout with current
                // codes; on the two Med topologies the differential flag chooses between Phase_DN,
                // Phase_YN, Phase_Dy and plain Phase_IA, Phase_IB, Phase_IC. PhasorCurrents and
                // PhasorNormalizeCurrents take the same path.
                if (phasorPrmsEnum == PhasorPrmsEnum.MagnitudeAndAngle)
                {
                    Group group = Group.Phasor;
                    SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge10min_30min);
                    CalculationBase calculateBase = CalculationBase.AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP;
                    switch (topologyType)
                    {
                        // PSR adds one Phase_IA entry.
                        case TopologyEnum.PSR:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                          group, syncInterval, calculateBase,
                                          QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;
                        // The commercial topologies add Phase_IA, Phase_IB and Phase_IC, three
                        // entries; the flag is not read for them.
                        case TopologyEnum.Commercial3P3WToD:
                        case TopologyEnum.Commercial3P3WToF:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;

                        case TopologyEnum.MedP4W40LVToD:
                            // One entry is added on either path: Phase_DN when the flag is true,
                            // Phase_IA when it is false.
                            if (isDifferentialCurrentExist)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            else
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            break;

                        case TopologyEnum.MedP3W20LVToD:
                            // Three entries on either path: Phase_DN, Phase_YN, Phase_Dy when
                            // true; Phase_IA, Phase_IB, Phase_IC when false.
                            if (isDifferentialCurrentExist)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            else
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // PhasorSeperated current pairs use a Harmonics order-1 entry followed by a
                    // phasePower entry without an order. Unlike the MagnitudeAndAngle arm above,
                    // isDifferentialCurrentExist is not read here: the Med topologies use
                    // Phase_DN, Phase_YN and Phase_Dy whatever the flag says.
                    if (phasorPrmsEnum == PhasorPrmsEnum.PhasorSeperated)
                    {
                        Group group = Group.Harmonics;
                        Group group2 = Group.phasePower;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;
                        switch (topologyType)
                        {
                            // PSR yields the Phase_IA pair, two entries.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;
                            // The commercial topologies yield pairs for Phase_IA, Phase_IB and
                            // Phase_IC, six entries with the harmonic entry first in each pair.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;

                            // MedP4W40LVToD yields one pair on Phase_DN, including when
                            // isDifferentialCurrentExist is false.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;

                            // MedP3W20LVToD yields pairs for Phase_DN, Phase_YN and Phase_Dy, six
                            // entries.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Used for other phasorPrmsEnum values: the same current codes and pairing
                        // as PhasorSeperated, with signedUnitPowerFactor as the companion group
                        // and order 1 passed on both entries of each pair.
                        Group group = Group.Harmonics;
                        Group group2 = Group.signedUnitPowerFactor;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;
                        switch (topologyType)
                        {
                            // PSR yields the Phase_IA pair.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;
                            // The commercial topologies yield pairs for Phase_IA, Phase_IB and
                            // Phase_IC, six entries.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            // MedP4W40LVToD yields the Phase_DN pair; the flag is not consulted.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            // MedP3W20LVToD yields pairs for Phase_DN, Phase_YN and Phase_Dy, six
                            // entries.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            else if (msrPrmType == SecondarySelectionType.PhasorVoltageAndCurrents ||
                msrPrmType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
            {
                // The combined arm lists voltage entries before current entries for each topology,
                // using the same codes as the separate voltage and current arms. In
                // MagnitudeAndAngle form the Med topologies consult the differential flag for the
                // current part only, never for the voltage codes.
                if (phasorPrmsEnum == PhasorPrmsEnum.MagnitudeAndAngle)
                {
                    Group group = Group.Phasor;
                    SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge10min_30min);
                    CalculationBase calculateBase = CalculationBase.AQ_ALGO_SPACIAL_CAlCULATE_ALGO_LINE_UP;
                    switch (topologyType)
                    {
                        // PSR adds PhaseA, then Phase_IA, two entries.
                        case TopologyEnum.PSR:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);

                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                          group, syncInterval, calculateBase,
                                          QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;
                        // The commercial topologies add PhaseA, PhaseB, PhaseC, then Phase_IA,
                        // Phase_IB, Phase_IC, six entries; positions 0 to 2 are voltage and
                        // positions 3 to 5 are current.
                        case TopologyEnum.Commercial3P3WToD:
                        case TopologyEnum.Commercial3P3WToF:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            break;

                        // MedP4W40LVToD adds Phase_AB first, then Phase_DN or Phase_IA depending
                        // on the flag, two entries on either path.
                        case TopologyEnum.MedP4W40LVToD:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            if (isDifferentialCurrentExist)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            else
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            break;

                        // MedP3W20LVToD adds three line-pair voltage codes, then three current
                        // codes picked by the flag, six entries on either path. With the flag
                        // false, for example, the list is Phase_AB, Phase_BC, Phase_CA, Phase_IA,
                        // Phase_IB, Phase_IC.
                        case TopologyEnum.MedP3W20LVToD:
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                             group, syncInterval, calculateBase,
                             QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                            msrPrms.Add(prm);
                            if (isDifferentialCurrentExist)
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            else
                            {
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group));
                                msrPrms.Add(prm);
                            }
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // PhasorSeperated for voltage and current emits a harmonic and phasePower pair
                    // per code, voltage codes first. As in the current-only separated arm, the Med
                    // topologies use Phase_DN and the related codes without reading
                    // isDifferentialCurrentExist.
                    if (phasorPrmsEnum == PhasorPrmsEnum.PhasorSeperated)
                    {
                        Group group = Group.Harmonics;
                        Group group2 = Group.phasePower;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;

                        switch (topologyType)
                        {
                            // PSR adds pairs for PhaseA and Phase_IA, four entries.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;
                            // The commercial topologies add pairs for PhaseA, PhaseB, PhaseC,
                            // Phase_IA, Phase_IB and Phase_IC, twelve entries; entry 6 is the
                            // Phase_IA harmonic entry and entry 11 the Phase_IC phasePower entry.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;


                            // MedP4W40LVToD adds pairs for Phase_AB and Phase_DN, four entries.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;

                            // MedP3W20LVToD adds pairs for Phase_AB, Phase_BC, Phase_CA, Phase_DN,
                            // Phase_YN and Phase_Dy, twelve entries.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2));
                                msrPrms.Add(prm);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Used for other phasorPrmsEnum values: the same codes and order as the
                        // separated arm above, but the companion group is signedUnitPowerFactor
                        // and its entries also carry order 1.
                        Group group = Group.Harmonics;
                        Group group2 = Group.signedUnitPowerFactor;
                        SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;

                        SyncInterval syncInterval2 = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                        CalculationBase calculateBase2 = CalculationBase.SPACIAL_CAlCULATE;
                        switch (topologyType)
                        {
                            // PSR adds the PhaseA pair, then the Phase_IA pair, four entries.
                            case TopologyEnum.PSR:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                break;
                            // The commercial topologies add six pairs, voltage codes then current
                            // codes, twelve entries.
                            case TopologyEnum.Commercial3P3WToD:
                            case TopologyEnum.Commercial3P3WToF:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.PhaseC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_IC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            // MedP4W40LVToD adds the Phase_AB pair, then the Phase_DN pair.
                            case TopologyEnum.MedP4W40LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            // MedP3W20LVToD adds six pairs from Phase_AB through Phase_Dy, twelve
                            // entries.
                            case TopologyEnum.MedP3W20LVToD:
                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_AB,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_BC,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_CA,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_DN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_YN,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group, syncInterval, calculateBase,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group), 1);
                                msrPrms.Add(prm);

                                prm = new NetworkFeederMeasurementParameter(0, 0, feederNum, PhaseMeasurementEnum.Phase_Dy,
                                 group2, syncInterval2, calculateBase2,
                                 QuantityEnum.Prm, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(group2), 1);
                                msrPrms.Add(prm);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            else if (msrPrmType == SecondarySelectionType.HarmonicVoltage ||
                msrPrmType == SecondarySelectionType.HarmonicVoltageWithoutFundamental)
            {
                // None exits early, before any helper call. Because the arms of the chain are
                // exclusive, no earlier arm has added anything, so the returned list is empty.
                if (harmonicPrmSelectionType == HarmonicPrmSelectionType.None)
                {
                    return msrPrms;
                }
                // These three settings match the harmonic grid arm; here they are handed to the
                // helper instead of being used directly.
                Group group = Group.Harmonics;
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;
                // start is the first harmonic order handed to the helper. It stays 1 unless the
                // without-fundamental type or the Fundamental selection moves it.
                int start = 1;
                // For the without-fundamental type, order 1 is skipped: Odd starts at 3 and every
                // other selection starts at 2.
                if (msrPrmType == SecondarySelectionType.HarmonicVoltageWithoutFundamental)
                {
                    if(harmonicPrmSelectionType == HarmonicPrmSelectionType.Odd)
                    {
                        start = 3;
                    }
                    else
                    {
                        start = 2;
                    }
                }
                else if (harmonicPrmSelectionType == HarmonicPrmSelectionType.Fundamental)
                {
                    // The Fundamental selection with the fundamental included makes a separate
                    // call with start 1, end 1 and step 2, then start is set to 2 for the main
                    // call below. The Fundamental selection on the without-fundamental type never
                    // reaches this call, because that type takes the branch above.
                    AddHarmonicVoltPrms(feederNum, topologyType, msrPrms, group, syncInterval, calculateBase, start, 1, 2);
                    start = 2;
                }
                // jump is the step passed to the helper: 1 for All, and 2 for every other
                // selection that gets this far, since None has already returned.
                int jump = 1;
                if (harmonicPrmSelectionType != HarmonicPrmSelectionType.All)
                {
                    jump = 2;
                }
                // Traced values for start, end and step: with the fundamental, All gives 1, 25, 1
                // and Odd gives 1, 25, 2, while Fundamental gives the extra 1, 1, 2 call and then
                // 2, 25, 2. Without the fundamental, All gives 2, 25, 1, Odd gives 3, 25, 2 and
                // Fundamental gives 2, 25, 2. msrPrms is passed so the helper works on the same
                // list this method returns.
                AddHarmonicVoltPrms(feederNum, topologyType, msrPrms, group, syncInterval, calculateBase, start, 25, jump);
            }
            else if (msrPrmType == SecondarySelectionType.HarmonicCurrents ||
                msrPrmType == SecondarySelectionType.HarmonicCurrentWithoutFundamental)
            {
                // Same early exit as the voltage arm: None returns the list with nothing in it.
                if (harmonicPrmSelectionType == HarmonicPrmSelectionType.None)
                {
                    return msrPrms;
                }
                Group group = Group.Harmonics;
                SyncInterval syncInterval = new SyncInterval(IntervalSynchronized.fskEdge5min_15min);
                CalculationBase calculateBase = CalculationBase.SPACIAL_CAlCULATE;
                // start and jump follow the same rules as for harmonic voltages. The only
                // difference in the helper calls is that isDifferentialCurrentExist is forwarded.
                int start = 1;
                if (msrPrmType == SecondarySelectionType.HarmonicCurrentWithoutFundamental)
                {

                    if (harmonicPrmSelectionType == HarmonicPrmSelectionType.Odd)
                    {
                        start = 3;
                    }
                    else
                    {
                        start = 2;
                    }
                }
                else if (harmonicPrmSelectionType == HarmonicPrmSelectionType.Fundamental)
                {
                    // With the fundamental included and the Fundamental selection, the first call
                    // passes start 1, end 1 and step 2, and start then moves to 2 for the main
                    // call.
                    AddHarmonicCurrentPrms(feederNum, topologyType, msrPrms, group, syncInterval, calculateBase, isDifferentialCurrentExist, 
                        start, 1, 2);
                    start = 2;
                }
                int jump = 1;
                if (harmonicPrmSelectionType != HarmonicPrmSelectionType.All)
                {
                    jump = 2;
                }
                // The values match the voltage trace: HarmonicCurrentWithoutFundamental with Odd
                // passes 3, 25, 2; HarmonicCurrents with All passes 1, 25, 1; HarmonicCurrents
                // with Fundamental passes 1, 1, 2 and then 2, 25, 2.
                AddHarmonicCurrentPrms(feederNum, topologyType, msrPrms, group, syncInterval, calculateBase, isDifferentialCurrentExist,start, 25, jump);
            }
            // Reached by every path except the two None early exits. Selection types that match no
            // arm return the empty list created at the top.
            return msrPrms;
        }
    }
}
