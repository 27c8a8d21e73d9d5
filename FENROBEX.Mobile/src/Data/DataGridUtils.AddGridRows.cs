/*
 * Builds the starting rows of a measurement table on an Android TableLayout. The grid kind in
 * msrPrmType picks the row class and the column shape. The wiring topology picks how many rows
 * there are and what their labels are. Each known pair of grid kind and topology fills a list in
 * display order, with blank value cells, and then passes that list and the layout to AddTableRows.
 * A grid kind or topology that no branch handles returns an empty list at once, so AddTableRows is
 * not called and the layout is left as it was.
 */
using Android.Widget;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.DataGrid;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Returns the same list instance that was given to AddTableRows, in the order the rows
        /// were added, so the caller's index i refers to the i-th row built here.
        /// isDifferentialCurrentExist is read only by the current rows of the NotApplicable and
        /// DeltaCornerGrounded topologies. It swaps each effective-current row for the
        /// differential-current row of the same phase and keeps the same count and the same
        /// position. feederNum is not read in this method.
        /// </summary>
        public static List<TableBaseGridRow> AddGridRows(TableLayout tableLayout, uint feederNum, bool isDifferentialCurrentExist, TopologyEnum topologyType, SecondarySelectionType msrPrmType)
        {
            // Insertion order here is the row order shown to the user, and the order the returned
            // list exposes. Reordering any Add calls below reorders both.
            List<TableBaseGridRow> gridSelectionRows = new List<TableBaseGridRow>();
            // One variable is reused for every row. Each row object is stored in the list before
            // the variable is assigned again, so reusing it does not lose any rows.
            TableBaseGridRow row;

            // None and THDGrid share one layout. Each row is a TableMsrPrmGridRow whose label is
            // the Description text of a phase measurement, followed by three blank value cells.
            if (msrPrmType == SecondarySelectionType.None || msrPrmType == SecondarySelectionType.THDGrid)
            {
                switch (topologyType)
                {
                    case TopologyEnum.MONOPHASE:
                        // Single-phase gives two rows: the A-phase line voltage, then the A-phase
                        // effective current.
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // Both three-phase wirings fall through to the same body and give eight rows.
                    // Four voltages (A, B, C, N) come first, then four effective currents (A, B,
                    // C, N). The three-wire case also gets the neutral rows here.
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.NphLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);

                        // The current rows start at index 4, right after the four voltage rows.
                        // Code that looks up rows by position depends on this voltage-then-current
                        // split.
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.NphEffectiveCurrent), "", "", "");
                        gridSelectionRows.Add(row);

                        break;
                    // NotApplicable gives two rows: the AB line-to-line voltage, then one A-phase
                    // current row.
                    case TopologyEnum.NotApplicable:
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);

                        // With the flag set, the result is [AB line-to-line voltage, A
                        // differential current]. With it cleared, the result is [AB line-to-line
                        // voltage, A effective current]. The row count is two either way.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    // DeltaCornerGrounded gives six rows. The three line-to-line voltages AB, BC
                    // and CA come first, then three phase currents.
                    case TopologyEnum.DeltaCornerGrounded:
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.BcLineToLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.CaLineToLineVoltage), "", "", "");
                        gridSelectionRows.Add(row);
                        // The flag decides whether the three current rows use the differential or
                        // the effective measurement for phases A, B and C. It never mixes the two,
                        // and it adds no neutral row.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphDifferentialCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphDifferentialCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                            row = new TableMsrPrmGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    // An unhandled topology leaves the switch through return rather than break.
                    // The empty list goes back without AddTableRows being called, so the layout
                    // gets no rows.
                    default:
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PowerAmpGrid)
            {
                // Power rows are labelled by phase number, not by measurement name, and carry
                // three blank value cells. 1 + "" is string concatenation and gives "1". The flag
                // is not consulted in this block.
                switch (topologyType)
                {
                    // Single-phase gives only one row, labelled "1", and no "Total" row.
                    case TopologyEnum.MONOPHASE:
                        row = new TablePowerAmpGridRow(1 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // Both three-phase wirings give four rows: "1", "2", "3", then "Total".
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        row = new TablePowerAmpGridRow(1 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerAmpGridRow(2 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerAmpGridRow(3 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        // The "Total" row is always last, at index 3 in three-phase layouts.
                        row = new TablePowerAmpGridRow("Total", "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // NotApplicable matches single-phase here and gives a single row labelled "1".
                    case TopologyEnum.NotApplicable:
                        row = new TablePowerAmpGridRow(1 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // DeltaCornerGrounded uses the same four-row numbered layout as the
                    // three-phase wirings.
                    case TopologyEnum.DeltaCornerGrounded:
                        row = new TablePowerAmpGridRow(1 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerAmpGridRow(2 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerAmpGridRow(3 + "", "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerAmpGridRow("Total", "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    default:
                        // An unhandled topology returns the empty list before AddTableRows is
                        // reached.
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PowerFactorGrid)
            {
                // The power-factor layout has the same row labels and counts as the power block
                // above. The difference is that TablePowerFactorGridRow takes two blank value
                // cells instead of three.
                switch (topologyType)
                {
                    // Single-phase again gives just the row "1".
                    case TopologyEnum.MONOPHASE:
                        row = new TablePowerFactorGridRow(1 + "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // Both three-phase wirings give "1", "2", "3" and then "Total", four rows in
                    // all.
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        row = new TablePowerFactorGridRow(1 + "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerFactorGridRow(2 + "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerFactorGridRow(3 + "", "", "");
                        gridSelectionRows.Add(row);
                        // The total row closes the three-phase list, in the same position as in
                        // the power grid.
                        row = new TablePowerFactorGridRow("Total", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // NotApplicable gives the single row "1", the same as single-phase.
                    case TopologyEnum.NotApplicable:
                        row = new TablePowerFactorGridRow(1 + "", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    // DeltaCornerGrounded gives the same four rows as the three-phase case.
                    case TopologyEnum.DeltaCornerGrounded:
                        row = new TablePowerFactorGridRow(1 + "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerFactorGridRow(2 + "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerFactorGridRow(3 + "", "", "");
                        gridSelectionRows.Add(row);
                        row = new TablePowerFactorGridRow("Total", "", "");
                        gridSelectionRows.Add(row);
                        break;
                    default:
                        // An unhandled topology returns the empty list without calling
                        // AddTableRows.
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.HarmonicGrid || msrPrmType == SecondarySelectionType.HarmonicCurrentGrid)
            {
                // The harmonic voltage and harmonic current selections share one layout of 25
                // rows, one per harmonic order. Topology changes only the row class: a
                // single-value row or a three-value row. It does not change the count.
                switch (topologyType)
                {
                    case TopologyEnum.MONOPHASE:
                        // The inclusive bound 1..25 gives exactly 25 rows. Index 0 of the list is
                        // "H1", and index 24 is "H25".
                        for (int i = 1; i <= 25; i++)
                        {
                            // Concatenating "H" and the integer gives labels such as "H1" and
                            // "H25". Each row has one blank value cell.
                            row = new TableHarmonicSinglePhaseGridRow("H" + i, "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        // The three-phase wirings use the same 25 labels, but each row carries
                        // three blank value cells.
                        for (int i = 1; i <= 25; i++)
                        {
                            // Three blank cells per harmonic row, against one in the single-phase
                            // row class.
                            row = new TableHarmonicThreePhaseGridRow("H" + i, "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    // NotApplicable uses the single-value harmonic row, as single-phase does.
                    case TopologyEnum.NotApplicable:
                        for (int i = 1; i <= 25; i++)
                        {
                            row = new TableHarmonicSinglePhaseGridRow("H" + i, "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    // DeltaCornerGrounded uses the three-value harmonic row, as the three-phase
                    // wirings do.
                    case TopologyEnum.DeltaCornerGrounded:
                        for (int i = 1; i <= 25; i++)
                        {
                            row = new TableHarmonicThreePhaseGridRow("H" + i, "", "", "");
                            gridSelectionRows.Add(row);
                        }
                        break;
                    default:
                        // An unhandled topology returns the empty list before any rows reach the
                        // layout.
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PhasorVoltage || msrPrmType == SecondarySelectionType.PhasorNormalizeVoltage)
            {
                // Plain and normalized voltage phasors share one layout. Each row holds a label,
                // two blank value cells and a native colour. The colour comes from
                // PHASOR_SERIES_COLOR at an index tied to the row's position, so each row can be
                // matched to its series by colour.
                switch (topologyType)
                {
                    case TopologyEnum.MONOPHASE:
                        // Single-phase uses colour index 0 for its only voltage row.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        // Three-phase voltages take colour indexes 0, 1 and 2 for phases A, B and
                        // C. No neutral row is added in the phasor layout.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.NotApplicable:
                        // NotApplicable shows the AB line-to-line voltage at colour index 0.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.DeltaCornerGrounded:
                        // DeltaCornerGrounded shows the three line-to-line voltages AB, BC and CA
                        // at colour indexes 0, 1 and 2.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BcLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CaLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                        gridSelectionRows.Add(row);
                        break;
                    default:
                        // An unhandled topology returns the empty list and skips AddTableRows.
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PhasorCurrents || msrPrmType == SecondarySelectionType.PhasorNormalizeCurrents)
            {
                // Plain and normalized current phasors start their colours at index 0, because no
                // voltage rows come before them in this layout.
                switch (topologyType)
                {
                    case TopologyEnum.MONOPHASE:
                        // Single-phase uses one A-phase effective-current row at colour index 0.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        // Three-phase currents take colour indexes 0 to 2 for phases A, B and C,
                        // and there is no neutral row.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.NotApplicable:
                        // For NotApplicable the flag picks the differential or the effective
                        // A-phase current. Either way the result is one row at colour index 0.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                            gridSelectionRows.Add(row);
                        }
                        break;
                    case TopologyEnum.DeltaCornerGrounded:
                        // For DeltaCornerGrounded the flag swaps all three current rows together.
                        // Colour indexes stay 0, 1 and 2 in both branches.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                            gridSelectionRows.Add(row);
                        }
                        break;
                    default:
                        // An unhandled topology returns the empty list without touching the
                        // layout.
                        return gridSelectionRows;
                }
            }
            else if (msrPrmType == SecondarySelectionType.PhasorVoltageAndCurrents || msrPrmType == SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
            {
                // The combined voltage-and-current phasor layouts put voltage rows first, at
                // colour indexes 0 to 2, and current rows after them, at colour indexes 3 to 5.
                // Index 5 is read, so PHASOR_SERIES_COLOR must hold at least six entries for the
                // three-phase and delta cases.
                switch (topologyType)
                {
                    case TopologyEnum.MONOPHASE:
                        // Single-phase gives two rows. The voltage is at colour 0 and the current
                        // is at colour 3, not 1, so the A-phase current keeps the same colour it
                        // has in the three-phase layout.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.ThreePhaseFourWire:
                    case TopologyEnum.ThreePhaseThreeWire:
                        // Three-phase gives six rows: voltages A, B and C at colours 0 to 2, then
                        // effective currents A, B and C at colours 3 to 5.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[4]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[5]));
                        gridSelectionRows.Add(row);
                        break;
                    case TopologyEnum.NotApplicable:
                        // NotApplicable gives two rows. The AB line-to-line voltage is at colour
                        // 0, and the current row after it is at colour 3.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);

                        // The flag picks differential or effective for the A-phase current, and
                        // both keep colour index 3.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                            gridSelectionRows.Add(row);
                        }
                        break;
                    case TopologyEnum.DeltaCornerGrounded:
                        // DeltaCornerGrounded gives six rows. Line-to-line voltages AB, BC and CA
                        // are at colours 0 to 2, followed by three current rows.
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AbLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[0]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BcLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[1]));
                        gridSelectionRows.Add(row);
                        row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CaLineToLineVoltage), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[2]));
                        gridSelectionRows.Add(row);
                        // The flag swaps all three currents between differential and effective.
                        // Colour indexes 3, 4 and 5 stay the same in both branches.
                        if (isDifferentialCurrentExist)
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[4]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphDifferentialCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[5]));
                            gridSelectionRows.Add(row);
                        }
                        else
                        {
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.AphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[3]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.BphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[4]));
                            gridSelectionRows.Add(row);
                            row = new TablePhasorGridRow(EnumHelper.Description(PhaseMeasurementEnum.CphEffectiveCurrent), "", "", FENROBEXApplication.ToNativeColor(FENROBEXApplication.PHASOR_SERIES_COLOR[5]));
                            gridSelectionRows.Add(row);
                        }
                        break;
                    default:
                        // An unhandled topology returns the empty list before AddTableRows.
                        return gridSelectionRows;
                }

            }
            else
            {
                // A grid kind not matched by any branch above returns an empty list, and the
                // layout gets no rows.
                return gridSelectionRows;
            }
            // This line is reached only when an inner switch case ended with break. Every fallback
            // path has already returned, so an empty list never gets here from those paths.
            AddTableRows(tableLayout, gridSelectionRows);
            // The list returned is the same instance just passed to AddTableRows, so its order
            // matches what AddTableRows received.
            return gridSelectionRows;
        }
    }
}
