/*
 * Builds the statistic sections of a report by adding labels, tables and charts to the Detail band
 * at a running vertical position, DetailBandPostionY. Both public methods can first print a
 * start/end time label. They then turn every ComplianceStatisticRuleSummary into one summary
 * object per measurement parameter, sort these, and pass them to
 * AddTableForSpecificMsrPrmInTimeRange. The harmonic method also groups the sorted summaries by
 * harmonic number and gives each group a title and a table. Optionally it asks the server for
 * trend data on failed harmonics and charts that data for each day range. Each label placed here
 * moves DetailBandPostionY down by its height plus 4, so the order of calls is the order of
 * output.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
        /// <summary>
        /// Add to the report all the statistic tables. Table for each measurement parameter results in a specific time range. (on each time range is a ComplianceStatisticRuleSummary object)
        /// set isPrintTimeLable to false if printing tables with headers as head title (header with StartTime field) is not required.
        /// </summary>
        public void AddPrmTimeRangeTables(long startTime, long endTime, PQZTimeSpan GMTOffset, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList,
            string unitType, TopologyEnum complianceTopologyEnum, string limitNumOfDigitsAfterPointDouble, bool isPrintTimeLable, string preTranslationStr, BaseReportTask baseReport)
        {
            // The label is optional. When the flag is false, no vertical space is used and the
            // tables start at the current position.
            if (isPrintTimeLable == true) 
            {
                // The ticks become a PQZDateTime and are shifted by the GMT offset, so the label
                // shows local time. Both ends of the range get the same offset.
                DateTime startDateTime = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
                DateTime endDateTime = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;

                XRControlStyle dateStyle;
                // If the container has no DateTitleStyle entry, TryGetValue leaves dateStyle null,
                // and that null is assigned to the label.
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DateTitleStyle, out dateStyle);

                XRLabel timeLable = new XRLabel();
                Detail.Controls.Add(timeLable);
                timeLable.Styles.Style = dateStyle;
                // The label is placed at the left edge, at the current running Y position.
                timeLable.LocationF = new PointF(0, DetailBandPostionY);
                string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithSeconds, true);
                // Translation keys are the caller's prefix plus a fixed suffix, with an English
                // default. For example, prefix "Daily" gives the key "Daily_Start_Time", or "Start
                // time" if there is no translation.
                string startTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
                string endTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");
                // The result looks like "Start time: <date>    End time: <date>", with four spaces
                // between the two parts.
                timeLable.Text = string.Format("{0}: {1}    {2}: {3}", startTimeStr, startDateTime.ToString(dateFormat), endTimeStr, endDateTime.ToString(dateFormat));
                timeLable.WidthF = _pageWidth;

                // Y moves past the label plus a 4-unit gap so the next control does not overlap
                // it.
                DetailBandPostionY += timeLable.HeightF + 4;
            }
            
            // An empty rule list adds no tables. Only the optional time label appears.
            if (0 < StatisticRulesSummaryList.Count)
            {
                // The table-head date format is looked up once and passed down for every table.
                string tableHeadDateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TableHeadDate, true);
                List<MsrPrmAndStatisticInTimeRangeSummary> paramSummaryList = new List<MsrPrmAndStatisticInTimeRangeSummary>();
                foreach (ComplianceStatisticRuleSummary complianceRulePrm in StatisticRulesSummaryList)
                {
                    // A rule without a RuleTimeRange still produces summaries, with MinValue as
                    // both start and end.
                    PQZDateTime pQZDateTimeStart = PQZDateTime.MinValue;
                    PQZDateTime pQZDateTimeEnd = PQZDateTime.MinValue;
                    if (complianceRulePrm.RuleTimeRange != null)
                    {
                        pQZDateTimeStart = complianceRulePrm.RuleTimeRange.StartTime;
                        pQZDateTimeEnd = complianceRulePrm.RuleTimeRange.EndTime;
                    }
                    // Each rule is flattened to one entry per parameter. A rule with three
                    // parameters adds three entries, all with the same time range and
                    // TimePercentLimit.
                    foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> msrPrm in complianceRulePrm.ParamToStatisticRes)
                    {
                        MsrPrmAndStatisticInTimeRangeSummary prmSummary = new MsrPrmAndStatisticInTimeRangeSummary(
                            pQZDateTimeStart, pQZDateTimeEnd, complianceRulePrm.TimePercentLimit, msrPrm.Key, msrPrm.Value);
                        paramSummaryList.Add(prmSummary);
                    }
                }
                // The sort uses the summary type's own default ordering, and that ordering sets
                // the row order of the single table built next.
                paramSummaryList.Sort();
                // All parameters from all rules go into one table call.
                AddTableForSpecificMsrPrmInTimeRange(GMTOffset, unitType, complianceTopologyEnum, paramSummaryList, limitNumOfDigitsAfterPointDouble, preTranslationStr, tableHeadDateFormat, baseReport);
            }
        }

        /// <summary>
        /// Add to the report all the statistic tables. Table for each harmonic measurement parameter result in a specific time range. (on each time range is a ComplianceStatisticRuleSummary object)
        /// </summary>
        public void AddHarmonicStatisticTimeRangeTables(long startTime, long endTime, PQZTimeSpan GMTOffset, Guid componentPhysicalName, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList,
            bool isShowTrendForDailyFailedHarmonic, string unitType, TopologyEnum complianceTopologyEnum, AdditionalReportInfo additionalReportInfo, string limitNumOfDigitsAfterPointDouble, bool isPrintTimeLable, string preTranslationStr, BaseReportTask baseReport)
        {
            // Same optional local-time label as in AddPrmTimeRangeTables, using the same
            // translation keys and spacing.
            if (isPrintTimeLable == true)
            {
                DateTime startDateTime = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
                DateTime endDateTime = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;

                XRControlStyle dateStyle;
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DateTitleStyle, out dateStyle);

                XRLabel timeLable = new XRLabel();
                Detail.Controls.Add(timeLable);
                timeLable.Styles.Style = dateStyle;
                timeLable.LocationF = new PointF(0, DetailBandPostionY);
                string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithSeconds, true);
                string startTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
                string endTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");
                timeLable.Text = string.Format("{0}: {1}    {2}: {3}", startTimeStr, startDateTime.ToString(dateFormat), endTimeStr, endDateTime.ToString(dateFormat));
                timeLable.WidthF = _pageWidth;

                DetailBandPostionY += timeLable.HeightF + 4;
            }
            
            // Nothing below runs for an empty list, including the failed-harmonic trend charts.
            if (0 < StatisticRulesSummaryList.Count)
            {
                List<HarmonicMsrPrmInTimeRangeSummary> harmonicsSummaryList = new List<HarmonicMsrPrmInTimeRangeSummary>();
                foreach (ComplianceStatisticRuleSummary complianceRulePrm in StatisticRulesSummaryList)
                {
                    PQZDateTime pQZDateTimeStart = PQZDateTime.MinValue;
                    PQZDateTime pQZDateTimeEnd = PQZDateTime.MinValue;
                    if (complianceRulePrm.RuleTimeRange != null)
                    {
                        pQZDateTimeStart = complianceRulePrm.RuleTimeRange.StartTime;
                        pQZDateTimeEnd = complianceRulePrm.RuleTimeRange.EndTime;
                    }
                    foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> msrPrm in complianceRulePrm.ParamToStatisticRes)
                    {
                        HarmonicMsrPrmInTimeRangeSummary prmSummary = new HarmonicMsrPrmInTimeRangeSummary(
                            pQZDateTimeStart, pQZDateTimeEnd, complianceRulePrm.TimePercentLimit, msrPrm.Key, msrPrm.Value);
                        harmonicsSummaryList.Add(prmSummary);
                    }
                }
                // Grouping further down relies on this sort placing summaries with the same
                // harmonic number next to each other.
                harmonicsSummaryList.Sort();
                
                // This maps a harmonic number to its summaries, in the sorted order.
                Dictionary<int, List<HarmonicMsrPrmInTimeRangeSummary>> harmonicsSummaryDictionary = new Dictionary<int, List<HarmonicMsrPrmInTimeRangeSummary>>();
                XRControlStyle specificHarmonicTitleStyle;
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.SpecificHarmonicTitleStyle, out specificHarmonicTitleStyle);
                // -2 is a starting value chosen so that the first summary opens a new group.
                int harmonicNum = -2;
                List<HarmonicMsrPrmInTimeRangeSummary> harmonicSummaryListTemp = null;
                foreach (HarmonicMsrPrmInTimeRangeSummary prmSummary in harmonicsSummaryList)
                {
                    // HarmonicNum is nullable. Reading .Value on a parameter with no harmonic
                    // number throws InvalidOperationException.
                    int currHarmonicNum = prmSummary.MsrPrm.HarmonicNum.Value;
                    // A new group opens only when the number differs from the previous one. Sorted
                    // numbers 3,3,5 give {3:[a,b], 5:[c]}. If a number came back later, not next
                    // to its group, Dictionary.Add would throw for the duplicate key.
                    if (currHarmonicNum != harmonicNum)
                    {
                        harmonicSummaryListTemp = new List<HarmonicMsrPrmInTimeRangeSummary>();
                        harmonicsSummaryDictionary.Add(currHarmonicNum, harmonicSummaryListTemp);
                        harmonicNum = currHarmonicNum;
                    }
                    harmonicSummaryListTemp.Add(prmSummary);
                }
                
                string tableHeadDateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TableHeadDate, true);
                // Each harmonic group gets a title label followed by its own table.
                foreach (KeyValuePair<int, List<HarmonicMsrPrmInTimeRangeSummary>> harmonicData in harmonicsSummaryDictionary)
                {
                    XRLabel harmonicTitle = new XRLabel();
                    Detail.Controls.Add(harmonicTitle);
                    harmonicTitle.Styles.Style = specificHarmonicTitleStyle;
                    harmonicTitle.LocationF = new PointF(0, DetailBandPostionY);
                    // Y is moved using the label's height before its text is set, so the height
                    // comes from the style and not from the text.
                    DetailBandPostionY += harmonicTitle.HeightF + 4;

                    string harmonicStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                    // For example, "Harmonic 5:" with the default translation.
                    harmonicTitle.Text = harmonicStr + " "+ harmonicData.Key + ":";

                    AddTableForSpecificMsrPrmInTimeRange(GMTOffset, unitType, complianceTopologyEnum, harmonicData.Value, limitNumOfDigitsAfterPointDouble, preTranslationStr, tableHeadDateFormat, baseReport);
                }

                // Trend charts are built only on request, and only from the harmonics selected
                // below.
                if (isShowTrendForDailyFailedHarmonic == true)
                {
                    List<HarmonicMsrPrmInTimeRangeSummary> failedHarmonicsList = new List<HarmonicMsrPrmInTimeRangeSummary>();
                    foreach (HarmonicMsrPrmInTimeRangeSummary prmSummary in harmonicsSummaryList)
                    {
                        // A harmonic counts as failed when its result is Fail or
                        // EventsInNotCritical.
                        if (prmSummary.CompliancePrmSummary.Result == ComplianceResultEnum.Fail ||
                            prmSummary.CompliancePrmSummary.Result == ComplianceResultEnum.EventsInNotCritical)
                        {
                            failedHarmonicsList.Add(prmSummary);
                        }
                    }
                    // The day grouping below opens a new list whenever StartTime changes. It
                    // relies on this ordering to keep summaries with the same start time next to
                    // each other.
                    failedHarmonicsList.Sort(new SortHarmonicInDays.SortHarmonicInDaysAsc());

                    // The list is declared outside the loop so it keeps collecting parameters
                    // across iterations until the start time changes.
                    List<MeasurementParameterBase> measurementParametersList = null;
                    {
                        // MinValue is the starting value, so the first failed summary with a real
                        // start time opens the first day range.
                        PQZDateTime dateSwitch = PQZDateTime.MinValue;
                        if (0 < failedHarmonicsList.Count)
                        {
                            PQZDateTime firstHarmSummaryStart = failedHarmonicsList.First().StartTime;
                            PQZDateTime firstHarmSummaryEnd = failedHarmonicsList.First().EndTime;
                            // The sync interval is computed once, from the first failed summary's
                            // range, and reused for every cloned parameter on every day.
                            TimeRangeInTicks trTemp = new TimeRangeInTicks(firstHarmSummaryStart.TicksTelroLor, firstHarmSummaryEnd.TicksTelroLor);
                            float interval = trTemp.TimeIntervalOfMsrPrm(160);
                            Dictionary<TimeRange, List<MeasurementParameterBase>> dayRangeDictionary = new Dictionary<TimeRange, List<MeasurementParameterBase>>();
                            foreach (HarmonicMsrPrmInTimeRangeSummary prmSummary in failedHarmonicsList)
                            {
                                PQZDateTime dateTimeStart = prmSummary.StartTime;
                                PQZDateTime dateTimeEnd = prmSummary.EndTime;
                                // A new day range and parameter list start only when the start
                                // time differs from the previous summary's.
                                if (dateTimeStart != dateSwitch)
                                {
                                    measurementParametersList = new List<MeasurementParameterBase>();
                                     dayRangeDictionary.Add(new TimeRange(dateTimeStart, dateTimeEnd), measurementParametersList);
                                    dateSwitch = dateTimeStart;
                                }
                                //--add 95% -->
                                MeasurementParameterBase hPrm95 = (MeasurementParameterBase)prmSummary.MsrPrm.Clone();
                                hPrm95.SyncInterval = new SyncInterval(interval);
                                hPrm95.Quantity = QuantityEnum.Pct95OfRms200Ms;
                                //--add 100% -->
                                MeasurementParameterBase hPrm100 = (MeasurementParameterBase)prmSummary.MsrPrm.Clone();
                                hPrm100.SyncInterval = new SyncInterval(interval);
                                hPrm100.Quantity = QuantityEnum.QMAX;
                                // Two clones per failed harmonic: three failed harmonics on one
                                // day give six parameters in that day's request.
                                measurementParametersList.Add(hPrm95);
                                measurementParametersList.Add(hPrm100);
                            }
                            // unitType, a method argument, is overwritten with the units of the
                            // first parameter of the first day, and every chart below uses it.
                            unitType = MsrPrmTranslator.GetMsrPrmUnits(dayRangeDictionary.First().Value.First());
                            foreach (KeyValuePair<TimeRange, List<MeasurementParameterBase>> dayRangeData in dayRangeDictionary)
                            {
                                PQZDateTime dtStart = dayRangeData.Key.StartTime;
                                PQZDateTime dtEnd = dayRangeData.Key.EndTime;
                                List<MeasurementParameterBase> mList = dayRangeData.Value;
                                // Each day range sends its own request, covering that range's
                                // ticks and only that day's parameters, with automatic calculation
                                // and the GMT offset in ticks.
                                GetBaseDataRecord baseReq = new GetBaseDataRecord(componentPhysicalName, dtStart.TicksTelroLor, dtEnd.TicksTelroLor, mList, CalculationTypeEnum.AUTOMATIC, 0, GMTOffset.TicksTelroLor, null, false, null, false, false, FlaggingApproachEnum.Current, true);
                                FENROBEXRequest requestTrend = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                                requestTrend.AddRecord(baseReq);
                                // The request goes to the server through baseReport. A day whose
                                // response has no records gets no title and no chart.
                                FENROBEXResponse response = baseReport.RequestBinaryFromServer(requestTrend);
                                if (0 < response.RecordsCount)
                                {
                                    // More than eight parameters means more than four failed
                                    // harmonics that day. A page break is then added before that
                                    // day's title and chart.
                                    if (8 < mList.Count)
                                    {
                                        AddPageBreakToReport();
                                    }
                                    XRLabel dayRangeTitle = new XRLabel();
                                    Detail.Controls.Add(dayRangeTitle);
                                    dayRangeTitle.Styles.Style = specificHarmonicTitleStyle;
                                    dayRangeTitle.LocationF = new PointF(0, DetailBandPostionY);
                                    dayRangeTitle.WidthF = _pageWidth;
                                    DetailBandPostionY += dayRangeTitle.HeightF + 4;

                                    string dayStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Day", "Day");
                                    // The day's start is shifted to local time and formatted with
                                    // the table-head format, giving a title such as "Day <date>:".
                                    DateTime dtStartDateTimeFormat = dtStart.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                                    string dayDate = dtStartDateTimeFormat.ToString(tableHeadDateFormat);
                                    dayRangeTitle.Text = dayStr + " "+ dayDate + ":";
                                    float maxMin;
                                    float max;
                                    float min;
                                    List<string> legendList;
                                    List<Color> legendColorList;
                                    bool isValidForAxis;
                                    bool isPrintEvents = false;
                                    // BuildDataTable returns the chart data. Through out
                                    // parameters it also returns the legend texts and colours, the
                                    // axis values and whether they are usable, and all of these
                                    // are passed straight to AddChart.
                                    DataTable dataTable3RMS = baseReport.BuildDataTable(dtStart.TicksTelroLor, dtEnd.TicksTelroLor, GMTOffset, response, null, unitType, mList, false, null, out legendColorList, out legendList, out maxMin, out max, out min, out isValidForAxis, true);
                                    // The translation key is just the prefix followed by "_", with
                                    // "Failed Harmonics" as the default.
                                    string title = baseReport.TranslateOrSetDefault(preTranslationStr + "_", "Failed Harmonics");
                                    
                                    // isPrintEvents stays false, so the chart is drawn with no
                                    // event list.
                                    AddChart(dataTable3RMS, null, null, legendList, null, title, unitType, maxMin, max, min, isPrintEvents, true, additionalReportInfo, baseReport, preTranslationStr, isValidForAxis);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
