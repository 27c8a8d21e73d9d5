/*
 * Describes one chart or table choice in the compliance section. Its name comes from a translated
 * chart title, with a generic chart or table name as the fallback.
 */
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels.Sections.Compliance
{
    /// <summary>
    /// A display option (chart or table) in the compliance section.
    /// </summary>
    public class DisplayOptionViewModel
    {
        public DisplayOptionViewModel(string name, bool isTable)
        {
            this.OptionName = name;
            this.IsTable = isTable;
        }

        /// <summary>
        /// When the chart's short title translates to null or empty, OptionName falls back to the
        /// Chart description, or to the Table description when isTable is true.
        /// </summary>
        public DisplayOptionViewModel(bool isTable, ChartSummaryInfo item):this(TranslationManager.Instance.TranslateOrSetDefault(item.ShortChartTitleCode, null), isTable)
        {
            this.ChartOption = item;
            if (string.IsNullOrEmpty(OptionName))
            {
                if (isTable == false)
                    OptionName = DisplayOptions.Chart.Description();
                else
                    OptionName = DisplayOptions.Table.Description();
            }
        }
        public string OptionName { get; set; }

        public bool IsTable { get; set; }

        public ChartSummaryInfo ChartOption { get; set; }
    }
}
