/*
 * Builds a statistic report's rule tables in its Detail band. AddTable sorts rule summaries into
 * interval, sequence and category groups, dropping any whose result is NoSupportAxis. It can first
 * place a start/end date label, then calls the builder for each non-empty group in that order. The
 * running DetailBandPostionY value advances after each control, so each later table is placed
 * below the one before.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
        /// <summary>
        /// 添加表格
        /// </summary>
        public void AddTable(long startTime, long endTime, PQZTimeSpan GMTOffset, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList, string unitType, ComplianceStatisticParamSummary complianceStatisticParamSummary,  bool isPrintTimeLable,string limitNumOfDigitsAfterPointDouble, string preTranslationStr, BaseReportTask baseReport,  bool isShowPercentageInResult)
        {
            var intervalStatisticResults = new List<ComplianceStatisticRuleSummary>();
            var categoryStatisticResults = new List<ComplianceStatisticRuleSummary>();
            var sequenceStatisticResults = new List<ComplianceStatisticRuleSummary>();
            XRTable Table;

            // Percentile and MagnetFieldIntensity rules go into the interval group with
            // COMP_RULE_INTERVALS; any other rule type fits no branch and is left out of every
            // table.
            foreach (var item in StatisticRulesSummaryList)
            {
                if (item.Result != ComplianceResultEnum.NoSupportAxis)
                {
                    if (item.StatisticRuleType == StatisticRuleEnum.COMP_RULE_INTERVALS || item.StatisticRuleType == StatisticRuleEnum.Percentile || item.StatisticRuleType == StatisticRuleEnum.MagnetFieldIntensity)
                    {
                        intervalStatisticResults.Add(item);
                    }
                    else if (item.StatisticRuleType == StatisticRuleEnum.COMP_RULE_SEQUENCE)
                    {
                        sequenceStatisticResults.Add(item);
                    }
                    else if (item.StatisticRuleType == StatisticRuleEnum.COMP_RULE_CATEGORY)
                    {
                        categoryStatisticResults.Add(item);
                    }                  
                }
                
            }
            if (isPrintTimeLable)
            {
                // The date label is added only when some table will follow, so a parameter with no
                // printable rules gets no date line.
                if (intervalStatisticResults.Count >0 || sequenceStatisticResults.Count > 0 || categoryStatisticResults.Count > 0)
                {
                    // The stored times are shifted by the GMT offset before formatting; with an
                    // eight-hour offset, a stored 00:00 prints as 08:00 of the same day.
                    DateTime StartTimeDt = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    DateTime EndTimeDt = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    XRControlStyle dateTitleStyle;
                    // The boolean result of TryGetValue is ignored, so a missing style entry is
                    // not reported here.
                    CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DateTitleStyle, out dateTitleStyle);
                    XRLabel StatisticDateLabel = new XRLabel();
                    Detail.Controls.Add(StatisticDateLabel);
                    // The label starts at the current running Y and spans the full page width set
                    // below.
                    StatisticDateLabel.LocationF = new PointF(0, DetailBandPostionY);
                    var DateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);
                    var startTimeTranslatedStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
                    var endTimeTranslatedStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");
                    StatisticDateLabel.Text = $"{startTimeTranslatedStr}: {StartTimeDt.ToString(DateTimeFormat)}    {endTimeTranslatedStr}: {EndTimeDt.ToString(DateTimeFormat)}";
                    StatisticDateLabel.WidthF = _pageWidth;
                    StatisticDateLabel.Styles.Style = dateTitleStyle;
                    // The position moves past the label plus a 4-unit gap; a 20-unit-high label
                    // moves it by 24.
                    DetailBandPostionY += StatisticDateLabel.HeightF + 4;
                }
            }

            if (intervalStatisticResults.Count > 0)
            {
                Table = AddIntervalTable(unitType, limitNumOfDigitsAfterPointDouble, intervalStatisticResults, complianceStatisticParamSummary, true, preTranslationStr, baseReport, isShowPercentageInResult);
                DetailBandPostionY += Table.HeightF + 4;
            }
            if (sequenceStatisticResults.Count > 0)
            {
                Table = AddSequenceTable(unitType, limitNumOfDigitsAfterPointDouble, sequenceStatisticResults, complianceStatisticParamSummary,  preTranslationStr, baseReport);
                // Only the sequence builder's result is checked for null; when it is null, no
                // space is reserved for that table.
                if (Table != null)
                {
                    DetailBandPostionY += Table.HeightF + 4;
                }
            }

            if (categoryStatisticResults.Count > 0)
            {
                Table = AddCategoryTable(unitType, limitNumOfDigitsAfterPointDouble, categoryStatisticResults, complianceStatisticParamSummary, false, preTranslationStr, baseReport);
                // No gap is added after the category table here; the 4 added at the end of the
                // method supplies the trailing gap.
                DetailBandPostionY += Table.HeightF;
            }
            
            // PositionY grows by the whole Detail band height, not only by the height of the
            // controls added in this call.
            PositionY += Detail.HeightF;
            DetailBandPostionY += 4;
        }
    }
}
