/*
 * Builds two DevExpress tables in the report's Detail band from compliance event summaries: a
 * per-rule count of events, and a list with one row per event. Both methods place their controls
 * at DetailBandPostionY and then advance it by the rendered height, so calls stack down the page
 * in the order they are made. Every caption goes through baseReport.TranslateOrSetDefault, with a
 * key made of preTranslationStr plus a suffix and an English fallback. Header and row styles are
 * looked up by StyleTypeEnum in CustomStyles.ControlStyleContainer, and data rows take the
 * even-rows and odd-rows styles in turn.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality.Results;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using DevExpress.XtraPrinting;
using System.Drawing;
using FENROBEX.Translator;
using TelroLor;
using System.Globalization;

namespace FENROBEX.Tasks.ExportNRSTask
{
    public partial class EventParamReportNRS : EventParamReportBase
    {
        public EventParamReportNRS(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer, sideMargin)
        {
        }

        /// <summary>
        /// Sums event counts per rule SectionName across all summaries and writes one row per
        /// distinct name. For example, summary A with rules Dip (3 events) and Swell (1 event) and
        /// summary B with Dip (2 events) give the rows Dip 5 and Swell 1, in first-seen order. An
        /// empty list leaves only the header row.
        /// </summary>
        public void AddTable(List<ComplianceEventParamSummary> eventSummaryList, string preTranslationStr, BaseReportTask baseReport)
        {
            XRTable eventCountTable = new XRTable();
            Detail.Controls.Add(eventCountTable);
            eventCountTable.TextAlignment = TextAlignment.MiddleCenter;
            eventCountTable.CanGrow = true;
            eventCountTable.WidthF = _pageWidth;
            // Rows are added between BeginInit and EndInit, and HeightF is read only after
            // EndInit, once the table holds all of its rows.
            eventCountTable.BeginInit();
            // Starts the table at the current vertical cursor so it sits below whatever was added
            // before.
            eventCountTable.LocationF = new PointF(0f, DetailBandPostionY);

            XRControlStyle dataTableHeaderStyle;
            // If the container has no header style, TryGetValue sets the out variable to null, and
            // that null is assigned to the header row.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out dataTableHeaderStyle);
            XRTableRow eventCountTableHeaderRow = new XRTableRow();
            eventCountTable.Rows.Add(eventCountTableHeaderRow);
            eventCountTableHeaderRow.Styles.Style = dataTableHeaderStyle; ;
            XRTableCell eventCountTableHeaderCell = new XRTableCell();
            eventCountTableHeaderRow.Cells.Add(eventCountTableHeaderCell);
            eventCountTableHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Event_type", "Event Type");
            eventCountTableHeaderCell = new XRTableCell();
            eventCountTableHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Number_of_events", "Number Of Events");
            eventCountTableHeaderRow.Cells.Add(eventCountTableHeaderCell);

            XRControlStyle firstRowStyle;
            // The same variable receives the even-rows style and then the odd-rows style. Each
            // result is copied into its own variable straight away, so the second lookup does not
            // replace the first.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out firstRowStyle);
            XRControlStyle firstRowDataBackGroundStyle = firstRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out firstRowStyle);
            XRControlStyle secondRowDataBackGroundStyle = firstRowStyle;

            XRTableRow eventCountTableRow = null;
            int totalPtsCount = eventSummaryList.Count;
            int eventDataCount = 0;
            // The list keeps rule names in the order they are first seen, because a Dictionary
            // does not guarantee its enumeration order. The map holds the running total for each
            // name.
            List<string> eventRuleNames = new List<string>();
            Dictionary<string, int> eventRuleNameToEventCountMap = new Dictionary<string, int>();
            for (int iPts = 0; iPts < totalPtsCount; iPts++)
            {
                foreach (EventBaseSummary eventRuleSummary in eventSummaryList[iPts].EventRulesSummaryList)
                {
                    // Only the TryGetValue result is used here. Its out value is ignored, and the
                    // stored total is updated in place.
                    if (eventRuleNameToEventCountMap.TryGetValue(eventRuleSummary.SectionName, out eventDataCount))
                    {
                        eventRuleNameToEventCountMap[eventRuleSummary.SectionName] += eventRuleSummary.EventDataList.Count;
                    }
                    else
                    {
                        eventRuleNameToEventCountMap.Add(eventRuleSummary.SectionName, eventRuleSummary.EventDataList.Count);
                        eventRuleNames.Add(eventRuleSummary.SectionName);
                    }
                }
            }
            for (int iRule = 0; iRule < eventRuleNames.Count; iRule++)
            {
                string eventRuleName = eventRuleNames[iRule];
                eventDataCount = eventRuleNameToEventCountMap[eventRuleName];
                eventCountTableRow = new XRTableRow();
                eventCountTable.Rows.Add(eventCountTableRow);
                // Row parity chooses the style: iRule 0 takes the even-rows style, iRule 1 takes
                // the odd-rows style, and so on.
                if (iRule % 2 == 0)
                {
                    eventCountTableRow.EvenStyleName = firstRowDataBackGroundStyle.Name;
                }
                else
                {
                    eventCountTableRow.EvenStyleName = secondRowDataBackGroundStyle.Name;
                }
                XRTableCell eventCountTableRowCell = new XRTableCell();
                // The rule name is translated under the key preTranslationStr + "_" + name, and
                // the raw name is shown if there is no translation.
                eventCountTableRowCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + eventRuleName, eventRuleName);
                eventCountTableRow.Cells.Add(eventCountTableRowCell);
                eventCountTableRowCell = new XRTableCell();
                eventCountTableRowCell.Text = eventDataCount.ToString();
                eventCountTableRow.Cells.Add(eventCountTableRowCell);
            }
            eventCountTable.EndInit();
            // Moves the cursor past the table and adds a 6f gap before the next control.
            DetailBandPostionY += eventCountTable.HeightF + 6f;
        }

        /// <summary>
        /// Writes an "Event Summary" title label, then a five-column table with one row per event
        /// across every summary and rule: type, phase, start time shifted by GMTOffset, duration
        /// and deviation. Unlike AddTable, no gap is added after the table.
        /// </summary>
        public void AddEventSummaryTable( List<ComplianceEventParamSummary> eventSummaryList, PQZTimeSpan GMTOffset, string preTranslationStr, BaseReportTask baseReport)
        {
            // Add label that it is "Event Summary"
            XRControlStyle dataLabelStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TitleStyle, out dataLabelStyle);

            var eventSummaryLabel = new XRLabel();            
            Detail.Controls.Add(eventSummaryLabel);

            eventSummaryLabel.Styles.Style = dataLabelStyle;
            eventSummaryLabel.LocationF = new PointF(0f, DetailBandPostionY);
            eventSummaryLabel.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EventSummary", "Event Summary");
            eventSummaryLabel.WidthF = _pageWidth;
            // Moves the cursor below the label so the table starts beneath it.
            DetailBandPostionY += eventSummaryLabel.HeightF;

            // Generate Table
            XRTable eventTable = new XRTable();
            Detail.Controls.Add(eventTable);
            eventTable.TextAlignment = TextAlignment.MiddleCenter;
            eventTable.CanGrow = true;
            eventTable.WidthF = _pageWidth;
            eventTable.BeginInit();
            eventTable.LocationF = new PointF(0f, DetailBandPostionY);

            XRControlStyle firstRowStyle, secondRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out firstRowStyle);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out secondRowStyle);

            // Both format strings are read once from the LocalizationSettings singleton and reused
            // for every row.
            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeZoneRecorded);
            string timeSpanFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.Default);

            XRControlStyle dataTableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out dataTableHeaderStyle);
            XRTableRow eventTableHeaderRow = new XRTableRow();
            eventTable.Rows.Add(eventTableHeaderRow);
            eventTableHeaderRow.Styles.Style = dataTableHeaderStyle; ;
            XRTableCell eventTableHeaderTypeCell = new XRTableCell();
            eventTableHeaderTypeCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Type", "Type");
            eventTableHeaderRow.Cells.Add(eventTableHeaderTypeCell);
            eventTableHeaderTypeCell = new XRTableCell();
            eventTableHeaderTypeCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase", "Phase");
            eventTableHeaderRow.Cells.Add(eventTableHeaderTypeCell);
            eventTableHeaderTypeCell = new XRTableCell();
            eventTableHeaderTypeCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            eventTableHeaderRow.Cells.Add(eventTableHeaderTypeCell);
            eventTableHeaderTypeCell = new XRTableCell();
            eventTableHeaderTypeCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Duration", "Duration");
            eventTableHeaderRow.Cells.Add(eventTableHeaderTypeCell);
            eventTableHeaderTypeCell = new XRTableCell();
            eventTableHeaderTypeCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Deviation", "Deviation [% from ref]");
            eventTableHeaderRow.Cells.Add(eventTableHeaderTypeCell);

            XRTableRow eventTableRow;

            // rowId counts rows across all summaries and rules, so the style alternation carries
            // on across rule boundaries instead of restarting for each rule.
            int rowId = 0;
            foreach (var ptsSum in eventSummaryList)
            {
                foreach (var ruleSum in ptsSum.EventRulesSummaryList)
                {
                    List<FENROBEX.PowerQuality.Rules.EventsData> eventDataList = ruleSum.EventDataList;
                    for (int i = 0; i < eventDataList.Count; i++)
                    {
                        var eventData = eventDataList[i];
                        eventTableRow = new XRTableRow();
                        eventTable.Rows.Add(eventTableRow);
                        if (rowId % 2 == 0)
                        {
                            eventTableRow.EvenStyleName = firstRowStyle.Name;
                        }
                        else
                        {
                            eventTableRow.EvenStyleName = secondRowStyle.Name;
                        }
                        
                        string eventTypeDetail = string.Empty;
                        // When a summary has more than one rule, the type text names the rule as
                        // well, in the form "<description> Type <SectionName>", with "Type"
                        // translated. When it has exactly one rule, only the enum description is
                        // shown.
                        if (ptsSum.EventRulesSummaryList.Count != 1)
                        {
                            eventTypeDetail = EnumHelper.Description(eventDataList[i].EventClassType);
                            eventTypeDetail += " " + baseReport.TranslateOrSetDefault(preTranslationStr + "_Type", "Type") + " ";
                            eventTypeDetail += ruleSum.SectionName;
                        }
                        else
                        {
                            eventTypeDetail = EnumHelper.Description(eventDataList[i].EventClassType);
                        }

                        XRTableCell eventTypeCell = new XRTableCell();
                        eventTypeCell.Text = eventTypeDetail;
                        eventTableRow.Cells.Add(eventTypeCell);
                        eventTypeCell = new XRTableCell();
                        // The phase cell stays empty when TagConfigTypeSet is null. Otherwise its
                        // entries are joined with commas and no spaces.
                        if (eventData.TagConfigTypeSet != null)
                        {
                            string tagConfig = string.Join(",", eventData.TagConfigTypeSet);
                            eventTypeCell.Text = tagConfig;
                        }
                        eventTableRow.Cells.Add(eventTypeCell);
                        eventTypeCell = new XRTableCell();
                        // Adds GMTOffset to the event's start time before formatting it with the
                        // recorded-time-zone format.
                        PQZDateTime startTime = new PQZDateTime(eventData.StartTime) + GMTOffset;
                        string timeAndDateToShow = startTime.DateTime.ToString(dateTimeFormat);
                        eventTypeCell.Text = timeAndDateToShow;
                        eventTableRow.Cells.Add(eventTypeCell);
                        eventTypeCell = new XRTableCell();
                        PQZTimeSpan duration = new PQZTimeSpan(eventData.Duration);
                        string durationToShow = duration.TimeSpanDateTimeFormat.ToString(timeSpanFormat);
                        eventTypeCell.Text = durationToShow;
                        eventTableRow.Cells.Add(eventTypeCell);
                        eventTypeCell = new XRTableCell();
                        // Uses the invariant culture, so the decimal separator is a point whatever
                        // the current locale.
                        eventTypeCell.Text = eventData.Deviation.ToString(CultureInfo.InvariantCulture);
                        eventTableRow.Cells.Add(eventTypeCell);
                        rowId++;
                    }
                }
            }

            eventTable.EndInit();
            // Moves the cursor past the table. No extra gap is added.
            DetailBandPostionY += eventTable.HeightF;
        }
    }
}
