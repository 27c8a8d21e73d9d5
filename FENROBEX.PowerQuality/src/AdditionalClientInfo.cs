using FENROBEX.PowerQuality.AdditionalInfo;

namespace FENROBEX.PowerQuality
{
    /// <summary>
    /// General additional info that used when building an Excel report.
    /// </summary>
    public class AdditionalClientInfo : AdditionalCommonInfo
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="numOfMinorTicksInTrend">Number of minor (unlabeled) ticks in trend.</param>
        public AdditionalClientInfo(short numOfMinorTicksInTrend) : base(numOfMinorTicksInTrend)
        {

        }
    }
}
