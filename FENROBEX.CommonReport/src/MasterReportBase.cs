/*
 * Builds a printable DevExpress compliance report. The constructor and InitializeComponent create
 * the page bands, and callers then fill those bands through the public Add methods before
 * exporting to PDF. A vendor or compliance image goes into the top margin, configuration labels
 * and summary sub-reports into the report header, a page-number footer into the bottom margin, and
 * caller-supplied sub-reports and page breaks into the detail band. PositionY is the shared
 * vertical cursor: the header methods read and advance it inside the report header and then reset
 * it to 0, and the detail methods advance it from there, so headers must be added before detail
 * content. Each summary table is built as its own XtraReport, has its fonts switched, and is
 * embedded through an XRSubreport; for multi-window summaries, GetAllAvailableData gathers
 * per-chapter, per-feeder results for the two landscape layouts, while the portrait layout reads
 * the windows directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraPrinting;
using System.Drawing;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting.Native;
using System.ComponentModel;
using System.Diagnostics;
using FENROBEX.PowerQuality;
using System.Collections;
using System.IO;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using System.Linq;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using System.Reflection;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using System.Globalization;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// The class derives from XtraReport, so the instance itself is the printable document. Callers
    /// construct it with a style set and side margin, call the Add methods in the order the content
    /// should appear, and then export it. TopMargin and BottomMargin are public, so outside code
    /// can also place controls in the margins directly, while the other bands stay reachable only
    /// from this class and its subclasses.
    /// </summary>
    public class MasterReportBase : XtraReport
    {
        #region Members

        /// <summary>
        /// Ticks for one week in TelroLor.Ticks format.
        /// </summary>
        protected const long ONE_WEEK_PQZTIMETICKS = (long)604800000000000;

        /// <summary>
        /// Gets or sets the position y.
        /// </summary>
        /// <value>
        /// The position y.
        /// </value>
        public float PositionY { get; set; }

        /// <summary>
        /// The report header
        /// </summary>
        protected ReportHeaderBand ReportHeader;

        /// <summary>
        /// The detail
        /// </summary>
        protected DetailBand Detail;

        /// <summary>
        /// The top margin
        /// </summary>
        public TopMarginBand TopMargin;

        /// <summary>
        /// The bottom margin
        /// </summary>
        public BottomMarginBand BottomMargin;

        /// <summary>
        /// The page header
        /// </summary>
        protected PageHeaderBand PageHeader;

        /// <summary>
        /// The page footer
        /// </summary>
        protected PageFooterBand PageFooter;

        /// <summary>
        /// The top margin band1
        /// </summary>
        protected TopMarginBand topMarginBand1;

        /// <summary>
        /// The detail band1
        /// </summary>
        protected DetailBand detailBand1;

        /// <summary>
        /// The bottom margin band1
        /// </summary>
        protected BottomMarginBand bottomMarginBand1;

        /// <summary>
        /// The xr control style1
        /// </summary>
        protected XRControlStyle xrControlStyle1;

        /// <summary>
        /// GetImagesFilePath joins this folder name to the directory of the assembly that defines
        /// ComplianceRegularPrmData. LoadImagesFromDisc then looks one level deeper, in a subfolder
        /// named after the compliance type, so the layout on disk is
        /// Images/&lt;complianceType&gt;/&lt;files&gt;.
        /// </summary>
        protected const string IMAGES_FOLDER_NAME = "Images";

        /// <summary>
        /// The page width
        /// </summary>
        protected int _pageWidth;

        private IContainer components;

        private TopMarginBand topMarginBand2;

        private DetailBand detailBand2;

        private BottomMarginBand bottomMarginBand2;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterReportBase"/> class.
        /// </summary>
        /// <param name="styleContainer">The style container.</param>
        /// <param name="sideMargin">The side margin.</param>
        /// <param name="pageInLandscape">if set to <c>true</c> [page in landscape].</param>
        public MasterReportBase(IEnumerable<XRControlStyle> styleContainer, int sideMargin, bool pageInLandscape = false)
        {
            // InitializeComponent must run first because it creates the bands and fills the style
            // sheet that the rest of the constructor and every Add method use. It is virtual and
            // is called from the constructor, so a derived override runs before the derived
            // class's own constructor body and cannot rely on fields that body assigns.
            this.InitializeComponent(styleContainer);
            // The same margin is applied on both sides. _pageWidth below subtracts both of them,
            // so every full-width control in this class is centred between equal margins.
            this.Margins.Left = sideMargin;
            this.Margins.Right = sideMargin;
            // The cursor starts at the top. The header methods lay out their block from this
            // value, so a fresh report places its header labels at Y = 0.
            this.PositionY = 0;

            if (pageInLandscape)
            { 
                // Orientation is set before _pageWidth is computed on the next line. Setting
                // Landscape swaps the page's width and height, so the printable width read
                // afterwards is the landscape one. Later checks of this.Landscape in
                // AddComplianceSummaryTable pick the table layout from the same flag.
                this.Landscape = true;            
            }

            // The printable width is computed once here and every label, table and picture width
            // in this class is derived from it, so it reflects margins and orientation as they
            // were at construction. For example, a page width of 850 with a side margin of 40
            // gives 850 - (40 + 40) = 770.
            _pageWidth = this.PageWidth - (this.Margins.Left + this.Margins.Right);           
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <param name="styleContainer">The style container.</param>
        protected virtual void InitializeComponent(IEnumerable<XRControlStyle> styleContainer)
        {
            this.PageHeader = new PageHeaderBand();
            this.ReportHeader = new ReportHeaderBand();
            this.Detail = new DetailBand();
            this.TopMargin = new TopMarginBand();
            this.BottomMargin = new BottomMarginBand();
            this.PageFooter = new PageFooterBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            foreach (var item in styleContainer)
            {
                this.StyleSheet.Add(item);
            }

            this.TopMargin.Height = 120;
            this.BottomMargin.Height = 100;
            this.ReportHeader.PageBreak = PageBreak.BeforeBandExceptFirstEntry;

            this.Bands.AddRange(new Band[] {
            this.PageHeader,
            this.ReportHeader,
            this.Detail,         
            this.TopMargin,
            this.PageFooter,
            this.BottomMargin
            });
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        #region Add - Pictures

        /// <summary>
        /// Adds the compliance and vendor picture.
        /// </summary>
        /// <param name="complianceName">Name of the compliance.</param>
        /// <param name="complianceType">Type of the compliance.</param>
        /// <param name="userImageURL">The image selected by the user.</param>
        public void AddComplianceAndVendorPicture(string complianceName, string complianceType, string userImageURL)
        {
            // Holds either the caller's image path or one found on disk. It stays null when the
            // caller gave none and no matching file exists, which selects the no-picture branch
            // below.
            string imageURL;

            // If user has selected a image for the header, then load the image from the user choise.
            if (string.IsNullOrEmpty(userImageURL))
            {
                // With no user image, the method searches Images/<complianceType> beside the
                // assembly and takes the first file whose name contains the type. A null result
                // means no picture is added.
                imageURL = LoadImagesFromDisc(complianceType);
            }
            else
            {
                // A non-empty user path is used as given; this branch does not check that the file
                // exists before the picture box references it.
                imageURL = userImageURL;
            }

            // Add Picture to Report.
            if (imageURL != null)
            {
                // The picture box spans the printable width at a fixed height of 120, stretched to
                // fit, as set up in CreateXRPictureBox.
                var pictureBox = CreateXRPictureBox(imageURL);
                // The picture is placed in the top margin band, which prints on every page, so the
                // image repeats at the top of each page.
                this.TopMargin.Controls.Add(pictureBox);
            }
            else
            {
                // Without a picture, the top margin shrinks from the 120 set in
                // InitializeComponent to 40. This leaves less blank space above the content on
                // every page.
                this.TopMargin.HeightF = 40;
            }
        }

        /// <summary>
        /// Loads the images from disc.
        /// </summary>
        /// <param name="complianceType">Type of the compliance.</param>
        /// <returns></returns>
        private string LoadImagesFromDisc(string complianceType)
        {
            // Null is the "no image" signal that AddComplianceAndVendorPicture checks. It is
            // returned unchanged whenever a folder is missing or no file name matches.
            string imageURL = null;
            // The base folder is derived from the assembly location, not from the current working
            // directory, so the lookup does not depend on where the process was started.
            var imagesFilePath = GetImagesFilePath();

            // A missing Images folder or type subfolder makes the method return null instead of
            // throwing, so reports still build on machines without images.
            if (Directory.Exists(imagesFilePath))
            {
                var complianceImageFolderPath = Path.Combine(imagesFilePath, complianceType);

                if (Directory.Exists(complianceImageFolderPath))
                {
                    // Directory.GetFiles returns full paths in whatever order the file system
                    // gives. When several names match, the order decides which file is chosen.
                    var images = Directory.GetFiles(complianceImageFolderPath);

                    if ((images != null) && (images.Length > 0))
                    {
                        // The match is made on the file name only, not on the folder, and
                        // string.Contains is case-sensitive. For example, with type "X" the file
                        // "X_logo.png" matches but "logo.png" does not; FirstOrDefault yields null
                        // when nothing matches.
                        imageURL = images.FirstOrDefault(x => Path.GetFileName(x).Contains(complianceType));
                    }
                }
            }

            return imageURL;
        }

        /// <summary>
        /// Gets the images file path.
        /// </summary>
        /// <returns></returns>
        private string GetImagesFilePath()
        {
            // CodeBase is a file URI, LocalPath turns it into a filesystem path, and
            // GetDirectoryName strips the assembly file name. Joining the result with "Images"
            // gives the folder that sits next to the assembly.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ComplianceRegularPrmData)).CodeBase).LocalPath),
                IMAGES_FOLDER_NAME);
        }

        /// <summary>
        /// Creates the xr picture box.
        /// </summary>
        /// <param name="imageURL">The image URL.</param>
        /// <returns></returns>
        private XRPictureBox CreateXRPictureBox(string imageURL)
        {
            // The image is referenced by its path through ImageUrl, not loaded into memory as an
            // image object here.
            var pictureBox = new XRPictureBox()
            {
                ImageUrl = imageURL,

            };
            // The picture sits at the left edge, 4 units below the top of the margin band.
            pictureBox.LocationF = new PointF(0, 4);
            // The picture box takes the full printable width and a height of 120. StretchImage on
            // the next line scales the image to exactly this box, so images with other aspect
            // ratios are distorted rather than letterboxed.
            pictureBox.SizeF = new SizeF(_pageWidth, 120);
            pictureBox.Sizing = ImageSizeMode.StretchImage;

            return pictureBox;
        }

        #endregion

        #region Add - ComplianceHeader

        /// <summary>
        /// Adds the compliance header.
        /// </summary>
        /// <param name="complianceSummary">The compliance summary.</param>
        /// <param name="GMTOffset">The gmt offset.</param>
        /// <param name="componentVirualName">Name of the component virual.</param>
        /// <param name="feederName">Name of the feeder.</param>
        /// <param name="componentUnitType">Type of the component unit.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="reportVersion">The report version.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="addSummaryTable">if set to <c>true</c> [add summary table].</param>
        public void AddComplianceHeader(ComplianceSummary complianceSummary, TelroLor.PQZTimeSpan GMTOffset, string componentVirualName, string feederName,
            string componentUnitType, ComplianceParametersSelection complianceParametersSelection, string reportVersion, string preTranslationStr,
            BaseReportTask baseReport, bool addSummaryTable = true)
        {
            // The header band is anchored at the current cursor, which the constructor leaves at 0
            // for a freshly built report.
            this.ReportHeader.LocationFloat = new DevExpress.Utils.PointFloat(0, this.PositionY);
            // The labels are laid out starting at PositionY. The call returns the Y just below the
            // last control it placed, including any warning box.
            var height = this.AddComplianceHeaderLabels(this.ReportHeader, complianceSummary, GMTOffset, componentVirualName, feederName, componentUnitType, reportVersion, preTranslationStr, baseReport);
            // Storing that Y in the shared cursor lets AddSummaryTables, which reads PositionY,
            // start below the labels instead of drawing over them.
            this.PositionY = height;

            // When addSummaryTable is false, the header shows only the configuration and
            // report-information block without the statistic and event tables.
            if (addSummaryTable)
            {
                this.AddSummaryTables(this.ReportHeader, complianceSummary, complianceParametersSelection, preTranslationStr, baseReport);
            }
            // Resetting the cursor makes detail content added later by AddSubReprtToMasterReport
            // and AddPageBreakToMasterReport start at the top of the Detail band. Call this method
            // before those: if called after them, the header would start at the advanced cursor
            // and the next detail control would be placed back at 0.
            this.PositionY = 0;
        }

        /// <summary>
        /// Adds the compliance header for pq summary report.
        /// </summary>
        /// <param name="complianceSummaryWindows">The compliance summary windows.</param>
        /// <param name="GMTOffset">The gmt offset.</param>
        /// <param name="componentVirualName">Name of the component virual.</param>
        /// <param name="feederName">Name of the feeder.</param>
        /// <param name="componentUnitType">Type of the component unit.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="reportVersion">The report version.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="addSummaryTable">if set to <c>true</c> [add summary table].</param>
        public void AddComplianceHeaderForPQSummaryReport(List<ComplianceSummary> complianceSummaryWindows, TelroLor.PQZTimeSpan GMTOffset,
            string componentVirualName, string feederName,
            string componentUnitType, ComplianceParametersSelection complianceParametersSelection, string reportVersion, string preTranslationStr, BaseReportTask baseReport,
            bool addSummaryTable = true, Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null,
            Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null, bool complianceSummaryIsInLandscape = false)
        {
            // As in AddComplianceHeader, the band is anchored at the current cursor before the
            // content is laid out.
            this.ReportHeader.LocationFloat = new DevExpress.Utils.PointFloat(0, this.PositionY);

            // This header carries no configuration labels, only the multi-window summary
            // sub-report, which AddSummaryTablesForMultipleComponents lays out from PositionY. The
            // GMT offset and the two per-feeder maps are passed through for the column headers and
            // the per-feeder layouts.
            this.AddSummaryTablesForMultipleComponents(this.ReportHeader, complianceSummaryWindows, complianceParametersSelection, preTranslationStr, baseReport,
                GMTOffset, compFeederToComplianceSummary, compFeederToVirtualName, complianceSummaryIsInLandscape);

            // This resets the cursor for Detail band content, for the same call-order reason as in
            // AddComplianceHeader.
            this.PositionY = 0;
        }

        #endregion

        #region Add - ComplianceHeaderLabels

        /// <summary>
        /// Adds the compliance header labels.
        /// </summary>
        /// <param name="reportContainer">The report container.</param>
        /// <param name="complianceSummary">The compliance summary.</param>
        /// <param name="GMTOffset">The gmt offset.</param>
        /// <param name="componentVirualName">Name of the component virual.</param>
        /// <param name="feederName">Name of the feeder.</param>
        /// <param name="componentUnitType">Type of the component unit.</param>
        /// <param name="reportVersion">The report version.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected virtual float AddComplianceHeaderLabels(Band reportContainer, ComplianceSummary complianceSummary, TelroLor.PQZTimeSpan GMTOffset, 
            string componentVirualName, string feederName, string componentUnitType, string reportVersion, string preTranslationStr, BaseReportTask baseReport)
        {
            // Every left-hand control starts at the band's left edge; the value column is offset
            // from here by a fixed 260.
            float leftSideLabelsLocationX = 0;
            // This local Y is advanced by each control's height as the block is laid out from top
            // to bottom. Its final value is returned to the caller.
            float currentLabelPositionY = this.PositionY;

            var xrLabelConfigurationHeader = new XRLabel();
            xrLabelConfigurationHeader.LocationF = new PointF(leftSideLabelsLocationX, currentLabelPositionY);
            // Each translation key is the caller's prefix plus a fixed suffix; for example, prefix
            // "P" gives "P_Configuration". The English text is the fallback when no translation
            // exists for that key.
            xrLabelConfigurationHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Configuration", "Configuration");
            xrLabelConfigurationHeader.WidthF = _pageWidth;
            xrLabelConfigurationHeader.BackColor = Color.LightGray;
            xrLabelConfigurationHeader.ForeColor = Color.Blue;
            // The next row starts directly below this grey bar, measured by the bar's default
            // height.
            currentLabelPositionY += xrLabelConfigurationHeader.HeightF;

            // These are the left-column captions. Their order must match the value list built
            // below, because the two multiline labels sit side by side and line n on the left
            // names the value on line n on the right.
            var labelDescList = new List<string>();
            labelDescList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Component_Name", "Component And Virtual Name") + ":");
            labelDescList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Topology", "Network Topology") + ":");
            labelDescList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Network_Nominal", "Network Nominal") + ":");
            labelDescList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Device_Type", "Device Type") + ":");

            // Tahoma is the fallback when no report font is selected. Only the caption label gets
            // this font here; the other labels keep their defaults.
            var fontType = BaseReportTask.SelectedFontType == null ? "Tahoma" : BaseReportTask.SelectedFontType;

            XRLabel nameLabesDesc = new XRLabel();
            // The label's own default size is kept and only the font family changes.
            nameLabesDesc.Font = new Font(fontType, nameLabesDesc.Font.Size);
            nameLabesDesc.LocationF = new PointF(leftSideLabelsLocationX, currentLabelPositionY);
            // The caption column is 260 units wide and the value label starts at x = 260, so the
            // two columns meet without a gap or overlap.
            nameLabesDesc.WidthF = 260;
            nameLabesDesc.Multiline = true;
            nameLabesDesc.Lines = labelDescList.ToArray();

            // A fresh list holds the right-hand values, in the same four-line order as the
            // captions: name, topology, nominal and device type.
            labelDescList = new List<string>();
            // With a feeder name the first value reads "<component> <feeder>"; an empty or null
            // feeder leaves just the component name.
            if (!string.IsNullOrEmpty(feederName))
            {
                labelDescList.Add(componentVirualName + " " + feederName);
            }
            else
            {
                labelDescList.Add(componentVirualName);
            }
            // The topology line shows the description text of the summary's topology enum value,
            // not its member name.
            labelDescList.Add(EnumHelper.Description(complianceSummary.ComplianceTopology));

            // NaN marks a missing nominal voltage. It is shown as the translated "No Data" text
            // instead of a number.
            if (float.IsNaN(complianceSummary.NetworkNominal))
            {
                labelDescList.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_NoData", "No Data"));
            }
            else
            {
                // The nominal value is formatted with the configured culture and number of decimal
                // places and without units. The null argument is passed through to the formatter
                // unchanged.
                var nn = NumericFormatUtils.FormatValueWithoutUnits(complianceSummary.NetworkNominal, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                    null, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                // The formatted number is followed by the prefix key that GetPrefixKey returns for
                // the same value and then the literal "V (LL)".
                labelDescList.Add(nn + NumericFormatUtils.GetPrefixKey(complianceSummary.NetworkNominal) + "V (LL)");
            }

            // The raw string is the default, so a type name that does not parse still appears on
            // the report as given.
            string compType = componentUnitType;
            ComponentUnitTypeEnum existComponentType;
            // A string that parses as a ComponentUnitTypeEnum member is replaced by that member's
            // description. Enum.TryParse also succeeds on numeric strings, which are then
            // described through the numeric value.
            if (Enum.TryParse(componentUnitType, out existComponentType))
            {
                compType = EnumHelper.Description(existComponentType);
            }

            labelDescList.Add(compType);

            var configurationParametersLabel = new XRLabel();
            // The value column starts 260 units right of the captions and takes the rest of the
            // printable width.
            configurationParametersLabel.LocationF = new PointF(leftSideLabelsLocationX + 260, currentLabelPositionY);
            configurationParametersLabel.WidthF = _pageWidth - 260;
            configurationParametersLabel.Multiline = true;
            configurationParametersLabel.Lines = labelDescList.ToArray();
            // Only the value label's height is added to move below the two-column block.
            currentLabelPositionY += configurationParametersLabel.HeightF;

            // A second grey bar heads the time and version table, styled like the configuration
            // bar.
            var xrLabelReportHeader = new XRLabel();
            xrLabelReportHeader.LocationF = new PointF(leftSideLabelsLocationX, currentLabelPositionY);
            xrLabelReportHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_information", "Report information");
            xrLabelReportHeader.WidthF = _pageWidth;
            xrLabelReportHeader.BackColor = Color.LightGray;
            xrLabelReportHeader.ForeColor = Color.Blue;
            currentLabelPositionY += xrLabelConfigurationHeader.HeightF;

            // The table holds two rows of four cells: start and end time on the first row, GMT
            // offset and report version on the second. Cell widths are left to the table, which
            // splits _pageWidth between them.
            var reportInfoTable = new XRTable();
            reportInfoTable.LocationF = new PointF(leftSideLabelsLocationX, currentLabelPositionY);
            reportInfoTable.WidthF = _pageWidth;

            var reportInfoTableRow = new XRTableRow();
            var reportInfoTableCell = new XRTableCell();
            reportInfoTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time") + ":";
            reportInfoTableRow.Cells.Add(reportInfoTableCell);

            // One DateTime format string from the localization settings is used for both the start
            // and the end time.
            var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTime);
            reportInfoTableCell = new XRTableCell();
            // The stored times are shifted by the GMT offset into local report time. For example,
            // a 10:00 start with a two-hour offset prints as 12:00.
            var startTime = complianceSummary.StartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;

            reportInfoTableCell.Text = startTime.ToString(timeFormat);
            reportInfoTableRow.Cells.Add(reportInfoTableCell);

            reportInfoTableCell = new XRTableCell();
            reportInfoTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time") + ":";
            reportInfoTableRow.Cells.Add(reportInfoTableCell);
            reportInfoTableCell = new XRTableCell();
            var endTime = complianceSummary.EndComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
            reportInfoTableCell.Text = endTime.ToString(timeFormat);
            reportInfoTableRow.Cells.Add(reportInfoTableCell);
            reportInfoTable.Rows.Add(reportInfoTableRow);

            reportInfoTableRow = new XRTableRow();
            reportInfoTableCell = new XRTableCell();
            reportInfoTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_GMT", "GMT") + ":";
            reportInfoTableRow.Cells.Add(reportInfoTableCell);
            reportInfoTableCell = new XRTableCell();
            // The offset is printed in the HourMinutes TimeSpan format from the localization
            // settings.
            var timeSpanFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.HourMinutes);
            var gmtOffset = GMTOffset.TimeSpanDateTimeFormat;

            // The sign is written explicitly in front of the formatted offset. A positive span
            // gets "+", a negative one gets "-", and a zero offset is printed with no sign.
            if (gmtOffset > TimeSpan.Zero)
            {
                reportInfoTableCell.Text = "+" + gmtOffset.ToString(timeSpanFormat);
            }
            else if (gmtOffset < TimeSpan.Zero)
            {
                reportInfoTableCell.Text = "-" + gmtOffset.ToString(timeSpanFormat);
            }
            else
            {
                reportInfoTableCell.Text = gmtOffset.ToString(timeSpanFormat);
            }

            reportInfoTableRow.Cells.Add(reportInfoTableCell);

            reportInfoTableCell = new XRTableCell();
            reportInfoTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report_Version", "Report Version") + ":";
            reportInfoTableRow.Cells.Add(reportInfoTableCell);
            reportInfoTableCell = new XRTableCell();
            reportInfoTableCell.Text = reportVersion;
            reportInfoTableRow.Cells.Add(reportInfoTableCell);
            reportInfoTable.Rows.Add(reportInfoTableRow);
            // The cursor moves below the report-information table by the table's height.
            currentLabelPositionY += reportInfoTable.HeightF;

            // Both labels are declared outside the branch because they are added to the band only
            // at the end, together with the other controls, and only when data availability is
            // shown.
            XRLabel dataAvailablabel = null;
            XRLabel dataAvailavalueLabel = null;

            if (complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                dataAvailablabel = new XRLabel();
                dataAvailablabel.LocationF = new PointF(leftSideLabelsLocationX, currentLabelPositionY);
                dataAvailablabel.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Data_Availability", "Data Availability") + ":";

                dataAvailavalueLabel = new XRLabel();
                // The value label begins 10 units right of the caption label's default width and
                // fills the remaining printable width.
                dataAvailavalueLabel.LocationF = new PointF(dataAvailablabel.WidthF + 10, currentLabelPositionY);
                dataAvailavalueLabel.WidthF = _pageWidth - (dataAvailablabel.WidthF + 10);
                // The percentage is formatted with the configured culture and percentage decimal
                // places, and "%" is appended.
                dataAvailavalueLabel.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(complianceSummary.DataAvailablePercent,
                        LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces) + "%";

                currentLabelPositionY += reportInfoTable.HeightF;
            }

            // This is the length of the compliance window, compared below with the evaluation
            // period.
            var windowSpan = complianceSummary.EndComplianceTime - complianceSummary.StartComplianceTime;

            // NoData is tested first, so a window with no data gets only that warning, even when
            // it is also shorter than the evaluation period.
            if (complianceSummary.Result == ComplianceResultEnum.NoData)
            {
                var xrNoDataLabel = new XRLabel();
                xrNoDataLabel.LocationF = new PointF(0, currentLabelPositionY);
                // CanGrow and CanShrink let the red box fit the translated warning text, whatever
                // its length.
                xrNoDataLabel.CanGrow = true;
                xrNoDataLabel.CanShrink = true;
                xrNoDataLabel.WidthF = _pageWidth;
                xrNoDataLabel.Borders = DevExpress.XtraPrinting.BorderSide.All;
                xrNoDataLabel.BorderColor = Color.Red;
                xrNoDataLabel.BorderWidth = 4;
                xrNoDataLabel.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoDataAndConfig", "Warning! There is no data at all in requested report time range.");
                xrNoDataLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 6, 6);
                xrNoDataLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                xrNoDataLabel.ForeColor = Color.Red;
                // The box's height plus a 10-unit gap is added so the returned Y leaves space
                // below the warning.
                currentLabelPositionY += xrNoDataLabel.HeightF + 10;
                reportContainer.Controls.Add(xrNoDataLabel);
            }
            else if (windowSpan < complianceSummary.ComplianceEvaluationPeriod)
            {
                // This branch is reached only when data exists but the window is shorter than the
                // evaluation period, for example a three-day window evaluated over one week. It
                // builds the same red box with different text.
                var xrNoDataLabel = new XRLabel();
                xrNoDataLabel.LocationF = new PointF(0, currentLabelPositionY);
                xrNoDataLabel.CanGrow = true;
                xrNoDataLabel.CanShrink = true;
                xrNoDataLabel.WidthF = _pageWidth;
                xrNoDataLabel.Borders = DevExpress.XtraPrinting.BorderSide.All;
                xrNoDataLabel.BorderColor = Color.Red;
                xrNoDataLabel.BorderWidth = 4;
                xrNoDataLabel.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Short_Run_Time", "Warning! The time interval of the report is less than it's evaluation period.");
                xrNoDataLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 6, 6);
                xrNoDataLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                xrNoDataLabel.ForeColor = Color.Red;
                currentLabelPositionY += xrNoDataLabel.HeightF + 10;
                reportContainer.Controls.Add(xrNoDataLabel);
            }

            // The data availability labels exist only when the flag is set, so the two control
            // lists differ only by those two labels. The warning box, if any, was already added
            // above.
            if (complianceSummary.AdditionalReportInfo.IsShowDataAvailability)
            {
                reportContainer.Controls.AddRange(new XRControl[] { xrLabelConfigurationHeader, nameLabesDesc, configurationParametersLabel, xrLabelReportHeader, reportInfoTable, dataAvailablabel, dataAvailavalueLabel });
            }
            else
            {
                reportContainer.Controls.AddRange(new XRControl[] { xrLabelConfigurationHeader, nameLabesDesc, configurationParametersLabel, xrLabelReportHeader, reportInfoTable });
            }

            // The Y just below the last placed control is returned; AddComplianceHeader stores it
            // in PositionY so the summary tables start below.
            return currentLabelPositionY;
        }

        #endregion

        #region Add - SummaryTables

        /// <summary>
        /// Adds the summary tables.
        /// </summary>
        /// <param name="reportContainer">The report container.</param>
        /// <param name="complianceSummary">The compliance summary.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected virtual float AddSummaryTables(Band reportContainer, ComplianceSummary complianceSummary, ComplianceParametersSelection complianceParametersSelection,
            string preTranslationStr, BaseReportTask baseReport)
        {
            // Layout starts at the cursor that AddComplianceHeader set just below the labels.
            float currentPositionY = this.PositionY;
            float leftSideLabelsLocationX = 0;

            var xrLabelSummaryHeader = new XRLabel();
            xrLabelSummaryHeader.LocationF = new PointF(leftSideLabelsLocationX, currentPositionY);
            xrLabelSummaryHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Summary", "Summary");
            xrLabelSummaryHeader.WidthF = _pageWidth;
            xrLabelSummaryHeader.BackColor = Color.LightGray;
            xrLabelSummaryHeader.ForeColor = Color.Blue;
            currentPositionY += xrLabelSummaryHeader.HeightF;
            // A 2-unit gap separates the Summary bar from the first table.
            currentPositionY += 2;

            var statisticParasms = new List<ComplianceStatisticParamSummary>();
            var eventParams = new List<ComplianceEventParamSummary>();

            // Each parameter is sorted into the statistic or the event list by its
            // ComplianceParameterType. A parameter of any other type appears in neither table.
            foreach (var compParam in complianceSummary.ParamsSummaryList)
            {
                if (compParam.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    var statisticParam = compParam as ComplianceStatisticParamSummary;
                    statisticParasms.Add(statisticParam);
                }
                else if (compParam.ComplianceParameterType == ComplianceParameterEnum.Events)
                {
                    var eventParam = compParam as ComplianceEventParamSummary;
                    eventParams.Add(eventParam);
                }
            }

            // Each table is built as a separate XtraReport with its own style sheet and bands, so
            // it can be embedded below through an XRSubreport.
            var statisticTable = this.AddStatisticTable(statisticParasms, complianceParametersSelection, preTranslationStr, baseReport);
            var eventTables = this.AddEventTable(eventParams, preTranslationStr, baseReport);

            // Fonts are switched only after the tables are fully built, because
            // ChangeFontForAllComponents changes just the controls that exist when it runs.
            ChangeFontForAllComponents(statisticTable);
            ChangeFontForAllComponents(eventTables);


            var statisticSubReport = new XRSubreport();
            var eventSubReport = new XRSubreport();
            statisticSubReport.ReportSource = statisticTable;
            eventSubReport.ReportSource = eventTables;

            // The sub-report's height is taken from the statistic report's Detail band, which
            // AddStatisticTableData created.
            statisticSubReport.HeightF = statisticTable.Bands[BandKind.Detail].HeightF;
            statisticSubReport.LocationF = new PointF(leftSideLabelsLocationX, currentPositionY);
            // The next item is placed 10 units below the statistic sub-report.
            currentPositionY += statisticSubReport.HeightF + 10;

            eventSubReport.LocationF = new PointF(leftSideLabelsLocationX, currentPositionY);
            // The event sub-report keeps its default height, and the returned Y is computed from
            // that height.
            currentPositionY += eventSubReport.HeightF + 10;

            // All three controls share the band's coordinate space and are stacked top to bottom:
            // the Summary bar, the statistics and then the events.
            reportContainer.Controls.AddRange(new XRControl[] { xrLabelSummaryHeader, statisticSubReport, eventSubReport });
            // This is the Y below the event sub-report plus a 10-unit gap.
            return currentPositionY;
        }

        /// <summary>
        /// Switches every control of the given report to the user-selected font family while
        /// keeping each control's size, style, unit and character set. When no family is selected
        /// the report is left untouched.
        /// </summary>
        private static void ChangeFontForAllComponents(XtraReport xtraReport)
        {
            if (BaseReportTask.SelectedFontType != null)
            {
                // AllControls walks the report's control tree, so cells nested in tables and rows
                // are changed too.
                foreach (var control in xtraReport.AllControls<XRControl>())
                {
                    var oldFont = control.Font;
                    // For example, a 9 pt bold cell becomes 9 pt bold in the selected family; only
                    // the family name differs from the old font.
                    Font fnew = new Font(BaseReportTask.SelectedFontType, oldFont.Size, oldFont.Style, oldFont.Unit, oldFont.GdiCharSet);
                    control.Font = fnew;
                }
            }
        }

        /// <summary>
        /// Adds the summary tables for multiple components.
        /// </summary>
        /// <param name="reportContainer">The report container.</param>
        /// <param name="complianceSummaryWindows">The compliance summary windows.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="GMTOffset">The gmt offset.</param>
        /// <param name="compFeederToComplianceSummary">The comp feeder to compliance summary.</param>
        /// <param name="compFeederToVirtualName">Name of the comp feeder to virtual.</param>
        /// <returns></returns>
        protected virtual float AddSummaryTablesForMultipleComponents(Band reportContainer, List<ComplianceSummary> complianceSummaryWindows,
            ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport, TelroLor.PQZTimeSpan GMTOffset,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null,
            bool complianceSummaryIsInLandscape = false)
        {
            float currentPositionY = this.PositionY;
            float leftSideLabelsLocationX = 0;

            var statisticParasms = new List<ComplianceStatisticParamSummary>();

            // Statistic parameters are taken only from the first window's list; the cells for
            // later windows are looked up by ParamCode when the table is filled.
            if (complianceSummaryWindows != null && complianceSummaryWindows.Count > 0 && complianceSummaryWindows[0].ParamsSummaryList != null)
            {
                foreach (var compParam in complianceSummaryWindows[0].ParamsSummaryList)
                {
                    if (compParam.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        var statisticParam = compParam as ComplianceStatisticParamSummary;
                        statisticParasms.Add(statisticParam);
                    }
                }
            }

            // AddComplianceSummaryTable builds the window column headers and the week labels, and
            // it chooses among the portrait and the two landscape layouts.
            var statisticTable = this.AddComplianceSummaryTable(statisticParasms, complianceParametersSelection, preTranslationStr, baseReport,
                complianceSummaryWindows, GMTOffset, compFeederToComplianceSummary, compFeederToVirtualName, complianceSummaryIsInLandscape);

            // Fonts are switched after the whole table report exists, for the same reason as in
            // AddSummaryTables.
            ChangeFontForAllComponents(statisticTable);

            var statisticSubReport = new XRSubreport();

            statisticSubReport.ReportSource = statisticTable;

            // The sub-report's height comes from the Detail band created by whichever table
            // builder ran, provided that builder added one.
            statisticSubReport.HeightF = statisticTable.Bands[BandKind.Detail].HeightF;
            statisticSubReport.LocationF = new PointF(leftSideLabelsLocationX, currentPositionY);
            currentPositionY += statisticSubReport.HeightF + 10;

            reportContainer.Controls.AddRange(new XRControl[] { statisticSubReport });
            // This is the Y below the summary sub-report plus a 10-unit gap.
            return currentPositionY;
        }

        #endregion

        #region Add - CompliancePageInfo

        /// <summary>
        /// Adds the compliance page info.
        /// </summary>
        /// <param name="complianceName">Name of the compliance.</param>
        /// <param name="footerTag">The footer tag.</param>
        /// <param name="confVals">The conf vals.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        public virtual void AddCompliancePageInfo(string complianceName, string footerTag, string[] confVals, string preTranslationStr, BaseReportTask baseReport)
        {
            // The page info is placed in the bottom margin, which prints on every page, so each
            // page carries its number and the report title.
            var xrPageInfo = CreateXRPageInfo(complianceName, preTranslationStr, footerTag, confVals, baseReport);
            this.BottomMargin.Controls.Add(xrPageInfo);
        }

        /// <summary>
        /// Creates the xr page info.
        /// </summary>
        /// <param name="complianceName">Name of the compliance.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="footerTag">The footer tag.</param>
        /// <param name="confVals">The conf vals.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected virtual XRPageInfo CreateXRPageInfo(string complianceName, string preTranslationStr, string footerTag, string[] confVals, BaseReportTask baseReport)
        {
            var xrPageInfo = new XRPageInfo();
            xrPageInfo.StartPageNumber = 1;
            // NumberOfTotal fills {0} with the current page number and {1} with the total page
            // count in the Format string set below. StartPageNumber makes counting begin at 1.
            xrPageInfo.PageInfo = PageInfo.NumberOfTotal;
            xrPageInfo.TextAlignment = TextAlignment.MiddleCenter;
            // The page info spans the full printable width, is 25 units high, and sits at the
            // top-left of the bottom margin.
            xrPageInfo.SizeF = new SizeF(_pageWidth, 25);
            xrPageInfo.LocationF = new PointF(0, 0);
            xrPageInfo.BackColor = Color.White;

            string pageStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Page", "Page");
            string outOf = baseReport.TranslateOrSetDefault(preTranslationStr + "_Of", "of");

            var footerDesc = this.GetFooterDesc(preTranslationStr, footerTag, confVals, baseReport);
            // The title key is "<prefix>_Report". When no translation exists, the default is the
            // compliance name followed by " Report".
            var complianceReportHeader = baseReport.TranslateOrSetDefault(preTranslationStr + "_Report", complianceName + " Report");

            // An empty footer description adds nothing, so the title gets no trailing space.
            if (!footerDesc.Equals(""))
            {
                complianceReportHeader += " " + footerDesc;
            }

            // For example, with "Page", "of", the title "X Report" and the footer text "F", the
            // third of five pages prints "Page 3 of 5 X Report F".
            xrPageInfo.Format = pageStr + " {0} " + outOf + " {1} " + complianceReportHeader;

            return xrPageInfo;
        }

        /// <summary>
        /// Gets the footer desc.
        /// </summary>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="footerTag">The footer tag.</param>
        /// <param name="confVals">The conf vals.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected string GetFooterDesc(string preTranslationStr, string footerTag, string[] confVals, BaseReportTask baseReport)
        {
            // The description stays empty unless a tag is given and its translation or formatting
            // produces text.
            string footerDesc = "";

            if (footerTag != null)
            {
                // The translation default is empty, so a tag without a translation yields an empty
                // description.
                footerDesc = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + footerTag, "");
                try
                {
                    // Without configuration values, the translated text is returned as is,
                    // including any placeholders.
                    if (confVals != null && confVals.Length > 0)
                    {
                        try
                        {
                            // This fills {0}, {1} and so on in the translated text with the
                            // configuration values; for example, "Limit {0}" with ["5"] gives
                            // "Limit 5".
                            footerDesc = String.Format(footerDesc, confVals);
                        }
                        catch (Exception)
                        {
                            // If formatting fails and the text contains "{0}", the exception is
                            // rethrown to the outer catch, which blanks the description. If the
                            // text has no "{0}", the unformatted text is kept.
                            if (footerDesc.Contains("{0}")) throw;
                        }
                    }
                }
                catch
                {
                    footerDesc = "";
                }
            }

            return footerDesc;
        }

        #endregion

        #region Add - Tables

        /// <summary>
        /// Adds the statistic table.
        /// </summary>
        /// <param name="statisticPrmList">The statistic PRM list.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected XtraReport AddStatisticTable(List<ComplianceStatisticParamSummary> statisticPrmList,
            ComplianceParametersSelection complianceParametersSelection, string preTranslationStr, BaseReportTask baseReport)
        {
            // The table is built as a standalone report so that AddSummaryTables can embed it as a
            // sub-report.
            var report = new XtraReport();

            var complianceStatisticPrmSummaryList = new List<ComplianceStatisticParamSummary>();

            // With no selection object, every statistic parameter gets a row.
            if (complianceParametersSelection != null)
            {
                for (int i = 0; i < statisticPrmList.Count; i++)
                {
                    var currStatisticParam = statisticPrmList[i];
                    bool isParamSelected;

                    // The selection map is keyed by the ParamCode string. A code absent from the
                    // map counts as selected, so only an explicit false entry hides a parameter.
                    if (!complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(currStatisticParam.ParamCode.ToString(), out isParamSelected))
                    {
                        isParamSelected = true;
                    }
                    if (isParamSelected)
                    {
                        complianceStatisticPrmSummaryList.Add(currStatisticParam);
                    }
                }
            }
            else
            {
                // The caller's list itself is used, not a copy.
                complianceStatisticPrmSummaryList = statisticPrmList;
            }

            // The report's style sheet receives every custom style, so rows can refer to them by
            // name through EvenStyleName.
            foreach (var item in CustomStyles.ControlStyleContainer.Values)
            {
                report.StyleSheet.Add(item);
            }

            // The table has two columns, the parameter name and its result; both headers are
            // translatable.
            var tableColumnHeaderNames = new List<string>();
            tableColumnHeaderNames.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Parameter", "Parameter"));
            tableColumnHeaderNames.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Result_Without_Percent","Result"));

            // The Detail band with its header row and data rows is built into this report; the
            // report, not the band, is returned.
            var detailBand = this.AddStatisticTableData(report, tableColumnHeaderNames, complianceStatisticPrmSummaryList, preTranslationStr, baseReport);
            return report;
        }

        /// <summary>
        /// Adds the compliance summary table.
        /// </summary>
        /// <param name="statisticPrmList">The statistic PRM list.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="complianceSummaryWindows">The compliance summary windows.</param>
        /// <param name="GMTOffset">The gmt offset.</param>
        /// <param name="compFeederToComplianceSummary">The comp feeder to compliance summary.</param>
        /// <param name="compFeederToVirtualName">Name of the comp feeder to virtual.</param>
        /// <returns></returns>
        protected XtraReport AddComplianceSummaryTable(List<ComplianceStatisticParamSummary> statisticPrmList, ComplianceParametersSelection complianceParametersSelection,
            string preTranslationStr, BaseReportTask baseReport, List<ComplianceSummary> complianceSummaryWindows, TelroLor.PQZTimeSpan GMTOffset,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null, 
            bool complianceSummaryIsInLandscape = false)
        {
            var report = new XtraReport();
            var complianceStatisticPrmSummaryList = new List<ComplianceStatisticParamSummary>();

            // Parameters are filtered the same way as in AddStatisticTable: a missing map entry
            // counts as selected and only an explicit false hides a parameter.
            if (complianceParametersSelection != null)
            {
                for (int i = 0; i < statisticPrmList.Count; i++)
                {
                    var currStatisticParam = statisticPrmList[i];
                    bool isParamSelected;
                    if (!complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(currStatisticParam.ParamCode.ToString(), out isParamSelected))
                    {
                        isParamSelected = true;
                    }
                    if (isParamSelected)
                    {
                        complianceStatisticPrmSummaryList.Add(currStatisticParam);
                    }
                }
            }
            else
            {
                complianceStatisticPrmSummaryList = statisticPrmList;
            }

            foreach (var item in CustomStyles.ControlStyleContainer.Values)
            {
                report.StyleSheet.Add(item);
            }

            var tableColumnHeaderNames = new List<string>();
            // The empty first header is the corner above the parameter-name column. The two
            // landscape layouts remove it so that header i lines up with window i.
            tableColumnHeaderNames.Add(string.Empty);

            #region Determine if such period is week

            // Week numbers are appended to the window headers only when this becomes true.
            var isWeekPeriod = false;

            //Retrieve from configuration constants, the first day of week.
            var startsAtConfig = LocalizationSettings.Instance.WeekStartsAt;

            // The culture setting resolves to the current culture's first day of the week. Only
            // Sunday and Monday are recognised; every other first day is treated as Sunday.
            if (startsAtConfig == WeekStartsAtEnum.Culture)
            {
                var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

                switch (firstDayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        startsAtConfig = WeekStartsAtEnum.Sunday;
                        break;
                    case DayOfWeek.Monday:
                        startsAtConfig = WeekStartsAtEnum.Monday;
                        break;
                    default:
                        startsAtConfig = WeekStartsAtEnum.Sunday;
                        break;
                }
            }

            // The first window's start is shifted by the GMT offset, so the weekday test below
            // uses local report time. DateTime.MinValue is the placeholder when there are no
            // windows.
            var windowStart = (complianceSummaryWindows != null && complianceSummaryWindows.Count > 0)
                ? complianceSummaryWindows[0].StartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat
                : DateTime.MinValue;

            if (complianceSummaryWindows != null && complianceSummaryWindows.Count > 0)
            {
                // The weekday and the configured start are compared by enum name as strings, so
                // the test holds only when the names match, for example "Monday" with Monday.
                if (windowStart.DayOfWeek.ToString() == startsAtConfig.ToString())
                {
                    // Week numbering also requires the first window's sliding window and
                    // evaluation period to both equal ONE_WEEK_PQZTIMETICKS exactly, and more than
                    // one window. For example, two weekly windows starting on the configured first
                    // weekday get the suffixes (W1) and (W2).
                    if (complianceSummaryWindows[0].SlidingWindow.TicksTelroLor == ONE_WEEK_PQZTIMETICKS)
                    {
                        if (complianceSummaryWindows[0].ComplianceEvaluationPeriod.TicksTelroLor == ONE_WEEK_PQZTIMETICKS)
                        {
                            if (complianceSummaryWindows.Count > 1)
                            {
                                isWeekPeriod = true;
                            }
                        }
                    }
                }
            }
            #endregion

            for (int i = 0; i < complianceSummaryWindows.Count; i++)
            {
                var window = complianceSummaryWindows[i];

                // The short summary-table DateTime format is used for the header of each window.
                var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.SummaryTableShort);

                // Each header shows the window's start and end, both shifted by the GMT offset
                // into local time.
                var windowStartTime = window.StartComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                var windwoEndTime = window.EndComplianceTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                var windowStartTimeStr = windowStartTime.ToString(timeFormat);
                var windowEndTimeStr = windwoEndTime.ToString(timeFormat);

                // The header reads "<start> - <end>". For week periods, " (W3)" is appended for
                // the third window, and the "W" text is translatable.
                var columnName = new StringBuilder(windowStartTimeStr + " - " + windowEndTimeStr);

                if (isWeekPeriod)
                {
                    columnName.Append(" (");
                    columnName.Append(TranslationManager.Instance.TranslateOrSetDefault("Common_ComplianceReport_WeekNumber", "W"));
                    // i + 1 numbers the weeks from 1 in window order.
                    columnName.Append(i + 1);
                    columnName.Append(")");
                }

                tableColumnHeaderNames.Add(columnName.ToString());
            }

            // A portrait page puts the windows as columns in a single table. A landscape page uses
            // one table per window, with feeders as rows when complianceSummaryIsInLandscape is
            // set and chapters as rows otherwise.
            if (!this.Landscape)
            {
                var detailBand = this.AddStatisticTableDataForPQSummaryReport(report, tableColumnHeaderNames, complianceStatisticPrmSummaryList, preTranslationStr,
                    baseReport, complianceSummaryWindows, complianceParametersSelection, compFeederToComplianceSummary, compFeederToVirtualName);
            }
            else
            {
                if (complianceSummaryIsInLandscape)
                {
                    this.AddTableDataForPQSummaryReportInLandscapeMode(report, tableColumnHeaderNames, complianceStatisticPrmSummaryList, preTranslationStr,
                        baseReport, complianceSummaryWindows, complianceParametersSelection, compFeederToComplianceSummary, compFeederToVirtualName, complianceSummaryIsInLandscape);
                }
                else
                {
                    this.AddTableDataForPQSummaryReport(report, tableColumnHeaderNames, complianceStatisticPrmSummaryList, preTranslationStr,
                        baseReport, complianceSummaryWindows, complianceParametersSelection, compFeederToComplianceSummary, compFeederToVirtualName, complianceSummaryIsInLandscape);
                }
            }

            return report;
        }

        /// <summary>
        /// Builds one table per window, with a row per component/feeder key and a column per
        /// chapter and then per event. Nothing is added when the windows, the name map or the
        /// per-feeder summaries are missing or empty.
        /// </summary>
        private void AddTableDataForPQSummaryReportInLandscapeMode(XtraReport report, List<string> tableColumnHeaderNames,
            List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList, string preTranslationStr, BaseReportTask baseReport,
            List<ComplianceSummary> complianceSummaryWindows, ComplianceParametersSelection complianceParametersSelection,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null,
            bool complianceSummaryIsInLandscape = false)
        {
            // All three inputs are required; any one missing or empty makes the method return
            // before a Detail band is created.
            if (complianceSummaryWindows == null || complianceSummaryWindows.Count == 0)
            {
                return;
            }

            if (compFeederToVirtualName == null || compFeederToVirtualName.Count == 0)
            {
                return;
            }

            if (compFeederToComplianceSummary == null || compFeederToComplianceSummary.Count == 0)
            {
                return;
            }

            #region Assign Styles

            XRControlStyle evenRowsStyle;
            // A style missing from the container leaves the out variable null.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            var even = evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out evenRowsStyle);
            // The same out variable is reused, so it holds the odd-row style from here on; odd is
            // the style whose borders and back colour are passed to the chapter result cells.
            var odd = evenRowsStyle;
            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);

            #endregion

            // All window tables go into this one Detail band and are stacked vertically.
            var chapterPartOfSummaryTable = new DetailBand();
            report.Bands.AddRange(new Band[] { chapterPartOfSummaryTable });

            // Removing the empty corner header makes index i match window i; for example, ["", "A
            // - B", "C - D"] becomes ["A - B", "C - D"]. This changes the caller's list.
            if (tableColumnHeaderNames != null && tableColumnHeaderNames.Count > 0 && string.IsNullOrEmpty(tableColumnHeaderNames[0]))
            {
                tableColumnHeaderNames.RemoveAt(0);
            }

            var feedersNameAndDescription = new List<string>();
            float currentPosY = 0;

            // Each window gets its own table, with a title row, a header row and one data row per
            // key.
            for (int i = 0; i < complianceSummaryWindows.Count; i++)
            {
                var complianceSummaryWindow = complianceSummaryWindows[i];

                var sameFeedersCompSummaryRow = new XRTable();
                chapterPartOfSummaryTable.Controls.Add(sameFeedersCompSummaryRow);

                sameFeedersCompSummaryRow.LocationF = new PointF(0, currentPosY);

                // BeginInit defers the table's layout updates while its rows and cells are added;
                // EndInit at the end of the iteration completes them.
                sameFeedersCompSummaryRow.BeginInit();
                sameFeedersCompSummaryRow.WidthF = _pageWidth;

                var tableHeaderRow = new XRTableRow();
                tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
                tableHeaderRow.Styles.Style = tableHeaderStyle;
                var tableHeaderCell = new XRTableCell();

                // A window without a matching header name gets an empty title cell.
                if (tableColumnHeaderNames.Count > i)
                {
                    tableHeaderCell.Text = tableColumnHeaderNames[i];
                }
                // The title row has a single cell, so it spans the table width.
                tableHeaderRow.Cells.Add(tableHeaderCell);
                sameFeedersCompSummaryRow.Rows.Add(tableHeaderRow);

                tableHeaderRow = new XRTableRow();
                tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
                tableHeaderRow.Styles.Style = tableHeaderStyle;
                tableHeaderCell = new XRTableCell();
                // The dark header colour is set on the cell itself, and the component column has a
                // fixed width of 350.
                tableHeaderCell.BackColor = Color.FromArgb(15, 75, 99);
                tableHeaderCell.Text = TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_SummaryReport_Component", "Component");
                tableHeaderCell.WidthF = 350;
                tableHeaderRow.Cells.Add(tableHeaderCell);

                #region All available data

                var paramsToFeedersResults = new Dictionary<string, Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>>();
                var allChapters = new HashSet<string>();
                var allEvents = new HashSet<string>();
                // This fills the chapter and event name sets and the map from display name to a
                // per-key (value, result) pair for window i.
                GetAllAvailableData(preTranslationStr, baseReport, complianceParametersSelection, compFeederToComplianceSummary, i, allChapters, allEvents, paramsToFeedersResults);

                #endregion

                #region Add feeders info on top

                // Header cells use Times New Roman when no font is selected.
                var fontType = BaseReportTask.SelectedFontType == null ? "Times New Roman" : BaseReportTask.SelectedFontType;

                // Chapters come first and events second, each in its set's iteration order. The
                // data rows below walk the same sets in the same order, so every cell lines up
                // under its header.
                foreach (var item in allChapters)
                {
                    var newTableCell = new XRTableCell();
                    newTableCell.Text = item;
                    newTableCell.Font = new Font(fontType, 8);
                    newTableCell.BackColor = Color.FromArgb(15, 75, 99);
                    newTableCell.WordWrap = true;
                    tableHeaderRow.Cells.Add(newTableCell);
                }

                foreach (var item in allEvents)
                {
                    var newTableCell = new XRTableCell();
                    newTableCell.Font = new Font(fontType, 8);
                    newTableCell.Text = item;
                    newTableCell.BackColor = Color.FromArgb(15, 75, 99);
                    tableHeaderRow.Cells.Add(newTableCell);
                }
                sameFeedersCompSummaryRow.Rows.Add(tableHeaderRow);

                #endregion

                // Each component/feeder key gets one data row, in the name map's enumeration
                // order.
                foreach (var feederToVirtualName in compFeederToVirtualName)
                {
                    var dataRow = new XRTableRow();
                    dataRow.TextAlignment = TextAlignment.MiddleLeft;
                    dataRow.EvenStyleName = even.Name;

                    // This counts the keys that share this key's component Guid. For example,
                    // component A with feeders 1 and 2 gives 2, so both rows keep the feeder text
                    // ("A F1", "A F2"), while a component with one feeder shows its name alone.
                    var compHavingTwoFeedersNumber = compFeederToVirtualName.Where(x => x.Key.Item1.Equals(feederToVirtualName.Key.Item1)).Count();
                    var toAppendFeeder = compHavingTwoFeedersNumber > 1 ? 0 : 1;
                    var feederDesc = " " + feederToVirtualName.Value.Item2;
                    var compNameCell = new XRTableCell();
                    compNameCell.WidthF = 350;

                    // toAppendFeeder is 1 only for single-feeder components, and those drop the
                    // feeder text.
                    if (toAppendFeeder != 0)
                    {
                        feederDesc = string.Empty;
                    }

                    feedersNameAndDescription.Add(feederToVirtualName.Value.Item1 + feederDesc);
                    compNameCell.Text = feederToVirtualName.Value.Item1 + feederDesc;
                    compNameCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                    dataRow.Cells.Add(compNameCell);

                    try
                    {
                        foreach (var chapter in allChapters)
                        {
                            var newCell = new XRTableCell();
                            newCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                            // First throws when no entry has this chapter name. The outer catch
                            // then ends the row with only the cells built so far, and the row is
                            // still added.
                            var chapterResults = paramsToFeedersResults.First(x => x.Key.Equals(chapter));

                            // A key with no result for this chapter gets a grey "N/A" cell
                            // instead.
                            if (chapterResults.Value != null && chapterResults.Value.ContainsKey(feederToVirtualName.Key))
                            {
                                var chapterRes = chapterResults.Value[feederToVirtualName.Key];
                                // The result cell is built from the stored result and value, using
                                // the odd-row style's borders and back colour.
                                newCell = CommonReportRes.GetStatisticResCell(baseReport, dataRow, chapterRes.Item2, null, odd.Borders,
                                    odd.BackColor, preTranslationStr, chapterRes.Item1);
                                newCell.WordWrap = true;

                                // A passing chapter whose value renders as "0%" is shown as
                                // "100%".
                                if (chapterRes.Item2 == ComplianceResultEnum.Pass && newCell.Text == "0%")
                                {
                                    newCell.Text = "100%";
                                }

                                // Any result other than Pass or Fail, such as DataNotValid, is
                                // shown on grey.
                                if (chapterRes.Item2 != ComplianceResultEnum.Pass && chapterRes.Item2 != ComplianceResultEnum.Fail)
                                {
                                    newCell.BackColor = Color.Gray;
                                }

                                dataRow.Cells.Add(newCell);
                            }
                            else
                            {
                                newCell = new XRTableCell();
                                newCell.WordWrap = true;
                                newCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                newCell.TextAlignment = TextAlignment.MiddleCenter;
                                newCell.Text = baseReport.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                                newCell.BackColor = Color.Gray;

                                dataRow.Cells.Add(newCell);
                            }
                        }

                        foreach (var eventName in allEvents)
                        {
                            try
                            {
                                // The event's per-key counts are looked up by display name. A
                                // failure is caught per event, so the remaining events of the row
                                // still get their cells.
                                var eventRes = paramsToFeedersResults
                                    .First(x => x.Key.Equals(eventName));

                                if (eventRes.Value != null && eventRes.Value.ContainsKey(feederToVirtualName.Key))
                                {
                                    var evenRes = eventRes.Value[feederToVirtualName.Key];
                                    var newCell = new XRTableCell();
                                    // Each event cell gets its own style object carrying the
                                    // colours, borders and centred alignment.
                                    var compliance = new XRControlStyle();

                                    compliance.TextAlignment = TextAlignment.MiddleCenter;
                                    compliance.Name = "FENROBEXEventSummaryCell";
                                    compliance.ForeColor = Color.Black;
                                    compliance.BackColor = Color.Green;
                                    compliance.Borders = DevExpress.XtraPrinting.BorderSide.All;

                                    // Fail is red, Pass and NA are green, and anything else is
                                    // grey. The colour is set on both the style and the cell.
                                    switch (evenRes.Item2)
                                    {
                                        case ComplianceResultEnum.Fail:
                                            compliance.ForeColor = Color.Black;
                                            compliance.BackColor = Color.FromArgb(222, 67, 77);
                                            newCell.BackColor = Color.FromArgb(222, 67, 77);
                                            break;
                                        case ComplianceResultEnum.Pass:
                                        case ComplianceResultEnum.NA:
                                            compliance.ForeColor = Color.Black;
                                            compliance.BackColor = Color.FromArgb(82, 191, 124);
                                            newCell.BackColor = Color.FromArgb(82, 191, 124);
                                            break;
                                        default:
                                            compliance.ForeColor = Color.Black;
                                            compliance.BackColor = Color.Gray;
                                            newCell.BackColor = Color.Gray;
                                            break;
                                    }

                                    newCell.Styles.Style = compliance;

                                    newCell.StylePriority.UseBorderColor = false;
                                    // The back colour comes from the style, while the border
                                    // colour and the alignment use the cell's own settings.
                                    newCell.StylePriority.UseBackColor = true;
                                    newCell.StylePriority.UseTextAlignment = false;
                                    newCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                    newCell.TextAlignment = TextAlignment.MiddleCenter;
                                    // The value is the event count that GetAllAvailableData
                                    // stored, printed as a number.
                                    newCell.Text = evenRes.Item1.ToString();
                                    dataRow.Cells.Add(newCell);
                                }
                                else
                                {
                                    var newCell = new XRTableCell();
                                    newCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                    newCell.TextAlignment = TextAlignment.MiddleCenter;
                                    newCell.Text = baseReport.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                                    newCell.BackColor = Color.Gray;

                                    dataRow.Cells.Add(newCell);
                                }
                            }
                            catch (Exception)
                            {
                                
                            }
                        }
                    }
                    catch 
                    {
                    }

                    sameFeedersCompSummaryRow.Rows.Add(dataRow);
                }
                // EndInit completes the deferred layout of this window's table.
                sameFeedersCompSummaryRow.EndInit();
                // The next window's table starts 50 units lower.
                currentPosY+=50;
            }
            // The band height is 50 times the number of windows; for example, three windows give
            // 150.
            chapterPartOfSummaryTable.HeightF = currentPosY;
        }

        /// <summary>
        /// Adds the summary table data with the chapters as rows and the feeders as columns.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="tableColumnHeaderNames">The table column header names.</param>
        /// <param name="complianceStatisticPrmSummaryList">The compliance statistic PRM summary list.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="complianceSummaryWindows">The compliance summary windows.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="compFeederToComplianceSummary">The comp feeder to compliance summary.</param>
        /// <param name="compFeederToVirtualName">Name of the comp feeder to virtual.</param>
        /// <param name="complianceSummaryIsInLandscape">if set to <c>true</c> [compliance summary is in landscape].</param>
        protected virtual void AddTableDataForPQSummaryReport(XtraReport report, List<string> tableColumnHeaderNames,
            List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList, string preTranslationStr, BaseReportTask baseReport,
            List<ComplianceSummary> complianceSummaryWindows, ComplianceParametersSelection complianceParametersSelection,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null,
            bool complianceSummaryIsInLandscape = false)
        {
            // The same three inputs are required as in the landscape-rows layout; any one missing
            // or empty makes the method return before a band is created.
            if (complianceSummaryWindows == null || complianceSummaryWindows.Count == 0)
            {
                return;
            }

            if (compFeederToVirtualName == null || compFeederToVirtualName.Count == 0)
            {
                return;
            }

            if (compFeederToComplianceSummary == null || compFeederToComplianceSummary.Count == 0)
            {
                return;
            }

            #region Assign Styles

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            var even = evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out evenRowsStyle);
            var odd = evenRowsStyle;
            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);

            #endregion

            var chapterPartOfSummaryTable = new DetailBand();
            report.Bands.AddRange(new Band[] { chapterPartOfSummaryTable });

            // The empty corner header is dropped so that header i is the title of window i's
            // table, as in the other landscape layout.
            if (tableColumnHeaderNames != null && tableColumnHeaderNames.Count > 0 && string.IsNullOrEmpty(tableColumnHeaderNames[0]))
            {
                tableColumnHeaderNames.RemoveAt(0);
            }

            var feedersNameAndDescription = new List<string>();
            float currentPosY = 0;

            // Each window gets its own table with a title row, a header row of feeder names and
            // one row per chapter and event.
            for (int i = 0; i < complianceSummaryWindows.Count; i++)
            {
                var complianceSummaryWindow = complianceSummaryWindows[i];

                var summaryTable = new XRTable();
                chapterPartOfSummaryTable.Controls.Add(summaryTable);

                summaryTable.LocationF = new PointF(0, currentPosY);

                summaryTable.BeginInit();
                summaryTable.WidthF = _pageWidth;

                var tableHeaderRow = new XRTableRow();
                tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
                tableHeaderRow.Styles.Style = tableHeaderStyle;
                var tableHeaderCell = new XRTableCell();

                if (tableColumnHeaderNames.Count > i)
                {
                    tableHeaderCell.Text = tableColumnHeaderNames[i];
                }
                tableHeaderRow.Cells.Add(tableHeaderCell);
                summaryTable.Rows.Add(tableHeaderRow);

                tableHeaderRow = new XRTableRow();
                tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
                tableHeaderRow.Styles.Style = tableHeaderStyle;
                tableHeaderCell = new XRTableCell();
                tableHeaderCell.BackColor = Color.FromArgb(15, 75, 99);
                // The corner cell above the chapter names is the translated "Chapter" heading.
                tableHeaderCell.Text = TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_SummaryReport_Chapter", "Chapter");
                tableHeaderRow.Cells.Add(tableHeaderCell);

                #region Add feeders info on top

                // Each entry of compFeederToVirtualName becomes a header column in that
                // dictionary's order. The same rule applies as in the row layout: the feeder text
                // is kept only for components that have more than one feeder.
                foreach (var feederToVirtualName in compFeederToVirtualName)
                {
                    var compHavingTwoFeedersNumber = compFeederToVirtualName.Where(x => x.Key.Item1.Equals(feederToVirtualName.Key.Item1)).Count();
                    var toAppendFeeder = compHavingTwoFeedersNumber > 1 ? 0 : 1;
                    var feederDesc = " " + feederToVirtualName.Value.Item2;
                    tableHeaderCell = new XRTableCell();

                    if (toAppendFeeder != 0)
                    {
                        feederDesc = string.Empty;
                    }

                    feedersNameAndDescription.Add(feederToVirtualName.Value.Item1 + feederDesc);
                    tableHeaderCell.Text = feederToVirtualName.Value.Item1 + feederDesc;
                    tableHeaderCell.BackColor = Color.FromArgb(15, 75, 99);
                    tableHeaderRow.Cells.Add(tableHeaderCell);
                }
                summaryTable.Rows.Add(tableHeaderRow);

                #endregion

                #region All available data

                var allChapters = new HashSet<string>();
                var allEvents = new HashSet<string>();
                var paramsToFeedersResults = new Dictionary<string, Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>>();
                // The name sets and the result map are gathered for window i, exactly as in the
                // landscape-rows layout.
                GetAllAvailableData(preTranslationStr, baseReport, complianceParametersSelection, compFeederToComplianceSummary, i, allChapters, allEvents, paramsToFeedersResults);

                #endregion

                // Chapter rows come first and event rows second. Each row has one cell per key of
                // compFeederToComplianceSummary, while the header columns come from
                // compFeederToVirtualName, so both maps need the same keys in the same order for
                // cells to sit under the right feeder.
                foreach (var chapter in allChapters)
                {
                    var dataRow = new XRTableRow();
                    dataRow.TextAlignment = TextAlignment.MiddleLeft;
                    dataRow.EvenStyleName = even.Name;

                    try
                    {
                        // First throws when the chapter is not in the map. The catch below then
                        // leaves the row with whatever cells were built, and the row is still
                        // added.
                        var chapterResults = paramsToFeedersResults.First(x => x.Key.Equals(chapter));

                        var chapterCell = new XRTableCell();
                        chapterCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                        chapterCell.Text = chapter;
                        dataRow.Cells.Add(chapterCell);

                        foreach (var compFeeder in compFeederToComplianceSummary.Keys)
                        {
                            if (chapterResults.Value.ContainsKey(compFeeder))
                            {
                                var chapterRes = chapterResults.Value[compFeeder];
                                // The result cell is built from the stored result and value with
                                // the odd-row style, as in the landscape-rows layout.
                                chapterCell = CommonReportRes.GetStatisticResCell(baseReport, dataRow, chapterRes.Item2, null, odd.Borders,
                                    odd.BackColor, preTranslationStr, chapterRes.Item1);

                                // A passing chapter whose value renders as "0%" is shown as
                                // "100%".
                                if (chapterRes.Item2 == ComplianceResultEnum.Pass && chapterCell.Text == "0%")
                                {
                                    chapterCell.Text = "100%";
                                }

                                // Any result other than Pass or Fail is shown on grey.
                                if (chapterRes.Item2 != ComplianceResultEnum.Pass && chapterRes.Item2 != ComplianceResultEnum.Fail)
                                {
                                    chapterCell.BackColor = Color.Gray;
                                }
                            }
                            else
                            {
                                // A feeder with no result for this chapter gets a grey "N/A" cell.
                                chapterCell = new XRTableCell();
                                chapterCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                chapterCell.TextAlignment = TextAlignment.MiddleCenter;
                                chapterCell.Text = baseReport.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                                chapterCell.BackColor = Color.Gray;
                                dataRow.Cells.Add(chapterCell);
                            }
                        }
                    }
                    catch
                    {
                    }

                    // The row is added even when the catch stopped it part way.
                    summaryTable.Rows.Add(dataRow);
                }

                foreach (var eventName in allEvents)
                {
                    var dataRow = new XRTableRow();
                    dataRow.TextAlignment = TextAlignment.MiddleLeft;
                    dataRow.EvenStyleName = even.Name;

                    try
                    {
                        // The event's per-feeder counts are looked up by display name; a missing
                        // name ends this row through the catch.
                        var eventResults = paramsToFeedersResults.First(x => x.Key.Equals(eventName));

                        var eventCell = new XRTableCell();
                        eventCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                        eventCell.Text = eventName;
                        dataRow.Cells.Add(eventCell);

                        foreach (var compFeeder in compFeederToComplianceSummary.Keys)
                        {
                            if (eventResults.Value.ContainsKey(compFeeder))
                            {
                                var eventRes = eventResults.Value[compFeeder];
                                eventCell = new XRTableCell();
                                var compliance = new XRControlStyle();

                                compliance.TextAlignment = TextAlignment.MiddleCenter;
                                compliance.Name = "FENROBEXEventSummaryCell";
                                compliance.ForeColor = Color.Black;
                                compliance.BackColor = Color.Green;
                                compliance.Borders = DevExpress.XtraPrinting.BorderSide.All;

                                // The colours follow the same mapping as in the landscape-rows
                                // layout: Fail is red, Pass and NA are green, and anything else is
                                // grey.
                                switch (eventRes.Item2)
                                {
                                    case ComplianceResultEnum.Fail:
                                        compliance.ForeColor = Color.Black;
                                        compliance.BackColor = Color.FromArgb(222, 67, 77);
                                        eventCell.BackColor = Color.FromArgb(222, 67, 77);
                                        break;
                                    case ComplianceResultEnum.Pass:
                                    case ComplianceResultEnum.NA:
                                        compliance.ForeColor = Color.Black;
                                        compliance.BackColor = Color.FromArgb(82, 191, 124);
                                        eventCell.BackColor = Color.FromArgb(82, 191, 124);
                                        break;
                                    default:
                                        compliance.ForeColor = Color.Black;
                                        compliance.BackColor = Color.Gray;
                                        eventCell.BackColor = Color.Gray;
                                        break;
                                }

                                eventCell.Styles.Style = compliance;

                                eventCell.StylePriority.UseBorderColor = false;
                                eventCell.StylePriority.UseBackColor = true;
                                eventCell.StylePriority.UseTextAlignment = false;
                                eventCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                eventCell.TextAlignment = TextAlignment.MiddleCenter;
                                // The cell shows the stored event count.
                                eventCell.Text = eventRes.Item1.ToString();
                                dataRow.Cells.Add(eventCell);
                            }
                            else
                            {
                                eventCell = new XRTableCell();
                                eventCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                                eventCell.TextAlignment = TextAlignment.MiddleCenter;
                                eventCell.Text = baseReport.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                                eventCell.BackColor = Color.Gray;
                                dataRow.Cells.Add(eventCell);
                            }
                        }
                    }
                    catch
                    {
                    }

                    summaryTable.Rows.Add(dataRow);
                }

                summaryTable.EndInit();
                // Each window's table is spaced a fixed 50 units below the previous one.
                currentPosY += 50;
            }
            // The band height is 50 times the number of windows.
            chapterPartOfSummaryTable.HeightF = currentPosY;
        }

        /// <summary>
        /// Adds the event table.
        /// </summary>
        /// <param name="eventPrmList">The event PRM list.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        protected XtraReport AddEventTable(List<ComplianceEventParamSummary> eventPrmList, string preTranslationStr, BaseReportTask baseReport)
        {
            // The event table is built as a standalone report for embedding, with every custom
            // style copied into its sheet.
            var report = new XtraReport();

            foreach (var item in CustomStyles.ControlStyleContainer.Values)
            {
                report.StyleSheet.Add(item);
            }

            var tableColumnHeaderNames = new List<string>();
            // The table has three columns: event type, number of events and result.
            tableColumnHeaderNames.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Event_type", "Event type"));
            tableColumnHeaderNames.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Number_of_events", "Number of events"));
            tableColumnHeaderNames.Add(baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result"));

            // The Detail band with the header and data rows is built into this report.
            var detailBand = this.AddEventTableData(report, tableColumnHeaderNames, eventPrmList, preTranslationStr, baseReport);
            return report;
        }

        #region Add - Table - Header - Data

        /// <summary>
        /// Adds the table header.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="tableColumnHeaderNames">The table column header names.</param>
        /// <returns></returns>
        private GroupHeaderBand AddTableHeader(XtraReport report, List<string> tableColumnHeaderNames)
        {
            // Builds a GroupHeader band holding a one-row table with the table-header style, where
            // each name becomes one cell.
            var groupHeaderBand = new GroupHeaderBand();
            report.Bands.AddRange(new Band[] { groupHeaderBand });

            var groupHeaderTable = new XRTable();
            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);
            groupHeaderBand.Styles.Style = tableHeaderStyle;
            // The band height is taken from the new table's default height, before any row is
            // added.
            groupHeaderBand.HeightF = groupHeaderTable.HeightF;

            groupHeaderTable.TextAlignment = TextAlignment.MiddleCenter;
            groupHeaderTable.BeginInit();
            // The table spans the printable width and is centred by its TextAlignment.
            groupHeaderTable.WidthF = _pageWidth;

            XRTableRow currentRow = null;
            XRTableCell currentCell;

            currentRow = new XRTableRow();
            groupHeaderTable.Rows.Add(currentRow);

            var count = tableColumnHeaderNames.Count;
            for (var i = 0; i < count; i++)
            {
                currentCell = new XRTableCell();
                currentCell.Text = tableColumnHeaderNames[i];
                currentRow.Cells.Add(currentCell);
            }
            groupHeaderTable.EndInit();
            groupHeaderBand.Controls.Add(groupHeaderTable);

            return groupHeaderBand;
        }

        /// <summary>
        /// Adds the statistic table data.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="tableColumnHeaderNames">The table column header names.</param>
        /// <param name="complianceStatisticPrmSummaryList">The compliance statistic PRM summary list.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        private DetailBand AddStatisticTableData(XtraReport report, List<string> tableColumnHeaderNames, List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList, string preTranslationStr, BaseReportTask baseReport)
        {
            // The header row is the first row of the same table, not a separate band.
            var detailBand = new DetailBand();
            report.Bands.AddRange(new Band[] { detailBand });

            var detailTable = new XRTable();
            detailBand.Controls.Add(detailTable);

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            var even = evenRowsStyle;

            // The out variable is reused: it now holds the odd-row style, and inside the loop it
            // is set to the current row's style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out evenRowsStyle);
            var odd = evenRowsStyle;

            detailTable.LocationF = new PointF(0, 0);
            detailTable.BeginInit();

            detailTable.WidthF = _pageWidth;
            // The band takes the table's height as it is at this point.
            detailBand.HeightF = detailTable.HeightF;

            #region Add Table Header

            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);
            var tableHeaderRow = new XRTableRow();
            tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
            tableHeaderRow.Styles.Style = tableHeaderStyle;

            // One header cell is created per column name, in the given order.
            for (int i = 0; i < tableColumnHeaderNames.Count; i++)
            {
                var tableHeaderCell = new XRTableCell();
                tableHeaderCell.Text = tableColumnHeaderNames[i];
                tableHeaderRow.Cells.Add(tableHeaderCell);
            }
            detailTable.Rows.Add(tableHeaderRow);

            #endregion

            #region Add Table Data

            XRTableRow dataRow = null;

            var count = complianceStatisticPrmSummaryList.Count;
            for (var i = 0; i < count; i++)
            {
                dataRow = new XRTableRow();
                detailTable.Rows.Add(dataRow);

                // Even indexes get the even style and odd indexes the odd style. The chosen
                // style's borders and back colour are also passed to the result cell, so the whole
                // row shares one look.
                if (i % 2 == 0)
                {
                    evenRowsStyle = even;
                    dataRow.EvenStyleName = even.Name;
                }
                else
                {
                    evenRowsStyle = odd;
                    dataRow.EvenStyleName = odd.Name;
                }

                var tableChapterCell = new XRTableCell();

                // The row name is the translation of "<prefix>_<ParamCode>", falling back to
                // ParamDisplayName.
                var chapterTxt = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + 
                    complianceStatisticPrmSummaryList[i].ParamCode, complianceStatisticPrmSummaryList[i].ParamDisplayName);
                tableChapterCell.Text = chapterTxt;
                dataRow.Cells.Add(tableChapterCell);

                ComplianceResultEnum result = complianceStatisticPrmSummaryList[i].ComplianceResultType;
                // The result cell receives the parameter's result, its ResultTag and the current
                // row style.
                var resultCell = CommonReportRes.GetStatisticResCell(baseReport, dataRow, result, complianceStatisticPrmSummaryList[i].ResultTag,
                    evenRowsStyle.Borders, evenRowsStyle.BackColor, preTranslationStr);
                dataRow.Cells.Add(resultCell);
            }
            #endregion
            // EndInit completes the table's layout after all rows are added.
            detailTable.EndInit();

            return detailBand;
        }

        /// <summary>
        /// Adds the statistic table data for pq summary report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="tableColumnHeaderNames">The table column header names.</param>
        /// <param name="complianceStatisticPrmSummaryList">The compliance statistic PRM summary list.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <param name="complianceSummaryWindows">The compliance summary windows.</param>
        /// <param name="complianceParametersSelection">The compliance parameters selection.</param>
        /// <param name="compFeederToComplianceSummary">The comp feeder to compliance summary.</param>
        /// <param name="compFeederToVirtualName">Name of the comp feeder to virtual.</param>
        /// <returns></returns>
        protected virtual DetailBand AddStatisticTableDataForPQSummaryReport(XtraReport report, List<string> tableColumnHeaderNames,
            List<ComplianceStatisticParamSummary> complianceStatisticPrmSummaryList, string preTranslationStr, BaseReportTask baseReport,
            List<ComplianceSummary> complianceSummaryWindows, ComplianceParametersSelection complianceParametersSelection, Dictionary<Tuple<Guid, uint>,
            List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null)
        {
            // Builds the portrait summary table inside a single Detail band, with the header row
            // first and the data rows below.
            var detailBand = new DetailBand();
            report.Bands.AddRange(new Band[] { detailBand });

            var detailTable = new XRTable();
            detailBand.Controls.Add(detailTable);

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            var even = evenRowsStyle;

            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out evenRowsStyle);
            var odd = evenRowsStyle;

            detailTable.LocationF = new PointF(0, 0);
            detailTable.BeginInit();

            detailTable.WidthF = _pageWidth;
            detailBand.HeightF = detailTable.HeightF;

            #region Add Table Header

            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);
            var tableHeaderRow = new XRTableRow();
            tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
            tableHeaderRow.Styles.Style = tableHeaderStyle;

            // The first header is the empty corner, followed by one header per window, so the
            // columns line up with the per-window cells below.
            for (int i = 0; i < tableColumnHeaderNames.Count; i++)
            {
                var tableHeaderCell = new XRTableCell();
                tableHeaderCell.Text = tableColumnHeaderNames[i];
                tableHeaderRow.Cells.Add(tableHeaderCell);
            }
            detailTable.Rows.Add(tableHeaderRow);

            #endregion

            #region Add Table Data

            // Without a per-feeder map, there is one block of rows with the windows as columns.
            // Otherwise each feeder gets its own block of rows, with that feeder's summaries as
            // columns.
            if (compFeederToComplianceSummary == null || compFeederToComplianceSummary.Keys == null || compFeederToComplianceSummary.Keys.Count == 0)
            {
                XRTableRow dataRow = null;

                var count = complianceStatisticPrmSummaryList.Count;
                for (var i = 0; i < count; i++)
                {
                    // A parameter without a rule list produces no rows.
                    if (complianceStatisticPrmSummaryList[i].StatisticRulesSummaryList != null)
                    {
                        // These are the distinct time-percent limits of this parameter, and each
                        // becomes one row; the HashSet drops duplicates, so two rules at 95 give a
                        // single 95% row.
                        var currentPrmTimePercent = new HashSet<float>();
                        bool isThereParamWithZeroPercent = false;

                        foreach (var statRule in complianceStatisticPrmSummaryList[i].StatisticRulesSummaryList)
                        {
                            currentPrmTimePercent.Add(statRule.TimePercentLimit);
                            // The sequence flag is set when a zero-limit sequence rule exists;
                            // I_T_Product never sets it.
                            if (statRule.TimePercentLimit == 0 && statRule.StatisticRuleType == StatisticRuleEnum.COMP_RULE_SEQUENCE 
                                && complianceStatisticPrmSummaryList[i].ParamCode != "I_T_Product")
                            {
                                isThereParamWithZeroPercent = true;
                            }
                        }

                        // ElementAt(j) walks the set in its enumeration order, so the rows follow
                        // that order.
                        for (int j = 0; j < currentPrmTimePercent.Count; j++)
                        {
                            dataRow = new XRTableRow();
                            detailTable.Rows.Add(dataRow);

                            // The style alternates by parameter index i, not by row, so all limit
                            // rows of one parameter share a style.
                            if (i % 2 == 0)
                            {
                                evenRowsStyle = even;
                                dataRow.EvenStyleName = even.Name;
                            }
                            else
                            {
                                evenRowsStyle = odd;
                                dataRow.EvenStyleName = odd.Name;
                            }

                            var tableCell = new XRTableCell();

                            var chapterTxt = baseReport.TranslateOrSetDefault(preTranslationStr + "_" +
                                 complianceStatisticPrmSummaryList[i].ParamCode, complianceStatisticPrmSummaryList[i].ParamDisplayName);
                            tableCell.Text = chapterTxt;

                            // For example, limits {95, 0} with a zero-limit sequence rule give the
                            // rows "<name> 95%" and "<name> Sequence". Without that rule, a zero
                            // limit reads "<name> 0%". I_T_Product never gets a percent suffix.
                            if (currentPrmTimePercent.ElementAt(j) == 0 && isThereParamWithZeroPercent)
                            {
                                tableCell.Text += TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_Sequence", " Sequence");
                            }

                            if (complianceStatisticPrmSummaryList[i].ParamCode != "I_T_Product")
                            {
                                if (!isThereParamWithZeroPercent || currentPrmTimePercent.ElementAt(j) != 0)
                                {
                                    tableCell.Text += string.Format(" {0}%", currentPrmTimePercent.ElementAt(j));
                                }
                            }

                            tableCell.BackColor = Color.Transparent;
                            dataRow.Cells.Add(tableCell);

                            float compValue = 0;
                            ComplianceResultEnum result = complianceStatisticPrmSummaryList[i].ComplianceResultType;

                            // One cell is created per window, in the same order as the window
                            // header columns.
                            foreach (var comSummary in complianceSummaryWindows)
                            {
                                bool isThisCompValueNotAvailable = false;
                                tableCell = new XRTableCell();

                                // The parameter is found in this window by ParamCode; the result
                                // is null when the window lacks it or holds it as a non-statistic
                                // type.
                                var compStatisticParam = comSummary.ParamsSummaryList.Where(x => x.ParamCode.Equals(complianceStatisticPrmSummaryList[i].ParamCode)).
                                    FirstOrDefault() as ComplianceStatisticParamSummary;

                                #region Determine compliance value

                                if ((compStatisticParam != null) && (compStatisticParam.StatisticRulesSummaryList != null) && (compStatisticParam.StatisticRulesSummaryList.Count > 0))
                                {
                                    try
                                    {
                                        // The value is the minimum, over the rules at this limit,
                                        // of each rule's minimum ValidDataPercent. For example,
                                        // per-rule minima of 98.2 and 97.5 give 97.5. When no rule
                                        // matches, Min throws, and the catch shows the value as
                                        // not available.
                                        compValue = compStatisticParam.StatisticRulesSummaryList.Where(x => x.TimePercentLimit == currentPrmTimePercent.ElementAt(j)).
                                            Select(y => y.ParamToStatisticRes.Min(res => res.Value.ValidDataPercent)).Min();
                                    }
                                    catch
                                    {
                                        compValue = 0;
                                        isThisCompValueNotAvailable = true;
                                    }
                                }
                                else
                                {
                                    compValue = 0;
                                    isThisCompValueNotAvailable = true;
                                }

                                #endregion

                                // The result comes from the window's own parameter, and is
                                // NotAvailable when the window lacks it.
                                result = compStatisticParam != null ? compStatisticParam.ComplianceResultType : ComplianceResultEnum.NotAvailable;

                                // The cell is built with the value, the parameter's ResultTag, the
                                // current row style and the flag marking the value as not
                                // available.
                                tableCell = CommonReportRes.GetStatisticResCell(baseReport, dataRow, result, complianceStatisticPrmSummaryList[i].ResultTag, evenRowsStyle.Borders, 
                                    evenRowsStyle.BackColor, preTranslationStr, compValue, isThisCompValueNotAvailable);

                                // Any result other than Pass or Fail is shown on grey.
                                if (result != ComplianceResultEnum.Pass && result != ComplianceResultEnum.Fail)
                                {
                                    tableCell.BackColor = Color.Gray;
                                }

                                dataRow.Cells.Add(tableCell);
                            }
                        }
                    }
                }
                // Event rows are enumerated from the first window's parameter list, one row per
                // event parameter.
                if (complianceSummaryWindows != null && complianceSummaryWindows.Count > 0)
                {

                    foreach (var param in complianceSummaryWindows[0].ParamsSummaryList)
                    {
                        var eventParam = param as ComplianceEventParamSummary;
                        if (eventParam != null)
                        {
                            dataRow = new XRTableRow();
                            dataRow.TextAlignment = TextAlignment.MiddleCenter;
                            XRControlStyle complianceSummaryStyle;
                            // Event rows use the event-summary style with centred text, and only
                            // the name cell is left-aligned.
                            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EventSummaryStyle, out complianceSummaryStyle);
                            dataRow.Styles.Style = complianceSummaryStyle;

                            detailTable.Rows.Add(dataRow);

                            var tableCell = new XRTableCell();

                            var chapterTxt = baseReport.TranslateOrSetDefault(preTranslationStr + "_" +
                               eventParam.ParamCode, eventParam.ParamDisplayName);

                            tableCell.Text = chapterTxt;

                            tableCell.TextAlignment = TextAlignment.MiddleLeft;
                            tableCell.BackColor = Color.Transparent;
                            dataRow.Cells.Add(tableCell);

                            // The helper builds one count cell per window and appends it to the
                            // row itself.
                            foreach (var comSummary in complianceSummaryWindows)
                            {
                                tableCell = CreateDataCellOfEventSummaryForPQWindow(dataRow, eventParam, comSummary);
                            }
                        }
                    }
                }
            }
            else
            {
                // In feeder mode, each key of the summary map gets a name row followed by its
                // statistic rows and its event rows.
                for (int feederIndex = 0; feederIndex < compFeederToComplianceSummary.Keys.Count; feederIndex++)
                {
                    // The name row is added only when both maps have the same count. It reads the
                    // name by key from compFeederToVirtualName.
                    if (compFeederToComplianceSummary.Count == compFeederToVirtualName.Count)
                    {
                        var nameRow = new XRTableCell();
                        var dataRow = new XRTableRow();

                        var feederKey = compFeederToComplianceSummary.Keys.ElementAt(feederIndex);
                        // The name row always shows "<virtual name> <feeder>", without the
                        // single-feeder shortening used by the landscape layouts.
                        nameRow.Text = compFeederToVirtualName[feederKey].Item1 + " " + compFeederToVirtualName[feederKey].Item2;
                        nameRow.TextAlignment = TextAlignment.MiddleCenter;
                        nameRow.ForeColor = Color.White;
                        nameRow.Borders = DevExpress.XtraPrinting.BorderSide.All;
                        dataRow.HeightF = 20;
                        nameRow.BackColor = Color.FromArgb(15, 75, 99);
                        dataRow.Cells.Add(nameRow);

                        detailTable.Rows.Add(dataRow);
                    }

                    XRTableRow currentRow = null;

                    // This feeder's summaries, one per window, become the columns of its rows.
                    var sameSummaryFeeders = compFeederToComplianceSummary.ElementAt(feederIndex).Value;

                    if (sameSummaryFeeders != null && sameSummaryFeeders.Count > 0)
                    {
                        float compValue = 0;

                        var firstFeederFeederSummary = sameSummaryFeeders.First();
                        var statisticParasms = new List<ComplianceStatisticParamSummary>();

                        // Parameters are taken from the feeder's first summary. A null selection
                        // or map, or a code absent from the map, counts as selected; a code
                        // present in the map is shown only when its entry is true.
                        foreach (var compParam in firstFeederFeederSummary.ParamsSummaryList)
                        {
                            bool isParamSelected;
                            if (complianceParametersSelection == null || complianceParametersSelection.ComplianceParamSelectionMap == null || 
                                !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(compParam.ParamCode, out isParamSelected) || isParamSelected)
                            {
                                if (compParam is ComplianceStatisticParamSummary)
                                {
                                    statisticParasms.Add(compParam as ComplianceStatisticParamSummary);
                                }
                            }
                        }

                        var count = statisticParasms.Count;
                        for (var i = 0; i < count; i++)
                        {
                            if (statisticParasms[i].StatisticRulesSummaryList != null)
                            {
                                var currentPrmTimePercent = new HashSet<float>();
                                bool isThereParamWithZeroPercent = false;

                                foreach (var statRule in statisticParasms[i].StatisticRulesSummaryList)
                                {
                                    currentPrmTimePercent.Add(statRule.TimePercentLimit);
                                    if (statRule.TimePercentLimit == 0 && statRule.StatisticRuleType == StatisticRuleEnum.COMP_RULE_SEQUENCE
                                        && statisticParasms[i].ParamCode != "I_T_Product")
                                    {
                                        isThereParamWithZeroPercent = true;
                                    }
                                }

                                // When the rule list is empty but time-range rules exist, the
                                // limits and the sequence flag are taken from the time-range rules
                                // instead.
                                if ((statisticParasms[i].StatisticRulesSummaryList.Count == 0) &&
                                    (statisticParasms[i].ComplianceStatisticRuleSummaryForTimeRangeList != null) &&
                                    (statisticParasms[i].ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0))
                                {
                                    foreach (var statRule in statisticParasms[i].ComplianceStatisticRuleSummaryForTimeRangeList)
                                    {
                                        currentPrmTimePercent.Add(statRule.TimePercentLimit);
                                        if (statRule.TimePercentLimit == 0 && statRule.StatisticRuleType == StatisticRuleEnum.COMP_RULE_SEQUENCE
                                            && statisticParasms[i].ParamCode != "I_T_Product")
                                        {
                                            isThereParamWithZeroPercent = true;
                                        }
                                    }
                                }

                                for (int j = 0; j < currentPrmTimePercent.Count; j++)
                                {
                                    currentRow = new XRTableRow();
                                    detailTable.Rows.Add(currentRow);

                                    // As in the single-table mode, the style alternates by
                                    // parameter index, not by row.
                                    if (i % 2 == 0)
                                    {
                                        evenRowsStyle = even;
                                        currentRow.EvenStyleName = even.Name;
                                    }
                                    else
                                    {
                                        evenRowsStyle = odd;
                                        currentRow.EvenStyleName = odd.Name;
                                    }

                                    var tableChapterCell = new XRTableCell();
                                    var chapterTxt = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + statisticParasms[i].ParamCode,
                                        statisticParasms[i].ParamDisplayName);

                                    tableChapterCell.Text = chapterTxt;

                                    if (currentPrmTimePercent.ElementAt(j) == 0 && isThereParamWithZeroPercent)
                                    {
                                        tableChapterCell.Text += TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_Sequence", " Sequence");
                                    }

                                    if (statisticParasms[i].ParamCode != "I_T_Product")
                                    {
                                        if (!isThereParamWithZeroPercent || currentPrmTimePercent.ElementAt(j) != 0)
                                        {
                                            tableChapterCell.Text += string.Format(" {0}%", currentPrmTimePercent.ElementAt(j));
                                        }
                                    }

                                    tableChapterCell.BackColor = Color.Transparent;
                                    currentRow.Cells.Add(tableChapterCell);

                                    compValue = 0;
                                    ComplianceResultEnum result = statisticParasms[i].ComplianceResultType;

                                    // One cell is created per summary of this feeder, in list
                                    // order.
                                    foreach (var feederFeederSummary in sameSummaryFeeders)
                                    {
                                        bool isThisCompValueNotAvailable = false;

                                        var tableCell = new XRTableCell();

                                        var compStatisticParam = feederFeederSummary.ParamsSummaryList.Where(x => x.ParamCode.Equals(statisticParasms[i].ParamCode)).
                                            FirstOrDefault() as ComplianceStatisticParamSummary;

                                        #region Determine compliance value

                                        if ((compStatisticParam != null) && (compStatisticParam.StatisticRulesSummaryList != null) && (compStatisticParam.StatisticRulesSummaryList.Count > 0))
                                        {
                                            try
                                            {
                                                // Regular rules are used first, and rules whose
                                                // result is NotAvailable are skipped. The value is
                                                // the smallest per-rule minimum ValidDataPercent at
                                                // this limit.
                                                compValue = compStatisticParam.StatisticRulesSummaryList.Where(x => x.TimePercentLimit == currentPrmTimePercent.ElementAt(j) &&
                                                    !(x.Result == ComplianceResultEnum.NotAvailable)).
                                                    Select(y => y.ParamToStatisticRes.Min(res => res.Value.ValidDataPercent)).Min();
                                            }
                                            catch
                                            {
                                                compValue = 0;
                                                isThisCompValueNotAvailable = true;
                                            }
                                        }
                                        else if ((compStatisticParam != null) && (compStatisticParam.ComplianceStatisticRuleSummaryForTimeRangeList != null) && (compStatisticParam.ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0))
                                        {
                                            try
                                            {
                                                // With no regular rules, the same minimum is taken
                                                // over the time-range rules at this limit.
                                                compValue = compStatisticParam.ComplianceStatisticRuleSummaryForTimeRangeList.Where(x => x.TimePercentLimit == currentPrmTimePercent.ElementAt(j) &&
                                                    !(x.Result == ComplianceResultEnum.NotAvailable)).
                                                    Select(y => y.ParamToStatisticRes.Min(res => res.Value.ValidDataPercent)).Min();
                                            }
                                            catch
                                            {
                                                compValue = 0;
                                                isThisCompValueNotAvailable = false;
                                            }
                                        }

                                        else
                                        {
                                            // A parameter without any rules, or missing from this
                                            // summary, is shown as not available.
                                            compValue = 0;
                                            isThisCompValueNotAvailable = true;
                                        }

                                        #endregion

                                        // The result comes from this summary's parameter, and is
                                        // NotAvailable when the summary lacks it.
                                        result = compStatisticParam != null ? compStatisticParam.ComplianceResultType : ComplianceResultEnum.NotAvailable;

                                        tableCell = CommonReportRes.GetStatisticResCell(baseReport, currentRow, result, statisticParasms[i].ResultTag, evenRowsStyle.Borders,
                                            evenRowsStyle.BackColor, preTranslationStr, compValue, isThisCompValueNotAvailable);

                                        if (result != ComplianceResultEnum.Pass && result != ComplianceResultEnum.Fail)
                                        {
                                            tableCell.BackColor = Color.Gray;
                                        }

                                        currentRow.Cells.Add(tableCell);
                                    }
                                }
                            }
                        }

                        if (sameSummaryFeeders != null && sameSummaryFeeders.Count > 0)
                        {
                            // Event rows come from the first summary's parameter list, and each
                            // summary adds one count cell through the helper.
                            foreach (var param in sameSummaryFeeders.First().ParamsSummaryList)
                            {
                                var eventParam = param as ComplianceEventParamSummary;
                                if (eventParam != null)
                                {
                                    currentRow = new XRTableRow();
                                    currentRow.TextAlignment = TextAlignment.MiddleCenter;
                                    XRControlStyle complianceSummaryStyle;
                                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EventSummaryStyle, out complianceSummaryStyle);
                                    currentRow.Styles.Style = complianceSummaryStyle;
                                    detailTable.Rows.Add(currentRow);

                                    var tableCell = new XRTableCell();
                                    var chapterTxt = baseReport.TranslateOrSetDefault(preTranslationStr + "_" +
                                       eventParam.ParamCode, eventParam.ParamDisplayName);

                                    tableCell.Text = chapterTxt;

                                    tableCell.TextAlignment = TextAlignment.MiddleLeft;
                                    currentRow.Cells.Add(tableCell);

                                    foreach (var comSummary in sameSummaryFeeders)
                                    {
                                        tableCell = CreateDataCellOfEventSummaryForPQWindow(currentRow, eventParam, comSummary);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // EndInit completes the table's layout after every block is added.
            detailTable.EndInit();

            return detailBand;
        }

        /// <summary>
        /// For window i, this fills allChapters and allEvents with display names and fills
        /// paramsToFeedersResults with display name → component/feeder key → (value, result). Both
        /// landscape layouts build their rows and columns from these three collections.
        /// </summary>
        private static void GetAllAvailableData(string preTranslationStr, BaseReportTask baseReport, ComplianceParametersSelection complianceParametersSelection,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary, int i, HashSet<string> allChapters, HashSet<string> allEvents,
            Dictionary<string, Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>> paramsToFeedersResults)
        {
            // j walks the keys in dictionary order, and each ElementAt(j) enumerates the
            // dictionary again to reach entry j.
            for (int j = 0; j < compFeederToComplianceSummary.Keys.Count; j++)
            {
                var sameSummaryFeeders = compFeederToComplianceSummary.ElementAt(j).Value;
                ComplianceSummary feederSummary;
                try
                {
                    // This takes the feeder's summary for window i. When the feeder has fewer
                    // summaries, ElementAt throws and the first summary is used instead, which is
                    // null for an empty list.
                    feederSummary = compFeederToComplianceSummary.ElementAt(j).Value.ElementAt(i);
                }
                catch
                {
                    feederSummary = compFeederToComplianceSummary.ElementAt(j).Value.FirstOrDefault();
                }

                if (feederSummary != null && feederSummary.ParamsSummaryList != null && feederSummary.ParamsSummaryList.Count > 0)
                {
                    foreach (var summaryParam in feederSummary.ParamsSummaryList)
                    {
                        var parameters = new HashSet<string>();
                        var paramToDisplay = string.Empty;
                        bool isParamSelected;

                        // Selection rule: a null selection or map, or a code absent from the map,
                        // counts as selected; otherwise the map entry must be true.
                        if (complianceParametersSelection == null || complianceParametersSelection.ComplianceParamSelectionMap == null || 
                            !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(summaryParam.ParamCode, out isParamSelected) || isParamSelected)
                        {
                            if (summaryParam is ComplianceStatisticParamSummary)
                            {
                                ComplianceStatisticParamSummary statisticParam = summaryParam as ComplianceStatisticParamSummary;
                                if (statisticParam.StatisticRulesSummaryList != null && statisticParam.StatisticRulesSummaryList.Count > 0)
                                {
                                    foreach (var statisticRule in statisticParam.StatisticRulesSummaryList)
                                    {
                                        // The parameter name is the translation of
                                        // "<prefix>_<ParamCode>", falling back to
                                        // ParamDisplayName.
                                        var paramName = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + summaryParam.ParamCode, summaryParam.ParamDisplayName);

                                        // The display name depends on the rule. For example, limit
                                        // 95 gives "<name> 95%", limit 0 with a sequence rule
                                        // gives "<name> Sequence", and any other zero limit gives
                                        // "<name>". Each distinct display name becomes its own
                                        // chapter.
                                        if (statisticRule.TimePercentLimit != 0)
                                        {
                                            parameters.Add(statisticRule.TimePercentLimit.ToString());
                                            paramToDisplay = paramName + " " + statisticRule.TimePercentLimit.ToString() + "%";
                                        }
                                        else if (statisticRule.StatisticRuleType == StatisticRuleEnum.COMP_RULE_SEQUENCE)
                                        {
                                            paramToDisplay = paramName + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_Sequence", "Sequence");
                                        }
                                        else
                                        {
                                            paramToDisplay = paramName;
                                        }

                                        bool isNA = false;

                                        double compValue;
                                        bool isFailedParameter = false;
                                        try
                                        {
                                            // The value is the minimum, over the rules at this
                                            // limit that are not NotAvailable, of each rule's
                                            // minimum ValidDataPercent. When no such rule exists,
                                            // Min throws and the entry is marked as not available.
                                            compValue = statisticParam.StatisticRulesSummaryList.Where(x => x.TimePercentLimit == statisticRule.TimePercentLimit &&
                                                !(x.Result == ComplianceResultEnum.NotAvailable)).
                                                Select(y => y.ParamToStatisticRes.Min(res => res.Value.ValidDataPercent)).Min();

                                            // Any rule at this limit that failed turns the stored
                                            // result into Fail, overriding the parameter's overall
                                            // result.
                                            isFailedParameter = statisticParam.StatisticRulesSummaryList.Where(x => x.TimePercentLimit == statisticRule.TimePercentLimit).
                                                Any(y => y.Result == ComplianceResultEnum.Fail);
                                        }
                                        catch
                                        {
                                            compValue = 0;
                                            isNA = true;
                                        }

                                        // The first entry for a (display name, key) pair wins. A
                                        // later rule that maps to the same display name for the
                                        // same feeder does not overwrite it.
                                        if (!paramsToFeedersResults.ContainsKey(paramToDisplay))
                                        {
                                            paramsToFeedersResults[paramToDisplay] = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            var temp = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            paramsToFeedersResults[paramToDisplay] = temp;

                                            // A usable value is stored with the parameter's
                                            // overall result; a not-available value is stored as
                                            // (0, DataNotValid). A failed rule then replaces
                                            // either with (value, Fail).
                                            if (!isNA)
                                            {
                                                temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(compValue, statisticParam.ComplianceResultType);
                                            }
                                            else
                                            {
                                                temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(0, ComplianceResultEnum.DataNotValid);
                                            }

                                            if (isFailedParameter)
                                            {
                                                temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(compValue, ComplianceResultEnum.Fail);
                                            }
                                        }
                                        else if (!paramsToFeedersResults[paramToDisplay].ContainsKey(new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)))
                                        {
                                            // This feeder is new for an existing chapter, so the
                                            // same value, result and Fail-override rules apply as
                                            // for a new chapter.
                                            if (!isNA)
                                            {
                                                paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(compValue, statisticParam.ComplianceResultType);
                                            }
                                            else
                                            {
                                                paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(0, ComplianceResultEnum.DataNotValid);
                                            }

                                            if (isFailedParameter)
                                            {
                                                paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                    new Tuple<double, ComplianceResultEnum>(compValue, ComplianceResultEnum.Fail);
                                            }
                                        }

                                        // Adding to the set keeps each display name once, however
                                        // many feeders report it.
                                        allChapters.Add(paramToDisplay);
                                    }
                                }
                                else if (statisticParam.ComplianceStatisticRuleSummaryForTimeRangeList != null && statisticParam.ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0)
                                {
                                    // A parameter that has only time-range rules uses its plain
                                    // name as the chapter name.
                                    var paramName = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + summaryParam.ParamCode, summaryParam.ParamDisplayName);
                                    paramToDisplay = paramName;

                                    // Entries are added only while no existing key begins with
                                    // this name. Once any key starting with it exists, such as
                                    // "<name> 95%" or "<name>" from an earlier feeder, nothing
                                    // more is recorded here.
                                    if (!paramsToFeedersResults.Keys.Any(x => x.StartsWith(paramToDisplay)))
                                    {
                                        try
                                        {
                                            var compValue = statisticParam.ComplianceStatisticRuleSummaryForTimeRangeList.Where(x => !(x.Result == ComplianceResultEnum.NotAvailable)).
                                            Select(y => y.ParamToStatisticRes.Min(res => res.Value.ValidDataPercent)).Min();
                                        }
                                        catch
                                        {
                                        }

                                        if (!paramsToFeedersResults.ContainsKey(paramToDisplay))
                                        {
                                            paramsToFeedersResults[paramToDisplay] = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            var temp = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            paramsToFeedersResults[paramToDisplay] = temp;

                                            // The stored value is 0, together with the parameter's
                                            // overall result.
                                            temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                new Tuple<double, ComplianceResultEnum>(0, statisticParam.ComplianceResultType);
                                        }
                                        else if (!paramsToFeedersResults[paramToDisplay].ContainsKey(new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)))
                                        {
                                            paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                new Tuple<double, ComplianceResultEnum>(0, statisticParam.ComplianceResultType);
                                        }

                                        allChapters.Add(paramToDisplay);
                                    }
                                }
                                else
                                {
                                    // A statistic parameter with neither list is recorded as (0,
                                    // DataNotValid) under its plain name, with the same prefix
                                    // check as above.
                                    var paramName = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + summaryParam.ParamCode, summaryParam.ParamDisplayName);
                                    paramToDisplay = paramName;

                                    if (!paramsToFeedersResults.Keys.Any(x => x.StartsWith(paramToDisplay)))
                                    {
                                        if (!paramsToFeedersResults.ContainsKey(paramToDisplay))
                                        {
                                            paramsToFeedersResults[paramToDisplay] = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            var temp = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                            paramsToFeedersResults[paramToDisplay] = temp;

                                            temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                new Tuple<double, ComplianceResultEnum>(0, ComplianceResultEnum.DataNotValid);
                                        }
                                        else if (!paramsToFeedersResults[paramToDisplay].ContainsKey(new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)))
                                        {
                                            paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                new Tuple<double, ComplianceResultEnum>(0, ComplianceResultEnum.DataNotValid);
                                        }

                                        allChapters.Add(paramToDisplay);
                                    }
                                }
                            }
                            else
                            {
                                // Any parameter that is not statistical is treated as an event
                                // parameter when the cast succeeds.
                                var eventParam = summaryParam as ComplianceEventParamSummary;
                                if (eventParam != null)
                                {
                                    var paramName = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + eventParam.ParamCode, eventParam.ParamDisplayName);
                                    paramToDisplay = paramName;

                                    int numberOfEvents = 0;

                                    // The count is the number of time-range events when that list
                                    // exists, and otherwise the sum of EventCount across the
                                    // rules; for example, rules with 3 and 4 events give 7.
                                    if (eventParam.TimeRangeEventDataList == null)
                                    {
                                        foreach (var eventRule in eventParam.EventRulesSummaryList)
                                        {
                                            numberOfEvents += eventRule.EventCount;
                                        }
                                    }
                                    else
                                    {
                                        numberOfEvents = eventParam.TimeRangeEventDataList.Count;
                                    }

                                    // The first count stored for a (name, key) pair wins, and the
                                    // name is added to the event set.
                                    if (!paramsToFeedersResults.ContainsKey(paramToDisplay))
                                    {
                                        paramsToFeedersResults[paramToDisplay] = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                        var temp = new Dictionary<Tuple<Guid, uint>, Tuple<double, ComplianceResultEnum>>();
                                        paramsToFeedersResults[paramToDisplay] = temp;
                                        temp[new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                               new Tuple<double, ComplianceResultEnum>(numberOfEvents, eventParam.ComplianceResultType);
                                    }
                                    else if (!paramsToFeedersResults[paramToDisplay].ContainsKey(new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)))
                                    {
                                        paramsToFeedersResults[paramToDisplay][new Tuple<Guid, uint>(compFeederToComplianceSummary.ElementAt(j).Key.Item1, compFeederToComplianceSummary.ElementAt(j).Key.Item2)] =
                                                new Tuple<double, ComplianceResultEnum>(numberOfEvents, eventParam.ComplianceResultType);
                                    }

                                    allEvents.Add(paramToDisplay);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the row, and returns, one centred count cell for a single window, coloured by
        /// that window's result for the event parameter.
        /// </summary>
        private static XRTableCell CreateDataCellOfEventSummaryForPQWindow(XRTableRow dataRow, ComplianceEventParamSummary eventParam, ComplianceSummary window)
        {
            XRTableCell tableCell = new XRTableCell();
            int numberOfEvents = 0;

            // The event parameter is matched in this window by ParamCode; the result is null when
            // the window lacks it.
            var compEventParam = window.ParamsSummaryList.FirstOrDefault(x => x.ParamCode.Equals(eventParam.ParamCode)) as ComplianceEventParamSummary;

            if (compEventParam != null)
            {
                if (compEventParam.TimeRangeEventDataList == null)
                {
                    foreach (var eventRule in compEventParam.EventRulesSummaryList)
                    {
                        numberOfEvents += eventRule.EventCount;
                    }
                }
                else
                {
                    numberOfEvents = compEventParam.TimeRangeEventDataList.Count;
                }
            }
            else
            {
                // A window without the parameter shows 0, and its NotAvailable result makes the
                // cell grey.
                numberOfEvents = 0;
            }

            XRControlStyle compliance = new XRControlStyle();
            compliance.TextAlignment = TextAlignment.MiddleCenter;
            compliance.Name = "FENROBEXEventSummaryCell";
            compliance.ForeColor = Color.Black;
            compliance.BackColor = Color.Green;
            compliance.Borders = DevExpress.XtraPrinting.BorderSide.All;

            var resultType = compEventParam != null ? compEventParam.ComplianceResultType : ComplianceResultEnum.NotAvailable;

            // Fail is red, Pass and NA are green, and anything else is grey. The colour is set on
            // both the style and the cell.
            switch (resultType)
            {
                case ComplianceResultEnum.Fail:
                    compliance.ForeColor = Color.Black;
                    compliance.BackColor = Color.FromArgb(222, 67, 77);
                    tableCell.BackColor = Color.FromArgb(222, 67, 77);
                    break;
                case ComplianceResultEnum.Pass:
                case ComplianceResultEnum.NA:
                    compliance.ForeColor = Color.Black;
                    compliance.BackColor = Color.FromArgb(82, 191, 124);
                    tableCell.BackColor = Color.FromArgb(82, 191, 124);
                    break;
                default:
                    compliance.ForeColor = Color.Black;
                    compliance.BackColor = Color.Gray;
                    tableCell.BackColor = Color.Gray;
                    break;
            }
            tableCell.Styles.Style = compliance;

            tableCell.StylePriority.UseBorderColor = false;
            // The back colour comes from the style, while the border colour and the alignment use
            // the cell's own settings.
            tableCell.StylePriority.UseBackColor = true;
            tableCell.StylePriority.UseTextAlignment = false;
            tableCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
            tableCell.TextAlignment = TextAlignment.MiddleCenter;
            tableCell.Text = numberOfEvents.ToString();
            // The cell is appended here, so callers do not add it to the row again.
            dataRow.Cells.Add(tableCell);

            return tableCell;
        }

        /// <summary>
        /// Adds the event table data.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="eventTableTableColimnHeaderNames">The event table table colimn header names.</param>
        /// <param name="eventPrmList">The event PRM list.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        /// <param name="baseReport">The base report.</param>
        /// <returns></returns>
        private DetailBand AddEventTableData(XtraReport report, List<string> eventTableTableColimnHeaderNames, List<ComplianceEventParamSummary> eventPrmList, string preTranslationStr, BaseReportTask baseReport)
        {
            // The event table sits in its own Detail band, with the header row and the data rows
            // in one table.
            var detailBand = new DetailBand();
            report.Bands.AddRange(new Band[] { detailBand });

            var eventDetailTable = new XRTable();
            detailBand.Controls.Add(eventDetailTable);

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            var even = evenRowsStyle;

            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out evenRowsStyle);
            var odd = evenRowsStyle;

            eventDetailTable.LocationF = new PointF(0, 0);
            eventDetailTable.BeginInit();

            eventDetailTable.WidthF = _pageWidth;
            detailBand.HeightF = eventDetailTable.HeightF;
            // Borders on all sides frame the whole event table.
            eventDetailTable.Borders = DevExpress.XtraPrinting.BorderSide.All;

            #region Add Table Header

            XRTableCell tableCell;
            XRTableRow currentRow = null;

            var tableHeaderRow = new XRTableRow();
            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);
            tableHeaderRow.Styles.Style = tableHeaderStyle;
            tableHeaderRow.TextAlignment = TextAlignment.MiddleCenter;
            eventDetailTable.Rows.Add(tableHeaderRow);

            var count = eventTableTableColimnHeaderNames.Count;
            for (var i = 0; i < count; i++)
            {
                var tableHeaderCell = new XRTableCell();
                tableHeaderCell.Text = eventTableTableColimnHeaderNames[i];
                tableHeaderRow.Cells.Add(tableHeaderCell);
            }
            #endregion

            #region Add Table Data

            currentRow = null;
            var count2 = eventPrmList.Count;

            for (var i = 0; i < count2; i++)
            {
                currentRow = new XRTableRow();
                eventDetailTable.Rows.Add(currentRow);

                // Rows alternate between the even and odd styles by index, and the chosen style is
                // also passed to the result cell.
                if (i % 2 == 0)
                {
                    evenRowsStyle = even;
                    currentRow.EvenStyleName = even.Name;
                }
                else
                {
                    evenRowsStyle = odd;
                    currentRow.EvenStyleName = odd.Name;
                }

                tableCell = new XRTableCell();

                // The event name is the translation of "<prefix>_<ParamCode>", falling back to
                // ParamDisplayName.
                var displayName = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + eventPrmList[i].ParamCode, eventPrmList[i].ParamDisplayName);
                tableCell.Text = displayName;
                currentRow.Cells.Add(tableCell);

                tableCell = new XRTableCell();
                int numberOfEvents = 0;

                // The count is the number of time-range events when that list exists, and
                // otherwise the sum of EventCount across the rules; for example, 2 and 5 give 7.
                if (eventPrmList[i].TimeRangeEventDataList == null)
                {
                    foreach (var eventRule in eventPrmList[i].EventRulesSummaryList)
                    {
                        numberOfEvents += eventRule.EventCount;
                    }
                }
                else
                {
                    numberOfEvents = eventPrmList[i].TimeRangeEventDataList.Count;
                }

                tableCell.Text = numberOfEvents.ToString();
                tableCell.TextAlignment = TextAlignment.MiddleCenter;
                tableCell.Borders = DevExpress.XtraPrinting.BorderSide.All;
                currentRow.Cells.Add(tableCell);

                ComplianceResultEnum result = eventPrmList[i].ComplianceResultType;
                // The result cell is built from the parameter's result with the current row
                // style's borders and back colour.
                tableCell = CommonReportRes.GetStatisticResCell(baseReport, currentRow, result, null, evenRowsStyle.Borders, evenRowsStyle.BackColor, preTranslationStr);
            }
            #endregion
            eventDetailTable.EndInit();

            return detailBand;
        }

        #endregion

        #endregion

        #region Sub Report

        /// <summary>
        /// Adds the sub reprt to master report.
        /// </summary>
        /// <param name="baseReport">The base report.</param>
        /// <param name="isSubReportOnlyOnPgae">if set to <c>true</c> [is sub report only on page].</param>
        public void AddSubReprtToMasterReport(XtraReport baseReport, bool isSubReportOnlyOnPgae = false)
        {
            // The font family is switched on the sub-report's existing controls before it is
            // embedded.
            ChangeFontForAllComponents(baseReport);
            var subReport = new XRSubreport();

            // The sub-report is placed at the cursor in the Detail band's coordinates.
            subReport.LocationF = new System.Drawing.PointF(0, this.PositionY);
            subReport.ReportSource = baseReport;

            // When true, the cursor moves by just 1 unit, which keeps the next control below this
            // one without reserving the sub-report's height. When false, the cursor moves by the
            // sub-report control's own height.
            if (isSubReportOnlyOnPgae)
            {
                this.PositionY++;
            }
            else
            {
                this.PositionY += subReport.HeightF;
            }
            // Every caller-supplied sub-report goes into the Detail band, after any header
            // content.
            Detail.Controls.Add(subReport);
        }

        #endregion
        #region PageBreak

        /// <summary>
        /// Adds the page break to master report.
        /// </summary>
        public void AddPageBreakToMasterReport()
        {
            var pageBreak = new XRPageBreak();
            // The break is placed at the cursor. Advancing the cursor by 1 puts the next control
            // after it, so the following content starts on a new page.
            pageBreak.LocationF = new PointF(0, this.PositionY);
            this.PositionY++;

            this.Detail.Controls.Add(pageBreak);
        }
        #endregion

        #region ExportReportToPDF

        /// <summary>
        /// Exports the report to PDF.
        /// </summary>
        /// <param name="reportFilePath">The report file path.</param>
        public void ExportReportToPDF(string reportFilePath)
        {
            // The report is written to the given path as a PDF; the document is generated as part
            // of the export.
            this.ExportToPdf(reportFilePath);
        }

        /// <summary>
        /// Starts the process.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void StartProcess(String path)
        {
            Process exp = new Process();
            try
            {
                // The path is used directly as the FileName, so this opens whatever file the
                // caller passes.
                exp.StartInfo.FileName = path;
                exp.Start();
                // This waits until the started process is idle for input. Any exception from
                // starting or waiting, such as a missing file or a process without a message loop,
                // is caught and ignored, and the method returns normally.
                exp.WaitForInputIdle();
            }

            catch
            {
            }
        }

       #endregion
    }
}
