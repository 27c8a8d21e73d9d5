/*
 * Builds an Android TableLayout for a measurement grid and fills in only its header captions. The
 * captions depend on the selected grid type and, for harmonic grids, on the wiring topology and on
 * whether differential currents exist. GetDataTable creates the table and gets one header TableRow
 * from AddTableRow. It then passes that row to AddTableCell once per caption, so the call order is
 * the left-to-right column order.
 */
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics.Drawables;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using Android.Graphics;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;
using Android.Util;
using static Android.Views.ViewGroup;
using Android.Runtime;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Returns the table even when msrPrmType matches none of the cases below. In that case
        /// GetDataTable adds no captions, so the header row stays as AddTableRow produced it. For
        /// harmonic grids, a topology value outside the listed cases leaves just the blank first
        /// caption.
        /// </summary>
        public static TableLayout GetDataTable(Context context, SecondarySelectionType msrPrmType, bool isDifferentialCurrentExist, TopologyEnum topologyType)
        {
            TableLayout tbl = new TableLayout(context);
            // Makes every column stretch to share the table width, so a three-caption header
            // spreads as evenly as a four-caption one.
            tbl.StretchAllColumns = true;

            // This single row is the only target of AddTableCell in this method, so every caption
            // below lands in it in call order.
            TableRow tblRHeader = AddTableRow(tbl, context);

            int iRow = 0;
            switch (msrPrmType)
            {
                case SecondarySelectionType.RMSGrid:
                case SecondarySelectionType.THDGrid:
                    {
                        // The empty first caption leaves the top-left cell blank, so the named
                        // captions start in the second column. The header is four cells: blank,
                        // Sample, Min, Max. RMS and THD grids share this layout and keep the
                        // table's default vertical scrollbar setting.
                        AddTableCell(tblRHeader, "", context);
                        AddTableCell(tblRHeader, "Sample", context);
                        AddTableCell(tblRHeader, "Min", context);
                        AddTableCell(tblRHeader, "Max", context);

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                iRow = 2;
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                iRow = 8;
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                iRow = 2;
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                iRow = 8;
                                break;
                        }
                        break;
                    }
                case SecondarySelectionType.PowerAmpGrid:
                    {

                        // Power, power-factor and both harmonic grids turn off the vertical
                        // scrollbar. RMS, THD and phasor grids do not change it.
                        tbl.VerticalScrollBarEnabled = false;

                        // Same blank-corner pattern as the RMS grid, followed by the captions P, Q
                        // and S, giving four header cells.
                        AddTableCell(tblRHeader, "", context);
                        AddTableCell(tblRHeader, "P", context);
                        AddTableCell(tblRHeader, "Q", context);
                        AddTableCell(tblRHeader, "S", context);

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                iRow = 4;
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                iRow = 4;
                                break;
                        }

                        break;
                    }
                case SecondarySelectionType.PowerFactorGrid:
                    {
                        // Scrollbar handling matches the power grid. The header differs in width:
                        // blank, PF and PFF make three cells instead of four.
                        tbl.VerticalScrollBarEnabled = false;

                        AddTableCell(tblRHeader, "", context);
                        AddTableCell(tblRHeader, "PF", context);
                        AddTableCell(tblRHeader, "PFF", context);

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                iRow = 4;
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                iRow = 4;
                                break;
                        }

                        break;
                    }
                case SecondarySelectionType.HarmonicGrid:
                    {
                        tbl.VerticalScrollBarEnabled = false;

                        // The blank corner is added before the topology switch, so it is always
                        // present for this grid type even if no topology case matches.
                        AddTableCell(tblRHeader, "", context);
                        iRow = 25;

                        // Adds one voltage caption per phase. Single-phase gives V1N. Four-wire
                        // wye and three-element delta give V1N, V2N and V3N. Open delta gives only
                        // V12. Aron delta gives V12, V23 and V31.
                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                AddTableCell(tblRHeader, "V1N", context);
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                AddTableCell(tblRHeader, "V1N", context);
                                AddTableCell(tblRHeader, "V2N", context);
                                AddTableCell(tblRHeader, "V3N", context);
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                AddTableCell(tblRHeader, "V12", context);
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                AddTableCell(tblRHeader, "V12", context);
                                AddTableCell(tblRHeader, "V23", context);
                                AddTableCell(tblRHeader, "V31", context);
                                break;
                        }
                        break;
                    }
                case SecondarySelectionType.HarmonicCurrentGrid:
                    {
                        tbl.VerticalScrollBarEnabled = false;

                        // Current harmonics mirror the voltage harmonics layout: the blank corner
                        // first, then one current caption per phase chosen by topology.
                        AddTableCell(tblRHeader, "", context);
                        iRow = 25;

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                AddTableCell(tblRHeader, "I1", context);
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                AddTableCell(tblRHeader, "I1", context);
                                AddTableCell(tblRHeader, "I2", context);
                                AddTableCell(tblRHeader, "I3", context);
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                // For open delta, the flag only changes the caption text. True
                                // gives I12 and false gives I1; either way the header has two
                                // cells.
                                if (isDifferentialCurrentExist)
                                    AddTableCell(tblRHeader, "I12", context);
                                else
                                    AddTableCell(tblRHeader, "I1", context);
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                // For Aron delta, the flag switches all three captions together.
                                // For example, true with DELTA_ARON yields blank, I12, I23, I31,
                                // and false yields blank, I1, I2, I3.
                                if (isDifferentialCurrentExist)
                                {
                                    AddTableCell(tblRHeader, "I12", context);
                                    AddTableCell(tblRHeader, "I23", context);
                                    AddTableCell(tblRHeader, "I31", context);
                                }
                                else
                                {
                                    AddTableCell(tblRHeader, "I1", context);
                                    AddTableCell(tblRHeader, "I2", context);
                                    AddTableCell(tblRHeader, "I3", context);
                                }
                                break;
                        }
                        break;
                    }

                case SecondarySelectionType.PhasorVoltage:
                case SecondarySelectionType.PhasorCurrents:
                case SecondarySelectionType.PhasorNormalizeVoltage:
                case SecondarySelectionType.PhasorNormalizeCurrents:
                    {
                        // Phasor grids have no blank corner. The first caption is "Phase", so the
                        // header is exactly Phase, Amp and Angle, whatever the topology. All four
                        // single-quantity phasor types, normalized or not, share these captions.
                        AddTableCell(tblRHeader, "Phase", context);
                        AddTableCell(tblRHeader, "Amp", context);
                        AddTableCell(tblRHeader, "Angle", context);

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                iRow = 3;
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                iRow = 1;
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                iRow = 3;
                                break;
                        }

                        break;
                    }
                case SecondarySelectionType.PhasorVoltageAndCurrents:
                case SecondarySelectionType.PhasorNormalizeVoltageAndCurrents:
                    {
                        // Combined voltage-and-current phasor types, normalized or not, use the
                        // same three captions as the single-quantity phasor grids. Only the
                        // topology-dependent values assigned below differ.
                        AddTableCell(tblRHeader, "Phase", context);
                        AddTableCell(tblRHeader, "Amp", context);
                        AddTableCell(tblRHeader, "Angle", context);

                        switch (topologyType)
                        {
                            case TopologyEnum.SinglePhase_ECA_EVA:
                                iRow = 2;
                                break;
                            case TopologyEnum.ThreePhase4Wire_WYE_WITH_N:
                            case TopologyEnum.ThreePhase3Wire_DELTA_3ELEMENT:
                                iRow = 6;
                                break;
                            case TopologyEnum.ThreePhase3Wire_OPEN_DELTA_DV_DI:
                                iRow = 2;
                                break;
                            case TopologyEnum.ThreePhase3Wire_DELTA_ARON:
                                iRow = 6;
                                break;
                        }

                        break;
                    }
                case SecondarySelectionType.PhasorNotSelectedElectrical:
                case SecondarySelectionType.PhasorNormalizeNotSelectedElectrical:
                    {
                        // When no electrical quantity is selected, the header still shows Phase,
                        // Amp and Angle. Topology is not consulted here.
                        AddTableCell(tblRHeader, "Phase", context);
                        AddTableCell(tblRHeader, "Amp", context);
                        AddTableCell(tblRHeader, "Angle", context);

                        iRow = 1;
                        break;
                    }
            }

            // Every matched case breaks out of the switch before reaching this return. The caller
            // always receives the table, never null, even for an unmatched grid type.
            return tbl;
        }
    }
}
