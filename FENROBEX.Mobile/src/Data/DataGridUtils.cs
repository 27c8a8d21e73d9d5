/*
 * Builds the empty starting rows for a real-time data grid, based on the kind of measurement view
 * selected and the wiring topology. GetGridRows picks a row class and a label scheme from the
 * view: measurement parameters, power amplitudes, power factor, harmonics or phasors. It picks the
 * number and names of rows from the topology, leaving every value cell as an empty string to be
 * filled later. Each call returns a new ObservableCollection, so no rows are shared between calls.
 * Unsupported combinations return null, except two phasor cases that return an empty collection.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.DataGrid;
using System.Collections.ObjectModel;
using FENROBEX.Translator;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Static, so one value is shared by every user of DataGridUtils; it starts false and
        /// GetGridRows leaves it unchanged.
        /// </summary>
        public static bool IsDataGridCorrect { set; get; } = false;
        /// <summary>
        /// Number of harmonic rows GetGridRows builds. The loops run from 1 to this value
        /// inclusive, so 25 gives labels H1 through H25 and never an H0 row. Changing it changes
        /// the length of every harmonic grid alike.
        /// </summary>
        private const short HARMONIC_NUM = 25;
        /// <summary>
        /// Public count with the same value, 25, declared separately from the private row count, so
        /// changing one does not change the other.
        /// </summary>
        public const short HARMONIC_NUM_CHART = 25;

        /// <summary>
        /// The outer branch on msrPrmType chooses the row class and label scheme. The inner branch
        /// on topologyType chooses which rows and how many. Callers must handle three outcomes: a
        /// filled collection, an empty collection, or null.
        /// </summary>
        public static ObservableCollection<BaseGridRow> GetGridRows(
            uint feederNum, TopologyEnum topologyType, SecondarySelectionType msrPrmType)
        {
            // Reused for each new row; once added, only the collection holds the reference.
            BaseGridRow row;
            // An ObservableCollection keeps insertion order, so the order of the Add calls below
            // is the order in which callers see the rows.
            ObservableCollection<BaseGridRow> rows = new ObservableCollection<BaseGridRow>();

            #region THD
            // The harmonic-distortion and THD views share one label set: one row per voltage and
            // current channel, named by the enum Description text, with three empty value cells.
            if (msrPrmType == SecondarySelectionType.HarmonicDistortionGrid || msrPrmType == SecondarySelectionType.THDGrid)
            {
                // One phase yields two rows, U1 then I1.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    // The label is the Description of the enum member, so changing that text
                    // changes the row label shown.
                    row = new MsrPrmGridRow(PhaseMeasurementEnum.U1.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.I1.Description(), "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    // Both four-wire topologies, with and without neutral, produce the same eight
                    // rows here: voltages U1, U2, U3, UN, then currents I1, I2, I3, IN.
                    row = new MsrPrmGridRow(PhaseMeasurementEnum.U1.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.U2.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.U3.Description(), "", "", "");
                    rows.Add(row);

                    // The neutral row is added for both four-wire cases, not only the one whose
                    // name mentions a neutral.
                    row = new MsrPrmGridRow(PhaseMeasurementEnum.UN.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.I1.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.I2.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.I3.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.IN.Description(), "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    // SingleMonophase uses the line-to-line label set, giving two rows, UAB then
                    // IA.
                    row = new MsrPrmGridRow(PhaseMeasurementEnum.UAB.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.IA.Description(), "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    // OnePlusTwoWhere2UnitsMonophase gives six rows: voltages UAB, UBC, UCA, then
                    // currents IA, IB, IC, with no neutral rows.
                    row = new MsrPrmGridRow(PhaseMeasurementEnum.UAB.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.UBC.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.UCA.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.IA.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.IB.Description(), "", "", "");
                    rows.Add(row);

                    row = new MsrPrmGridRow(PhaseMeasurementEnum.IC.Description(), "", "", "");
                    rows.Add(row);
                }
                else
                {
                    // Any other topology drops the partly built collection and returns null, so
                    // callers must check for null before using the result.
                    return null;
                }
            }
            #endregion
            else if (msrPrmType == SecondarySelectionType.PowerAmpGrid)
            {
                // Power amplitude rows use literal labels instead of enum descriptions, and each
                // has three empty value cells.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    // One phase gets the single row "1" and no "Total" row.
                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("1", "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    // Both four-wire cases give per-phase rows "1", "2", "3" followed by "Total",
                    // four rows in all.
                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("1", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("2", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("3", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("Total", "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    // SingleMonophase, like OnePhase, gets one row and no total.
                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("1", "", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    // OnePlusTwoWhere2UnitsMonophase gets the same four rows as the four-wire
                    // cases.
                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("1", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("2", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("3", "", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerAmpGridRow("Total", "", "", "");
                    rows.Add(row);
                }
                else
                {
                    // An unlisted topology returns null here too.
                    return null;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PowerFactorGrid)
            {
                // Power factor rows follow the same labels and counts per topology as the power
                // amplitude grid: one row, or "1", "2", "3", "Total". They carry two empty value
                // cells instead of three.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("1", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("1", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("2", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("3", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("Total", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("1", "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("1", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("2", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("3", "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PowerFactorGridRow("Total", "", "");
                    rows.Add(row);
                }
                else
                {
                    // An unlisted topology returns null.
                    return null;
                }
            }

            else if (msrPrmType == SecondarySelectionType.HarmonicGrid || msrPrmType == SecondarySelectionType.HarmonicCurrentGrid)
            {
                // Both harmonic views build HARMONIC_NUM rows labelled "H" followed by the
                // harmonic order. The row class decides how many value columns each row has, and
                // the topology decides which class is used.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    // Starting at 1 gives "H1" as the first label and, with HARMONIC_NUM at 25,
                    // "H25" as the last.
                    for (int i = 1; i <= HARMONIC_NUM; i++)
                    {
                        // The single-phase harmonic row has one empty value cell.
                        row = new HarmonicSinglePhaseGridRow("H" + i, "");
                        rows.Add(row);
                    }
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    // Four-wire topologies use the three-phase row class, with three empty value
                    // cells per harmonic order. That is still 25 rows, not 75.
                    for (int i = 1; i <= HARMONIC_NUM; i++)
                    {
                        row = new HarmonicThreePhaseGridRow("H" + i, "", "", "");
                        rows.Add(row);
                    }
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    // SingleMonophase shares the one-column layout of OnePhase.
                    for (int i = 1; i <= HARMONIC_NUM; i++)
                    {
                        row = new HarmonicSinglePhaseGridRow("H" + i, "");
                        rows.Add(row);
                    }
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    // OnePlusTwoWhere2UnitsMonophase shares the three-column layout of the
                    // four-wire cases.
                    for (int i = 1; i <= HARMONIC_NUM; i++)
                    {
                        row = new HarmonicThreePhaseGridRow("H" + i, "", "", "");
                        rows.Add(row);
                    }
                }
                else
                {
                    // An unlisted topology returns null.
                    return null;
                }
            }

            else if (msrPrmType == SecondarySelectionType.PhasorVoltage || msrPrmType == SecondarySelectionType.PhasorNormalizeVoltage)
            {
                // The plain and normalized voltage phasor views get identical rows. Each
                // PhasorGridRow has two empty value cells.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U1.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    // Four-wire topologies list only U1, U2, U3 here; unlike the THD grid, there
                    // is no UN row.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U1.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U2.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U3.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    // SingleMonophase has one voltage phasor row, UAB.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UAB.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    // OnePlusTwoWhere2UnitsMonophase lists the three line-to-line voltages in the
                    // order UAB, UBC, UCA.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UAB.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UBC.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UCA.Description(), "", "");
                    rows.Add(row);
                }
                else
                {
                    // An unlisted topology returns null.
                    return null;
                }
            }

            else if (msrPrmType == SecondarySelectionType.PhasorCurrents || msrPrmType == SecondarySelectionType.PhasorNormalizeCurrents)
            {
                // The current phasor views mirror the voltage ones with current labels: I1 for one
                // phase, I1 to I3 for four-wire, IA for SingleMonophase, and IA to IC for
                // OnePlusTwoWhere2UnitsMonophase.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I1.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    // There is no IN row, matching the missing UN row in the voltage phasor grid.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I1.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I2.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I3.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IA.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IA.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IB.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IC.Description(), "", "");
                    rows.Add(row);
                }
                else
                {
                    // An unlisted topology returns null.
                    return null;
                }
            }

            else if (msrPrmType == SecondarySelectionType.PhasorVoltageAndCurrents || msrPrmType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
            {
                // The combined phasor views list the voltage rows of the topology and then its
                // current rows. For example, four-wire gives U1, U2, U3, I1, I2, I3, six rows with
                // voltages first.
                if (topologyType == TopologyEnum.OnePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U1.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I1.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.FourWireWithNeuralThreePhase || topologyType == TopologyEnum.FourWireWithoutNeuralThreePhase)
                {
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U1.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U2.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.U3.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I1.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I2.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.I3.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.SingleMonophase)
                {
                    // SingleMonophase gives two rows, UAB then IA.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UAB.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IA.Description(), "", "");
                    rows.Add(row);
                }
                else if (topologyType == TopologyEnum.OnePlusTwoWhere2UnitsMonophase)
                {
                    // OnePlusTwoWhere2UnitsMonophase gives six rows, the three line-to-line
                    // voltages before the three currents.
                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UAB.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UBC.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.UCA.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IA.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IB.Description(), "", "");
                    rows.Add(row);

                    row = new Mobile.Data.RealTime.DataGrid.PhasorGridRow(PhaseMeasurementEnum.IC.Description(), "", "");
                    rows.Add(row);
                }
                else
                {
                    // For an unlisted topology, this branch returns the still-empty collection
                    // rather than null. A caller that checks only for null therefore gets a grid
                    // with zero rows in this case.
                    return rows;
                }

            }
            else if (msrPrmType == SecondarySelectionType.PhasorNotSelectedElectrical || msrPrmType == SecondarySelectionType.PhasorNormalizeNotSelectedElectrical)
            {
                // The plain and normalized not-selected phasor views return an empty collection at
                // once, for any topology.
                return rows;
            }
            else
            {
                // Any selection type not handled above returns null, whatever the topology.
                return null;
            }
            // Reached only after an inner topology branch has added at least one row; every other
            // path has already returned.
            return rows;
        }
    }
}
