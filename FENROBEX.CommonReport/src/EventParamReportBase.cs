/*
 * Builds compliance-parameter report pages on a DevExpress XtraReport. The header band holds the
 * parameter title and description. Callers stack content onto the detail band: count grids, event
 * lists, per-day tables, static rich-text tables, text notes, scatter charts and a time-range
 * status bar. Two cursors are the shared state, PositionY for header labels and DetailBandPostionY
 * for the detail band. Each Add method places its control at the current cursor and then moves the
 * cursor past it, so the order of calls sets the order on the page.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;


using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;
using TelroLor;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraCharts;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using System.Linq;

/// <summary>
/// The namespace FENROBEX.CommonReport consists of the parent class for the reports of all the compliance parameters.
/// </summary>
namespace FENROBEX.CommonReport
{
    /// <summary>
    /// The parent class for the reports of all the compliance parameters.
    /// </summary>
    public partial class EventParamReportBase : XtraReport
    {

        /// <summary>
        /// The four bands are created in InitializeComponent and registered in Bands. Header labels
        /// go into ReportHeader, and every table, chart and label added by the other public methods
        /// goes into Detail. The margin bands only get a fixed height of 100. The fields are
        /// protected, so derived reports can add their own controls to the same bands.
        /// </summary>
        protected ReportHeaderBand ReportHeader;
        protected DetailBand Detail;
        protected TopMarginBand TopMargin;
        protected BottomMarginBand BottomMargin;

        /// <summary>
        /// Printable width in report units: the page width less both side margins. Tables, charts
        /// and labels are all given this width. The status bar takes a further 10 from each side,
        /// so a width of 600 gives a bar of 580.
        /// </summary>
        protected int _pageWidth;

        /// <summary>
        /// Font family for chart titles and the legend, chosen once in the constructor. Tables and
        /// labels take their fonts from the style sheet instead.
        /// </summary>
        private string _fontFamily;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Vertical cursor inside the report header. AddComplianceParamHeader places each label at
        /// it, adds the label height and then sets the header band height to it. A second call
        /// continues below the first instead of starting again at 0.
        /// </summary>
        public float PositionY { get; protected set; }
        /// <summary>
        /// Vertical cursor inside the detail band, shared by every Add method. The constructor sets
        /// it to 0 and nothing here resets it, so each new control lands below everything added
        /// before it. The protected setter lets derived reports move it when they insert controls
        /// of their own between the ones added here.
        /// </summary>
        public float DetailBandPostionY { get; protected set; }

        /// <summary>
        /// Sets up the bands and styles, applies the same sideMargin on both sides, resets both
        /// cursors to 0 and picks the chart font. For example, a side margin of 50 on a page 700
        /// wide leaves a printable width of 600 for every table and chart added later.
        /// </summary>
        public EventParamReportBase(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
        {
            InitializeComponent(styleContainer);
            Margins.Left = sideMargin;
            Margins.Right = sideMargin;

            PositionY = 0;
            DetailBandPostionY = 0;

            // The printable width is taken after the side margins are set. Moving this line above
            // them would measure the width with the default margins.
            _pageWidth = PageWidth - (Margins.Left + Margins.Right);

            // Tahoma is the fallback font when no report font has been selected. The chart titles
            // use this family.
            if(BaseReportTask.SelectedFontType == null)
            {
                _fontFamily = "Tahoma";
            }
            else
            {
                _fontFamily = BaseReportTask.SelectedFontType;
            }
        }

        /// <summary>
        /// Creates the four bands, copies every supplied style into the report's StyleSheet and
        /// gives the top and bottom margin bands a height of 100. These steps run between
        /// ISupportInitialize.BeginInit and EndInit, which mark them as a single initialization of
        /// the report. styleContainer is enumerated once, so a lazily built sequence is evaluated
        /// only here.
        /// </summary>
        private void InitializeComponent(IEnumerable<XRControlStyle> styleContainer)
        {
			this.ReportHeader = new ReportHeaderBand();
			this.Detail = new DetailBand();
			this.TopMargin = new TopMarginBand();
			this.BottomMargin = new BottomMarginBand();
			((ISupportInitialize)(this)).BeginInit();
			foreach (var style in styleContainer)
			{
				this.StyleSheet.Add(style);
			}

			this.TopMargin.HeightF = 100F;
            this.BottomMargin.HeightF = 100F;

            Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            ReportHeader,
            Detail,
            TopMargin,
            BottomMargin
            });

            ((ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Adds the parameter name as a title label and, when paramDesc has text, a caption below
        /// it. It then sizes the header band so that it ends under the last label. Both labels take
        /// the full printable width, and both positions come from PositionY, so repeated calls
        /// stack further labels below earlier ones.
        /// </summary>
        public void AddComplianceParamHeader(string paramName, string paramDesc)
        {
            ReportHeader.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);

            XRControlStyle titleStyle;
            // If TitleStyle is missing from the container, TryGetValue leaves titleStyle null and
            // the label is created without that style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TitleStyle, out titleStyle);

            XRLabel xrLabel = new XRLabel
            {
                LocationF = new PointF(0, PositionY),
                Text = paramName,
                Styles = {Style= titleStyle},

             
            };
            ReportHeader.Controls.Add(xrLabel);

            // The label height is read right after it is added and before its width is set, so
            // PositionY moves by that initial height.
            var labelHeightAfetrGrown = xrLabel.HeightF;
            PositionY += labelHeightAfetrGrown;


            


            xrLabel.WidthF = _pageWidth;


            // A null or empty description adds no caption, so the header height equals the title
            // label's height alone.
            if (!string.IsNullOrEmpty(paramDesc))
            {

                // The caption sits 1 unit below the title, but PositionY grows only by the
                // caption's height. For a title 25 high and a caption 20 high, the caption spans
                // 26 to 46 while the header band ends at 45. The caption is given no named style.
                XRLabel xrLabelCaption = new XRLabel
                {
                    LocationF = new PointF(0, PositionY + 1),
                    Text = paramDesc,
                };
               
                PositionY += xrLabelCaption.HeightF;
                xrLabelCaption.WidthF = _pageWidth;
                
                ReportHeader.Controls.Add(xrLabelCaption);

            }
            // The header band's height is set to the accumulated position so it ends just below
            // the last label.
            ReportHeader.HeightF = PositionY;

        }

        /// <summary>
        /// Builds a grid of event counts with one column per duration band and one row per
        /// deviation band, for summaries whose first entry is a Single rule. Every summary placed
        /// in the grid appends its events to eventDataList. That list is only appended to and never
        /// replaced, so the caller's list gains the events. For any other rule type the table is
        /// still added to Detail but holds no rows, and the cursor moves only by its height plus 8.
        /// </summary>
        public void AddTable(List<EventBaseSummary> eventBaseSummaryList ,ref List<EventsData> eventDataList, string preTranslationStr, BaseReportTask baseReport)
        {
            // The header style must be present in the container, because its Name is read without
            // a check when the header rows are created.
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);
            XRTable xrTable = new XRTable();
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;

            // Rows are added between BeginInit and EndInit. The table height used to move the
            // cursor is read only after EndInit.
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);

            // Created before the rule-type check, but added to the table only inside the Single
            // branch.
            XRTableRow durationHeaderRow = new XRTableRow();
            durationHeaderRow.StyleName = styleHeader.Name;
            Detail.Controls.Add(xrTable);
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, DetailBandPostionY);
            
            // Holds each duration met so far. The first repeat marks where the first grid row
            // ends.
            HashSet<float> convertToSet = new HashSet<float>();
            // Only the first summary's rule type is checked, and the whole list is then cast to
            // EventSummary. The list must not be empty, because First() throws on an empty
            // sequence.
            if (eventBaseSummaryList.First().EventRuleType == EventRuleEnum.Single)
            {
                
                List<EventSummary> eventSummaryList = null;


                
                // Cast throws InvalidCastException if any element is not an EventSummary. A list
                // whose first entry is Single must therefore hold only EventSummary objects.
                eventSummaryList = eventBaseSummaryList.Cast<EventSummary>().ToList();

                var initialComparator = new SortEventSummary();
                eventSummaryList.Sort(initialComparator);


                // eventColumnCount doubles as the loop index. If no duration repeats, the loop
                // runs to the end and the count equals the list size, which gives a single
                // deviation row holding every summary.
                int eventColumnCount = 0;
                int eventRowsCount = 0;

                int eventSummaryListCount = eventSummaryList.Count;
                for (eventColumnCount = 0; eventColumnCount < eventSummaryListCount; eventColumnCount++)
                {
                    // The column count is the number of distinct MaxDurationMilliSec values read
                    // from the sorted list before the first repeat. For example, 12 summaries
                    // whose durations cycle 10, 100, 500, 1000 give 4 columns, and the fifth item
                    // (10 again) stops the scan.
                    if (convertToSet.Add(eventSummaryList[eventColumnCount].MaxDurationMilliSec) == false)
                    {
                        break;
                    }
                }

                // The list is treated as a full grid of rows × columns. With 12 summaries and 4
                // columns this gives 3 deviation rows. A count that is not a multiple of the
                // column count leaves the trailing items out of the table.
                eventRowsCount = eventSummaryListCount / eventColumnCount;

                // The first header row holds only the duration caption with its "[ms]" unit. The
                // duration range cells are added to the second header row.
                XRTableCell headerXrTableCell = new XRTableCell();
                var baseTranslation = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
                headerXrTableCell.Text = baseTranslation + " [ms]";

                durationHeaderRow.Cells.Add(headerXrTableCell);
                xrTable.Rows.Add(durationHeaderRow);

                 // A second header row holds the deviation caption. The duration range cells added
                 // below are appended to this row, next to the caption.
                 durationHeaderRow = new XRTableRow();
                durationHeaderRow.StyleName = styleHeader.Name;
                headerXrTableCell = new XRTableCell();
                 // The deviation caption here falls back to "Voltage", not to "Deviation" as in
                 // the event-list tables.
                 baseTranslation = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Voltage");
                headerXrTableCell.Text = baseTranslation;

                durationHeaderRow.Cells.Add(headerXrTableCell);
                xrTable.Rows.Add(durationHeaderRow);

                // Despite its name, this loop builds the duration header cells, one per column,
                // taken from the first grid row (items 0 to columns−1).
                for (int eventRowIndex = 0; eventRowIndex < eventColumnCount; eventRowIndex++)
                {
                    headerXrTableCell = new XRTableCell();

                    string xrTableDurationRangeText = null;

                    // Each RangeEnum value picks the signs around t: an excluded end gives "<" and
                    // an included end gives "≤". A value outside the four cases leaves the text
                    // null and the header cell empty.
                    switch (eventSummaryList[eventRowIndex].DurationRangeType)
                    {
                        case RangeEnum.MinMaxExcluded:
                            xrTableDurationRangeText = GetDurationRangeStr(eventSummaryList[eventRowIndex].MinDurationMilliSec,
                                                                     eventSummaryList[eventRowIndex].MaxDurationMilliSec,
                                                                     "<", "<");
                            break;
                        case RangeEnum.MinExcludedMaxIncluded:
                            xrTableDurationRangeText = GetDurationRangeStr(eventSummaryList[eventRowIndex].MinDurationMilliSec,
                                                                     eventSummaryList[eventRowIndex].MaxDurationMilliSec,
                                                                     "<", "≤");
                            break;
                        case RangeEnum.MinIncludedMaxExcluded:
                            xrTableDurationRangeText = GetDurationRangeStr(eventSummaryList[eventRowIndex].MinDurationMilliSec,
                                                                     eventSummaryList[eventRowIndex].MaxDurationMilliSec,
                                                                     "≤", "<");
                            break;
                        case RangeEnum.MinMaxIncluded:
                            xrTableDurationRangeText = GetDurationRangeStr(eventSummaryList[eventRowIndex].MinDurationMilliSec,
                                                                     eventSummaryList[eventRowIndex].MaxDurationMilliSec,
                                                                     "≤", "≤");
                            break;
                    }
                   
                    headerXrTableCell.Text = xrTableDurationRangeText;
                    durationHeaderRow.Cells.Add(headerXrTableCell);
                }

                for (int eventRowIndex=0; eventRowIndex<eventRowsCount; eventRowIndex++)
                {
                    XRTableRow eventRow = new XRTableRow();
                    // Rows alternate from the even style at grid row 0. The odd style is also
                    // assigned through EvenStyleName, so the shading depends on this index alone.
                    if (eventRowIndex%2 ==0)
                    {
                        eventRow.EvenStyleName = styleEvenRows.Name;
                    }
                    else
                    {
                        eventRow.EvenStyleName = styleOddRows.Name;
                    }
                   

                    // The first cell of each grid row holds that row's deviation limits, which
                    // become the row label. The index is row × columns, e.g. row 2 with 4 columns
                    // reads item 8.
                    var currSummary = eventSummaryList[eventRowIndex* eventColumnCount];
                    string xrTableDeviationRangeText = null;
                    // The same mapping uses ">" and "≥", because the deviation label writes the
                    // larger limit first. MinIncludedMaxExcluded with limits 90 and 70 gives "90 >
                    // u ≥ 70". A value outside the four cases leaves the row label blank.
                    switch (currSummary.DeviationRangeType)
                    {
                        case RangeEnum.MinMaxExcluded:
                            xrTableDeviationRangeText = GetDeviationRangeStr(currSummary.MinDeviationLimit,
                                                                     currSummary.MaxDeviationLimit,
                                                                     ">", ">");
                            break;
                        case RangeEnum.MinExcludedMaxIncluded:
                            xrTableDeviationRangeText = GetDeviationRangeStr(currSummary.MinDeviationLimit,
                                                                     currSummary.MaxDeviationLimit,
                                                                     ">", "≥");
                            break;
                        case RangeEnum.MinIncludedMaxExcluded:
                            xrTableDeviationRangeText = GetDeviationRangeStr(currSummary.MinDeviationLimit,
                                                                     currSummary.MaxDeviationLimit,
                                                                     "≥", ">");
                            break;
                        case RangeEnum.MinMaxIncluded:
                            xrTableDeviationRangeText = GetDeviationRangeStr(currSummary.MinDeviationLimit,
                                                                     currSummary.MaxDeviationLimit,
                                                                     "≥", "≥");
                            break;
                    }

                    XRTableCell xrTableCell = new XRTableCell();
                    xrTableCell.Text = xrTableDeviationRangeText;
                    eventRow.Cells.Add(xrTableCell);

                    for (int eventColumnIndex=0; eventColumnIndex< eventColumnCount; eventColumnIndex++)
                    {
                        // The flat index row × columns + column maps the sorted list back onto the
                        // grid, e.g. row 1, column 3 with 4 columns is item 7.
                        currSummary = eventSummaryList[eventRowIndex * eventColumnCount + eventColumnIndex];
                        xrTableCell = new XRTableCell();
                        // Cells show only counts. Which band a count belongs to is read from the
                        // row label and the column header.
                        xrTableCell.Text = currSummary.EventCount.ToString();
                        eventRow.Cells.Add(xrTableCell);
                        // The caller's list collects the events of every counted cell, so the
                        // events behind these counts are returned to the caller along with the
                        // table.
                        eventDataList.AddRange(currSummary.EventDataList);
                       

                    }
                    // Each grid row has one more cell than there are columns: the deviation label
                    // followed by one count per duration. With 4 columns that makes 5 cells, which
                    // matches the caption cell plus four range cells in the second header row.
                    xrTable.Rows.Add(eventRow);
                }
            }
            



            xrTable.EndInit();

            // The cursor moves past the table plus an 8-unit gap. The table itself is placed at
            // the current cursor.
            DetailBandPostionY += xrTable.HeightF + 8;
        }

        /// <summary>
        /// Adds one row per summary with its shifted start date, allowed count, actual count and a
        /// result cell. A null list gives a table holding only the header row, and the cursor then
        /// moves by that height plus 6.
        /// </summary>
        public void AddTimeRangeTable(List<EventBaseSummary> eventBaseSummaryList, PQZTimeSpan GMTOffset, ComplianceBaseParamSummary complianceBaseParamSummary, string preTranslationStr, BaseReportTask baseReport)
        {
            XRTable xrTable = new XRTable();
            Detail.Controls.Add(xrTable);
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;

            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);

            //create rows
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);
            
            // The header row takes its style object directly through Styles.Style. Data rows refer
            // to their styles by name through EvenStyleName.
            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);
            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell = new XRTableCell();
            // The four headers are Day, Allowed, Number of events and Result. Each key is
            // preTranslationStr plus a fixed suffix, with an English fallback when no translation
            // exists.
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Day", "Day");
            headerXrTableRow.Cells.Add(headerXrTableCell);
            
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Allowed_events", "Allowed");
            headerXrTableRow.Cells.Add(headerXrTableCell);

            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Number_of_events", "Number of events");
            headerXrTableRow.Cells.Add(headerXrTableCell);

            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Event_Result", "Result");
            headerXrTableRow.Cells.Add(headerXrTableCell);

            if (eventBaseSummaryList != null)
            {
                for (int eventIndex = 0; eventIndex < eventBaseSummaryList.Count; eventIndex++)
                {
                    var currEventBaseSummary = eventBaseSummaryList[eventIndex];

                    // Days whose result does not need to be shown are skipped. Shading still
                    // follows eventIndex, so a skipped day does not shift the colours of the rows
                    // after it.
                    if (!complianceBaseParamSummary.IsNeedToShowResult(currEventBaseSummary.Result))
                    {
                        continue; //if the results are not applicaple, we don't need to show the result.
                    }

                    XRTableRow eventRow = new XRTableRow();
                    xrTable.Rows.Add(eventRow);
                    if (eventIndex % 2 == 0)
                    {
                        // styleHeader is reused as the current row style, so the result cell picks
                        // up the row's borders and back colour.
                        styleHeader = styleEvenRows;
                        eventRow.EvenStyleName = styleEvenRows.Name;
                    }
                    else
                    {
                        styleHeader = styleOddRows;
                        eventRow.EvenStyleName = styleOddRows.Name;
                    }

                    // Start times are shifted by GMTOffset before formatting, so the printed date
                    // is in the offset's local time and not the stored time.
                    PQZDateTime pQZDateTime = new PQZDateTime(eventBaseSummaryList[eventIndex].EventRuleStartTime) + GMTOffset;
                    // The date-only pattern from the localization settings drops the time of day,
                    // so two summaries whose shifted starts fall on the same day print the same
                    // text.
                    string eventDate = pQZDateTime.DateTime.ToString(dateFormat);
                    XRTableCell eventDateXrTableCell = new XRTableCell();
                    eventDateXrTableCell.Text = eventDate;
                    eventRow.Cells.Add(eventDateXrTableCell);
                    XRTableCell eventNumberXrTableCell = new XRTableCell();

                    //Allowed  events 
                    if (currEventBaseSummary.EventCountLimit != -1)
                    {
                        // An EventCountLimit of -1 prints "-" instead of a number. Any other
                        // value, including 0, prints as a number.
                        eventNumberXrTableCell.Text = currEventBaseSummary.EventCountLimit.ToString();
                    }
                    else
                    {
                        eventNumberXrTableCell.Text = "-";
                    }

                    eventRow.Cells.Add(eventNumberXrTableCell);

                    //Real number of events
                    eventNumberXrTableCell = new XRTableCell();
                    eventNumberXrTableCell.Text = currEventBaseSummary.EventCount.ToString();
                    eventRow.Cells.Add(eventNumberXrTableCell);

                    //Resulte
                    var resultCell = CommonReportRes.GetStatisticResCell(baseReport, eventRow, currEventBaseSummary.Result, resultTag: null,
                        borders: styleHeader.Borders, backColor: styleHeader.BackColor, preTranslationStr: preTranslationStr);
                    eventRow.Cells.Add(resultCell);
                }
            }

            xrTable.EndInit();

            // This table leaves a 6-unit gap after it, against 8 after the count grid and the
            // event lists.
            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 6;
        }


        /// <summary>
        /// Builds a per-day table with one event-count column per rule, followed by total, allowed
        /// and result columns. Headers come from RuleIDToColumnCodeMap. Rows come from the
        /// date-sorted totals list, and each rule's count is taken from the same position in that
        /// rule's date-sorted summaries. A null or empty totals list gives a table with only the
        /// header row.
        /// </summary>
        public void AddTimeRangeWithSeveralColumnsTable(List<EventBaseSummary> eventBaseSummaryList, List<EventSummary> eventTotalSummaryList,
                                                         PQZTimeSpan GMTOffset, ComplianceEventParamSummary complianceParamSummary, string preTranslationStr, BaseReportTask baseReport)
        {
            // The map's values serve both as translation keys and as the fallback text for the
            // rule headers.
            Dictionary<int, string> columnCodesDict = complianceParamSummary.RuleIDToColumnCodeMap;
            XRTable xrTable = new XRTable();
            Detail.Controls.Add(xrTable);
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;

            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            
            

            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);


            //create rows
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);
           
            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);
            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Day", "Day");
            headerXrTableRow.Cells.Add(headerXrTableCell);
            // Declared outside the loop, because its final value selects the total column.
            int i = 1;
            
            // Header columns use the map keys 1 through Count−1, so the map must be keyed
            // consecutively from 1. The last key, Count, is kept for the total column added after
            // the loop.
            for (; i < columnCodesDict.Count; i++)
            {
                // The dictionary indexer throws KeyNotFoundException if any key from 1 up to
                // Count−1 is missing.
                string columnCode = columnCodesDict[i];
                string columnText = baseReport.TranslateOrSetDefault(columnCode, columnCode);
                headerXrTableCell = new XRTableCell();
                headerXrTableCell.Text = columnText;
                headerXrTableRow.Cells.Add(headerXrTableCell);
            }
            // After the loop i equals Count, so the total-events header is taken from the highest
            // key. For example, a map with 4 entries gives rule columns 1–3 and total column 4.
            int totalAllowedEventsColumn = i;
            // This lookup also throws KeyNotFoundException when the highest key is not equal to
            // the entry count, for example with keys 0 to 3 instead of 1 to 4.
            string totalAllowedEventsHeader = columnCodesDict[totalAllowedEventsColumn];
            headerXrTableCell = new XRTableCell();
            // Unlike the rule headers, the total header falls back to "Total Event Number" rather
            // than to its own code.
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(totalAllowedEventsHeader, "Total Event Number");
            headerXrTableRow.Cells.Add(headerXrTableCell);


            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Allowed_events", "Allowed");
            headerXrTableRow.Cells.Add(headerXrTableCell);
            
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Event_Result", "Result");
            headerXrTableRow.Cells.Add(headerXrTableCell);

            // Detail's height is set from the table while the table holds only the header row, and
            // the band's location is reset to the origin. The table itself stays at
            // DetailBandPostionY.
            Detail.HeightF = xrTable.HeightF;
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);

            if ((eventTotalSummaryList != null) && (eventTotalSummaryList.Count > 0))
            {
                // This dictionary receives the date-sorted copy of each RuleID group. The second
                // dictionary holds the same groups unsorted, in input order, as the first loop
                // builds them.
                Dictionary<int, List<EventBaseSummary>> columnToEventBaseSummaryDictionary = new Dictionary<int, List<EventBaseSummary>>();
                Dictionary<int, List<EventBaseSummary>> ruileIDToEventBaseSummaryDictionary = new Dictionary<int, List<EventBaseSummary>>();
                List<EventBaseSummary> eventBaseSummaryValuesSortedByDateBySummaryColumn;

                // eventBaseSummaryList is enumerated without a null check once the totals list has
                // entries, so it must not be null here.
                foreach (var pq in eventBaseSummaryList)
                {
                    
                    // Summaries are grouped by RuleID, so each rule gets one list of its per-day
                    // entries.
                    if (!ruileIDToEventBaseSummaryDictionary.TryGetValue(pq.RuleID, out eventBaseSummaryValuesSortedByDateBySummaryColumn))
                    {
                        // A RuleID met for the first time gets a new list. Later entries with that
                        // ID are appended in input order.
                        eventBaseSummaryValuesSortedByDateBySummaryColumn = new List<EventBaseSummary>();
                        ruileIDToEventBaseSummaryDictionary.Add(pq.RuleID, eventBaseSummaryValuesSortedByDateBySummaryColumn);
                    }
                    eventBaseSummaryValuesSortedByDateBySummaryColumn.Add(pq);
                }

                foreach (KeyValuePair<int, List<EventBaseSummary>> summariesByColumnPair in ruileIDToEventBaseSummaryDictionary)
                {
                    int ruleID = summariesByColumnPair.Key;
                    List<EventBaseSummary> unsortedBySummaryColumn = summariesByColumnPair.Value;
                    // Each rule's entries are sorted by start time so that position n in every
                    // list refers to the same day as position n in the sorted totals list.
                    eventBaseSummaryValuesSortedByDateBySummaryColumn = unsortedBySummaryColumn.OrderBy(x => x.EventRuleStartTime).ToList();
                    columnToEventBaseSummaryDictionary.Add(ruleID, eventBaseSummaryValuesSortedByDateBySummaryColumn);
                }

                // OrderBy returns a new list, so the caller's totals list keeps its own order.
                eventTotalSummaryList = eventTotalSummaryList.OrderBy(x => x.EventRuleStartTime).ToList();

                // The number of rule cells in each row is the number of distinct RuleIDs in the
                // data, not the size of the column map. With three rules in the data, each row
                // holds the date, three rule counts, then the total, allowed and result cells.
                int numOfASpecifiedColumns = columnToEventBaseSummaryDictionary.Count;
                for (int eventIndex = 0; eventIndex < eventTotalSummaryList.Count; eventIndex++)
                {
                    var currEventSummary = eventTotalSummaryList[eventIndex];

                    if (!complianceParamSummary.IsNeedToShowResult(currEventSummary.Result))
                    {
                        continue; //if the results are not applicaple, we don't need to show the result.
                    }

                    XRTableRow eventRow = new XRTableRow();
                    xrTable.Rows.Add(eventRow);
                    // Row shading follows the index in the source list rather than the count of
                    // rows shown, so rows skipped by IsNeedToShowResult still take part in the
                    // alternation.
                    if (eventIndex % 2 == 0)
                    {
                        // styleHeader is reused to hold the current row style, so the result cell
                        // gets the same borders and back colour as the rest of its row.
                        styleHeader = styleEvenRows;
                        eventRow.EvenStyleName = styleEvenRows.Name;
                    }
                    else
                    {
                        styleHeader = styleOddRows;
                        eventRow.EvenStyleName = styleOddRows.Name;
                    }

                    PQZDateTime pQZDateTime = new PQZDateTime(eventTotalSummaryList[eventIndex].EventRuleStartTime) + GMTOffset;
                    string eventDate = pQZDateTime.DateTime.ToString(dateFormat);
                    XRTableCell eventDateXrTableCell = new XRTableCell();
                    eventDateXrTableCell.Text = eventDate;
                    eventRow.Cells.Add(eventDateXrTableCell);

                    
                    // Rule columns are read by keys 1..N, so rule IDs must be 1..N. Each rule list
                    // must have at least as many entries as the totals list, because both are
                    // indexed by the same eventIndex.
                    for (i = 1; i <= numOfASpecifiedColumns; i++)
                    {
                        XRTableCell eventNumberXrTableCell = new XRTableCell();
                        eventBaseSummaryValuesSortedByDateBySummaryColumn = columnToEventBaseSummaryDictionary[i];
                        // eventIndex is the position in the sorted totals list, counting hidden
                        // rows too. Each rule list therefore stays aligned with the totals even
                        // when some days are not shown.
                        var eventCurrBaseSummaryScoped = eventBaseSummaryValuesSortedByDateBySummaryColumn[eventIndex];

                        eventNumberXrTableCell.Text = eventCurrBaseSummaryScoped.EventCount.ToString();
                        eventRow.Cells.Add(eventNumberXrTableCell);
                    }

                    //Total events 
                    XRTableCell eventNumberTotalEventXrTableCell = new XRTableCell();

                    eventNumberTotalEventXrTableCell.Text = currEventSummary.EventCount.ToString();

                    eventRow.Cells.Add(eventNumberTotalEventXrTableCell);

                    //Allowed  events 
                    XRTableCell eventNumberAllowXrTableCell = new XRTableCell();

                    // The allowed count is printed as stored. Here -1 is not replaced by "-" as it
                    // is in AddTimeRangeTable.
                    eventNumberAllowXrTableCell.Text = currEventSummary.EventCountLimit.ToString();

                    eventRow.Cells.Add(eventNumberAllowXrTableCell);

                    var resultCell = CommonReportRes.GetStatisticResCell(baseReport, eventRow, currEventSummary.Result, resultTag: null,
                            borders: styleHeader.Borders, backColor: styleHeader.BackColor, preTranslationStr: preTranslationStr);
                    eventRow.Cells.Add(resultCell);
                }
            }

            xrTable.EndInit();

            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 6;
        }

        /// <summary>
        /// Lists individual events with their phase, start time, duration and deviation. When the
        /// summary flags too many events, the limit warning goes above the table. Rows are neither
        /// sorted nor capped, and maxNumOfDetailsEvents is passed only to the warning helper.
        /// </summary>
        public void AddTimeRangeEventSummaryTable(ComplianceEventParamSummary complianceEventParamSummary, List<EventBaseSummary> eventBaseSummaryList, int maxNumOfDetailsEvents,
                                                   PQZTimeSpan GMTOffset, string preTranslationStr, BaseReportTask baseReport)
        {
            
            List<EventsData> eventDataList = null;
            // The precomputed time-range event list is used when it has entries. Otherwise the
            // events of all summaries are merged through a HashSet, which drops events shared
            // between summaries. The merged list has no defined order.
            if ((complianceEventParamSummary.TimeRangeEventDataList!=null) && (complianceEventParamSummary.TimeRangeEventDataList.Count>0))
            {
                // The precomputed list is used as given: it is not copied, sorted or trimmed
                // before rows are built from it.
                eventDataList = complianceEventParamSummary.TimeRangeEventDataList;
            }
            else
            {
                var eventHashSet = new HashSet<EventsData>();
                for (int i = 0; i < eventBaseSummaryList.Count; i++)
                {
                    // Each summary's EventDataList is merged whole. The HashSet compares events
                    // with their default equality, so two entries count as the same event only
                    // when EventsData equality says so.
                    eventHashSet.UnionWith(eventBaseSummaryList[i].EventDataList);
                }
                eventDataList = eventHashSet.ToList();
            }
            
            // The limit warning is added before the table because it advances DetailBandPostionY,
            // and the table is then placed below it.
            if (complianceEventParamSummary.IsEventCountAboveLimit)
            {
                AddMaxEventToShowLimitReached(maxNumOfDetailsEvents, preTranslationStr, baseReport);
            }

            XRTable xrTable = new XRTable();
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;
            Detail.Controls.Add(xrTable);
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);
            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);

            //create rows
            string dateFormat =  LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Short, true);
            // Start times use the Short date-time pattern, which includes the time of day, unlike
            // the date-only per-day tables. Durations use the Standard time-span pattern.
            string timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Standard);

            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);
            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell;

            headerXrTableCell = new XRTableCell();
            // Each header caption key is preTranslationStr plus a fixed suffix such as "_Phase",
            // with an English fallback.
            var t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase", "Phase");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            t = t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Deviation");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            for (int eventIndex = 0; eventIndex < eventDataList.Count; eventIndex++)
            {
                EventsData currEvent = eventDataList[eventIndex];

                XRTableRow eventRow = new XRTableRow();
                xrTable.Rows.Add(eventRow);

                // Shading alternates with the event index, starting with the even style at index
                // 0.
                if (eventIndex % 2 == 0)
                {
                    eventRow.EvenStyleName = styleEvenRows.Name;
                }
                else
                {
                    eventRow.EvenStyleName = styleOddRows.Name;
                }



                var phasesEventCell = new XRTableCell();
                // Phase tags are joined with commas and no spaces, in the order the set enumerates
                // them.
                string eventPhaseStr = string.Join(",", eventDataList[eventIndex].TagConfigTypeSet);

                phasesEventCell.Text = eventPhaseStr;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                // Each event's start is shifted by GMTOffset before formatting, in the same way as
                // the per-day tables.
                PQZDateTime pQZDateTime = new PQZDateTime(currEvent.StartTime) + GMTOffset;
                string eventStartTime = pQZDateTime.DateTime.ToString(dateFormat);
                phasesEventCell.Text = eventStartTime;
                eventRow.Cells.Add(phasesEventCell);

                phasesEventCell = new XRTableCell();
                // The stored duration is wrapped in PQZTimeSpan and formatted through
                // TimeSpanDateTimeFormat with the Standard pattern read once above.
                var timeSpanResult = new PQZTimeSpan(currEvent.Duration);
                string eventDuration = timeSpanResult.TimeSpanDateTimeFormat.ToString(timeFormat);
                phasesEventCell.Text = eventDuration;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                // Deviation prints as a percentage number without its unit, using the culture and
                // the percentage decimal places from the number settings.
                phasesEventCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(currEvent.Deviation, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                eventRow.Cells.Add(phasesEventCell);


            }

            xrTable.EndInit();

            // The 8-unit gap after event lists matches the gap after the count grid.
            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 8;
        }

        /// <summary>
        /// Works like AddTimeRangeEventSummaryTable, with an extra Type column first, filled from
        /// each event's class description. Rows follow the order of the source list and are not
        /// capped.
        /// </summary>
        public void AddTimeRangeEventTypeSummaryTable(ComplianceEventParamSummary complianceEventParamSummary, List<EventBaseSummary> eventBaseSummaryList, int maxNumOfDetailsEvents,
                                                       PQZTimeSpan GMTOffset, string preTranslationStr, BaseReportTask baseReport)
        {
            List<EventsData> eventDataList = null;
            // Same source choice as the summary table: the precomputed list when it is non-empty,
            // otherwise a de-duplicated union of every summary's events.
            if ((complianceEventParamSummary.TimeRangeEventDataList != null) && (complianceEventParamSummary.TimeRangeEventDataList.Count > 0))
            {
                eventDataList = complianceEventParamSummary.TimeRangeEventDataList;
            }
            else
            {
                var eventHashSet = new HashSet<EventsData>();
                for (int i = 0; i < eventBaseSummaryList.Count; i++)
                {
                    eventHashSet.UnionWith(eventBaseSummaryList[i].EventDataList);
                }
                eventDataList = eventHashSet.ToList();
            }
            if (complianceEventParamSummary.IsEventCountAboveLimit)
            {
                AddMaxEventToShowLimitReached(maxNumOfDetailsEvents, preTranslationStr, baseReport);
            }

            XRTable xrTable = new XRTable();
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;
            Detail.Controls.Add(xrTable);
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);
            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);

            //create rows
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Short, true);
            // Both patterns are read once per call and used for every row.
            string timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Standard);

            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);
            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell;

            headerXrTableCell = new XRTableCell();
            var t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Type", "Type");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            headerXrTableCell = new XRTableCell();
             t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase", "Phase");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            t = t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Deviation");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            for (int eventIndex = 0; eventIndex < eventDataList.Count; eventIndex++)
            {
                EventsData currEvent = eventDataList[eventIndex];

                XRTableRow eventRow = new XRTableRow();
                xrTable.Rows.Add(eventRow);

                if (eventIndex % 2 == 0)
                {
                    eventRow.EvenStyleName = styleEvenRows.Name;
                }
                else
                {
                    eventRow.EvenStyleName = styleOddRows.Name;
                }


                var phasesEventCell = new XRTableCell();
                // The type text always comes from the class description here. EventDescription is
                // not consulted, unlike in AddEventSummaryTable.
                t = eventDataList[eventIndex].EventClassType.Description();

                phasesEventCell.Text = t;

                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();

                string eventPhaseStr = string.Join(",", eventDataList[eventIndex].TagConfigTypeSet);

                phasesEventCell.Text = eventPhaseStr;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                PQZDateTime pQZDateTime = new PQZDateTime(currEvent.StartTime) + GMTOffset;
                string eventStartTime = pQZDateTime.DateTime.ToString(dateFormat);
                phasesEventCell.Text = eventStartTime;
                eventRow.Cells.Add(phasesEventCell);

                phasesEventCell = new XRTableCell();
                var timeSpanResult = new PQZTimeSpan(currEvent.Duration);
                string eventDuration = timeSpanResult.TimeSpanDateTimeFormat.ToString(timeFormat);
                phasesEventCell.Text = eventDuration;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                phasesEventCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(currEvent.Deviation, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                eventRow.Cells.Add(phasesEventCell);


            }

            xrTable.EndInit();

            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 8;
        }

        /// <summary>
        /// Lists events earliest first with phase, start time, duration, deviation and notch area.
        /// Every event is listed, and maxNumOfEventDetails reaches only the warning helper. The
        /// warning appears only when the caller passes isEventCountAboveLimit as true.
        /// </summary>
        public void AddEventNotchTable(List<EventsData> eventsDataList, PQZTimeSpan GMTOffset, int maxNumOfEventDetails, bool isEventCountAboveLimit,
                                        string preTranslationStr, BaseReportTask baseReport)
        {
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Short, true);
            string timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Standard);


            // The warning is added before the table is created, so the table's Y already lies
            // below the warning.
            if (isEventCountAboveLimit)
            {
                AddMaxEventToShowLimitReached(maxNumOfEventDetails, preTranslationStr, baseReport);
            }

            XRTable xrTable = new XRTable();
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;
            Detail.Controls.Add(xrTable);
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);


            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);

            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell;

            headerXrTableCell = new XRTableCell();
            headerXrTableCell = new XRTableCell();
            var t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase", "Phase");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            t = t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Deviation");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_NotchArea", "Notch area");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);


            // Order eventsDataList by date
            eventsDataList = eventsDataList.OrderBy(e => e.StartTime).ToList();

            // The loop walks the sorted copy. The caller's list keeps its original order, because
            // OrderBy returns a new sequence.
            for (int eventIndex = 0; eventIndex < eventsDataList.Count; eventIndex++)
            {
                EventsData currEvent = eventsDataList[eventIndex];

                // Each row is filled first and added to the table at the end of the iteration.
                XRTableRow eventRow = new XRTableRow();
                if (eventIndex % 2 == 0)
                {
                    eventRow.EvenStyleName = styleEvenRows.Name;
                }
                else
                {
                    eventRow.EvenStyleName = styleOddRows.Name;
                }


                var phasesEventCell = new XRTableCell();
                string eventPhaseStr = string.Join(",", eventsDataList[eventIndex].TagConfigTypeSet);



                phasesEventCell.Text = eventPhaseStr;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                PQZDateTime pQZDateTime = new PQZDateTime(currEvent.StartTime) + GMTOffset;
                string eventStartTime = pQZDateTime.DateTime.ToString(dateFormat);
                phasesEventCell.Text = eventStartTime;
                eventRow.Cells.Add(phasesEventCell);

                phasesEventCell = new XRTableCell();
                var timeSpanResult = new PQZTimeSpan(currEvent.Duration);
                string eventDuration = timeSpanResult.TimeSpanDateTimeFormat.ToString(timeFormat);
                phasesEventCell.Text = eventDuration;
                eventRow.Cells.Add(phasesEventCell);



                phasesEventCell = new XRTableCell();
                phasesEventCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(currEvent.Deviation, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                eventRow.Cells.Add(phasesEventCell);


                // The area is computed from the event's AdditionalData by EventBaseSummary, not
                // read from a field of the event.
                var notchArea = EventBaseSummary.FindNotchArea(currEvent.AdditionalData);
                phasesEventCell = new XRTableCell();

                string triggerPrefixKey;
                // The notch area is shown with a metric prefix chosen from its magnitude. A power
                // of 1 means no prefix is needed, so the bare "Vµsec" unit is used.
                float power = NumericFormatUtils.GetValuePower(notchArea);
                if (power == 1)
                {
                    triggerPrefixKey = "V" + "µsec";
                }
                else
                {
                    // The prefix key goes straight before "Vµsec", and the whole unit follows the
                    // formatted number with no space between them.
                    triggerPrefixKey = NumericFormatUtils.GetPrefixKey((float?)power) + "V" + "µsec";
                }

                // A NaN notch area, for example when no area was found in AdditionalData, leaves
                // the cell empty rather than printing "NaN".
                if (!float.IsNaN(notchArea))
                    phasesEventCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(notchArea, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces) + triggerPrefixKey;
                else
                    phasesEventCell.Text = "";

                eventRow.Cells.Add(phasesEventCell);


                xrTable.Rows.Add(eventRow);
            }

            xrTable.EndInit();

            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 8;
        }

        /// <summary>
        /// Draws the NRS scatter chart, with duration in milliseconds on a logarithmic X axis and
        /// deviation in percent on Y. The steps run in order: zone captions first, then the event
        /// points, which raise the extents, then the dip, interruption and over-voltage borders.
        /// The axes are configured last from the raised extents. The chart is 450 high, and the
        /// cursor moves 458 past its top.
        /// </summary>
        public void AddNRSScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            // 160 % and 600000 ms (10 min) are the minimum axis extents. BuildEventsPoints raises
            // them to fit larger events, and the borders and axes are then sized from the raised
            // values.
            var maxDeviation = 160f;
            

            // With no event longer than 10 minutes, the X axis ends at 600100 ms. With no event
            // above 160 %, the Y axis ends at 160.
            var maxDurationInMillSecond = 600000f;


            // NaN stays in place when no "Momentary_Interruptions" summary exists. The
            // interruption border and the chart text both take this value.
            var shortInterruptionMaxDurationInSeconds = float.NaN;



            // SectionName is compared with "Momentary_Interruptions" by exact, case-sensitive
            // string equality.
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                if (eventBaseSummary.SectionName.Equals("Momentary_Interruptions"))
                {
                    // Only the first summary with this section name is used. Its
                    // MaxDurationMilliSec sets where the momentary-interruption region ends.
                    shortInterruptionMaxDurationInSeconds = ((EventSummary)eventBaseSummary).MaxDurationMilliSec;
                    break;
                }

            }
            // The chart title code is both the translation key and the fallback, so an
            // untranslated code is shown as is.
            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            // The chart is 450 high and as wide as the printable area, the same size as every
            // other scatter chart here.
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleNRS(chartHeadStr));
            
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);

            // Create a scatter-plot series and add it to the chart.
            Series seriesText = new Series("Text", ViewType.Point);
            // The text series only anchors annotations. Its point labels and legend entry are
            // hidden, and UpdateSeriesTextView makes its markers invisible.
            RemoveSeriesLable(seriesText);
            RemoveSeriesLegend(seriesText);
            UpdateSeriesTextView(seriesText);
            myChart.Series.Add(seriesText);
            // Most captions sit at fixed data coordinates. Only the sustained-interruption caption
            // depends on the momentary-interruption limit.
            AddNRSChartText(myChart, seriesText, shortInterruptionMaxDurationInSeconds, preTranslationStr, baseReport);


            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            // Events must be added before the borders, because the over-voltage and interruption
            // borders and the axes use the maxima grown here.
            BuildEventsPoints(eventSummary, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            // Events go on a Point series named "Voltage Events", which stays in the legend.
            myChart.Series.Add(seriesEvents);


            Series seriesDipBorder = new Series("DIP", ViewType.LineStepArea);
            RemoveSeriesLable(seriesDipBorder);
            RemoveSeriesMarker(seriesDipBorder);
            // The dip border uses only fixed coordinates between 20 and 3000 ms, so events never
            // change it.
            AddDipBorder(seriesDipBorder);
            myChart.Series.Add(seriesDipBorder);


            Series seriesInterruptionBorder = new Series("Interruption", ViewType.LineStepArea);
            RemoveSeriesLable(seriesInterruptionBorder);
            RemoveSeriesMarker(seriesInterruptionBorder);
            // The interruption border uses both the raised maximum duration and the
            // momentary-interruption limit found above.
            AddInterruptionBorder(maxDurationInMillSecond, shortInterruptionMaxDurationInSeconds, seriesInterruptionBorder);
            myChart.Series.Add(seriesInterruptionBorder);



            Series seriesOverVoltageBorder = new Series("Over Voltage", ViewType.LineStepArea);
            RemoveSeriesLable(seriesOverVoltageBorder);
            RemoveSeriesMarker(seriesOverVoltageBorder);
            // The over-voltage border starts at the raised maxDeviation and steps down to 110 %,
            // so it reaches the top of the Y axis whatever the events are.
            AddOverVoltageBorder(maxDeviation, maxDurationInMillSecond, seriesOverVoltageBorder);
            myChart.Series.Add(seriesOverVoltageBorder);

            // The axes are set up only after every series has been added. The cast expects the XY
            // diagram used by these point and area series.
            XYDiagram diagram = myChart.Diagram as XYDiagram;
            UpdateAxisAppearence(diagram);
            // Minor tickmarks are turned off, so the custom labels set by UpdateAxisAppearence are
            // the main marks on the logarithmic axis.
            diagram.AxisX.Tickmarks.MinorVisible = false;

            // The Y axis spans 0 up to the larger of 160 % and the highest event deviation.
            diagram.AxisY.VisualRange.SetMinMaxValues(0, maxDeviation);
            diagram.AxisY.WholeRange.SetMinMaxValues(0, maxDeviation);
            // The X axis starts at 10 ms because the axis is logarithmic and cannot include 0. The
            // extra 100 ms keeps the largest event off the right edge.
            diagram.AxisX.VisualRange.SetMinMaxValues(10, maxDurationInMillSecond + 100);
            diagram.AxisX.WholeRange.SetMinMaxValues(10, maxDurationInMillSecond + 100);

            // Zero side margins make the plot area end exactly at the range limits set above.
            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            // The chart's position was already fixed from the old cursor, so moving the cursor
            // before adding the chart does not move the chart.
            DetailBandPostionY += myChart.HeightF + 8;
            Detail.Controls.Add(myChart);

        }

   



        /// <summary>
        /// Draws the IEEE observed-dip chart for Type 1 or Type 2, chosen by
        /// chartSummaryInfo.ChartType. The type sets both the caption and the phase filter for the
        /// plotted events. The step border and both axes come from the fixed starting extents.
        /// </summary>
        public void AddIEEEType12ScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            // These starting extents also shape the border outline. It is closed along 100 % at
            // the top and at 10 ms on the left.
            var maxDeviation = (float) 100;
            var maxDurationInMillSecond = (float)2000;
            var minDuration = (float) 10;

            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);

            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleIEEE(chartHeadStr));
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);

            // Create a scatter-plot series and add it to the chart.
            Series seriesText = new Series("Text", ViewType.Point);
            RemoveSeriesLable(seriesText);
            RemoveSeriesLegend(seriesText);
            UpdateSeriesTextView(seriesText);
            myChart.Series.Add(seriesText);
            // Any chart type other than the Type 1 and Type 2 values gets the "Type 3" caption.
            AddIEEEChartText(myChart, seriesText, chartSummaryInfo.ChartType, baseReport);


            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            // minDuration, maxDeviation and maxDurationInMillSecond are passed by ref, but this
            // builder only filters and plots points, so they keep their starting values of 10, 100
            // and 2000.
            BuildEventsPointsIEEE(eventSummary, chartSummaryInfo.ChartType, ref minDuration, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            myChart.Series.Add(seriesEvents);


            Series seriesDipBorder = new Series("DIP", ViewType.LineStepArea);
            RemoveSeriesLable(seriesDipBorder);
            // Unlike on the NRS chart, this border is also hidden from the legend, so only the
            // event series is listed.
            RemoveSeriesLegend(seriesDipBorder);
            RemoveSeriesMarker(seriesDipBorder);
            AddEventBorderIEEEType12(seriesDipBorder, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesDipBorder);


            XYDiagram diagram = myChart.Diagram as XYDiagram;
            UpdateAxisAppearenceIEEE(diagram);
            diagram.AxisX.Tickmarks.MinorVisible = false;

            // The Y axis starts at 30 % and ends 20 points above the maximum, e.g. 30 to 120 with
            // the default 100.
            diagram.AxisY.VisualRange.SetMinMaxValues(30, maxDeviation + 20);
            diagram.AxisY.WholeRange.SetMinMaxValues(30, maxDeviation + 20);
            // The X axis runs from the 10 ms floor to 1000 ms past the maximum duration, e.g. 10
            // to 3000 ms by default, which matches the last custom label at 3 s.
            diagram.AxisX.VisualRange.SetMinMaxValues(minDuration, maxDurationInMillSecond + 1000);
            diagram.AxisX.WholeRange.SetMinMaxValues(minDuration, maxDurationInMillSecond + 1000);

            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            DetailBandPostionY += myChart.HeightF + 8;

            Detail.Controls.Add(myChart);
            
        }

        /// <summary>
        /// Uses the same layout as the Type 1/2 chart, with the Type 3 border. With ChartType set
        /// to IEEE_3_ObservedDip, only events tagged with all of L1, L2 and L3 are plotted.
        /// </summary>
        public void AddIEEEType3ScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            var maxDeviation = (float)100;
            var maxDurationInMillSecond = (float)2000;
            var minDuration = (float)10;

            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleIEEE(chartHeadStr));
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);

            // Create a scatter-plot series and add it to the chart.
            Series seriesText = new Series("Text", ViewType.Point);
            RemoveSeriesLable(seriesText);
            RemoveSeriesLegend(seriesText);
            UpdateSeriesTextView(seriesText);
            myChart.Series.Add(seriesText);
            AddIEEEChartText(myChart, seriesText, chartSummaryInfo.ChartType, baseReport);


            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            BuildEventsPointsIEEE(eventSummary, chartSummaryInfo.ChartType, ref minDuration, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            myChart.Series.Add(seriesEvents);


            Series seriesDipBorder = new Series("DIP", ViewType.LineStepArea);
            RemoveSeriesLable(seriesDipBorder);
            RemoveSeriesLegend(seriesDipBorder);
            RemoveSeriesMarker(seriesDipBorder);
            AddEventBorderIEEEType3(seriesDipBorder, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesDipBorder);


            XYDiagram diagram = myChart.Diagram as XYDiagram;
            UpdateAxisAppearenceIEEE(diagram);
            diagram.AxisX.Tickmarks.MinorVisible = false;

            // The axis ranges match the Type 1/2 chart: 30 to 120 % and 10 to 3000 ms.
            diagram.AxisY.VisualRange.SetMinMaxValues(30, maxDeviation + 20);
            diagram.AxisY.WholeRange.SetMinMaxValues(30, maxDeviation + 20);
            diagram.AxisX.VisualRange.SetMinMaxValues(minDuration, maxDurationInMillSecond + 1000);
            diagram.AxisX.WholeRange.SetMinMaxValues(minDuration, maxDurationInMillSecond + 1000);

            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            DetailBandPostionY += myChart.HeightF + 8;

            Detail.Controls.Add(myChart);

        }

        /// <summary>
        /// Draws the ITIC chart: event points over a prohibited outline and a no-damage outline, on
        /// a logarithmic duration axis labelled from 1 µs to 2 min. Events are plotted without any
        /// phase filter.
        /// </summary>
        public void AddITICScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            // ITIC bounds stay fixed at 540 % and 120000 ms (2 min), because BuildITICEventsPoints
            // does not change its ref arguments. Events beyond them fall outside the axis range.
            var maxDeviation = (float)540;
            // 120000 ms is also where both ITIC outlines end on the right.
            var maxDurationInMillSecond = (float)120000;

            var minDuration = (float)0;

            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);


            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleIEEE(chartHeadStr));
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);


            // Create a scatter-plot series and add it to the chart.
            Series seriesText = new Series("Text", ViewType.Point);
            RemoveSeriesLable(seriesText);
            RemoveSeriesLegend(seriesText);
            UpdateSeriesTextView(seriesText);
            myChart.Series.Add(seriesText);



            AddITICChartText(myChart, seriesText, preTranslationStr, baseReport);



            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            BuildITICEventsPoints(eventSummary, ref minDuration, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            myChart.Series.Add(seriesEvents);

            Series seriesProhibited = new Series("Prohibited", ViewType.LineStepArea);
            RemoveSeriesLable(seriesProhibited);
            RemoveSeriesLegend(seriesProhibited);
            RemoveSeriesMarker(seriesProhibited);
            // The prohibited outline is closed along 500 % at the top, below the Y maximum of 540.
            AddEventProhibitedBorderITIC(seriesProhibited, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesProhibited);

            Series seriesNoDamage = new Series("No Damage", ViewType.LineStepArea);
            RemoveSeriesLable(seriesNoDamage);
            RemoveSeriesLegend(seriesNoDamage);
            RemoveSeriesMarker(seriesNoDamage);
            // The no-damage outline takes only the right edge from here; its other corners are
            // fixed.
            AddEventNoDamageBorderITIC(seriesNoDamage, maxDurationInMillSecond);
            myChart.Series.Add(seriesNoDamage);

            XYDiagram diagram = myChart.Diagram as XYDiagram;
            UpdateAxisAppearenceITIC(diagram);
            diagram.AxisX.Tickmarks.MinorVisible = false;

            // With the fixed extents, Y spans 0 to 540 % and X ends at 120000 ms, which carries
            // the "2min" custom label.
            diagram.AxisY.VisualRange.SetMinMaxValues(0, maxDeviation);
            diagram.AxisY.WholeRange.SetMinMaxValues(0, maxDeviation);
            diagram.AxisX.VisualRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);
            diagram.AxisX.WholeRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);

            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            DetailBandPostionY += myChart.HeightF + 8;

            Detail.Controls.Add(myChart);

        }

        /// <summary>
        /// Draws the CBEMA chart from the events and the two CBEMA curves. It has no text series,
        /// so no region captions appear.
        /// </summary>
        public void AddCBEMAScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            // CBEMA's maximum duration of 1500000 ms (25 min) can grow with events, but the
            // deviation maximum cannot. The Y axis adds 12 points of headroom, giving 160 %.
            var maxDeviation = (float)148;
            var maxDurationInMillSecond = (float)1500000;
            // 1 ms is both the X-axis floor and the X of the prohibited curve's first point, which
            // sits at 148 %.
            var minDuration = (float)1;

            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);


            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleIEEE(chartHeadStr));
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);



            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            BuildEventsPointsCBEMA(eventSummary, ref minDuration, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            // Events go in before the borders, so the prohibited and no-damage borders extend to
            // any longer event duration found here.
            myChart.Series.Add(seriesEvents);

            Series seriesProhibited = new Series("Prohibited", ViewType.LineStepArea);
            RemoveSeriesLable(seriesProhibited);
            RemoveSeriesLegend(seriesProhibited);
            RemoveSeriesMarker(seriesProhibited);
            // The prohibited curve falls from (1 ms, 148 %) to 106 % and then holds 106 % out to
            // the maximum duration.
            AddEventProhibitedBorderCBEMA(seriesProhibited, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesProhibited);

            Series seriesNoDamage = new Series("No Damage", ViewType.LineStepArea);
            RemoveSeriesLable(seriesNoDamage);
            RemoveSeriesLegend(seriesNoDamage);
            RemoveSeriesMarker(seriesNoDamage);
            // The no-damage curve rises from 0 % to 87 % and then holds 87 % out to the maximum
            // duration.
            AddEventNoDamageBorderCBEMA(seriesNoDamage, maxDurationInMillSecond);
            myChart.Series.Add(seriesNoDamage);

            XYDiagram diagram = myChart.Diagram as XYDiagram;
            UpdateAxisAppearenceCBEMA(diagram);
            diagram.AxisX.Tickmarks.MinorVisible = false;

            // An event longer than 25 minutes raises the X maximum past the last custom label at
            // 1500000, and the flat ends of both curves follow it.
            diagram.AxisY.VisualRange.SetMinMaxValues(0, maxDeviation + 12);
            diagram.AxisY.WholeRange.SetMinMaxValues(0, maxDeviation +12);
            diagram.AxisX.VisualRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);
            diagram.AxisX.WholeRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);

            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            DetailBandPostionY += myChart.HeightF + 8;

            Detail.Controls.Add(myChart);

        }
        /// <summary>
        /// Draws the SEMI chart on a linear duration axis. It shows a shaded unaffected area above
        /// a step line, captions for both regions and the event points. The area and the line are
        /// fixed to 0–1000 ms.
        /// </summary>
        public void AddSEMIScatterChart(ComplianceEventParamSummary eventSummary, ChartSummaryInfo chartSummaryInfo,
                                      string preTranslationStr, BaseReportTask baseReport)
        {
            // SEMI F47 covers 0 to 1000 ms and 0 to 100 % of the nominal voltage; longer events
            // widen the duration axis.
            var maxDeviation = (float)100;
            var maxDurationInMillSecond = (float)1000;
            var minDuration = (float)0;

            var chartHeadStr = baseReport.TranslateOrSetDefault(chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);

            XRChart myChart = new XRChart();
            myChart.LocationF = new PointF(0, DetailBandPostionY);
            myChart.HeightF = 450;
            myChart.WidthF = _pageWidth;

            myChart.Titles.Add(ChartTitleStyleIEEE(chartHeadStr));
            DevExpress.XtraCharts.Legend Legend = myChart.Legend;
            LegendStyle(Legend);

            Series seriesText = new Series("Text", ViewType.Point);
            RemoveSeriesLable(seriesText);
            RemoveSeriesLegend(seriesText);
            UpdateSeriesTextView(seriesText);
            myChart.Series.Add(seriesText);

            // The region captions use fixed translation keys that do not include
            // preTranslationStr.
            AddSEMIChartText(myChart, seriesText, preTranslationStr, baseReport);

            Series seriesEvents = new Series("Voltage Events", ViewType.Point);
            RemoveSeriesLable(seriesEvents);
            BuildEventsPointsSEMI(eventSummary, ref minDuration, ref maxDeviation, ref maxDurationInMillSecond, seriesEvents);
            myChart.Series.Add(seriesEvents);

            // A RangeArea view takes two values per point, a lower and an upper one, which
            // AddEventUnaffectedAreaSEMI supplies.
            Series seriesUnaffected = new Series("Unaffected", ViewType.RangeArea);
            RemoveSeriesLable(seriesUnaffected);
            RemoveSeriesLegend(seriesUnaffected);
            AddEventUnaffectedAreaSEMI(seriesUnaffected, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesUnaffected);

            // The border between the unaffected region above it and the misoperation region below.
            Series seriesBorder = new Series("Border", ViewType.Line);
            // This series uses a plain Line view, so the cast to LineSeriesView in
            // RemoveSeriesMarker applies to it.
            RemoveSeriesLable(seriesBorder);
            RemoveSeriesLegend(seriesBorder);
            RemoveSeriesMarker(seriesBorder);
            AddEventBorderSEMI(seriesBorder, minDuration, maxDurationInMillSecond, maxDeviation);
            myChart.Series.Add(seriesBorder);

            XYDiagram diagram = myChart.Diagram as XYDiagram;
            // UpdateAxisAppearenceSEMI does not set the X axis to logarithmic, so this axis stays
            // linear and its range can start at 0.
            UpdateAxisAppearenceSEMI(diagram);
            diagram.AxisX.Tickmarks.MinorVisible = false;

            diagram.AxisY.VisualRange.SetMinMaxValues(0, maxDeviation);
            diagram.AxisY.WholeRange.SetMinMaxValues(0, maxDeviation);
            // A longer event widens the axis past 1000, but the shaded area and the step line
            // still end at 1000.
            diagram.AxisX.VisualRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);
            diagram.AxisX.WholeRange.SetMinMaxValues(minDuration, maxDurationInMillSecond);

            diagram.AxisY.VisualRange.SideMarginsValue = 0;
            diagram.AxisX.VisualRange.SideMarginsValue = 0;

            DetailBandPostionY += myChart.HeightF + 8;

            Detail.Controls.Add(myChart);
        }

        /// <summary>
        /// Adds a two-column table of event counts per section name, summed across all rule
        /// summaries. The counts are the sizes of each EventDataList, not the EventCount values.
        /// </summary>
        public void AddNRSSectionTable(ComplianceEventParamSummary eventSummary, string preTranslationStr, BaseReportTask baseReport)
        {
            XRTable xrTable = new XRTable();
            Detail.Controls.Add(xrTable);
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;
            // KeepTogether stops the small section table from being split across pages.
            xrTable.KeepTogether = true;
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            //create rows
           
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);

            XRTableRow headerXrTableRow = new XRTableRow();

            xrTable.Rows.Add(headerXrTableRow);

            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell;

            headerXrTableCell = new XRTableCell();
            headerXrTableRow.Cells.Add(headerXrTableCell);
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Event_type", "Event Type");

            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Number_of_events", "Number Of Events");
            headerXrTableRow.Cells.Add(headerXrTableCell);


            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);

            XRTableRow tmpusEventXrTableRow = null;

            // Receives the out value from TryGetValue. The running sum itself is updated through
            // the dictionary indexer.
            int numOfEventsOfSpecifiedSection = 0;
            List<string> sectionTypeList = new List<string>();
            Dictionary<string, int> sectionTypeToNumOfEventsDictionary = new Dictionary<string, int>();
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                // Counts are summed per section name across all rules, and sectionTypeList keeps
                // the order in which each name first appears, so rows follow the order of the
                // input.
                if (sectionTypeToNumOfEventsDictionary.TryGetValue(eventBaseSummary.SectionName, out numOfEventsOfSpecifiedSection))
                {
                    sectionTypeToNumOfEventsDictionary[eventBaseSummary.SectionName] += eventBaseSummary.EventDataList.Count;
                }
                else
                {
                    sectionTypeToNumOfEventsDictionary.Add(eventBaseSummary.SectionName, eventBaseSummary.EventDataList.Count);
                    sectionTypeList.Add(eventBaseSummary.SectionName);
                }

            }

            for (int sectionIndex = 0; sectionIndex < sectionTypeList.Count; sectionIndex++)
            {

                string sectionType = sectionTypeList[sectionIndex];
                int numOfEvents = sectionTypeToNumOfEventsDictionary[sectionType];


                tmpusEventXrTableRow = new XRTableRow();


                xrTable.Rows.Add(tmpusEventXrTableRow);

     
                // Rows alternate from the even style at section 0.
                if (sectionIndex % 2 == 0)
                {
                    styleHeader = styleEvenRows;
                    tmpusEventXrTableRow.EvenStyleName = styleEvenRows.Name;
                }
                else
                {
                    styleHeader = styleOddRows;
                    tmpusEventXrTableRow.EvenStyleName = styleOddRows.Name;
                }

                headerXrTableCell = new XRTableCell();
                // Each section name is looked up as a translation key with the prefix. If no
                // translation exists, the raw section name is shown.
                headerXrTableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + sectionType, sectionType);

                tmpusEventXrTableRow.Cells.Add(headerXrTableCell);
                headerXrTableCell = new XRTableCell();
                // Counts print as plain integers with no number formatting.
                headerXrTableCell.Text = numOfEvents.ToString();
                tmpusEventXrTableRow.Cells.Add(headerXrTableCell);


            }



            xrTable.EndInit();

            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 6;
        }

        /// <summary>
        /// Lists up to maxNumOfEventDetails events, earliest first, with type, phase, start time,
        /// duration and deviation. A warning label comes first when the limit applies.
        /// </summary>
        public void AddEventSummaryTable(List<EventsData> eventsDataList, PQZTimeSpan GMTOffset, int maxNumOfEventDetails, bool isEventCountAboveLimit,
                                          string preTranslationStr, BaseReportTask baseReport)
        {
            XRControlStyle styleHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out styleHeader);
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Short, true);
            string timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Standard);
            

            XRTable xrTable = new XRTable();
            xrTable.TextAlignment = TextAlignment.MiddleCenter;
            xrTable.CanGrow = true;
            xrTable.WidthF = _pageWidth;
            Detail.Controls.Add(xrTable);
            xrTable.BeginInit();

            xrTable.LocationF = new PointF(0, DetailBandPostionY);

            XRControlStyle styleEvenRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out styleEvenRows);
            XRControlStyle styleOddRows;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out styleOddRows);


            XRTableRow headerXrTableRow = new XRTableRow();
            xrTable.Rows.Add(headerXrTableRow);

            headerXrTableRow.Styles.Style = styleHeader;

            XRTableCell headerXrTableCell;

            headerXrTableCell = new XRTableCell();
            var t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Type", "Type");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            headerXrTableCell = new XRTableCell();
            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase", "Phase");
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);

            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);
           
            t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);
            
            
            t = t = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Deviation");
            headerXrTableCell = new XRTableCell();
            headerXrTableCell.Text = t;
            headerXrTableRow.Cells.Add(headerXrTableCell);



            // The warning is forced on whenever there are more events than maxNumOfEventDetails,
            // even if the caller passed false.
            if (maxNumOfEventDetails < eventsDataList.Count)
            {
                isEventCountAboveLimit = true;
            }

            // For example, 25 events with a limit of 20 force the warning and list the 20
            // earliest. A limit of 0 lists no rows and shows the warning whenever there is at
            // least one event.
            if (isEventCountAboveLimit)
            {
                AddMaxEventToShowLimitReached(maxNumOfEventDetails, preTranslationStr, baseReport);
                // The table was placed at the old cursor before the warning moved it, so here it
                // is moved below the warning.
                xrTable.LocationF = new PointF(0, DetailBandPostionY);
            }
            // Order eventsDataList by date
            eventsDataList = eventsDataList.OrderBy(e => e.StartTime).ToList();
          

            // Only the first maxNumOfEventDetails events are listed, taken after sorting by start
            // time, so the earliest events are the ones kept.
            for (int eventIndex = 0; (eventIndex < eventsDataList.Count) && (eventIndex < maxNumOfEventDetails); eventIndex++)
            {
                // Rows come from the sorted copy, so the row index and shading follow start-time
                // order.
                EventsData currEvent = eventsDataList[eventIndex];

                XRTableRow eventRow = new XRTableRow();
                if (eventIndex % 2 == 0)
                {
                    eventRow.EvenStyleName = styleEvenRows.Name;
                }
                else
                {
                    eventRow.EvenStyleName = styleOddRows.Name;
                }

                
                var phasesEventCell = new XRTableCell();
                EventClass eventType = eventsDataList[eventIndex].EventClassType;
                
                string eventStr = null;
                // An event's own description takes priority. The event class description is used
                // only when that description is null or empty.
                if(!string.IsNullOrEmpty(currEvent.EventDescription))
                {
                    eventStr = currEvent.EventDescription;
                }
                else
                {
                    eventStr = eventType.Description();
                }
                phasesEventCell.Text = eventStr;

                eventRow.Cells.Add(phasesEventCell);

                
                phasesEventCell = new XRTableCell();
                string eventPhaseStr = string.Join(",", eventsDataList[eventIndex].TagConfigTypeSet);

                phasesEventCell.Text = eventPhaseStr;
                eventRow.Cells.Add(phasesEventCell);


                
                phasesEventCell = new XRTableCell();
                PQZDateTime pQZDateTime = new PQZDateTime(currEvent.StartTime) + GMTOffset;
                string eventStartTime = pQZDateTime.DateTime.ToString(dateFormat);
                phasesEventCell.Text = eventStartTime;
                eventRow.Cells.Add(phasesEventCell);

                phasesEventCell = new XRTableCell();
                var timeSpanResult = new PQZTimeSpan(currEvent.Duration);
                string eventDuration = timeSpanResult.TimeSpanDateTimeFormat.ToString(timeFormat);
                phasesEventCell.Text = eventDuration;
                eventRow.Cells.Add(phasesEventCell);


                
                phasesEventCell = new XRTableCell();
                phasesEventCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(currEvent.Deviation, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                eventRow.Cells.Add(phasesEventCell);


                xrTable.Rows.Add(eventRow);
            }

            xrTable.EndInit();

            DetailBandPostionY += xrTable.HeightF;
            DetailBandPostionY += 8;
        }


        /// <summary>
        /// Adds an optional title label and a fully bordered table filled from staticDataTable, and
        /// returns the table. A null chartTitle skips the label, but any other string, even an
        /// empty one, still adds it.
        /// </summary>
        public XRTable AddStaticTable(DataTable staticDataTable, string staticTableHeader, string chartTitle, string preTranslationStr, BaseReportTask baseReport)
        {



            if (chartTitle != null)
            {
                var chartHeader = new XRLabel();

                chartHeader.WidthF = _pageWidth;
                chartHeader.LocationF = new PointF(0, DetailBandPostionY);
                Detail.Controls.Add(chartHeader);

                chartHeader.Text = chartTitle;
                XRControlStyle titleStyle;
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TitleStyle, out titleStyle); // The same style as the report title
                chartHeader.Styles.Style = titleStyle;

                // The table starts 4 units below the title.
                DetailBandPostionY += chartHeader.HeightF + 4;
            }

            var staticTable = new XRTable();
            Detail.Controls.Add(staticTable);

            staticTable.TextAlignment = TextAlignment.MiddleCenter;
            // KeepTogether keeps the table on one page when it fits there.
            staticTable.KeepTogether = true;
            staticTable.CanGrow = true;
            staticTable.Borders = BorderSide.All;
            staticTable.BeginInit();
            staticTable.WidthF = _pageWidth;

            staticTable.LocationF = new PointF(0, DetailBandPostionY);
            // The helper is static and gets this report passed in, so other reports can fill their
            // tables the same way.
            AddRowsToStaticTable(staticDataTable, staticTableHeader, baseReport, this, staticTable);
            // The cursor moves by the table height read after EndInit, once all rows have been
            // added.
            staticTable.EndInit();           
            // The 24-unit gap leaves more space after static tables than the 6–8 used after event
            // tables.
            DetailBandPostionY += staticTable.HeightF + 24;
            return staticTable;
        }

        /// <summary>
        /// Adds a multi-line translated note at the cursor. The key is preTranslationStr joined to
        /// TxtFieldCode with no separator, and the code itself is the fallback text.
        /// </summary>
        public void AddTextField(TxtFieldSummaryInfo txtFieldSummaryInfo, BaseReportTask baseReport, string preTranslationStr)
        {


            var txtFieldTranslationKey = preTranslationStr + txtFieldSummaryInfo.TxtFieldCode;
            string txtFieldStr = baseReport.TranslateOrSetDefault(txtFieldTranslationKey, txtFieldSummaryInfo.TxtFieldCode);
            XRLabel notesUnderTheChart = new XRLabel
            {
                LocationF = new PointF(0, DetailBandPostionY + 3),

                Text = txtFieldStr,
                WidthF = _pageWidth,
                Multiline = true,
                KeepTogether = true
            };
            // KeepTogether is set so the note is kept on one page when it fits.
            Detail.Controls.Add(notesUnderTheChart);
            // The label is placed 3 units below the cursor but the cursor moves only 2 past its
            // height, so the next item starts 1 unit inside that offset.
            DetailBandPostionY += notesUnderTheChart.HeightF + 2;
        }


        /// <summary>
        /// Fills staticTable with an optional one-cell header row, then one row per DataTable row.
        /// Each cell's text is translated, split on "#" into plain and RTF pieces, assembled in a
        /// RichEditDocumentServer and shown through an XRRichText placed inside the cell.
        /// </summary>
        public static void AddRowsToStaticTable(DataTable staticDataTable, string staticTableHeader, BaseReportTask baseReport, XtraReport xtraReport, XRTable staticTable)
        {

            // The header row has a single cell. Its text is translated with the header string as
            // both key and fallback, and it wraps over several lines when needed.
            if (!string.IsNullOrEmpty(staticTableHeader))
            {
                var headerXrTableRow = new XRTableRow();
                staticTable.Rows.Add(headerXrTableRow);

                headerXrTableRow.TextAlignment = TextAlignment.MiddleCenter;
                headerXrTableRow.Borders = BorderSide.All;

                var headerXrTableCell = new XRTableCell();
                headerXrTableCell.Text = baseReport.TranslateOrSetDefault(staticTableHeader, staticTableHeader);
                headerXrTableCell.WordWrap = true;

                headerXrTableCell.Multiline = true;
                headerXrTableCell.TextAlignment = TextAlignment.MiddleCenter;

                headerXrTableRow.Cells.Add(headerXrTableCell);
            }

            var body = staticDataTable.Rows;

            for (int eventIndex = 0; eventIndex < staticDataTable.Rows.Count; eventIndex++)
            {
                XRTableRow eventRow = new XRTableRow();


                staticTable.Rows.Add(eventRow);

                // Every DataTable column becomes one cell in the row.
                for (int c = 0; c < staticDataTable.Columns.Count; c++)
                {
                   // A new document server per cell builds the RTF. The using block disposes it
                   // after RtfText has been copied out.
                   using(var rtbPlainText = new DevExpress.XtraRichEdit.RichEditDocumentServer())
                    {
                        DevExpress.XtraRichEdit.API.Native.Document docPlainText = rtbPlainText.Document;
                        // A DBNull value gives an empty string here.
                        string cellText = body[eventIndex][c].ToString();

                        // Translated cell text is split on "#". Pieces that start with an RTF
                        // header are appended as rich text and the others as plain text, so one
                        // cell can mix both.
                        foreach (var t in baseReport.TranslateOrSetDefault(cellText, cellText).Split(new[] { "#" }, StringSplitOptions.None))
                        {
                            // A piece counts as RTF only when it begins exactly with the RTF
                            // header text. Anything else, including an empty piece between two
                            // "#", is appended as plain text.
                            if (t.StartsWith("{\\rtf1"))
                            {
                                docPlainText.AppendRtfText(t);

                            }
                            else
                            {
                                docPlainText.AppendText(t);
                            }

                        }


                        // Centred alignment is set both as the document default and, below, on the
                        // range of the first paragraph.
                        rtbPlainText.Document.DefaultParagraphProperties.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Center;



                        // Center the caption shown currently
                        DevExpress.XtraRichEdit.API.Native.ParagraphProperties paragraphPropertiesPlainText = docPlainText.BeginUpdateParagraphs(docPlainText.Paragraphs[0].Range);
                        paragraphPropertiesPlainText.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Center;
                        // EndUpdateParagraphs applies the properties opened by
                        // BeginUpdateParagraphs.
                        docPlainText.EndUpdateParagraphs(paragraphPropertiesPlainText);



                        XRTableCell dataCell = new XRTableCell();

                        eventRow.Cells.Add(dataCell);

                        dataCell.Multiline = true;


                        // The width copied here is the cell's width when the cell is created.
                        // BeforePrint later sets both width and height again from the cell.
                        var ccc = new XRRichText();
                        dataCell.Controls.Add(ccc);
                        ccc.WidthF = dataCell.WidthF;
                        // The cell content is carried as RTF into an XRRichText inside the cell,
                        // because a plain table cell cannot show formatted text.
                        ccc.Rtf = docPlainText.RtfText;
                        ccc.Borders = BorderSide.None;
                        // The rich text is resized in BeforePrint, after the cell's final size is
                        // known, so that it fills a cell that has grown.
                        ccc.BeforePrint += xrRichText1_BeforePrint;

                        // The cell itself is also centred and may grow, so a rich text taller than
                        // one line can push the row down.
                        dataCell.TextAlignment = TextAlignment.MiddleCenter;

                        dataCell.CanGrow = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a title, then a horizontal bar of coloured segments, one per cell info, each
        /// scaled by its share of prmEvaluationPeriod. When there are at least two time intervals,
        /// orange divider lines with rotated date labels mark the interval boundaries. The cursor
        /// ends below the labels, or below the divider area when there are none, plus 8.
        /// </summary>
        public void AddHorizontalTimeRangeStatusBar(List<TimeRangeHorizontalBarChartCellInfo> timeRangeBarChartCellInfoList,
                                                     List<TimeRangeInTicks> timeIntervalsInTicksList, long prmEvaluationPeriod,
                                                     string chartTitle, long numOfDaysInSingleTimeInterval,
                                                     string preTranslationStr,
                                                     BaseReportTask baseReport)
        {
            XRLabel timeRangeBar = null;
            // timeRangeBarPositionY is used as the bar height, 20. The divider lines are that
            // height plus 6.
            float timeRangeBarPositionX = 0;
            float timeRangeBarPositionY = 20;
            int timeRangeMarginX = 10;
            // The bar is inset by 10 on each side. For example, a page width of 600 gives a bar
            // width of 580.
            int timeRangeBarWidth = this._pageWidth - 2 * timeRangeMarginX;

            // Title Of The Chart:
            XRLabel durationOfCategoryTitle = new XRLabel();
            durationOfCategoryTitle.Text = chartTitle;
            durationOfCategoryTitle.LocationF = new PointF(0, DetailBandPostionY);
            // The title takes the bar width, not the full printable width.
            durationOfCategoryTitle.WidthF = timeRangeBarWidth;
            Detail.Controls.Add(durationOfCategoryTitle);
            DetailBandPostionY += durationOfCategoryTitle.HeightF;
            DetailBandPostionY += 6;

            // Divider lines start 3 units above the top of the bar. At 26 high, they also reach 3
            // units below its 20-high bottom.
            float DASHLINE_POSITION_Y_CORRECTION = 3;
            // An 8-point serif font for the date labels, also used to measure their size.
            Font fontDash = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.Serif), 8);
            float timeRangeDashLinesStartingPositionY = DetailBandPostionY;

            float timeRangeDashLinesPosition_Y = timeRangeDashLinesStartingPositionY;
            float timeRangeTimeSpanDashLine_Y = timeRangeDashLinesPosition_Y - DASHLINE_POSITION_Y_CORRECTION;
            float dashLineHeight = (timeRangeBarPositionY + 6);

            // Find the timeRangeBar from the following events:
            long numOfDaysOfSingleTimeRangeOrEventTicks = (timeIntervalsInTicksList[0].EndTime - timeIntervalsInTicksList[0].StartTime);
            // Divider lines and date labels are drawn only when there are at least two intervals.
            // With one interval the band position only moves past the bar height.
            if (2 <= timeIntervalsInTicksList.Count)
            {
                // Pixel offset = interval ticks / evaluation period × bar width. For example, a
                // one-day first interval in a 7-day period on a 580 bar puts the first divider
                // about 82.9 from the bar's left edge.
                float timeIntgerCorrective = (float)((double)numOfDaysOfSingleTimeRangeOrEventTicks / (double)prmEvaluationPeriod) * timeRangeBarWidth;
                // Every later divider advances by the width of the second interval, so the
                // dividers land on the boundaries only when the intervals after the first are of
                // equal length. The first interval was already read above, so the list must hold
                // at least one entry.
                float eventDurationDateWidthForCorrectiveBarPosition_X = (float)((double)(timeIntervalsInTicksList[1].EndTime - timeIntervalsInTicksList[1].StartTime) / (double)prmEvaluationPeriod) * timeRangeBarWidth;
                float dashLinePositionX = timeIntgerCorrective + timeRangeMarginX;

                string timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DayAndTime, true);
                // Only the first interval's start time is measured, and every label gets that
                // size. The first start itself is never drawn, because the label loop begins at
                // index 1.
                PQZDateTime pqzDateTime = new PQZDateTime(timeIntervalsInTicksList[0].StartTime);
                string txt = pqzDateTime.ToString(timeFormat, 0);
                // The text is measured with the report's printing-system graphics and the label
                // font.
                SizeF size = PrintingSystem.Graph.MeasureString(txt, fontDash);
                float txtLength = size.Height;
                float txtWidth = size.Width;
                var txtLabelAdjustmentX = txtLength / 2;

                // Labels start 3 units below the bottom of the divider lines: the line top plus 26
                // plus 3.
                float tempAdjustmentY = timeRangeTimeSpanDashLine_Y + dashLineHeight + 3;
                int angle = 0;
                // Labels are rotated 90 degrees, so the measured text width becomes the label
                // height and the measured height becomes its width.
                angle = 90;
                txtLength = size.Width;
                txtWidth = size.Height;
                for (int xrLabelIndex = 1; xrLabelIndex < timeIntervalsInTicksList.Count; xrLabelIndex++) //index is 1, because we already found timeRangeBar from start of the first header
                {
                    XRLabel xrLabel = new XRLabel();
                    // Shifting the label left by half the text height centers the rotated label on
                    // its divider line.
                    xrLabel.LocationF = new PointF(dashLinePositionX - txtLabelAdjustmentX, tempAdjustmentY);
                    xrLabel.HeightF = txtLength;
                    xrLabel.WidthF = txtWidth;
                    xrLabel.Multiline = false;
                    // Angle 90 rotates the text. HeightF and WidthF were set from the swapped
                    // measurements so the label box fits it.
                    xrLabel.Angle = angle;
                    xrLabel.Font = fontDash;
                    PQZDateTime pltt = new PQZDateTime(timeIntervalsInTicksList[xrLabelIndex].StartTime);
                    txt = pltt.DateTime.ToString(timeFormat);
                    xrLabel.Text = txt;

                    XRLine xrLine = new XRLine();
                    xrLine.LocationF = new PointF(dashLinePositionX, timeRangeTimeSpanDashLine_Y);
                    // X advances after this line is placed, so label n and line n share one X and
                    // the next pair moves one step to the right.
                    dashLinePositionX += eventDurationDateWidthForCorrectiveBarPosition_X;

                    xrLine.LineDirection = LineDirection.BackSlant;
                    xrLine.SizeF = new SizeF(2, dashLineHeight);

                    xrLine.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    xrLine.ForeColor = Color.DarkOrange;
                    xrLine.BackColor = Color.DarkOrange;
                    xrLine.BringToFront();

                    Detail.Controls.Add(xrLabel);
                    Detail.Controls.Add(xrLine);
                }

                // The position moves below the rotated labels, which are the lowest items drawn.
                DetailBandPostionY = tempAdjustmentY + txtLength;
            }
            else
            {
                DetailBandPostionY = timeRangeDashLinesPosition_Y + dashLineHeight;

            }

            // Segments start at the 10-unit inset and are laid end to end from there.
            timeRangeBarPositionX += timeRangeMarginX;
            for (var index = 0; index < timeRangeBarChartCellInfoList.Count; index++)
            {
                timeRangeBar = new XRLabel();
                TimeRangeHorizontalBarChartCellInfo temp = timeRangeBarChartCellInfoList[index];
                // Segment length in ticks, which sets both its hour text and its width.
                long durationInTicksForTimeBar = (long)(temp.EndTimeTicks - temp.StartTimeTicks);

                // Hours for the segment text. A 12-hour segment reads "12h", and fractional hours
                // print with double's default formatting.
                double durationOfTimeRangeClass = PQZTimeSpan.FromPQZTicks(durationInTicksForTimeBar).TotalHours;
                // Each segment's width is its share of the evaluation period. For example, 12
                // hours of a 7-day period on a 580 bar gives about 34.5. Segments are placed one
                // after another, so the input must be in time order.
                double timeRangeBarLengthAdjustment = (double)durationInTicksForTimeBar / prmEvaluationPeriod * timeRangeBarWidth;

                // Segments use the Y saved before the cursor moved below the labels. The bar
                // therefore spans that Y to Y+20, while the labels begin at Y+26.
                timeRangeBar.LocationF = new PointF(timeRangeBarPositionX, timeRangeDashLinesPosition_Y);
                float temporary_Adjustment = (float)timeRangeBarLengthAdjustment;
                timeRangeBar.WidthF = temporary_Adjustment;
                timeRangeBar.HeightF = timeRangeBarPositionY;
                timeRangeBar.TextAlignment = TextAlignment.MiddleCenter;
                // The next segment starts where this one ends. With segments of 0.25 and 0.75 of
                // the period on a bar 580 wide, the second starts at 10 + 145 = 155.
                timeRangeBarPositionX += temporary_Adjustment;


                // The colour comes from the segment's compliance result.
                Color classColor = TimeRangeHorizontalBarChartCellInfo.UpdateFromResultToColor(temp.CellResult);
                timeRangeBar.BackColor = classColor;
                timeRangeBar.ForeColor = Color.White;
                // Segments are sent to the back so the divider lines drawn over them stay visible.
                timeRangeBar.SendToBack();
               

                // Only passing segments are labelled with their length in hours. Other results
                // show only their colour.
                if (temp.CellResult == ComplianceResultEnum.Pass)
                {
                    timeRangeBar.Text = durationOfTimeRangeClass.ToString() + "h";
                }

                Detail.Controls.Add(timeRangeBar);


            }

            // A final gap of 8 below the bar or its labels.
            DetailBandPostionY += 8;
        }


        #region private functions

        /// <summary>
        /// Builds the deviation row label for AddTable around the symbol u. Numbers are joined
        /// using the current culture's default float formatting, not the report's number settings.
        /// </summary>
        private string GetDeviationRangeStr(float minVal, float maxVal, string betweenMinAndTComp, string betweenMaxAndTComp)
        {
            string rangeStr;

            // A NaN lower limit means the band has no minimum, so only the upper bound is printed,
            // e.g. maxVal 10 with "≥" gives "10 ≥ u".
            if (float.IsNaN(minVal))
            {
                rangeStr = maxVal + " " + betweenMaxAndTComp + " u";
            }
            else if (float.IsNaN(maxVal))
            {
                // A NaN upper limit prints only the lower bound. For example, minVal 90 with ">"
                // gives "u > 90".
                rangeStr = "u" + " " + betweenMinAndTComp + " " + minVal;
            }
            else
            {
                // The range is written largest value first, which is why callers pass ">"/"≥"
                // instead of "<"/"≤": limits 90 and 70 with "≥", ">" give "90 ≥ u > 70".
                rangeStr = maxVal + " "+ betweenMaxAndTComp + " u" + " " + betweenMinAndTComp + " " + minVal;
            }

            return rangeStr;
        }

        /// <summary>
        /// Builds the duration header text for AddTable around the symbol t, with the same default
        /// float formatting.
        /// </summary>
        private string GetDurationRangeStr(float minVal, float maxVal, string betweenMinAndTComp, string betweenMaxAndTComp)
        {
            string rangeStr;

            float durationMultiplierFactor = 1;

            // A NaN minimum means the band is open below, e.g. maxVal 20 with "<" gives "t < 20".
            if (float.IsNaN(minVal))
            {
                rangeStr = "t" + " " + betweenMaxAndTComp + " " + (maxVal * durationMultiplierFactor);
            }
            else if (float.IsNaN(maxVal))
            {
                // A NaN maximum prints only the lower bound. For example, minVal 1000 with "<"
                // gives "1000 < t".
                rangeStr = (durationMultiplierFactor * minVal) +" "+ betweenMinAndTComp +" t";
            }
            else
            {
                // The range is written smallest value first, e.g. 10 and 100 with "<", "≤" give
                // "10 < t ≤ 100". The factor of 1 leaves the values in milliseconds unchanged.
                rangeStr = (durationMultiplierFactor * minVal) +" "+ betweenMinAndTComp+ " t" +" "+ betweenMaxAndTComp + " " + (durationMultiplierFactor * maxVal);
            }

            return rangeStr;

        }
        #endregion

        #region Chart - Events
        /// <summary>
        /// Draws a closed step outline from fixed corners plus the three extents passed in. Raising
        /// the caller's extents moves the right edge and the top edge of the outline.
        /// </summary>
        private static void AddEventBorderIEEEType12(Series seriesDipBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            // The Type 1/2 step border is a closed outline: 50 % up to 200 ms, 70 % up to 500 ms,
            // then 80 % out to the maximum duration. It is closed along the top at maxDeviation
            // and back at minDuration.
            seriesDipBorder.Points.Add(new SeriesPoint(200, new double[] { 50 }));

            seriesDipBorder.Points.Add(new SeriesPoint(200, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(500, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(500, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { maxDeviationInPercentage }));
            seriesDipBorder.Points.Add(new SeriesPoint(minDurationInMillSecond, new double[] { maxDeviationInPercentage }));
            seriesDipBorder.Points.Add(new SeriesPoint(minDurationInMillSecond, new double[] { 50 }));
            seriesDipBorder.Points.Add(new SeriesPoint(200, new double[] { 50 }));
        }
        /// <summary>
        /// Called only by the Type 3 chart, with the same extents as Types 1 and 2.
        /// </summary>
        private static void AddEventBorderIEEEType3(Series seriesDipBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            // Type 3 uses the same outline as Types 1 and 2 but with the steps at 50 and 100 ms
            // instead of 200 and 500 ms.
            seriesDipBorder.Points.Add(new SeriesPoint(50, new double[] { 50 }));

            seriesDipBorder.Points.Add(new SeriesPoint(50, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(100, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(100, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { maxDeviationInPercentage }));
            seriesDipBorder.Points.Add(new SeriesPoint(minDurationInMillSecond, new double[] { maxDeviationInPercentage }));
            seriesDipBorder.Points.Add(new SeriesPoint(minDurationInMillSecond, new double[] { 50 }));
            seriesDipBorder.Points.Add(new SeriesPoint(50, new double[] { 50 }));
        }
        /// <summary>
        /// Builds a bold 14-point title in the chart font, wrapped to at most two lines and docked
        /// at the top. The IEEE, ITIC, CBEMA and SEMI charts all use it.
        /// </summary>
        private ChartTitle ChartTitleStyleIEEE(string chartTitle)
        {
            ChartTitle chartTitleObject = new ChartTitle();
            chartTitleObject.Text = chartTitle;
            chartTitleObject.WordWrap = true;
            chartTitleObject.MaxLineCount = 2;
            chartTitleObject.Alignment = StringAlignment.Center;
            chartTitleObject.Dock = ChartTitleDockStyle.Top;
            chartTitleObject.Antialiasing = true;
            chartTitleObject.Font = new System.Drawing.Font(_fontFamily, 14F, ((FontStyle)((FontStyle.Bold))));
            chartTitleObject.TextColor = Color.Black;
            chartTitleObject.Indent = 10;

            return chartTitleObject;
        }
        /// <summary>
        /// Places a single caption at 24 ms and 80 %.
        /// </summary>
        private static void AddIEEEChartText(XRChart myChart, Series seriesText, ChartTypeEnum IEEEChartType, BaseReportTask baseReport)
        {
            if (IEEEChartType == ChartTypeEnum.IEEE_1_ObservedDip)
            {
                AddTextPointAnnotation(24, 80, "Type 1", myChart, seriesText);
            }
            else if (IEEEChartType == ChartTypeEnum.IEEE_2_ObservedDip)
            {
                AddTextPointAnnotation(24, 80, "Type 2", myChart, seriesText);
            }
            else
            {
                AddTextPointAnnotation(24, 80, "Type 3", myChart, seriesText);
            }
        }
        /// <summary>
        /// Plots every event of every rule summary and raises both maxima, as BuildEventsPoints
        /// does, with no phase filter.
        /// </summary>
        private static void BuildIEEEEventsPoints(ComplianceEventParamSummary eventSummary, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (var scope_eventSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var scope_eventData in scope_eventSummary.EventDataList)
                {
                    var eventDeviation = scope_eventData.Deviation;
                    var durationFromTimeSpan = new PQZTimeSpan(scope_eventData.Duration).TotalMilliseconds;
                    seriesEvents.Points.Add(new SeriesPoint(durationFromTimeSpan, new double[] { eventDeviation }));

                    if (maxDeviation < eventDeviation)
                    {
                        maxDeviation = (float)eventDeviation;
                    }
                    if (maxDurationInMillSecond < durationFromTimeSpan)
                    {
                        maxDurationInMillSecond = (float)durationFromTimeSpan;
                    }
                }
            }
        }
        /// <summary>
        /// Converts each event's phase tags into a set and plots the event only when
        /// IsEventExistInChart accepts that set for chartTypeEnum.
        /// </summary>
        private static void BuildEventsPointsIEEE(ComplianceEventParamSummary eventSummary, ChartTypeEnum chartTypeEnum, ref float minDuration, ref float maxDeviation,
            ref float maxDurationInMillSecond, Series seriesEvents)
        {

            bool isAlledge;

            EventsPhasesEnum tmpEventPhase;
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var eventData in eventBaseSummary.EventDataList)
                {
                    // A new set for each event, so phases from one event never count toward the
                    // next.
                    HashSet<EventsPhasesEnum> eventPhasesSet = new HashSet<EventsPhasesEnum>();
                    foreach (var t in eventData.TagConfigTypeSet)
                    {
                        // A tag that cannot be converted still adds whatever phase the converter
                        // returned in its out value.
                        PhaseConvertersUtility.TryConvertFromTagToEventPhase(t, out tmpEventPhase, out isAlledge);
                        eventPhasesSet.Add(tmpEventPhase);
                    }


                    if (IsEventExistInChart(eventPhasesSet, chartTypeEnum))
                    {
                        var eventDeviation = eventData.Deviation;
                        var durationFromTimeSpan = new PQZTimeSpan(eventData.Duration).TotalMilliseconds;
                        seriesEvents.Points.Add(new SeriesPoint(durationFromTimeSpan, new double[] { eventDeviation }));
                    }
                }
            }
        }
        /// <summary>
        /// Sets a logarithmic duration axis with four custom labels at 10, 100, 1000 and 3000 ms,
        /// and percent labels on Y.
        /// </summary>
        private static void UpdateAxisAppearenceIEEE(XYDiagram diagram)
        {
            diagram.AxisX.Logarithmic = true;
            diagram.AxisY.Label.TextPattern = "{V}%";
            // Custom labels are placed by the AxisValue assigned below by index, so labels and
            // values must be kept in the same order.
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("100ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1sec"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3sec"));



            diagram.AxisX.CustomLabels[0].AxisValue = 10;
            diagram.AxisX.CustomLabels[1].AxisValue = 100;
            diagram.AxisX.CustomLabels[2].AxisValue = 1000;
            diagram.AxisX.CustomLabels[3].AxisValue = 3000;
        }
        /// <summary>
        /// Maps a phase set to one IEEE chart: all three phases to Type 3, exactly two to Type 2
        /// and a single phase to Type 1. Other members of the set do not affect the result. For
        /// example, {L2} returns true only for Type 1, and {L1, L3} only for Type 2.
        /// </summary>
        private static bool IsEventExistInChart(HashSet<EventsPhasesEnum> eventPhasesSet, ChartTypeEnum chartTypeEnum)
        {
            // An event affecting all three phases is plotted only on the Type 3 chart.
            if (eventPhasesSet.Contains(EventsPhasesEnum.L1) && eventPhasesSet.Contains(EventsPhasesEnum.L2) && eventPhasesSet.Contains(EventsPhasesEnum.L3))
            {
                if (chartTypeEnum == ChartTypeEnum.IEEE_3_ObservedDip)
                {
                    return true;
                }
            }
            else if (eventPhasesSet.Contains(EventsPhasesEnum.L1))
            {
                // Exactly one phase means the Type 1 chart. L1 together with one other phase, e.g.
                // L1 and L2, means Type 2.
                if ((!eventPhasesSet.Contains(EventsPhasesEnum.L2)) && (!eventPhasesSet.Contains(EventsPhasesEnum.L3)))
                {
                    if (chartTypeEnum == ChartTypeEnum.IEEE_1_ObservedDip)
                    {
                        return true;
                    }
                }
                else if (chartTypeEnum == ChartTypeEnum.IEEE_2_ObservedDip)
                {
                    return true;
                }
            }
            else if (eventPhasesSet.Contains(EventsPhasesEnum.L2))
            {
                // This branch is reached only without L1, so the "else" case is L2 with L3, which
                // is plotted on Type 2.
                if ((!eventPhasesSet.Contains(EventsPhasesEnum.L1)) && (!eventPhasesSet.Contains(EventsPhasesEnum.L3)))
                {

                    if (chartTypeEnum == ChartTypeEnum.IEEE_1_ObservedDip)
                    {
                        return true;
                    }
                }
                else if (chartTypeEnum == ChartTypeEnum.IEEE_2_ObservedDip)
                {
                    return true;
                }
            }
            else if (eventPhasesSet.Contains(EventsPhasesEnum.L3))
            {
                // This branch is reached only without L1 and L2, so this condition always holds
                // here and the "else" path is never taken.
                if ((!eventPhasesSet.Contains(EventsPhasesEnum.L1)) && (!eventPhasesSet.Contains(EventsPhasesEnum.L2)))
                {
                    if (chartTypeEnum == ChartTypeEnum.IEEE_1_ObservedDip)
                    {
                        return true;
                    }
                }
                else if (chartTypeEnum == ChartTypeEnum.IEEE_2_ObservedDip)
                {
                    return true;
                }
            }
            // An event with no recognised phase appears on no IEEE chart.
            return false;
        }
        /// <summary>
        /// Two fixed English captions, at 10 ms / 320 % and at 100 ms / 40 %.
        /// </summary>
        private static void AddITICChartText(XRChart myChart, Series seriesText, string preTranslationStr, BaseReportTask baseReport)
        {
            AddTextPointAnnotation(10, 320, "Prohibited Region", myChart, seriesText);


            AddTextPointAnnotation(100, 40, "No Damage Region", myChart, seriesText);
        }
        /// <summary>
        /// A closed outline that starts at 500 % and steps down through 200 % at 1 ms and 140 % at
        /// 3 ms. It then holds 120 % to 500 ms and 110 % to the right edge, and closes back along
        /// 500 %.
        /// </summary>
        private static void AddEventProhibitedBorderITIC(Series seriesBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            seriesBorder.Points.Add(new SeriesPoint(0.0166666666666667, new double[] { 500 }));

            seriesBorder.Points.Add(new SeriesPoint(1, new double[] { 200 }));
            seriesBorder.Points.Add(new SeriesPoint(3, new double[] { 140 }));
            seriesBorder.Points.Add(new SeriesPoint(3, new double[] { 120 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 120 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 110 }));
            seriesBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 110 }));
            seriesBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 500 }));
            seriesBorder.Points.Add(new SeriesPoint(0.0166666666666667, new double[] { 500 }));
        }
        /// <summary>
        /// A closed outline along 0 % from 20 ms to the maximum duration, up to 90 %, then back in
        /// steps: 90 % to 10000 ms, 80 % to 500 ms and 70 % to 20 ms, then down to its start.
        /// </summary>
        private static void AddEventNoDamageBorderITIC(Series seriesDipBorder, float maxDurationInMillSecond)
        {
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 0 }));

            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 0 }));
            seriesDipBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(10000, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(10000, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(500, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(500, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 0 }));
        }
        /// <summary>
        /// Uses the same styling as the other title builders, with a fixed English caption.
        /// </summary>
        private ChartTitle ChartTitleStyleITIC()
        {
            ChartTitle chartTitleObject = new ChartTitle();
            chartTitleObject.Text = "Voltage dips, swells and interruptions scatter-plot";
            chartTitleObject.WordWrap = true;
            chartTitleObject.MaxLineCount = 2;
            chartTitleObject.Alignment = StringAlignment.Center;
            chartTitleObject.Dock = ChartTitleDockStyle.Top;
            chartTitleObject.Antialiasing = true;
            chartTitleObject.Font = new System.Drawing.Font(_fontFamily, 14F, ((FontStyle)((FontStyle.Bold))));
            chartTitleObject.TextColor = Color.Black;
            chartTitleObject.Indent = 10;

            return chartTitleObject;
        }
        /// <summary>
        /// Plots every event as duration in milliseconds against deviation, with no filter.
        /// </summary>
        private static void BuildITICEventsPoints(ComplianceEventParamSummary eventSummary, ref float minDuration, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var eventData in eventBaseSummary.EventDataList)
                {
                    var eventDeviation = eventData.Deviation;
                    var durationFromTimeSpan = new PQZTimeSpan(eventData.Duration).TotalMilliseconds;

                    seriesEvents.Points.Add(new SeriesPoint(durationFromTimeSpan, new double[] { eventDeviation }));

                }
            }
        }
        /// <summary>
        /// Nine custom labels on a logarithmic axis, from 0.001 ms up to 120000 ms.
        /// </summary>
        private static void UpdateAxisAppearenceITIC(XYDiagram diagram)
        {
            diagram.AxisX.Logarithmic = true;
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1us"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10us"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("100us"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("100ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1sec"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10sec"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2min"));

            // ITIC labels start at 0.001 ms (1 µs), but the axis minimum is set from minDuration
            // at 0, which a logarithmic axis cannot show.
            diagram.AxisX.CustomLabels[0].AxisValue = 0.001;
            diagram.AxisX.CustomLabels[1].AxisValue = 0.01;
            diagram.AxisX.CustomLabels[2].AxisValue = 0.1;
            diagram.AxisX.CustomLabels[3].AxisValue = 1;
            diagram.AxisX.CustomLabels[4].AxisValue = 10;
            diagram.AxisX.CustomLabels[5].AxisValue = 100;
            diagram.AxisX.CustomLabels[6].AxisValue = 1000;
            diagram.AxisX.CustomLabels[7].AxisValue = 10000;
            diagram.AxisX.CustomLabels[8].AxisValue = 120000;
        }
        /// <summary>
        /// X values are on the millisecond axis. For example, 1000.0 / 100 plots at 10.
        /// </summary>
        private static void AddEventProhibitedBorderCBEMA(Series seriesBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            // The CBEMA prohibited curve starts at the top-left corner (minDuration,
            // maxDeviation), so the curve begins at the top of the Y range before the hard-coded
            // points that follow.
            seriesBorder.Points.Add(new SeriesPoint(minDurationInMillSecond, new double[] { maxDeviationInPercentage }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 300, new double[] { 135 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 200, new double[] { 125 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 150, new double[] { 121 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 120, new double[] { 118 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 100, new double[] { 115 }));
            seriesBorder.Points.Add(new SeriesPoint(11.666666666666666, new double[] { 114 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 75, new double[] { 113 }));
            seriesBorder.Points.Add(new SeriesPoint(15, new double[] { 112 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 60, new double[] { 111 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 30, new double[] { 109 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 20, new double[] { 108 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 15, new double[] { 107.5 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 12, new double[] { 107.3 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 10, new double[] { 107 }));
            seriesBorder.Points.Add(new SeriesPoint(116.66666666666667, new double[] { 106.7 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 7.5, new double[] { 106.4 }));
            seriesBorder.Points.Add(new SeriesPoint(150, new double[] { 106.2 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 6.0, new double[] { 106 }));
            // The last point carries 106 % out to the maximum duration, so the curve reaches the
            // right edge even after events have widened the axis.
            seriesBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 106 }));

        }
        /// <summary>
        /// Rises from 0 % at about 8.3 ms to 87 %, with points listed in increasing duration, then
        /// holds 87 % to the maximum duration.
        /// </summary>
        private void AddEventNoDamageBorderCBEMA(Series seriesBorder, float maxDurationInMillSecond)
        {
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 120, new double[] { 0 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 100, new double[] { 20 }));
            seriesBorder.Points.Add(new SeriesPoint(11.666666666666666, new double[] { 40 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 75, new double[] { 50 }));
            seriesBorder.Points.Add(new SeriesPoint(15, new double[] { 55 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 60, new double[] { 60 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 30, new double[] { 72 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 20, new double[] { 76 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 15, new double[] { 78 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 12, new double[] { 79 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 10, new double[] { 80 }));
            seriesBorder.Points.Add(new SeriesPoint(116.66666666666667, new double[] { 80.5 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 7.5, new double[] { 80.7 }));
            seriesBorder.Points.Add(new SeriesPoint(150, new double[] { 80.9 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 6.0, new double[] { 81.1 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 3, new double[] { 83 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 2, new double[] { 84 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 1.5, new double[] { 85 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 1.2, new double[] { 86 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 1, new double[] { 86.3 }));
            seriesBorder.Points.Add(new SeriesPoint(1166.6666666666667, new double[] { 86.5 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / .75, new double[] { 86.7 }));
            seriesBorder.Points.Add(new SeriesPoint(1500, new double[] { 86.8 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / .6, new double[] { 86.9 }));
            seriesBorder.Points.Add(new SeriesPoint(1000.0 / 0.3, new double[] { 87 }));
            seriesBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 87 }));
        }
        /// <summary>
        /// Seven custom labels from 1 ms to 1500000 ms, with 180000 labelled "3min".
        /// </summary>
        private static void UpdateAxisAppearenceCBEMA(XYDiagram diagram)
        {
            diagram.AxisX.Logarithmic = true;
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("100ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1sec"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10sec"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3min"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("25min"));

            diagram.AxisX.CustomLabels[0].AxisValue = 1;
            diagram.AxisX.CustomLabels[1].AxisValue = 10;
            diagram.AxisX.CustomLabels[2].AxisValue = 100;
            diagram.AxisX.CustomLabels[3].AxisValue = 1000;
            diagram.AxisX.CustomLabels[4].AxisValue = 10000;
            diagram.AxisX.CustomLabels[5].AxisValue = 180000;
            diagram.AxisX.CustomLabels[6].AxisValue = 1500000;
        }
        /// <summary>
        /// Plots every event and raises only the maximum duration. maxDeviation is left as it is,
        /// so the Y axis stays at 160.
        /// </summary>
        private static void BuildEventsPointsCBEMA(ComplianceEventParamSummary eventSummary, ref float minDuration, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var eventData in eventBaseSummary.EventDataList)
                {
                    var eventDeviation = eventData.Deviation;
                    var durationFromTimeSpan = new PQZTimeSpan(eventData.Duration).TotalMilliseconds;
                    seriesEvents.Points.Add(new SeriesPoint(durationFromTimeSpan, new double[] { eventDeviation }));

                    if (maxDurationInMillSecond < durationFromTimeSpan)
                    {
                        maxDurationInMillSecond = (float)durationFromTimeSpan;
                    }
                }
            }
        }
        /// <summary>
        /// Translated captions at 100 ms / 84 % and at 400 ms / 48 %.
        /// </summary>
        private static void AddSEMIChartText(XRChart myChart, Series seriesText, string preTranslationStr, BaseReportTask baseReport)
        {
            var unaffectedRegion = baseReport.TranslateOrSetDefault("Common_COMPLIANCE_Unaffected_Region_SEMI", "Unaffected Region");
            var misoperationRegion= baseReport.TranslateOrSetDefault("Common_COMPLIANCE_Misoperation_Region_SEMI", "Misoperation Region");
            AddTextPointAnnotation(100, 84, unaffectedRegion, myChart, seriesText);

            AddTextPointAnnotation(400, 48, misoperationRegion, myChart, seriesText);

        }
        /// <summary>
        /// A step line at 50 % up to 200 ms, 70 % up to 500 ms and 80 % up to 1000 ms. The last
        /// point is fixed at 1000.
        /// </summary>
        private static void AddEventBorderSEMI(Series seriesBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            seriesBorder.Points.Add(new SeriesPoint(0, new double[] { 50 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 50 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 70 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 70 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 80 }));
            seriesBorder.Points.Add(new SeriesPoint(1000, new double[] { 80 }));
        }
        /// <summary>
        /// Each point gives a lower value on the step line and an upper value of 100, so the area
        /// fills from the line up to 100 % across 0–1000 ms.
        /// </summary>
        private static void AddEventUnaffectedAreaSEMI(Series seriesBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            seriesBorder.Points.Add(new SeriesPoint(0, new double[] { 50, 100 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 50, 100 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 70, 100 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 70, 100 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 80, 100 }));
            seriesBorder.Points.Add(new SeriesPoint(1000, new double[] { 80, 100 }));
        }
        /// <summary>
        /// Adds the same single-value step points as AddEventBorderSEMI.
        /// </summary>
        private static void AddEventMisoperationAreaSEMI(Series seriesBorder, float minDurationInMillSecond, float maxDurationInMillSecond, float maxDeviationInPercentage)
        {
            seriesBorder.Points.Add(new SeriesPoint(0, new double[] { 50 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 50 }));
            seriesBorder.Points.Add(new SeriesPoint(200, new double[] { 70 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 70 }));
            seriesBorder.Points.Add(new SeriesPoint(500, new double[] { 80 }));
            seriesBorder.Points.Add(new SeriesPoint(1000, new double[] { 80 }));
        }
        /// <summary>
        /// Casts the view to AreaSeriesView, so the series must use an area view. The colour is red
        /// with alpha 160 of 255, and markers are hidden.
        /// </summary>
        public void UpdateMisoperationSeriesMarker(Series series)
        {
            AreaSeriesView view = (AreaSeriesView)series.View;
            view.Color = Color.FromArgb(160, 255, 0, 0);
            view.RangeControlOptions.SeriesTransparency = 0;
            view.MarkerVisibility = DefaultBoolean.False;
        }
        /// <summary>
        /// Eleven labels every 100 ms from 0 to 1000.
        /// </summary>
        private static void UpdateAxisAppearenceSEMI(XYDiagram diagram)
        {
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("0"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("100"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("200"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("300"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("400"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("500"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("600"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("700"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("800"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("900"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1000"));
            diagram.AxisX.CustomLabels[0].AxisValue = 0;
            diagram.AxisX.CustomLabels[1].AxisValue = 100;
            diagram.AxisX.CustomLabels[2].AxisValue = 200;
            diagram.AxisX.CustomLabels[3].AxisValue = 300;
            diagram.AxisX.CustomLabels[4].AxisValue = 400;
            diagram.AxisX.CustomLabels[5].AxisValue = 500;
            diagram.AxisX.CustomLabels[6].AxisValue = 600;
            diagram.AxisX.CustomLabels[7].AxisValue = 700;
            diagram.AxisX.CustomLabels[8].AxisValue = 800;
            diagram.AxisX.CustomLabels[9].AxisValue = 900;
            diagram.AxisX.CustomLabels[10].AxisValue = 1000;
        }
        /// <summary>
        /// Plots every event and raises only the maximum duration, as the CBEMA builder does.
        /// </summary>
        private static void BuildEventsPointsSEMI(ComplianceEventParamSummary eventSummary, ref float minDuration, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var eventData in eventBaseSummary.EventDataList)
                {
                    var eventDeviation = eventData.Deviation;
                    var durationInMillSecondsFromTimeSpan = new PQZTimeSpan(eventData.Duration).TotalMilliseconds;
                    seriesEvents.Points.Add(new SeriesPoint(durationInMillSecondsFromTimeSpan, new double[] { eventDeviation }));

                    if (maxDurationInMillSecond < durationInMillSecondsFromTimeSpan)
                    {
                        maxDurationInMillSecond = (float)durationInMillSecondsFromTimeSpan;
                    }
                }
            }
        }
        private static void AddDipBorder(Series seriesDipBorder)
        {
            // The NRS dip border is drawn as one continuous step path. Points that repeat at 20,
            // 150, 600 and 3000 ms retrace earlier edges so the inner zone divisions are drawn
            // without starting a new series.
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 0 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 90

            }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 90 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 80 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 85 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 85 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 90 }));

            // This part drops to 0 % at 3000 ms, returns to 70 % and runs left to 600 ms, adding
            // the 70 % division between 600 and 3000 ms.
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 0 }));
            seriesDipBorder.Points.Add(new SeriesPoint(3000, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 80 }));

            // Adds the vertical at 600 ms from 0 % and the 40 % division running back to 150 ms.
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 0 }));
            seriesDipBorder.Points.Add(new SeriesPoint(600, new double[] { 40 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 40 }));

            // Adds the 60 % and 70 % divisions between 20 and 150 ms.
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 60 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 60 }));
            seriesDipBorder.Points.Add(new SeriesPoint(20, new double[] { 70 }));
            seriesDipBorder.Points.Add(new SeriesPoint(150, new double[] { 70 }));

        }
        private static void AddOverVoltageBorder(float maxDeviation, float maxDurationInMillSecond, Series seriesOverVoltageBorder)
        {
            // The extra 200 ms changes only this local copy. The line ends past the largest event,
            // and the caller's axis value is unchanged.
            maxDurationInMillSecond += 200;
            seriesOverVoltageBorder.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.Numerical;
            seriesOverVoltageBorder.LabelsVisibility = DefaultBoolean.False;
            ((LineSeriesView)seriesOverVoltageBorder.View).MarkerVisibility = DefaultBoolean.False;
            seriesOverVoltageBorder.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.Numerical;

            // A vertical edge at 20 ms from maxDeviation down to 110 %, then the 110 % line out to
            // the shifted end.
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(20, new double[] { maxDeviation }));
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(20, new double[] { 110 }));
            seriesOverVoltageBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 110 }));

        }
        private static void AddInterruptionBorder(float maxDurationInMillSecond, float shortInterruptionMaxDuration, Series seriesInterruptionBorder)
        {

            // The extra 200 ms changes only the local copy. If no momentary-interruption section
            // was found, the value stays NaN.
            shortInterruptionMaxDuration += 200;

            // With a limit of 60000 (60200 after the shift), the path marks 10 % from 3000 to
            // 60200 ms with a vertical tick at 60200. It runs the 10 % line to the maximum,
            // returns to 3000 ms, rises to 85 % and draws the 85 % line out to the maximum.
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 0 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[] { 10 }));

            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[] { 0 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(shortInterruptionMaxDuration, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 10 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(3000, new double[] { 85 }));
            seriesInterruptionBorder.Points.Add(new SeriesPoint(maxDurationInMillSecond, new double[] { 85 }));
        }
        /// <summary>
        /// The charts' legend: under the diagram, centred, its items left to right in the report font.
        /// </summary>
        protected void LegendStyle(Legend legend)
        {
            legend.Visibility = DefaultBoolean.True;
            legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
            legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
            legend.Direction = LegendDirection.LeftToRight;
            legend.Font = new Font(_fontFamily, 8);
            legend.TextColor = Color.Black;
        }
        /// <summary>
        /// Produces the same title styling as ChartTitleStyleIEEE, for the NRS chart.
        /// </summary>
        private ChartTitle ChartTitleStyleNRS(string chartTitle)
        {
            ChartTitle chartTitleObject = new ChartTitle();
            chartTitleObject.Text = chartTitle;
            chartTitleObject.WordWrap = true;
            chartTitleObject.MaxLineCount = 2;
            chartTitleObject.Alignment = StringAlignment.Center;
            chartTitleObject.Dock = ChartTitleDockStyle.Top;
            chartTitleObject.Antialiasing = true;
            chartTitleObject.Font = new System.Drawing.Font(_fontFamily, 14F, ((FontStyle)((FontStyle.Bold))));
            chartTitleObject.TextColor = Color.Black;
            chartTitleObject.Indent = 10;

            return chartTitleObject;
        }
        private static void AddNRSChartText(XRChart myChart, Series seriesText, float shortInterruptionMaxDuration, string preTranslationStr, BaseReportTask baseReport)
        {
            // Zone letters are fixed text at fixed points inside the zones drawn by AddDipBorder,
            // for example "T" at 40 ms and 20 %.
            AddTextPointAnnotation(40, 20, "T", myChart, seriesText);
            AddTextPointAnnotation(25, 48, "X2", myChart, seriesText);
            AddTextPointAnnotation(25, 65, "X1", myChart, seriesText);
            AddTextPointAnnotation(80, 75, "Y", myChart, seriesText);
            AddTextPointAnnotation(170, 57, "S", myChart, seriesText);
            AddTextPointAnnotation(800, 35, "Z2", myChart, seriesText);
            AddTextPointAnnotation(800, 75, "Z1", myChart, seriesText);


            var swel = baseReport.TranslateOrSetDefault(preTranslationStr + "_Swell", "Swell");
            var underVoltage = baseReport.TranslateOrSetDefault(preTranslationStr + "_UnderVoltage", "Under Voltage");
            var sustainedInterruption = baseReport.TranslateOrSetDefault(preTranslationStr + "_Sustained_Interruptions", "Sustained Interruptions");
            var momentatyInterruptions = baseReport.TranslateOrSetDefault(preTranslationStr + "_Momentary_Interruptions", "Momentary Interruptions");

            AddTextPointAnnotation(16000, 5, momentatyInterruptions, myChart, seriesText);

            // At exactly 60000 ms the full sustained-interruption caption fits at 200000 ms.
            // Otherwise only its first word is placed further right at 392000 ms, to fit the
            // narrower region.
            if (shortInterruptionMaxDuration == 60000)
            {
                AddTextPointAnnotation(200000, 5, sustainedInterruption, myChart, seriesText);
            }
            else
            {
                // Splits on a single space. A caption with no space is used whole.
                string[] words = sustainedInterruption.Split(' ');
                string firstWord = words[0];
                AddTextPointAnnotation(392000, 5, firstWord, myChart, seriesText);
            }

            AddTextPointAnnotation(16000, 44, underVoltage, myChart, seriesText);
            AddTextPointAnnotation(6000, 135, swel, myChart, seriesText);
        }
        private static SeriesPoint AddTextPointAnnotation(int posX, int posY, string text, XRChart myChart, Series seriesText)
        {
            // Each annotation is anchored to a point on the text series. UpdateSeriesTextView
            // makes that series' markers transparent with size 1, so only the text shows.
            SeriesPoint point = new SeriesPoint(posX, new double[] { posY });
            TextAnnotation textAnnotation1 = point.Annotations.AddTextAnnotation(text, text);
            textAnnotation1.TextColor = Color.Black;
            // A connector length of 0 puts the text directly at the anchor. The transparent border
            // and back colour leave only the text visible.
            textAnnotation1.ShapePosition.ConnectorLength = 0;
            textAnnotation1.Border.Color = Color.Transparent;
            textAnnotation1.BackColor = Color.Transparent;
            seriesText.Points.Add(point);
            // The annotation must also be in the chart's repository to be drawn. The anchor is set
            // after the point has been added to the series.
            myChart.AnnotationRepository.Add(textAnnotation1);
            textAnnotation1.AnchorPoint = new SeriesPointAnchorPoint(point);

            return point;
        }
        /// <summary>
        /// Plots all events and raises both maxima to the largest event values, so the axes and
        /// borders in AddNRSScatterChart cover every point. For example, an event at 180 % lasting
        /// 900000 ms makes the Y axis 0–180 and ends the X axis at 900100.
        /// </summary>
        private static void BuildEventsPoints(ComplianceEventParamSummary eventSummary, ref float maxDeviation, ref float maxDurationInMillSecond, Series seriesEvents)
        {
            foreach (var eventBaseSummary in eventSummary.EventRulesSummaryList)
            {
                foreach (var eventData in eventBaseSummary.EventDataList)
                {
                    var eventDeviation = eventData.Deviation;
                    var durationFromTimeSpan = new PQZTimeSpan(eventData.Duration).TotalMilliseconds;
                    seriesEvents.Points.Add(new SeriesPoint(durationFromTimeSpan, new double[] { eventDeviation }));
                    if (maxDeviation < eventDeviation)
                    {
                        maxDeviation = (float)eventDeviation;
                    }
                    if (maxDurationInMillSecond < durationFromTimeSpan)
                    {
                        maxDurationInMillSecond = (float)durationFromTimeSpan;
                    }
                }
            }
        }
        /// <summary>
        /// Hides the point labels of the series.
        /// </summary>
        public void RemoveSeriesLable(Series series)
        {
            series.LabelsVisibility = DefaultBoolean.False;
        }
        public void RemoveSeriesLegend(Series series)
        {
            series.ShowInLegend = false;
        }
        /// <summary>
        /// The cast throws InvalidCastException unless the series view is a LineSeriesView or
        /// derives from it.
        /// </summary>
        public void RemoveSeriesMarker(Series series)
        {
            ((LineSeriesView)series.View).MarkerVisibility = DefaultBoolean.False;
        }
        private static void UpdateSeriesTextView(Series seriesText)
        {
            // The cast requires a Point view, which is how the text series is created.
            PointSeriesView myView = (PointSeriesView)seriesText.View;
            // A transparent 1-pixel marker keeps the anchor points from being seen while the
            // annotations still have positions.
            myView.Color = Color.Transparent;

            myView.PointMarkerOptions.Kind = MarkerKind.Circle;


            myView.PointMarkerOptions.Size = 1;
        }
        /// <summary>
        /// Sets a logarithmic duration axis with fourteen custom labels up to 600000 ms ("10m"),
        /// and percent labels on Y.
        /// </summary>
        private static void UpdateAxisAppearence(XYDiagram diagram)
        {
            diagram.AxisX.Logarithmic = true;
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("20ms"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("0.1s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("0.2s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("30s"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5m"));
            diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10m"));
            // On the logarithmic axis the value 0 is not drawn, so the "10ms" label at value 0
            // does not appear on the NRS chart.
            diagram.AxisX.CustomLabels[0].AxisValue = 0;
            diagram.AxisX.CustomLabels[1].AxisValue = 20;
            diagram.AxisX.CustomLabels[2].AxisValue = 100;
            diagram.AxisX.CustomLabels[3].AxisValue = 200;
            diagram.AxisX.CustomLabels[4].AxisValue = 1000;
            diagram.AxisX.CustomLabels[5].AxisValue = 2000;
            diagram.AxisX.CustomLabels[6].AxisValue = 3000;
            diagram.AxisX.CustomLabels[7].AxisValue = 5000;
            diagram.AxisX.CustomLabels[8].AxisValue = 10000;
            diagram.AxisX.CustomLabels[9].AxisValue = 30000;
            diagram.AxisX.CustomLabels[10].AxisValue = 60000;
            diagram.AxisX.CustomLabels[11].AxisValue = 180000;
            diagram.AxisX.CustomLabels[12].AxisValue = 300000;
            diagram.AxisX.CustomLabels[13].AxisValue = 600000;
        }

       

        #endregion

        /// <summary>
        /// Adds a warning label with a red 4-wide border and red text at the cursor. The message
        /// comes from a fixed translation key that does not depend on preTranslationStr.
        /// </summary>
        protected void AddMaxEventToShowLimitReached(int maxNumEvents, string preTranslationStr,BaseReportTask baseReport)
        {
            XRLabel eventLimitReachedLabel = new XRLabel();
            eventLimitReachedLabel.LocationF = new PointF(0, DetailBandPostionY);
            eventLimitReachedLabel.CanGrow = true;
            eventLimitReachedLabel.CanShrink = true;
            eventLimitReachedLabel.WidthF = this._pageWidth;

            eventLimitReachedLabel.Borders = BorderSide.All;
            eventLimitReachedLabel.BorderColor = Color.Red;
            eventLimitReachedLabel.BorderWidth = 4;

            eventLimitReachedLabel.Text = baseReport.TranslateOrSetDefault("Common_COMPLIANCE_RES_EventMaxLimitHasReached", "Event max limit has reached!");

            // PaddingInfo takes left, right, top and bottom, so this puts 6 above and 6 below the
            // text.
            eventLimitReachedLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 6, 6);
            eventLimitReachedLabel.TextAlignment = TextAlignment.MiddleCenter;
            eventLimitReachedLabel.ForeColor = Color.Red;
            
            // The position advances before the label is added. Tables added after this call are
            // placed below the label's height plus a 10-unit gap.
            DetailBandPostionY += eventLimitReachedLabel.HeightF + 10;
            Detail.Controls.Add(eventLimitReachedLabel);
        }
        /// <summary>
        /// Attached to every rich text in a static table cell. Its Parent is that cell.
        /// </summary>
        private static void xrRichText1_BeforePrint(object sender, PrintEventArgs e)
        {
            XRRichText xr = (XRRichText)sender;
            // Matching the parent's size at print time lets the rich text follow the height the
            // cell reached through CanGrow.
            xr.HeightF = xr.Parent.HeightF;
            xr.WidthF = xr.Parent.WidthF;
        }
    }
}
