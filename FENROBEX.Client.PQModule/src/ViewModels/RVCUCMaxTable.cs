/*
 * Builds a DataTable of daily event counts for RVC/UC rules, with one row per time range. Columns
 * are the day, one count column per timed rule in ascending rule ID order, then Total, Allowed and
 * the summary object used for the Result cell. Rows come from the total summaries sorted by start
 * time and are filtered by IsNeedToShowResult. HasNoFailedWindows is true when no row survives the
 * filter.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Converters;
using FENROBEX.PowerQuality.Results;  
using TelroLor;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class RVCUCMaxTable : NotificationObject
    {
        public bool HasNoFailedWindows { get; set; }
        private DataTable Data { get; set; }

        public DataView TimeWindows { get { return Data.DefaultView; } }
        public RVCUCMaxTable(ComplianceEventParamSummary parameterSummary)
        {
            Data = new DataTable();

            var dateToStringConverter = new PQZDateTimeUTCConverterToLocalDateTimeFormattedString();
            Data.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Day", "Day"), typeof(string)));

            // Maps each rule ID to that rule's windows sorted by start time. Row r reads element r
            // of each list, so every rule is expected to have its windows in the same positions as
            // the total summaries.
            var ruleIDsToWindows = new Dictionary<int, List<EventBaseSummary>>();

            List<int> timedRulesIDs = null;

            // With total summaries present, the rule columns come from the IDs found in the rule
            // summaries. Otherwise they come from the column code map, leaving out codes that
            // contain "Total". In that case no rows are built, so ruleIDsToWindows is never read.
            if (parameterSummary.EventRulesTotalSummaryInTimeRangeList.Count > 0)
            {
                //compile sorted IDs of rules and corresponding time windows
                var ruleSortedWindowsGroups = parameterSummary.EventRulesSummaryList
                    .GroupBy(p => p.RuleID,                            
                            (key, g) => g.OrderBy(p => p.EventRuleStartTime).Select(p => p).ToList());

                foreach (var sw in ruleSortedWindowsGroups)
                {
                    var ruleWindows = sw.ToList();
                    // Each group is non-empty and shares one RuleID, so its first item gives the
                    // key.
                    ruleIDsToWindows.Add(ruleWindows[0].RuleID, ruleWindows);
                }
                timedRulesIDs = ruleIDsToWindows.Keys.ToList();
            }
            else
            {
                timedRulesIDs = new List<int>();
                foreach(var kv in parameterSummary.RuleIDToColumnCodeMap)
                {
                    if(!kv.Value.Contains("Total"))
                    {
                        timedRulesIDs.Add(kv.Key);
                    }
                }
                timedRulesIDs.Sort();
            }

            var sortedTotalSummaries = parameterSummary.EventRulesTotalSummaryInTimeRangeList.OrderBy(p => p.EventRuleStartTime).ToList();
            timedRulesIDs.Sort();

            //define columns names and counts cell types
            foreach (var rID in timedRulesIDs)
            {
                var ruleColCode = parameterSummary.RuleIDToColumnCodeMap[rID];
                var column = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault(ruleColCode, ruleColCode);
                // Column names are the translated column codes, falling back to the code itself.
                // Two codes that translate to the same text would collide, since a DataTable needs
                // unique column names.
                Data.Columns.Add(column, typeof(int));
            }

            Data.Columns.Add(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_Total_events", "Total"), typeof(int));
            Data.Columns.Add(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Allowed", "Allowed"), typeof(int));
            Data.Columns.Add(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Result", "Result"), typeof(EventSummary));

            for (int r = 0; r < sortedTotalSummaries.Count; r++)
            {
                // Skipped rows still advance r, so rule windows stay aligned by position with the
                // total summaries. For example, if r=1 is hidden, row two of the table uses index
                // 2 of every rule list.
                if (!parameterSummary.IsNeedToShowResult(sortedTotalSummaries[r].Result))
                    continue;

                var row = Data.NewRow();
                
                var itemIndex = 0;

                // The day cell is the range start, converted from UTC to a formatted local date
                // string.
                row[itemIndex] = dateToStringConverter.Convert(new PQZDateTime(sortedTotalSummaries[r].EventRuleStartTime),
                    typeof(PQZDateTime), null, null).ToString();

                for (int rIndex = 0; rIndex < timedRulesIDs.Count; rIndex++)
                {
                    row[++itemIndex] = ruleIDsToWindows[timedRulesIDs[rIndex]][r].EventCount;
                }

                row[++itemIndex] = sortedTotalSummaries[r].EventCount;
                row[++itemIndex] = sortedTotalSummaries[r].EventCountLimit;
                // The last cell stores the whole summary, not text, so the Result column can bind
                // to its fields.
                row[++itemIndex] = sortedTotalSummaries[r];

                Data.Rows.Add(row);
            }

            HasNoFailedWindows = Data.Rows.Count == 0;
        }
    }
}
