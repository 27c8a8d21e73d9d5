/*
 * Builds the header of a compliance report that sets a pre-prod run beside a prod run, as
 * DevExpress report controls. AddComplianceHeader places the ReportHeader band at PositionY and
 * then calls AddComplianceHeaderLabels. That method stacks a configuration block per run, a report
 * information table, an optional data availability line and at most one warning banner, and
 * returns the next free Y. That Y becomes PositionY, which AddSummaryTables reads as its start for
 * the summary header and an embedded subreport of statistic results. Every block advances a
 * running Y by the heights it places, and every visible text goes through
 * baseReport.TranslateOrSetDefault with a key made of preTranslationStr plus a suffix and an
 * English fallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using FENROBEX.Data;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.PowerQuality.Priredor;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using DevExpress.XtraReports.UI;
using System.IO;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using System.Reflection;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Component.Enum;
using System.ComponentModel;
using DevExpress.XtraPrinting;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Report layout for pre-prod/prod compliance output; PositionY and _pageWidth are not declared
    /// here and come from MasterReportBase, and every block is sized to _pageWidth.
    /// </summary>
    public class PriredorMasterReport : MasterReportBase
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Forwards all arguments to the base unchanged; portrait is the default unless
        /// reportInLandscape is passed as true.
        /// </summary>
        public PriredorMasterReport(IEnumerable<XRControlStyle> styleContainer, Int32 sideMargin, Boolean reportInLandscape = false) : base(styleContainer, sideMargin, reportInLandscape)
        {
        }

        /// <summary>
        /// Finds the assembly that defines ComplianceRegularPrmData, turns its CodeBase URI into a
        /// local file path, takes that file's directory and appends "Images"; an assembly loaded
        /// from folder D gives D\Images.
        /// </summary>
        private string GetImagesFilePath()
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new System.Uri(Assembly.GetAssembly(typeof(ComplianceRegularPrmData)).CodeBase).LocalPath), "Images");
        }

        /// <summary>
        /// Entry point for the header; the order matters, because AddSummaryTables starts at
        /// PositionY, which must already hold the Y returned by the label step.
        /// </summary>
        public void AddComplianceHeader(ComplianceSummary complianceSummary, PQZTimeSpan GMTOffset, string preProdComponentVirualName, string prodComponentVirualName, string preProdFeederName, string prodFeederName, string preProdComponentUnitType, string prodComponentUnitType,
                                ComplianceParametersSelection complianceParametersSelection, string reportVersion, string preTranslationStr, BaseReportTask baseReport)
        {
            // The header band is anchored at whatever PositionY holds on entry, before PositionY
            // is reused as a running coordinate.
            ReportHeader.LocationFloat = new DevExpress.Utils.PointFloat(0, PositionY);
            var yLocationInReportHeader = AddComplianceHeaderLabels(ReportHeader, complianceSummary, GMTOffset, preProdComponentVirualName, prodComponentVirualName, preProdFeederName, prodFeederName, preProdComponentUnitType, prodComponentUnitType, reportVersion, preTranslationStr, baseReport);

            // Hands the bottom of the labels to AddSummaryTables so the summary is drawn below
            // them instead of on top of them.
            PositionY = yLocationInReportHeader;

            //Create the summary if needed
            AddSummaryTables(ReportHeader, complianceSummary, complianceParametersSelection, preTranslationStr, baseReport);

            // The Y that AddSummaryTables returns is discarded; PositionY goes back to 0 once the
            // header is complete.
            PositionY = 0;
        }

        /// <summary>
        /// Lays out both configuration blocks, the report information table, the optional
        /// availability line and a warning, adds them to reportContainer and returns the Y just
        /// below the last one.
        /// </summary>
        protected float AddComplianceHeaderLabels(Band reportContainer, ComplianceSummary complianceSummary, PQZTimeSpan GMTOffset, string preProdComponentVirualName, string prodComponentVirualName, string preProdFeederName, string prodFeederName,
                                               string preProdComponentUnitType, string prodComponentUnitType, string reportVersion, string preTranslationStr, BaseReportTask baseReport)
        {
            // Every Prod value below is read from this cast without a null check, so the summary
            // passed in must be a ComplianceSummaryPriredor.
            var complianceSummaryPriredor = complianceSummary as ComplianceSummaryPriredor;
            // Every block starts at the left edge; the vertical start is the current PositionY.
            float xLocationInReportHeader = 0;
            float yLocationInReportHeader = PositionY;
            // These two prefixes tell the two runs apart in the configuration headers and in the
            // start and end time labels.
            string preProdStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Pre_Prod", "Pre-Prod");
            string prodStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");

            //Build the configuration section (pre-prod, prod)
            XRLabel configHeaderPreProd;
            XRLabel configLablesPreProd;
            XRLabel configDataPreProd;
            // The pre-prod block uses the summary's own NetworkNominal, while the prod block below
            // uses ProdNetworkNominal; each call returns the Y where the next block begins.
            yLocationInReportHeader = AddConfigurationOfComp(complianceSummary, preProdComponentVirualName, preProdFeederName, preProdComponentUnitType, complianceSummary.NetworkNominal, preTranslationStr,
                                                             baseReport, xLocationInReportHeader, yLocationInReportHeader, preProdStr, out configHeaderPreProd, out configLablesPreProd, out configDataPreProd);
            // The configuration labels are added right away, whereas the report information
            // controls are only added at the end, once it is known whether the availability labels
            // exist.
            reportContainer.Controls.AddRange(new XRControl[] { configHeaderPreProd, configLablesPreProd, configDataPreProd });

            XRLabel configHeaderProd;
            XRLabel configLablesProd;
            XRLabel configDataProd;
            yLocationInReportHeader = AddConfigurationOfComp(complianceSummary, prodComponentVirualName, prodFeederName, prodComponentUnitType, complianceSummaryPriredor.ProdNetworkNominal, preTranslationStr,
                                                             baseReport, xLocationInReportHeader, yLocationInReportHeader, prodStr, out configHeaderProd, out configLablesProd, out configDataProd);
            reportContainer.Controls.AddRange(new XRControl[] { configHeaderProd, configLablesProd, configDataProd });

            #region report information

            XRLabel reportInformationHeader = new XRLabel();
            reportInformationHeader.LocationF = new System.Drawing.PointF(xLocationInReportHeader, yLocationInReportHeader);
            reportInformationHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_information", "Report information");
            reportInformationHeader.WidthF = _pageWidth;
            reportInformationHeader.BackColor = Color.LightGray;
            reportInformationHeader.ForeColor = Color.Blue;

            // Moves the running Y past the grey section title so the table starts directly under
            // it.
            yLocationInReportHeader += reportInformationHeader.HeightF;

            // One short date-with-time pattern from the localization settings is used for all four
            // timestamps.
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortWithTime, true);

            // Three rows of four cells, each row holding two label/value pairs: pre-prod start and
            // end, prod start and end, then GMT offset and report version.
            XRTable reportInformationTable = new XRTable();
            reportInformationTable.LocationF = new System.Drawing.PointF(xLocationInReportHeader, yLocationInReportHeader);
            reportInformationTable.WidthF = _pageWidth;

            XRTableRow row = new XRTableRow();
            XRTableCell cell = new XRTableCell();
            cell.Text = preProdStr + " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            // Stored times are shifted by the GMT offset before formatting; a start of 10:00 with
            // a +02:00 offset shows as 12:00.
            var dateTimeStr = complianceSummary.StartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
            cell.Text = dateTimeStr.ToString(dateFormat);
            row.Cells.Add(cell);
            cell = new XRTableCell();
            cell.Text = preProdStr + " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            dateTimeStr = complianceSummary.EndComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
            cell.Text = dateTimeStr.ToString(dateFormat);
            row.Cells.Add(cell);
            reportInformationTable.Rows.Add(row);

            row = new XRTableRow();
            cell = new XRTableCell();
            cell.Text = prodStr + " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            // The prod times come from the Priredor summary, so the cast above must have
            // succeeded.
            dateTimeStr = complianceSummaryPriredor.ProdStartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
            cell.Text = dateTimeStr.ToString(dateFormat);
            row.Cells.Add(cell);
            cell = new XRTableCell();
            cell.Text = prodStr + " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            dateTimeStr = complianceSummaryPriredor.ProdEndComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
            cell.Text = dateTimeStr.ToString(dateFormat);
            row.Cells.Add(cell);
            reportInformationTable.Rows.Add(row);

            row = new XRTableRow();
            cell = new XRTableCell();
            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_GMT", "GMT") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            // The offset is formatted as a time-only span, and the sign is chosen by the branches
            // below.
            string timespanFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.OnlyTime);
            TimeSpan gmt = GMTOffset.TimeSpanDateTimeFormat;

            // A positive offset gets a leading "+", a negative one a leading "-", and a zero
            // offset gets no sign; two hours ahead prints "+" before the formatted 2:00 span.
            if (gmt > TimeSpan.Zero)
            {
                cell.Text = "+" + gmt.ToString(timespanFormat);
            }
            else if (gmt < TimeSpan.Zero)
            {
                cell.Text = "-" + gmt.ToString(timespanFormat);
            }
            else
            {
                cell.Text = gmt.ToString(timespanFormat);
            }
            row.Cells.Add(cell);
            cell = new XRTableCell();
            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_Version", "Report Version") + ":";
            row.Cells.Add(cell);
            cell = new XRTableCell();
            cell.Text = reportVersion;
            row.Cells.Add(cell);
            reportInformationTable.Rows.Add(row);

            yLocationInReportHeader += reportInformationTable.HeightF;

            // These stay null unless availability is shown, and the final AddRange only includes
            // them in that same case.
            XRLabel dataAvailabilityLable = null;
            XRLabel dataAvailablePercentLabel = null;

           
            if(complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                dataAvailabilityLable = new XRLabel();
                dataAvailabilityLable.LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader);
                dataAvailabilityLable.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Data_Availability", "Data Availability") + ":";

                dataAvailablePercentLabel = new XRLabel();
                // The percentage sits 10 units to the right of the caption's width, and its width
                // is the page width minus the caption width; a caption 100 wide puts the value at
                // x = 110 with width _pageWidth - 100.
                dataAvailablePercentLabel.LocationF = new PointF(dataAvailabilityLable.WidthF + 10, yLocationInReportHeader);
                dataAvailablePercentLabel.WidthF = _pageWidth - dataAvailabilityLable.WidthF;
                // The percent is formatted with the configured culture and percentage decimal
                // places, and "%" is appended because the formatter adds no unit.
                dataAvailablePercentLabel.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(complianceSummary.DataAvailablePercent, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces) + "%";

                // The running Y grows by the height of the report information table, not by the
                // height of the availability label.
                yLocationInReportHeader += reportInformationTable.HeightF;
              
            }

            #endregion


            //Add warning to the report in case the time interval of requested compliance report is less thatn report evaluation time
            PQZTimeSpan complianceTimeInterval = complianceSummary.EndComplianceTime - complianceSummary.StartComplianceTime;
            PQZTimeSpan prodComplianceTimeInterval = complianceSummaryPriredor.ProdEndComplianceTime - complianceSummaryPriredor.ProdStartComplianceTime;

            // The no-data warning takes priority; the short-interval warning is only considered
            // when the result is anything else.
            if (complianceSummary.Result == ComplianceResultEnum.NoDataAndConfigForAllTimeRange)
            {
                XRLabel noDataInEntireReportInterval = new XRLabel();
                noDataInEntireReportInterval.LocationF = new PointF(0, yLocationInReportHeader);
                noDataInEntireReportInterval.CanGrow = true;
                noDataInEntireReportInterval.CanShrink = true;
                noDataInEntireReportInterval.WidthF = _pageWidth;
                noDataInEntireReportInterval.Borders = DevExpress.XtraPrinting.BorderSide.All;
                noDataInEntireReportInterval.BorderColor = Color.Red;
                noDataInEntireReportInterval.BorderWidth = 4;
                noDataInEntireReportInterval.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoDataAndConfig", "Warning! There is no data at all in requested report time range.");
                noDataInEntireReportInterval.Padding = new PaddingInfo(0, 0, 6, 6);
                noDataInEntireReportInterval.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                noDataInEntireReportInterval.ForeColor = Color.Red;

                // Each warning adds its own height plus a 10-unit gap below it.
                yLocationInReportHeader += noDataInEntireReportInterval.HeightF + 10;
                reportContainer.Controls.Add(noDataInEntireReportInterval);
            }
            else if (complianceTimeInterval < complianceSummary.ComplianceEvaluationPeriod || prodComplianceTimeInterval < complianceSummary.ComplianceEvaluationPeriod)
            {
                XRLabel shortRunTime = new XRLabel();
                shortRunTime.LocationF = new PointF(0, yLocationInReportHeader);
                shortRunTime.CanGrow = true;
                shortRunTime.CanShrink = true;
                shortRunTime.WidthF = _pageWidth;
                shortRunTime.Borders = DevExpress.XtraPrinting.BorderSide.All;
                shortRunTime.BorderColor = Color.Red;
                shortRunTime.BorderWidth = 4;
                shortRunTime.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Short_Run_Time", "Warning! The time interval of the report is less than it's evaluation period.");
                shortRunTime.Padding = new PaddingInfo(0, 0, 6, 6);
                shortRunTime.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                shortRunTime.ForeColor = Color.Red;

                yLocationInReportHeader += shortRunTime.HeightF + 10;
                reportContainer.Controls.Add(shortRunTime);
            }

            // The position of each control is already fixed by its LocationF, so adding them last
            // changes only their order in the collection, not where they appear.
            if(complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                reportContainer.Controls.AddRange(new XRControl[] { reportInformationHeader, reportInformationTable, dataAvailabilityLable, dataAvailablePercentLabel });
            }
            else
            {
                reportContainer.Controls.AddRange(new XRControl[] { reportInformationHeader, reportInformationTable });
            }
            

            // This value becomes PositionY for AddSummaryTables.
            return yLocationInReportHeader;
        }

        /// <summary>
        /// Creates, but does not add, a full-width title, a 260-wide column of five field names and
        /// a value column starting at x = 260, all returned through out parameters. The caller adds
        /// them to its band. The preProdStr parameter carries whichever run prefix the caller
        /// passes. The return value is the Y for the next block.
        /// </summary>
        private float AddConfigurationOfComp(ComplianceSummary complianceSummary, string componentVirualName, string feederName, string componentUnitType, float networkNominal, string preTranslationStr,
                                              BaseReportTask baseReport, float xLocationInReportHeader, float yLocationInReportHeader, string preProdStr,
                                             out XRLabel configHeader, out XRLabel configLables, out XRLabel configData)
        {
            configHeader = new XRLabel();
            configHeader.LocationF = new System.Drawing.PointF(xLocationInReportHeader, yLocationInReportHeader);
            // The title is the run prefix followed by the translated word "Configuration", so the
            // same code serves both runs.
            configHeader.Text = preProdStr + " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_Configuration", "Configuration");
            configHeader.WidthF = _pageWidth;
            configHeader.BackColor = Color.LightGray;
            configHeader.ForeColor = Color.Blue;

            yLocationInReportHeader += configHeader.HeightF;

            // Five captions in a fixed order; configDataList must add its values in the same
            // order, because the two multiline labels line up line by line.
            List<string> configLablesList = new List<string>();
            configLablesList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Component_Name", "Component Name") + ":");
            configLablesList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Feeder_Name", "Feeder Name") + ":");
            configLablesList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Topology", "Network Topology") + ":");
            configLablesList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Nominal", "Network Nominal") + ":");
            configLablesList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Device_Type", "Device Type") + ":");

            configLables = new XRLabel();
            configLables.LocationF = new System.Drawing.PointF(xLocationInReportHeader, yLocationInReportHeader);
            // The 260 width here must match the x = 260 and the _pageWidth - 260 width of the
            // value label, or the columns overlap or leave a gap.
            configLables.WidthF = 260;
            configLables.Multiline = true;
            configLables.Lines = configLablesList.ToArray();

            List<string> configDataList = new List<string>();
            configDataList.Add(componentVirualName);
            configDataList.Add(feederName);
            // Topology is always read from the shared summary, so both run blocks show the same
            // topology.
            configDataList.Add(complianceSummary.ComplianceTopology.Description());

            // A NaN nominal, as the prod value may be, prints the translated "No Data" instead of
            // a number.
            if (float.IsNaN(networkNominal))
            {
                configDataList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_NoData", "No Data"));
            }
            else
            {
                // The value is formatted with the configured culture and decimal places, and the
                // unit is built from GetPrefixKey for that value followed by "V".
                string nominalValueWithNumberFormat = NumericFormatUtils.FormatValueWithoutUnits(networkNominal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), precision: LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                configDataList.Add( nominalValueWithNumberFormat + NumericFormatUtils.GetPrefixKey(networkNominal) + "V");
            }

            var typeStr = componentUnitType;

            ComponentUnitTypeEnum nominalType;
            
            // If the stored text parses as a ComponentUnitTypeEnum, its Description is shown;
            // otherwise the raw string is shown, and Enum.TryParse also accepts numeric strings.
            if (Enum.TryParse(componentUnitType, out nominalType))
            {
                typeStr = nominalType.Description();
            }
            
            configDataList.Add(typeStr);

            configData = new XRLabel();
            configData.LocationF = new System.Drawing.PointF(260, yLocationInReportHeader);
            configData.WidthF = _pageWidth - 260;
            configData.Multiline = true;
            configData.Lines = configDataList.ToArray();

            // The next block's Y is the value label's height plus the title height again, which
            // leaves a gap as tall as the title.
            yLocationInReportHeader += configData.HeightF;

            yLocationInReportHeader += configHeader.HeightF;
            return yLocationInReportHeader;
        }

        /// <summary>
        /// Collects the statistic entries of the summary, builds them into a separate XtraReport
        /// with AddStatisticTable and embeds that report as a subreport under a grey "Summary"
        /// title; returns the Y below the subreport plus a 10-unit gap.
        /// </summary>
        protected override float AddSummaryTables(Band reportContainer, ComplianceSummary complianceSummary, ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            float yLocationInReportHeader = PositionY;
            float xLocationInReportHeader = 0;

            XRLabel summaryHeader = new XRLabel();
            summaryHeader.LocationF = new System.Drawing.PointF(xLocationInReportHeader, yLocationInReportHeader);
            summaryHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Summary", "Summary");
            summaryHeader.WidthF = _pageWidth;
            summaryHeader.BackColor = Color.LightGray;
            summaryHeader.ForeColor = Color.Blue;

            yLocationInReportHeader += summaryHeader.HeightF;
            // A 2-unit gap separates the title from the subreport.
            yLocationInReportHeader += 2;

            List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList = new List<ComplianceStatisticParamSummary>();
            List<ComplianceEventParamSummary> complianceEventPrmSummaryList = new List<ComplianceEventParamSummary>();

            // Only entries typed Statistics are collected, and all other entries are passed over.
            foreach (ComplianceBaseParamSummary prmSummary in complianceSummary.ParamsSummaryList)
            {
                if (prmSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    ComplianceStatisticParamSummary statisticParaSummary = prmSummary as ComplianceStatisticParamSummary;
                    complianceStatisticPrmSummaryList.Add(statisticParaSummary);
                    continue;
                }
            }

            XtraReport statisticTable = AddStatisticTable(complianceStatisticPrmSummaryList, complianceParametersSelection, preTranslationStr, baseReport);

            XRSubreport subStatisticTable = new XRSubreport();
            subStatisticTable.ReportSource = statisticTable;
            // The subreport control's height is taken from the Detail band of the built report, so
            // the next Y is known without rendering it.
            subStatisticTable.HeightF = statisticTable.Bands[BandKind.Detail].HeightF;
            subStatisticTable.LocationF = new PointF(xLocationInReportHeader, yLocationInReportHeader);
            yLocationInReportHeader += subStatisticTable.HeightF + 10;

            reportContainer.Controls.AddRange(new XRControl[] { summaryHeader, subStatisticTable });

            return yLocationInReportHeader;
        }

    
        /// <summary>
        /// Builds a centered, full-width, 25-high page counter at the top-left of its band, with
        /// numbering starting at 1.
        /// </summary>
        private XRPageInfo CreateXRPageInfo(string complianceName, string preTranslationStr, BaseReportTask baseReport)
        {
            XRPageInfo xrPageInfo = new XRPageInfo();
            xrPageInfo.StartPageNumber = 1;
            xrPageInfo.PageInfo = PageInfo.NumberOfTotal;
            xrPageInfo.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            xrPageInfo.SizeF = new SizeF(_pageWidth, 25);
            xrPageInfo.LocationF = new System.Drawing.PointF(0, 0);
            xrPageInfo.BackColor = Color.White;

            string xrPageInfoPage = baseReport.TranslateOrSetDefault(preTranslationStr + "_Page", "Page");
            string xrPageInfoOf = baseReport.TranslateOrSetDefault(preTranslationStr + "_Of", "of");
            string xrPageInfoReport = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report", complianceName + " Report");

            // The doubled braces put literal {0} and {1} into the format, which the page-info
            // control fills with the current page and the total; with the defaults and a
            // compliance name N, page 2 of 5 reads "Page 2 of 5 N Report".
            xrPageInfo.Format = $"{xrPageInfoPage} {{0}} {xrPageInfoOf} {{1}} {xrPageInfoReport}";

            return xrPageInfo;
        }


        /// <summary>
        /// Adds a group header band to the report, holding a single full-width row with one cell
        /// per column name, styled with the table-header style; returns that band.
        /// </summary>
        private GroupHeaderBand AddTableHeader(XtraReport report, List<string> tableColumnHeaderNames)
        {
            GroupHeaderBand groupHeader = new GroupHeaderBand();
            report.Bands.AddRange(new Band[] { groupHeader });

            XRTable table = new XRTable();

            // If the style container has no header style, TryGetValue leaves controlStyleHeader
            // null and the band gets no style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle controlStyleHeader);
            groupHeader.Styles.Style = controlStyleHeader;
            // The band height is copied from the new table before any row is added.
            groupHeader.HeightF = table.HeightF;
            table.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            table.BeginInit();
            table.WidthF = _pageWidth;

            XRTableRow headerRow = null;
            headerRow = new XRTableRow();
            table.Rows.Add(headerRow);

            // Column count and order come entirely from tableColumnHeaderNames, so an empty list
            // gives an empty header row.
            for (int i = 0, count = tableColumnHeaderNames.Count; i < count; i++)
            {
                XRTableCell cell = new XRTableCell();
                cell.Text = tableColumnHeaderNames[i];
                headerRow.Cells.Add(cell);
            }

            table.EndInit();
            groupHeader.Controls.Add(table);
            return groupHeader;
        }


        /// <summary>
        /// Builds a Detail band whose table has a header row followed by one row per statistic
        /// parameter, each row holding a translated name cell and a result cell from
        /// CommonReportRes.GetStatisticResCell.
        /// </summary>
        private DetailBand AddStatisticTableData(XtraReport report, List<string> tableColumnHeaderNames, List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList,
                                                 string preTranslationStr, BaseReportTask baseReport)
        {
            DetailBand detail = new DetailBand();
            report.Bands.AddRange(new Band[] { detail });

            XRTable dataTable = new XRTable();
            detail.Controls.Add(dataTable);


            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle controlStyleEven);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle controlStyleOdd);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle controlStyleHeader);

            dataTable.LocationF = new System.Drawing.PointF(0, 0);
            dataTable.BeginInit();
            dataTable.WidthF = _pageWidth;
            // The detail height is taken from the table while it is still empty.
            detail.HeightF = dataTable.HeightF;

            XRTableRow dataRow = new XRTableRow();
            dataRow.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // The header row is styled before controlStyleHeader is reused below as the current
            // row's style.
            dataRow.Styles.Style = controlStyleHeader;

            for (int i = 0; i < tableColumnHeaderNames.Count; i++)
            {
                XRTableCell headerRowCell = new XRTableCell();
                headerRowCell.Text = tableColumnHeaderNames[i];
                dataRow.Cells.Add(headerRowCell);
            }
            dataTable.Rows.Add(dataRow);

            XRTableRow statisticRow = null;

            int complianceParamCount = complianceStatisticPrmSummaryList.Count;

            for (int i = 0; i < complianceParamCount; i++)
            {
                statisticRow = new XRTableRow();
                dataTable.Rows.Add(statisticRow);

                // Row index 0 is even, so rows alternate starting with the even style; the chosen
                // style's Borders and BackColor are passed on to the result cell, and a missing
                // even or odd style would make the .Name and .Borders reads fail.
                if (i % 2 == 0)
                {
                    controlStyleHeader = controlStyleEven;
                    statisticRow.EvenStyleName = controlStyleEven.Name;
                }
                else
                {
                    controlStyleHeader = controlStyleOdd;
                    statisticRow.EvenStyleName = controlStyleOdd.Name;
                }
                var paramNameCell = new XRTableCell();
                // The translation key is preTranslationStr, an underscore and the parameter code,
                // falling back to the parameter's display name.
                string paramNameText = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + complianceStatisticPrmSummaryList[i].ParamCode, complianceStatisticPrmSummaryList[i].ParamDisplayName);
                paramNameCell.Text = paramNameText;
                statisticRow.Cells.Add(paramNameCell);
                var resultRowCell = CommonReportRes.GetStatisticResCell(baseReport, statisticRow, complianceStatisticPrmSummaryList[i].ComplianceResultType, complianceStatisticPrmSummaryList[i].ResultTag, controlStyleHeader.Borders, controlStyleHeader.BackColor, preTranslationStr);
                statisticRow.Cells.Add(resultRowCell);
            }

            dataTable.EndInit();
            return detail;
        }

        /// <summary>
        /// Builds a Detail band like the statistic one, but with an extra column holding the total
        /// event count per parameter.
        /// </summary>
        private DetailBand AddEventTableData(XtraReport report, List<string> eventTableTableColimnHeaderNames, List<ComplianceEventParamSummary> eventPrmList,
                                                string preTranslationStr, BaseReportTask baseReport)
        {
            DetailBand detail = new DetailBand();
            report.Bands.AddRange(new Band[] { detail });

            XRTable table = new XRTable();
            detail.Controls.Add(table);

            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle controlStyleEven);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle controlStyleOdd); 

            table.LocationF = new System.Drawing.PointF(0, 0);
            table.BeginInit();
            table.WidthF = _pageWidth;
            detail.HeightF = table.HeightF;
            // This table draws borders on every side of every cell, unlike the statistic table.
            table.Borders = DevExpress.XtraPrinting.BorderSide.All;

            XRTableRow evRow = null;

            XRTableRow headerRow = new XRTableRow();
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle controlStyleHeader);
            headerRow.Styles.Style = controlStyleHeader;
            headerRow.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            table.Rows.Add(headerRow);
            int eventTableColumnsCount = eventTableTableColimnHeaderNames.Count;
            for (int i = 0; i < eventTableColumnsCount; i++)
            {
                XRTableCell headerRowCell = new XRTableCell();
                headerRowCell.Text = eventTableTableColimnHeaderNames[i];
                headerRow.Cells.Add(headerRowCell);
            }

            int complianceEventParamSummaryStatisticCount = eventPrmList.Count;

            for (int i = 0; i < complianceEventParamSummaryStatisticCount; i++)
            {
                evRow = new XRTableRow();
                table.Rows.Add(evRow);

                // Same alternation as the statistic rows: an even index takes EvenRowsStyle, an
                // odd index takes OddRowsStyle, and controlStyleHeader now points to that row's
                // style.
                if (i % 2 == 0)
                {
                    controlStyleHeader = controlStyleEven;
                    evRow.EvenStyleName = controlStyleEven.Name;
                }
                else
                {
                    controlStyleHeader = controlStyleOdd;
                    evRow.EvenStyleName = controlStyleOdd.Name;
                }

                var paramNameCell = new XRTableCell();
                string paramNameText = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + eventPrmList[i].ParamCode, eventPrmList[i].ParamDisplayName);
                paramNameCell.Text = paramNameText;
                evRow.Cells.Add(paramNameCell);

                var paramNameSite = new XRTableCell();
                int countEv = 0;
                // Sums EventCount over every rule summary of the parameter; counts of 3, 0 and 4
                // show as "7", and an empty list shows "0".
                foreach (EventBaseSummary ev in eventPrmList[i].EventRulesSummaryList)
                {
                    countEv = countEv + ev.EventCount;
                }
                paramNameSite.Text = countEv.ToString();
                paramNameSite.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                paramNameSite.Borders = DevExpress.XtraPrinting.BorderSide.All;
                evRow.Cells.Add(paramNameSite);


                var complianceReulstType = eventPrmList[i].ComplianceResultType;
                // The result cell is requested with a null result tag, using the current row
                // style's borders and background.
                var resultRowCell = CommonReportRes.GetStatisticResCell(baseReport, evRow, complianceReulstType, null, controlStyleHeader.Borders, controlStyleHeader.BackColor, preTranslationStr);

            }

            table.EndInit();

            return detail;
        }
    }
}
