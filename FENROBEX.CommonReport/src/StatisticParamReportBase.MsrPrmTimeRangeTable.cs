/*
 * Builds compliance-report tables for measurement parameters evaluated over time ranges, plus
 * helpers for naming parameters, formatting numbers and sizing charts. The table builder adds
 * controls to the Detail band at the shared vertical cursor DetailBandPostionY and moves that
 * cursor down past each table. Later content therefore lands below it. For three-phase topologies,
 * the list is read in consecutive groups of three entries, one per phase or channel, and each
 * group becomes one row. For other topologies, each entry becomes its own row. Cell text comes
 * from translated labels keyed by preTranslationStr, percent formatting from the localization
 * settings, and result cells from CommonReportRes.GetStatisticResCell.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : DevExpress.XtraReports.UI.XtraReport
    {
        /// <summary>
        /// Places the table at the current DetailBandPostionY and leaves the cursor below the table
        /// plus a 4-unit margin. The three-phase branch reads entries 0, 1 and 2 to label its
        /// header, so it expects at least three entries. It groups entries as [0,1,2], [3,4,5] and
        /// so on, and an incomplete trailing group is not shown.
        /// </summary>
        private void AddTableForSpecificMsrPrmInTimeRange<T>(PQZTimeSpan GMTOffset, string unitType, TopologyEnum complianceTopologyEnum, List<T> msrPrmAndSummaryList, string limitNumOfDigitsAfterPointDouble, string preTranslationStr, string startDateFormat, BaseReportTask baseReport)
            where T : MsrPrmAndStatisticInTimeRangeSummary
        {
            XRControlStyle tableStyle;
            // TryGetValue leaves tableStyle null when the container has no header style, and that
            // null is then assigned as the style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableStyle);

            XRTable t = new XRTable();
            this.Detail.Controls.Add(t);
            t.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            t.KeepTogether = false;
            t.CanGrow = true;
            t.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;

            XRControlStyle evenStyle, oddStyle;
            // The loops below read the Name of these two styles, so the container must hold both.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenStyle);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddStyle);

            XRTableCell c;
            XRTableRow r2;
            // One culture is used for every percent value in the table, so all rows format
            // decimals the same way.
            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // BeginInit here is paired with EndInit at the end of the method; the table's height
            // is read only after EndInit, once all rows are in place.
            t.BeginInit();
            t.WidthF = this._pageWidth;
            // Only these two topologies get the grouped layout with one column per phase; every
            // other topology falls through to the flat five-column table.
            if (complianceTopologyEnum == TopologyEnum.ThreePhaseFourwire_4LN3 || complianceTopologyEnum == TopologyEnum.ThreePhaseThreewire_3LN)
            {
                //Harmonic Header
                float harmonicHeaderColumnWidth = this._pageWidth / 9f;
                // The page is split into nine equal columns: Day, Time Percent Limit and
                // Regulation max, then three Measured max columns and three Result columns. For
                // example, a page width of 900 gives 100-wide columns, the labels at x = 0, 100
                // and 200, and this header table at x = 300 with width 600.
                harmonicHeaderTable = new DevExpress.XtraReports.UI.XRTable();
                this.Detail.Controls.Add(harmonicHeaderTable);
                // The header table and the three labels share the same top, DetailBandPostionY.
                // The labels stand to the left of the header table and span both of its rows.
                harmonicHeaderTable.LocationF = new PointF(harmonicHeaderColumnWidth * 3, this.DetailBandPostionY);
                harmonicHeaderTable.WidthF = harmonicHeaderColumnWidth * 6;
                harmonicHeaderTable.Styles.Style = tableStyle;
                harmonicHeaderTable.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                harmonicHeaderTable.KeepTogether = false;
                harmonicHeaderTable.CanGrow = true;
                harmonicHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
                harmonicHeaderTable.BeginInit();

                XRLabel l0harmonicZeroOrder = new XRLabel();
                this.Detail.Controls.Add(l0harmonicZeroOrder);
                l0harmonicZeroOrder.Styles.Style = tableStyle;
                string zeroHarmonicText = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Day", "Day");
                // The trailing spaces are part of the label text shown in the Day column.
                l0harmonicZeroOrder.Text = zeroHarmonicText + "        ";
                l0harmonicZeroOrder.LocationF = new PointF(0, this.DetailBandPostionY);
                l0harmonicZeroOrder.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                l0harmonicZeroOrder.WidthF = harmonicHeaderColumnWidth;

                XRLabel l1harmonicFirstOrder = new XRLabel();
                this.Detail.Controls.Add(l1harmonicFirstOrder);
                l1harmonicFirstOrder.LocationF = new PointF(harmonicHeaderColumnWidth, this.DetailBandPostionY);
                l1harmonicFirstOrder.WidthF = harmonicHeaderColumnWidth;
                l1harmonicFirstOrder.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                l1harmonicFirstOrder.Styles.Style = tableStyle;
                string firstHarmonicText = baseReport.TranslateOrSetDefault($"{preTranslationStr}_TimePercentLimit", "Time Percent Limit");
                if (!string.IsNullOrEmpty(unitType))
                    l1harmonicFirstOrder.Text = firstHarmonicText + "[" + unitType + "]";
                else
                    l1harmonicFirstOrder.Text = (firstHarmonicText);

                XRLabel l2harmonicSecondOrder = new XRLabel();
                this.Detail.Controls.Add(l2harmonicSecondOrder);
                l2harmonicSecondOrder.LocationF = new PointF(harmonicHeaderColumnWidth * 2, this.DetailBandPostionY);
                l2harmonicSecondOrder.WidthF = harmonicHeaderColumnWidth;
                l2harmonicSecondOrder.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                l2harmonicSecondOrder.Styles.Style = tableStyle;
                string secondHarmonicText = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Max", "Regulation max");
                if (!string.IsNullOrEmpty(unitType))
                    l2harmonicSecondOrder.Text = secondHarmonicText + " [" + unitType + "]";
                else
                    l2harmonicSecondOrder.Text = secondHarmonicText;

                // Row r0 holds the two group titles, each spanning three columns. Row r2 holds the
                // phase or channel names under them.
                XRTableRow r0 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(r0);

                r2 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(r2);

                c = new XRTableCell();
                c.WidthF = harmonicHeaderColumnWidth * 3;
                r0.Cells.Add(c);
                string x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                    c.Text = x + " [" + unitType + "]";
                else
                    c.Text = x;
                // The labels are sized to cover both header rows. This height starts with the
                // measured height of this first-row text, and the second row's height is added
                // further down.
                float maxDescHeight = this.PrintingSystem.Graph.MeasureString(c.Text, c.Font).Height + 6; //+6 for some of the letters hanging below their standard area

                c = new XRTableCell();
                c.WidthF = harmonicHeaderColumnWidth * 3;
                r0.Cells.Add(c);
                c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Result", "Result [% within the limits]");

                // These names are computed once from the first three entries and reused for both
                // the Measured max group and the Result group. An entry whose parameter is neither
                // type leaves its name null and its cell empty.
                string phase1 = null;
                string phase2 = null;
                string phase3 = null;
                c = new XRTableCell();
                r2.Cells.Add(c);
                // A feeder parameter is labelled by its phase description and a channel parameter
                // by its channel number.
                if (msrPrmAndSummaryList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase1 = EnumHelper.Description((msrPrmAndSummaryList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    c.Text = phase1;
                }
                else if (msrPrmAndSummaryList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    phase1 = (msrPrmAndSummaryList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    c.Text = phase1;
                }
                c.WidthF = harmonicHeaderColumnWidth;
                c = new XRTableCell();
                r2.Cells.Add(c);
                if (msrPrmAndSummaryList[1].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase2 = EnumHelper.Description((msrPrmAndSummaryList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    c.Text = phase2;
                }
                else if (msrPrmAndSummaryList[1].MsrPrm is ChannelMeasurementParameter)
                {
                    phase2 = (msrPrmAndSummaryList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    c.Text = phase2;
                }
                c.WidthF = harmonicHeaderColumnWidth;
                c = new XRTableCell();
                r2.Cells.Add(c);
                if (msrPrmAndSummaryList[2].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase3 = EnumHelper.Description((msrPrmAndSummaryList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    c.Text = phase3;
                }
                else if (msrPrmAndSummaryList[2].MsrPrm is ChannelMeasurementParameter)
                {
                    phase3 = (msrPrmAndSummaryList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    c.Text = phase3;
                }
                c.WidthF = harmonicHeaderColumnWidth;

                // These three cells repeat the same phase names under the Result group, so r2 ends
                // with six cells matching the six data columns to its right.
                c = new XRTableCell();
                c.Text = phase1;
                c.WidthF = harmonicHeaderColumnWidth;
                r2.Cells.Add(c);
                c = new XRTableCell();
                c.Text = phase2;
                c.WidthF = harmonicHeaderColumnWidth;
                r2.Cells.Add(c);
                c = new XRTableCell();
                c.Text = phase3;
                c.WidthF = harmonicHeaderColumnWidth;
                r2.Cells.Add(c);
                harmonicHeaderTable.EndInit();

                // Here c is the last Result cell, holding phase3, so this adds the second row's
                // measured height. Example: if each row measures 14, the labels get (14 + 6) + (14
                // + 6) = 40.
                maxDescHeight += this.PrintingSystem.Graph.MeasureString(c.Text, c.Font).Height + 6; //+6 for some of the letters hanging below their standard area

                l0harmonicZeroOrder.HeightF = maxDescHeight;
                l1harmonicFirstOrder.HeightF = maxDescHeight;
                l2harmonicSecondOrder.HeightF = maxDescHeight;
                // The cursor is advanced past the header table before the data table is placed, so
                // the data rows start directly below the two-row header.
                this.DetailBandPostionY += harmonicHeaderTable.HeightF;

                t.LocationF = new PointF(0, this.DetailBandPostionY);
                XRControlStyle rowStyle;
                RuleLimitTypeEnum limitType = default(RuleLimitTypeEnum);
                // Integer division drops any incomplete trailing group; for example, 7 entries
                // give 2 rows, covering entries 0 to 5.
                int max = msrPrmAndSummaryList.Count / 3;
                int index = 0;
                for (int i = 0; i < max; i++)
                {
                    XRTableRow r = new XRTableRow();
                    // Rows alternate between the even and odd style by group index. The chosen
                    // style is also passed to the result cells so that they match their row.
                    if ((i % 2) == 0)
                    {
                        rowStyle = evenStyle;
                        r.EvenStyleName = evenStyle.Name;
                    }
                    else
                    {
                        rowStyle = oddStyle;
                        r.EvenStyleName = oddStyle.Name;
                    }
                    // index points at the first entry of the group. The Day, Time Percent Limit
                    // and Regulation max columns are taken from that entry alone, so the three
                    // entries of a group are treated as sharing those values.
                    index = i * 3;

                    // The start time's DateTime is shifted by the report's GMT offset before
                    // formatting. For example, 22:00 with a +02:00 offset prints as 00:00 of the
                    // next day.
                    DateTime startDateTime = msrPrmAndSummaryList[index].StartTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    c = new XRTableCell();
                    c.Text = (startDateTime).ToString(startDateFormat);
                    r.Cells.Add(c);

                    c = new XRTableCell();
                    c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(msrPrmAndSummaryList[index].TimePercentLimit, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    r.Cells.Add(c);

                    c = new XRTableCell();
                    r.Cells.Add(c);
                    // NaN from GetLimitForPresentation means no upper limit applies and is shown
                    // as the translated "No Limit". The limit type returned through limitType is
                    // not used afterwards.
                    float val = msrPrmAndSummaryList[index].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(val))
                        c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_NoLimit", "No Limit");
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(val, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    c = new XRTableCell();
                    r.Cells.Add(c);

                    // A NaN maximum is shown as a database-failure message only when the entry's
                    // status is EvaluationPeriodIsTooBigDBFailure; any other NaN leaves the cell
                    // blank.
                    float value = msrPrmAndSummaryList[index].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(value))
                    {
                        if (msrPrmAndSummaryList[index].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                            c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        else
                            c.Text = string.Empty;
                    }
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(value, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    c = new XRTableCell();
                    r.Cells.Add(c);

                    // This cell and the next repeat the same pattern for the second and third
                    // entries of the group, in the same order as the phase names in the header.
                    value = msrPrmAndSummaryList[index + 1].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(value))
                    {
                        if (msrPrmAndSummaryList[index + 1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                            c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        else
                            c.Text = string.Empty;
                    }
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(value, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    c = new XRTableCell();
                    r.Cells.Add(c);

                    value = msrPrmAndSummaryList[index + 2].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(value))
                    {
                        if (msrPrmAndSummaryList[index + 2].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                            c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        else
                            c.Text = string.Empty;
                    }
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(value, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                    // Each call receives the row, one entry's result and its valid-data
                    // percentages, together with the row style, for the three Result columns in
                    // phase order.
                    CommonReportRes.GetStatisticResCell(baseReport, r, msrPrmAndSummaryList[index].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[index].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[index].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                    CommonReportRes.GetStatisticResCell(baseReport, r, msrPrmAndSummaryList[index + 1].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[index + 1].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[index + 1].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                    CommonReportRes.GetStatisticResCell(baseReport, r, msrPrmAndSummaryList[index + 2].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[index + 2].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[index + 2].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);

                    // The row is attached only after all of its cells are built.
                    t.Rows.Add(r);
                }
            }
            else
            {
                // In the flat layout, the table's own first row serves as the header, so no
                // separate header controls are created and the table starts right at the cursor.
                t.LocationF = new PointF(0, this.DetailBandPostionY);
                //Header
                r2 = new XRTableRow();
                t.Rows.Add(r2);
                // Only the header row gets the header style; the data rows get the alternating
                // styles below.
                r2.Styles.Style = tableStyle;
                c = new XRTableCell();
                r2.Cells.Add(c);
                string x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Day", "Day");
                c.Text = (x);
                c = new XRTableCell();
                r2.Cells.Add(c);
                x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_TimePercentLimit", "Time Percent Limit");
                c.Text = (x);
                c = new XRTableCell();
                r2.Cells.Add(c);
                x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Max", "Regulation max");
                // The unit suffix is added to the Regulation max and Measured max headers only,
                // and only when a unit is given.
                if (!string.IsNullOrEmpty(unitType))
                    c.Text = x + "[" + unitType + "]";
                else
                    c.Text = x;
                c = new XRTableCell();
                r2.Cells.Add(c);
                x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                    c.Text = x + "[" + unitType + "]";
                else
                    c.Text = x;
                c = new XRTableCell();
                r2.Cells.Add(c);
                x = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Result", "Result [% within the limits]");
                c.Text = (x);

                RuleLimitTypeEnum limitType = default(RuleLimitTypeEnum);
                int totalCount = msrPrmAndSummaryList.Count;
                // Each entry produces one data row with five columns in the same order as the
                // header.
                for (int i = 0; i < totalCount; i++)
                {
                    XRTableRow r = new XRTableRow();
                    t.Rows.Add(r);

                    XRControlStyle rowStyle;
                    if ((i % 2) == 0)
                    {
                        rowStyle = evenStyle;
                        r.EvenStyleName = evenStyle.Name;
                    }
                    else
                    {
                        rowStyle = oddStyle;
                        r.EvenStyleName = oddStyle.Name;
                    }
                    // The same GMT-offset shift as in the grouped layout, applied to this entry's
                    // own start time.
                    DateTime startDateTime = msrPrmAndSummaryList[i].StartTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    c = new XRTableCell();
                    c.Text = (startDateTime).ToString(startDateFormat);
                    r.Cells.Add(c);

                    c = new XRTableCell();
                    c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(msrPrmAndSummaryList[i].TimePercentLimit, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    r.Cells.Add(c);

                    c = new XRTableCell();
                    // NaN again means no upper limit, and the translated "No Limit" is shown
                    // instead of a number.
                    float val = msrPrmAndSummaryList[i].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(val))
                        c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_NoLimit", "No Limit");
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(val, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    r.Cells.Add(c);

                    c = new XRTableCell();
                    // A NaN measured maximum shows the database-failure message only for the
                    // EvaluationPeriodIsTooBigDBFailure status; otherwise the cell stays blank.
                    float b = msrPrmAndSummaryList[i].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(b))
                    {
                        if (msrPrmAndSummaryList[i].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                            c.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        else
                            c.Text = string.Empty;
                    }
                    else
                        c.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(b, culture, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    r.Cells.Add(c);

                    // The fifth column comes from the shared result-cell helper, which receives
                    // this row, its style and the entry's compliance figures.
                    CommonReportRes.GetStatisticResCell(baseReport, r, msrPrmAndSummaryList[i].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[i].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[i].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                }
            }
            t.EndInit();
            // The extra 4 units leave room for the table border before the next control placed at
            // the cursor.
            this.DetailBandPostionY += t.HeightF + 4; //To estimate the table border
        }

        /// <summary>
        /// Builds the row label for a parameter: a group and/or phase or channel name, optionally
        /// followed by a synchronisation interval in parentheses. The ref flag is shared across
        /// calls for one table and is set once any row shows a specific phase or channel. A
        /// parameter of any other type yields an empty string and leaves the flag unchanged.
        /// </summary>
        protected string GetMsrPrmNameForTable(MeasurementParameterBase msrPrm, bool isNeedToDisplayGroup, bool isNeedToDisplaySync, bool isPrmExactlyOneWeek, ref bool isChannelOrPhaseExistInTable, BaseReportTask baseReport)
        {
            string msrPrmName = "";
            if (msrPrm is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter p = msrPrm as NetworkFeederMeasurementParameter;
                // While no row of the table has shown a specific phase, the average and
                // worst-of-phases parameters get no name here. Once the flag is set by an earlier
                // call, every phase, including the averages, is named in the branch below.
                if (!isChannelOrPhaseExistInTable)
                {
                    // Only a parameter tied to real phases sets the flag; averages and worst-case
                    // values do not.
                    if (p.Phase != PhaseMeasurementEnum.P1_P2_P3_Avarage && p.Phase != PhaseMeasurementEnum.P2_P3_Avarage && p.Phase != PhaseMeasurementEnum.P1_P2_P3_Worst)
                    {
                        isChannelOrPhaseExistInTable = true;
                        // Cross-phase parameters are named by their group only, because their
                        // phase description is not appended.
                        if (p.Phase == PhaseMeasurementEnum.Cross_P1_P2 || p.Phase == PhaseMeasurementEnum.Cross_P2_P1)
                            msrPrmName = EnumHelper.Description(((StandardMeasurementParameter)p).Group);
                        else if (isNeedToDisplayGroup)
                        {
                            msrPrmName = EnumHelper.Description(((StandardMeasurementParameter)p).Group);
                            msrPrmName = msrPrmName + " " + EnumHelper.Description(p.Phase);
                        }
                        else
                            msrPrmName = EnumHelper.Description(p.Phase);
                    }
                }
                else
                {
                    // Same naming rules as above; the flag is already set, so it is left as is.
                    if (p.Phase == PhaseMeasurementEnum.Cross_P1_P2 || p.Phase == PhaseMeasurementEnum.Cross_P2_P1)
                        msrPrmName = EnumHelper.Description(((StandardMeasurementParameter)p).Group);
                    else if (isNeedToDisplayGroup)
                    {
                        msrPrmName = EnumHelper.Description(((StandardMeasurementParameter)p).Group);
                        msrPrmName = msrPrmName + " " + EnumHelper.Description(p.Phase);
                    }
                    else
                        msrPrmName = EnumHelper.Description(p.Phase);
                }
                // The sync suffix is appended even when the name above stayed empty, so an average
                // phase seen before any named phase yields just the parenthesised interval.
                if (isNeedToDisplaySync)
                {
                    // A Whole interval is shown as the seven-day interval when the parameter
                    // covers exactly one week, and as the translated "All Period" otherwise.
                    if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Whole)
                    {
                        if (isPrmExactlyOneWeek)
                            msrPrmName = msrPrmName + " (" + EnumHelper.Description(IntervalSynchronized._7Day) + ")";
                        else
                            msrPrmName = msrPrmName + " (" + baseReport.TranslateOrSetDefault("Common_COMPLIANCE_All_Period", "All Period") + ")";
                    }
                    else
                        msrPrmName = msrPrmName + " (" + EnumHelper.Description(p.SyncInterval.SyncIntervalEnum) + ")";
                }
            }
            else if (msrPrm is ChannelMeasurementParameter)
            {
                // Any channel parameter marks the table as showing channels, with no exception for
                // particular channels.
                isChannelOrPhaseExistInTable = true;
                ChannelMeasurementParameter p = msrPrm as ChannelMeasurementParameter;
                // The label is the channel number, prefixed by the group description when groups
                // are displayed, for example "<group> 3".
                if (isNeedToDisplayGroup)
                {
                    msrPrmName = EnumHelper.Description(((StandardMeasurementParameter)p).Group);
                    msrPrmName = msrPrmName + " " + p.ChannelNumber.ToString();
                }
                else
                    msrPrmName = p.ChannelNumber.ToString();
                // Uses the same sync-suffix rules as the feeder branch.
                if (isNeedToDisplaySync)
                {
                    if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Whole)
                    {
                        if (isPrmExactlyOneWeek)
                            msrPrmName = msrPrmName + " (" + EnumHelper.Description(IntervalSynchronized._7Day) + ")";
                        else
                            msrPrmName = msrPrmName + " (" + baseReport.TranslateOrSetDefault("Common_COMPLIANCE_All_Period", "All Period") + ")";
                    }
                    else
                        msrPrmName = msrPrmName + " (" + EnumHelper.Description(p.SyncInterval.SyncIntervalEnum) + ")";
                }
            }
            return msrPrmName;
        }
        /// <summary>
        /// Values that are whole numbers print with the default float format, with no fixed
        /// decimals; for example 5.0 prints as "5". Other values use the given format string; for
        /// example 5.25 with "0.00" prints "5.25".
        /// </summary>
        private string GetRealNumberStringRepresanation(string limitNumOfDigitsAfterPointDouble, float realNumber)
        {
            string strToPresent;
            // Casting to int and comparing with the original checks that the float has no
            // fractional part.
            if ((int)realNumber == realNumber)
                strToPresent = realNumber.ToString();
            else
                strToPresent = realNumber.ToString(limitNumOfDigitsAfterPointDouble);

            return strToPresent;
        }

        /// <summary>
        /// Returns the fixed CHART_HEIGHT; derived reports can override it to use a different chart
        /// height.
        /// </summary>
        protected virtual int GetChartHeight()
        {
            return CHART_HEIGHT;
        }
    }
}
