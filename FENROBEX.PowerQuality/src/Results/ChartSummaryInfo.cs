/*
 * Abstract base for chart descriptions. It adds to UIElementSummaryInfo a chart type fixed at
 * construction, full and short title codes, an optional static table with its header, and an
 * identifier computed on each read.
 */
namespace FENROBEX.PowerQuality.Results
{
    using FENROBEX.PowerQuality.Enums;
    using System.Data;

    public abstract class ChartSummaryInfo : UIElementSummaryInfo
    {
        #region properties

        public ChartTypeEnum ChartType { get; private set; }
        public string ChartTitleCode { get; set; }
        public string ShortChartTitleCode { get; set; }
        public string StaticTableHeader { get; set; }
        public DataTable StaticTable { get; set; }
        /// <summary>
        /// Recomputed on every get as the title code followed by this object's hash code, or the
        /// hash code alone when the title code is null or empty. For example, title code "T" with
        /// hash 42 gives "T42".
        /// </summary>
        public string ChartSummaryID { get 
        {
            if (string.IsNullOrEmpty(ChartTitleCode))
            {
                return this.GetHashCode().ToString();
            }
            return ChartTitleCode + this.GetHashCode().ToString();
        }
        } 
        #endregion

        /// <summary>
        /// ChartType has a private setter, so the value given here stays for the object's lifetime.
        /// </summary>
        public ChartSummaryInfo(ChartTypeEnum chartType, bool isOnlyForReport)  : base(isOnlyForReport)
        {
            ChartType = chartType;
        }
    }
}
