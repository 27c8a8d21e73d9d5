/*
 * Turns live measurement values into display text for Android views: single text views, phasor
 * rows, power and power-factor rows, min/max sample rows and harmonic rows. Each async Refresh
 * method asks FENROBEXApplication.Instance.GetInstantData once, over a binary connection, for a
 * whole set of parameters and gets back a container plus a PQZStatus. Only when that status is OK
 * are values looked up in the container, scaled, formatted with units and written into the views,
 * mostly inside InvokeOnMainThread.InvokedOnMainThread. The status is returned to the caller
 * either way. Rows are matched to parameters by index, so each parameter list has to be ordered
 * the same way as its rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.DataGrid;
using FENROBEX.Translator;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// Builds one bold, white, centred TextView with a wrap-content layout and appends it to
        /// the row. Cells appear left to right in the order of the calls, so callers must add them
        /// in column order.
        /// </summary>
        private static void AddTableCell(TableRow tableRow, String cellVal, Context context)
        {
            // The single-argument TableRow.LayoutParams constructor sets only the width. Centre
            // gravity then places the cell in the middle of the space the row gives it.
            TableRow.LayoutParams cellTableLayoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent);
            cellTableLayoutParams.Gravity = GravityFlags.Center;

            TextView cellView = new TextView(context);
            cellView.Text = cellVal;
            cellView.SetTextColor(Color.White);
            cellView.SetTypeface(cellView.Typeface, TypefaceStyle.Bold);
            cellView.TextAlignment = TextAlignment.Center;

            cellView.LayoutParameters = cellTableLayoutParams;
            tableRow.AddView(cellView);
        }

        /// <summary>
        /// Creates a centred, padded row with a fixed background colour, attaches it to the table
        /// and returns it so the caller can fill it with AddTableCell. Rows show up in the order
        /// this method is called.
        /// </summary>
        private static TableRow AddTableRow(TableLayout table, Context context)
        {
            TableRow dataRow = new TableRow(context);
            TableRow.LayoutParams dataRowTableLayoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent);
            // The layout params object is assigned before its Gravity is set. The row keeps a
            // reference to the same instance, so the later gravity change still takes effect.
            dataRow.LayoutParameters = dataRowTableLayoutParams;
            dataRowTableLayoutParams.Gravity = GravityFlags.Center;

            // The padding is 5 dp converted to pixels, so the gap between cells looks the same on
            // screens of different density. The same value is used on all four sides.
            int padding = FENROBEXApplication.DpToPx(5, true);
            dataRow.SetPadding(padding, padding, padding, padding);
            dataRow.TextAlignment = TextAlignment.Center;
            
            dataRow.SetBackgroundColor(Color.ParseColor("#0E4B64"));
            table.AddView(dataRow);

            return dataRow;
        }

        /// <summary>
        /// Appends rows that already exist, in list order. Android's AddView rejects a child that
        /// already has a parent, so none of these rows may be attached to another layout.
        /// </summary>
        private static void AddTableRows(TableLayout table, List<TableBaseGridRow> msrPrmGridRowList)
        {
            for (int i = 0; i < msrPrmGridRowList.Count; i++)
            {
                table.AddView(msrPrmGridRowList[i]);
            }
        }

        //Refresh
        public static async Task<PQZStatus> RefreshTxtViewPrms(Guid compGuid, MeasurementParameterBase msrPrm, SharedTextView txtView)
        {
            // GetInstantData takes a set, so the single parameter is wrapped in a one-element
            // HashSet. The same parameter object is used later as the key for the lookup.
            var msrPrmSet = new HashSet<MeasurementParameterBase>();
            msrPrmSet.Add(msrPrm);

            var msrPrmContainerToStatus = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            // On any status other than OK the view is not touched and keeps its previous text. The
            // status is still returned so the caller can react to it.
            if (msrPrmContainerToStatus.Item2 == PQZStatus.OK)
            {
                MeasurementParameterAndValueContainer msrPrmContainer = msrPrmContainerToStatus.Item1;
                
                // The text view is changed only inside this callback, because its Text is a UI
                // property. The container captured from the completed request is read there.
                InvokeOnMainThread.InvokedOnMainThread(() =>
                {
                    // Four cases show the GetNanValTranslation text: the parameter is missing from
                    // the container, its value is null, its value is not a FENROBEXValue<float>,
                    // or the float is NaN. Only a real float gets formatted with units.
                    if (msrPrmContainer.TryGetValue(msrPrm, out MeasurementParameterAndValue measurementParameterAndValue))
                    {
                        if (measurementParameterAndValue.MeasurementValue != null)
                        {
                            if (measurementParameterAndValue.MeasurementValue is FENROBEXValue<float> fenrobexValue)
                            {
                                if (!float.IsNaN(fenrobexValue.Value))
                                {
                                    string unitsDescription;
                                    // The group codes are compared through ToString, which
                                    // compares the enum member names. A frequency parameter gets a
                                    // fixed "Hz" label instead of the units from MsrPrmTranslator.
                                    if (msrPrm.GroupCode.ToString() == Group.FREQ.ToString())
                                    {
                                        unitsDescription = "Hz";
                                    }
                                    else
                                    {
                                        unitsDescription = MsrPrmTranslator.GetMsrPrmUnits(msrPrm, null, 0);
                                    }

                                    txtView.UITextView.Text = FENROBEXApplication.Instance.GetFormatedPrmValue(unitsDescription, fenrobexValue.Value);
                                }
                                else
                                {
                                    txtView.UITextView.Text = GetNanValTranslation();
                                }
                            }
                            else
                            {
                                txtView.UITextView.Text = GetNanValTranslation();
                            }
                        }
                        else
                        {
                            txtView.UITextView.Text = GetNanValTranslation();
                        }
                    }
                    else
                    {
                        txtView.UITextView.Text = GetNanValTranslation();
                    }
                });
            }
            
            return msrPrmContainerToStatus.Item2;
        }

        /// <summary>
        /// Fills each text view from the parameter at the same index in msrPrmList, so msrPrmList
        /// needs at least as many entries as txtViewList. msrPrmSet is what is requested, so it
        /// should hold every parameter in msrPrmList, or the views without a value show the NaN
        /// text.
        /// </summary>
        public static async Task<PQZStatus> RefreshTxtViewPrms(Guid compGuid, List<MeasurementParameterBase> msrPrmList,
            List<SharedTextView> txtViewList, HashSet<MeasurementParameterBase> msrPrmSet)
        {
            var msrPrmContainerToStatus = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            if (msrPrmContainerToStatus.Item2 == PQZStatus.OK)
            {
                MeasurementParameterAndValueContainer msrPrmContainer = msrPrmContainerToStatus.Item1;
                // Unlike the single-view overload, the texts are set right after the await,
                // without InvokeOnMainThread. They are written on whatever context the await
                // resumes on.
                for (int i = 0; i < txtViewList.Count; i++)
                {
                    if (msrPrmContainer.TryGetValue(msrPrmList[i], out MeasurementParameterAndValue measurementParameterAndValue))
                    {
                        if (measurementParameterAndValue.MeasurementValue != null)
                        {
                            if (measurementParameterAndValue.MeasurementValue is FENROBEXValue<float> fenrobexValue)
                            {
                                if (!float.IsNaN(fenrobexValue.Value))
                                {
                                    // Units always come from MsrPrmTranslator here. A frequency
                                    // parameter gets no "Hz" label in this overload, unlike the
                                    // single-view one.
                                    string unitsDescription = MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[i], null, 0);
                                    txtViewList[i].UITextView.Text = FENROBEXApplication.Instance.GetFormatedPrmValue(unitsDescription, fenrobexValue.Value);
                                }
                                else
                                {
                                    txtViewList[i].UITextView.Text = GetNanValTranslation();
                                }
                            }
                            else
                            {
                                txtViewList[i].UITextView.Text = GetNanValTranslation();
                            }
                        }
                        else
                        {
                            txtViewList[i].UITextView.Text = GetNanValTranslation();
                        }
                    }
                    else
                    {
                        txtViewList[i].UITextView.Text = GetNanValTranslation();
                    }
                }
            }

            return msrPrmContainerToStatus.Item2;
        }

        /// <summary>
        /// Adds chart legend labels to msrPrmNameForChartLegendList. When isOnlyRefresh is true
        /// nothing is added, so existing labels stay as they are. With isPhaseSinglePrm there is
        /// one label per parameter. Otherwise parameters are treated as amplitude/angle pairs and
        /// one label is made per pair: with 6 parameters, indexes 0, 2 and 4 each give a label, 3
        /// labels in all.
        /// </summary>
        private static void BuildPhasorChartLegendLabels(List<MeasurementParameterBase> msrPrmList,
            bool isPhaseSinglePrm, bool isOnlyRefresh, List<string> msrPrmNameForChartLegendList)
        {
            for (int i = 0; i < msrPrmList.Count; i++)
            {
                if (!isOnlyRefresh)
                {
                    if (isPhaseSinglePrm)
                    {
                        string prmLegendName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmList[i], true);
                        msrPrmNameForChartLegendList.Add(prmLegendName);
                    }
                    else if (i % 2 == 0)
                    {
                        // Only even indexes start a pair, and the helper also reads index i + 1.
                        // The list therefore needs an even count, with each amplitude directly
                        // followed by its angle.
                        BuildLableLegendForAmpAndPhasePrms(msrPrmList, msrPrmNameForChartLegendList, i);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the group names of the pair's two parameters with " and ". It then adds the
        /// amplitude parameter's phase, its base in parentheses and the Angle description, and
        /// appends one string to the list.
        /// </summary>
        private static void BuildLableLegendForAmpAndPhasePrms(List<MeasurementParameterBase> msrPrmList, List<string> msrPrmNameForChartLegendList, int i)
        {
            // This is an explicit cast, so it throws InvalidCastException if the even-index
            // parameter is not a NetworkFeederMeasurementParameter. Phase and base are read only
            // from that first parameter of the pair.
            var netMsrPrm = (NetworkFeederMeasurementParameter)msrPrmList[i];

            //in one column we have Amp and Angel
            //For example:
            //U1 and Phase 1 (%) Angle
            //First part of cell - U1 and get from the network prItem
            string prmLegendName = MsrPrmTranslator.GetMsrPrmGroupName(netMsrPrm);
            prmLegendName = prmLegendName + " and " + MsrPrmTranslator.GetMsrPrmGroupName(msrPrmList[i + 1]);

            //Second part of the cell: Phase 1 (%) Angle
            string phase = netMsrPrm.Phase.Description();
            string multply = MsrPrmTranslator.GetPrmBase(netMsrPrm);
            string angle = QuantityEnum.Angle.Description();
            prmLegendName = prmLegendName + " " + phase + " (" + multply + ") " + angle;

            msrPrmNameForChartLegendList.Add(prmLegendName);
        }

        /// <summary>
        /// Writes an amplitude and angle into each phasor row from values that were already
        /// fetched; this method makes no request itself. Row i reads msrPrmValList[2i] as amplitude
        /// and [2i + 1] as angle, so row 2 uses indexes 4 and 5. When isDataValid is false or
        /// msrPrmList is empty, the rows keep their old text.
        /// </summary>
        public static void RefreshPhasorGrid(Guid compGuid, List<MeasurementParameterBase> msrPrmList,
            List<float> msrPrmValList, IEnumerable<TableBaseGridRow> gridRowList, bool isNormalize, bool isDataValid)
        {
            if (!isDataValid)
            {
                return;
            }

            if (msrPrmList.Count > 0)
            {
                int msrPrmValNum;
                // Every angle is formatted with the Degree units description, whatever the
                // parameter. Only the amplitude units depend on the parameter and on isNormalize.
                String phasePrmUnits = UnitsEnum.Degree.Description();
                // The row enumerable is copied to a list before the callback runs, so the callback
                // loops over a fixed snapshot of rows.
                List<TableBaseGridRow> msrPrmGridRowList = gridRowList.ToList();

                InvokeOnMainThread.InvokedOnMainThread(
                () =>
                {
                    for (int i = 0; i < msrPrmGridRowList.Count; i++)
                    {
                        msrPrmValNum = 2 * i;

                        // The as-cast gives null for a row that is not a TablePhasorGridRow, and
                        // the Amp assignment below would then throw. Every row passed in must be a
                        // phasor row.
                        TablePhasorGridRow tablePhasorGridRow = msrPrmGridRowList[i] as TablePhasorGridRow;

                        // Rows with no amplitude index in the value list get the NaN text in both
                        // cells rather than keeping stale numbers. For example, 4 rows with 6
                        // values leave row 3 (index 6) blank this way.
                        if (msrPrmValNum < msrPrmValList.Count)
                        {
                            float ampPrmVal = msrPrmValList[msrPrmValNum];
                            if (!float.IsNaN(ampPrmVal))
                            {
                                // Normalized amplitudes are always shown as "%". Otherwise the
                                // units are taken from a parameter. If there are fewer rows than
                                // parameters, the layout is one row per pair and the amplitude
                                // parameter is at 2i. If not, the parameter at i is used.
                                string unitsDescription = "%";
                                if (!isNormalize)
                                {
                                    //row
                                    if (msrPrmGridRowList.Count < msrPrmList.Count)
                                    {
                                        unitsDescription = MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[msrPrmValNum], null, 0);
                                    //column
                                    }
                                    else
                                    {
                                        unitsDescription = MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[i], null, 0);
                                    }
                                }

                                tablePhasorGridRow.Amp = FENROBEXApplication.Instance.GetFormatedPrmValue(unitsDescription, ampPrmVal);
                            }
                            else
                            {
                                tablePhasorGridRow.Amp = GetNanValTranslation();
                            }

                            float anglePrmVal = msrPrmValList[msrPrmValNum + 1];
                            if (!float.IsNaN(anglePrmVal))
                            {
                                tablePhasorGridRow.Angle = FENROBEXApplication.Instance.GetFormatedPrmValue(phasePrmUnits, anglePrmVal);
                            }
                            else
                            {
                                tablePhasorGridRow.Angle = GetNanValTranslation();
                            }
                        }
                        else
                        {
                            tablePhasorGridRow.Amp = GetNanValTranslation();
                            tablePhasorGridRow.Angle = GetNanValTranslation();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Updates two grids from one request: power rows from msrPrmList and power-factor rows
        /// from msrPrmList2. UnionWith adds msrPrmSet2 into the caller's msrPrmSet, so that set
        /// also holds the power-factor parameters after the call.
        /// </summary>
        public static async Task<PQZStatus> RefreshPowerDataGrid(Guid compGuid, List<MeasurementParameterBase> msrPrmList,
            List<MeasurementParameterBase> msrPrmList2, HashSet<MeasurementParameterBase> msrPrmSet,
            HashSet<MeasurementParameterBase> msrPrmSet2, IEnumerable<TableBaseGridRow> gridRowList,
            IEnumerable<TableBaseGridRow> gridRowList2, bool isDataValid)
        {
            msrPrmSet.UnionWith(msrPrmSet2);
            var msrPrmContainerToStatus = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            if (msrPrmContainerToStatus.Item2 == PQZStatus.OK)
            {
                List<TableBaseGridRow> msrPrmPowerGridRowList = gridRowList.ToList();
                List<TableBaseGridRow> msrPrmPowerFactorGridRowList = gridRowList2.ToList();

                MeasurementParameterAndValueContainer msrPrmContainer = msrPrmContainerToStatus.Item1;
                InvokeOnMainThread.InvokedOnMainThread(
                () =>
                {
                    // The multiplier is read once on the UI thread and used for every row. The
                    // power-amp rows apply it through GetFormatedValue, while power-factor values
                    // go through CalcPowerFactor.
                    float powerMultFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetPowerMult(false);
                    if (msrPrmPowerGridRowList != null)
                    {
                        for (int i = 0; i < msrPrmPowerGridRowList.Count; i++)
                        {
                            // Row i takes three parameters starting at 3i, so msrPrmList is laid
                            // out row by row as active, reactive, apparent.
                            RefreshPowerAmpPhaseDataGrid(msrPrmList, msrPrmContainer, msrPrmPowerGridRowList[i], i, powerMultFactor);
                        }
                    }

                    if (msrPrmPowerFactorGridRowList != null)
                    {
                        for (int i = 0; i < msrPrmPowerFactorGridRowList.Count; i++)
                        {
                            // Row i takes two parameters starting at 2i, the total and the
                            // fundamental power factor.
                            RefreshPowerFactorPhaseDataGrid(msrPrmList2, msrPrmContainer, msrPrmPowerFactorGridRowList[i], i, powerMultFactor);
                        }
                    }
                });
            }

            return msrPrmContainerToStatus.Item2;
        }

        /// <summary>
        /// Refreshes min/max/sample rows, each row i tied to msrPrmList[i].
        /// Cast&lt;TableMsrPrmGridRow&gt; throws InvalidCastException when the list is read if any
        /// row is another type. When a parameter has no usable value, only Sample shows the NaN
        /// text, and Min and Max keep their last values.
        /// </summary>
        public static async Task<PQZStatus> RefreshDataGrid(Guid compGuid, SecondarySelectionType msrPrmType,
            List<MeasurementParameterBase> msrPrmList, HashSet<MeasurementParameterBase> msrPrmSet,
            IEnumerable<TableBaseGridRow> gridRowList, bool isDataValid)
        {
            var msrPrmContainerToStatus = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            if (msrPrmContainerToStatus.Item2 == PQZStatus.OK)
            {
                List<TableMsrPrmGridRow> msrPrmGridRowList = gridRowList.Cast<TableMsrPrmGridRow>().ToList();

                MeasurementParameterAndValueContainer msrPrmContainer = msrPrmContainerToStatus.Item1;
                if (msrPrmGridRowList != null)
                {
                    InvokeOnMainThread.InvokedOnMainThread(
                    () =>
                    {
                        TableMsrPrmGridRow tableMsrPrmGridRow;
                        for (int i = 0; i < msrPrmGridRowList.Count; i++)
                        {
                            tableMsrPrmGridRow = msrPrmGridRowList[i];

                            if (msrPrmContainer.TryGetValue(msrPrmList[i], out MeasurementParameterAndValue measurementParameterAndValue))
                            {
                                if (measurementParameterAndValue.MeasurementValue != null)
                                {
                                    if (measurementParameterAndValue.MeasurementValue is FENROBEXValue<float> fenrobexValue)
                                    {
                                        if (!float.IsNaN(fenrobexValue.Value))
                                        {
                                            ElectricalParamTypeEnum electricalParamType;
                                            // GetNetFeederMsrPrmUnits returns the units text and
                                            // also says which electrical type the parameter is.
                                            // That type picks the gateway multiplier, so each row
                                            // is scaled by the multiplier of its own kind.
                                            string unitsDescription = GetNetFeederMsrPrmUnits(msrPrmList[i], out electricalParamType);

                                            float multFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetMultFactor(electricalParamType);

                                            // The displayed sample is the raw value times the
                                            // multiplier. For example, 2.3 with a multiplier of
                                            // 100 is formatted as 230 with its units.
                                            tableMsrPrmGridRow.Sample = FENROBEXApplication.Instance.GetFormatedPrmValue(unitsDescription, fenrobexValue.Value * multFactor);

                                            // Min and max are compared on the raw, unscaled value
                                            // and stored with SetMinFloat or SetMaxFloat. The text
                                            // copied into Min or Max is the scaled Sample just
                                            // formatted. A new extreme therefore updates the
                                            // stored number and the shown text together.
                                            if (fenrobexValue.Value < tableMsrPrmGridRow.GetMinFloat())
                                            {
                                                tableMsrPrmGridRow.Min = tableMsrPrmGridRow.Sample;
                                                tableMsrPrmGridRow.SetMinFloat(fenrobexValue.Value);
                                            }

                                            if (tableMsrPrmGridRow.GetMaxFloat() < fenrobexValue.Value)
                                            {
                                                tableMsrPrmGridRow.Max = tableMsrPrmGridRow.Sample;
                                                tableMsrPrmGridRow.SetMaxFloat(fenrobexValue.Value);
                                            }
                                        }
                                        else
                                        {
                                            tableMsrPrmGridRow.Sample = GetNanValTranslation();
                                        }
                                    }
                                    else
                                    {
                                        tableMsrPrmGridRow.Sample = GetNanValTranslation();
                                    }
                                }
                                else
                                {
                                    tableMsrPrmGridRow.Sample = GetNanValTranslation();
                                }
                            }
                            else
                            {
                                tableMsrPrmGridRow.Sample = GetNanValTranslation();
                            }
                        }
                    });
                }
            }

            return msrPrmContainerToStatus.Item2;
        }

        /// <summary>
        /// Refreshes harmonic voltage rows from msrPrmList and harmonic current rows from
        /// msrPrmList2 with one request. msrPrmSet2 is merged into the caller's msrPrmSet first.
        /// The status check sits inside the UI callback, so the callback is queued even when the
        /// request failed. The returned status does not show whether the rows were written.
        /// </summary>
        public static async Task<PQZStatus> RefreshHarmonicDataGrid(Guid compGuid, SecondarySelectionType msrPrmType,
            List<MeasurementParameterBase> msrPrmList, List<MeasurementParameterBase> msrPrmList2,
            HashSet<MeasurementParameterBase> msrPrmSet, HashSet<MeasurementParameterBase> msrPrmSet2,
            IEnumerable<TableBaseGridRow> gridRowList, IEnumerable<TableBaseGridRow> gridRowList2,
            TopologyEnum topology, bool isDataValid)
        {
            msrPrmSet.UnionWith(msrPrmSet2);

            var msrPrmContainerToStatus = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            InvokeOnMainThread.InvokedOnMainThread(() =>
            {
                if (msrPrmContainerToStatus.Item2 == PQZStatus.OK)
                {
                    MeasurementParameterAndValueContainer msrPrmContainer = msrPrmContainerToStatus.Item1;

                    List<TableBaseGridRow> msrPrmHarmonicVoltageGridRowList = gridRowList.ToList();
                    List<TableBaseGridRow> msrPrmHarmonicCurrentGridRowList = gridRowList2.ToList();

                    if (gridRowList != null)
                    {
                        // Voltage rows are scaled by the voltage multiplier and current rows by
                        // the current multiplier. Each is read once per refresh.
                        float voltMultFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetVoltMult(false);

                        for (int i = 0; i < msrPrmHarmonicVoltageGridRowList.Count; i++)
                        {
                            // Topology decides how many parameters one row takes.
                            // SinglePhaseTwoWires and ThreePhaseFourWiresAndNuetral give one value
                            // per row, at index i. ThreePhaseFourWires, ThreePhaseThreeWires and
                            // Unknown give three per row, from 3i. Any other topology leaves the
                            // rows unchanged.
                            switch (topology)
                            {
                                case TopologyEnum.SinglePhaseTwoWires:
                                    RefreshHarmonicSinglePhaseDataGrid(msrPrmList, msrPrmContainer,
                                        msrPrmHarmonicVoltageGridRowList[i], i, voltMultFactor);
                                    break;
                                case TopologyEnum.ThreePhaseFourWires:
                                case TopologyEnum.ThreePhaseThreeWires:
                                    RefreshHarmonicThreePhaseDataGrid(msrPrmList, msrPrmContainer,
                                        msrPrmHarmonicVoltageGridRowList[i], i, voltMultFactor);
                                    break;
                                case TopologyEnum.ThreePhaseFourWiresAndNuetral:
                                    RefreshHarmonicSinglePhaseDataGrid(msrPrmList, msrPrmContainer,
                                        msrPrmHarmonicVoltageGridRowList[i], i, voltMultFactor);
                                    break;
                                case TopologyEnum.Unknown:
                                    RefreshHarmonicThreePhaseDataGrid(msrPrmList, msrPrmContainer,
                                        msrPrmHarmonicVoltageGridRowList[i], i, voltMultFactor);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    if (msrPrmHarmonicCurrentGridRowList != null)
                    {
                        float currentMultFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetCurrentMult(false);

                        for (int i = 0; i < msrPrmHarmonicCurrentGridRowList.Count; i++)
                        {
                            // This is the same topology mapping as for voltage, applied to the
                            // current rows with msrPrmList2. The two grids can therefore differ in
                            // row count but not in layout.
                            switch (topology)
                            {
                                case TopologyEnum.SinglePhaseTwoWires:
                                    RefreshHarmonicSinglePhaseDataGrid(msrPrmList2, msrPrmContainer,
                                        msrPrmHarmonicCurrentGridRowList[i], i, currentMultFactor);
                                    break;
                                case TopologyEnum.ThreePhaseFourWires:
                                case TopologyEnum.ThreePhaseThreeWires:
                                    RefreshHarmonicThreePhaseDataGrid(msrPrmList2, msrPrmContainer,
                                        msrPrmHarmonicCurrentGridRowList[i], i, currentMultFactor);
                                    break;
                                case TopologyEnum.ThreePhaseFourWiresAndNuetral:
                                    RefreshHarmonicSinglePhaseDataGrid(msrPrmList2, msrPrmContainer,
                                        msrPrmHarmonicCurrentGridRowList[i], i, currentMultFactor);
                                    break;
                                case TopologyEnum.Unknown:
                                    RefreshHarmonicThreePhaseDataGrid(msrPrmList2, msrPrmContainer,
                                        msrPrmHarmonicCurrentGridRowList[i], i, currentMultFactor);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            });
            return msrPrmContainerToStatus.Item2;
        }

        /// <summary>
        /// Fills one power row from three parameters starting at i * 3; for example, row 2 reads
        /// parameters 6, 7 and 8. GetFormatedValue gets the row's base index and the column offset
        /// j and returns the display text. The row must be a TablePowerAmpGridRow, since a null
        /// from the as-cast would throw on the first assignment.
        /// </summary>
        private static void RefreshPowerAmpPhaseDataGrid(List<MeasurementParameterBase> msrPrmList, MeasurementParameterAndValueContainer msrPrmContainer,
            TableBaseGridRow baseGridRow, int i, float multFactor)
        {
            TablePowerAmpGridRow tableBaseGridRow = baseGridRow as TablePowerAmpGridRow;

            int numOfColumns = 3;
            int measurementParameterIndex = i * numOfColumns;

            for (int j = 0; j < numOfColumns; j++)
            {
                String displayedValue = GetFormatedValue(msrPrmList, msrPrmContainer,
                    measurementParameterIndex, j, multFactor);

                //First row
                if (j == 0)
                {
                    tableBaseGridRow.Active = displayedValue;
                //Secong row
                }
                else if (j == 1)
                {
                    tableBaseGridRow.Reactive = displayedValue;
                //Third row
                }
                else if (j == 2)
                {
                    tableBaseGridRow.Apparent = displayedValue;
                }
            }
        }

        /// <summary>
        /// Fills one power-factor row from parameters 2i and 2i + 1. Each cell starts as the NaN
        /// text and is replaced only when the index is in range, the parameter is in the container,
        /// and its value is a non-NaN float. An out-of-range index therefore shows the NaN text and
        /// does not throw.
        /// </summary>
        private static void RefreshPowerFactorPhaseDataGrid(List<MeasurementParameterBase> msrPrmList, MeasurementParameterAndValueContainer msrPrmContainer,
            TableBaseGridRow baseGridRow, int i, float multFactor)
        {
            TablePowerFactorGridRow tableBaseGridRow = baseGridRow as TablePowerFactorGridRow;

            int numOfColumns = 2;
            int measurementParameterIndex = i * numOfColumns;

            for (int j = 0; j < numOfColumns; j++)
            {
                int msrPrmIndexToGet = measurementParameterIndex + j;
                String displayedValue = GetNanValTranslation();
            
                if (msrPrmIndexToGet < msrPrmList.Count)
                {
                    if (msrPrmContainer.TryGetValue(msrPrmList[msrPrmIndexToGet], out MeasurementParameterAndValue measurementParameterAndValue))
                    {
                        if (measurementParameterAndValue.MeasurementValue != null)
                        {
                            if (measurementParameterAndValue.MeasurementValue is FENROBEXValue<float> fenrobexValue)
                            {
                                if (!float.IsNaN(fenrobexValue.Value))
                                {
                                    float powerFactorPrmVal = fenrobexValue.Value;

                                    CalcPowerFactor(powerFactorPrmVal, out float displayedPoint, out string unitsDescription);
                                    // The number is turned to text with float.ToString in the
                                    // current culture and no fixed precision, then joined to the
                                    // CAP or IND label. For example, 0.05 becomes "0.95 CAP".
                                    displayedValue = displayedPoint.ToString() + " " + unitsDescription;
                                }
                            }
                        }
                    }
                }

                //First row
                if (j == 0)
                {
                    tableBaseGridRow.PowerFactor = displayedValue;
                    //Secong row
                }
                else if (j == 1)
                {
                    tableBaseGridRow.PowerFactorFund = displayedValue;
                }
            }
        }

        /// <summary>
        /// Shows a power factor as 1 - |powerFactor|, rounded to six decimals, and picks a
        /// translated CAP or IND label, with "CAP" or "IND" as the fallback. 0.05 gives 0.95 CAP.
        /// -0.05 gives 0.95 IND. 0 gives 1 IND. 1 gives 0 IND. -1.2 gives -0.2 CAP.
        /// </summary>
        internal static void CalcPowerFactor(float powerFactor, out float displayedPoint, out string unitsDescription)
        {
            displayedPoint = 1f - Math.Abs(powerFactor);
            displayedPoint = (float)Math.Round(displayedPoint, 6);

            // CAP is chosen for values at or below -1 and for values strictly between 0 and 1.
            // Everything else is IND, including exactly 0, exactly 1, values between -1 and 0, and
            // values above 1.
            if ((powerFactor <= -1)
                || ((powerFactor < 1) && (powerFactor > 0)))
            {
                unitsDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
            }
            else
            {
                unitsDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
            }
        }

        /// <summary>
        /// A single-phase harmonic row has one column, so row i reads only parameter i through
        /// GetFormatedValue, with the voltage or current multiplier the caller passes in.
        /// </summary>
        private static void RefreshHarmonicSinglePhaseDataGrid(List<MeasurementParameterBase> msrPrmList, MeasurementParameterAndValueContainer msrPrmContainer,
            TableBaseGridRow baseGridRow, int i, float multFactor)
        {
            TableHarmonicSinglePhaseGridRow tableBaseGridRow = baseGridRow as TableHarmonicSinglePhaseGridRow;

            int numOfColumns = 1;
            int measurementParameterIndex = i * numOfColumns;

            for (int j = 0; j < numOfColumns; j++)
            {
                String displayedValue = GetFormatedValue(msrPrmList, msrPrmContainer,
                    measurementParameterIndex, j, multFactor);

                //First row
                if (j == 0)
                {
                    tableBaseGridRow.FirstPhase = displayedValue;
                }
            }
        }

        private static void RefreshHarmonicThreePhaseWithNuetralDataGrid(List<MeasurementParameterBase> msrPrmList,
            MeasurementParameterAndValueContainer msrPrmContainer, TableMsrPrmGridRow baseGridRow, int i)
        {

        }

        /// <summary>
        /// A three-phase harmonic row reads three parameters starting at i * 3 into FirstPhase,
        /// SecondPhase and ThirdPhase; for example, row 1 uses parameters 3, 4 and 5. The list must
        /// be ordered phase by phase within each harmonic row.
        /// </summary>
        private static void RefreshHarmonicThreePhaseDataGrid(List<MeasurementParameterBase> msrPrmList, MeasurementParameterAndValueContainer msrPrmContainer,
            TableBaseGridRow baseGridRow, int i, float multFactor)
        {
            // The row has to be a TableHarmonicThreePhaseGridRow. Any other row type gives null
            // from the as-cast, and the first phase assignment then throws.
            TableHarmonicThreePhaseGridRow tableBaseGridRow = baseGridRow as TableHarmonicThreePhaseGridRow;

            int numOfColumns = 3;
            int measurementParameterIndex = i * numOfColumns;

            for (int j = 0; j < numOfColumns; j++)
            {
                String displayedValue = GetFormatedValue(msrPrmList, msrPrmContainer,
                    measurementParameterIndex, j, multFactor);

                switch (j)
                {
                    case 0:
                        //First row
                        tableBaseGridRow.FirstPhase = displayedValue;
                        break;
                    case 1:
                        //Secong row
                        tableBaseGridRow.SecondPhase = displayedValue;
                        break;
                    case 2:
                        //Third row
                        tableBaseGridRow.ThirdPhase = displayedValue;
                        break;
                }
            }
        }
    }
}
